using UnityEngine;

// Shows the scenery that the stored "Detail" (Low, Med, High; High when unset) allows.
public class DetailSetting : MonoBehaviour
{
    public GameObject[] medDetail;
    public GameObject[] highDetail;

    void Start()
    {
        DoShit();
    }

    public void DoShit()
    {
        string detail = PlayerPrefs.HasKey("Detail") ? PlayerPrefs.GetString("Detail") : "High";

        foreach (GameObject g in medDetail)
        {
            g.SetActive(detail != "Low");
        }
        foreach (GameObject g in highDetail)
        {
            g.SetActive(detail == "High");
        }
    }
}
