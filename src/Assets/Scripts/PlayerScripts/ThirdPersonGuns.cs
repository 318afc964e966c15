/*
 * Shows this object's renderers, children included, only while the PlayerCharacterController's
 * currentWeaponActive equals this GameObject's name, and hides them otherwise; the check runs
 * every frame.
 */
using UnityEngine;

public class ThirdPersonGuns : MonoBehaviour {


	void Update () {
        // The match is by name, so the weapon object must be named exactly as the stored value;
        // with no PlayerCharacterController on this object or its parents this line throws.
        if (GetComponentInParent<PlayerCharacterController>().currentWeaponActive == gameObject.name) 
        {
            if (GetComponent<Renderer>())
            {
                GetComponent<Renderer>().enabled = true;
            }
            if (GetComponentsInChildren<Renderer>().Length > 0)
            {
                Renderer[] _renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer _renderer in _renderers)
                {
                    _renderer.enabled = true;
                }
            }
        }
        else
        {
            if (GetComponent<Renderer>())
            {
                GetComponent<Renderer>().enabled = false;
            }
            if (GetComponentsInChildren<Renderer>().Length > 0)
            {
                Renderer[] _renderers = GetComponentsInChildren<Renderer>();
                foreach (Renderer _renderer in _renderers)
                {
                    _renderer.enabled = false;
                }
            }
        }
	}
}
