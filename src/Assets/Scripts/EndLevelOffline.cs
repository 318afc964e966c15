/*
 * Single-player end of a level. When the offline player touches this trigger, it marks the level
 * beaten, records kills and elapsed time, and starts loading the next mission or the menu through
 * FadeGUI. OnGUI then draws a results screen and grade from these plain fields, and AddDeath
 * increments deaths directly.
 */
using UnityEngine;
using UnityEngine.Networking;

public class EndLevelOffline : MonoBehaviour {

    public bool beatenLevel = false;

    public float time;

    public int kills;
    public int deaths;
    public int numberOfEnemies;
    public int nextLevel = 0;

    public GUISkin skin;

    Color startCol;

    // Use this for initialization
    void Start()
    {
        numberOfEnemies = FindObjectsOfType<EnemyOffline>().Length;
        startCol = GUI.color;
        if (FindObjectOfType<NewServerScript>())
        {
            // When a NewServerScript object exists, this component removes its own GameObject, so
            // the offline trigger and results screen never run in a networked scene.
            Destroy(gameObject);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerCharacterControllerOffline>())
        {
            CmdSetWin();
        }
    }

    void CmdSetWin()
    {
        // beatenLevel doubles as a once-only guard, so later trigger entries neither reload nor
        // overwrite the recorded kills and time. Loading starts before the stats are recorded, but
        // both are set within this same call.
        if (!beatenLevel)
        {
            beatenLevel = true;
            LoadNextLevel();
            kills = numberOfEnemies - FindObjectsOfType<EnemyOffline>().Length;
            time = Time.timeSinceLevelLoad;
        }
    }

    public void AddDeath()
    {
        CmdAddDeath();
    }

    public void CmdAddDeath()
    {
        deaths += 1;
    }

    void OnGUI()
    {

        GUI.skin = skin;

        if (!beatenLevel)
        {
            return;
        }
        skin.label.fontSize = Screen.height / 15;

        GUI.color = startCol;

        GUI.Box(new Rect(0, 0, Screen.width, Screen.height), System.String.Empty);

        // Every position and size scales with the screen, so the panel keeps its proportions at
        // any resolution. The 8.274, 4.737 and 3.094 divisors set each box's height from its
        // width.
        GUI.Box(new Rect(Screen.width / 6, Screen.height / 10, (Screen.width / 1.5f), (Screen.width / 1.5f) / 8.274f), System.String.Empty, "Title");

        skin.label.fontSize = Screen.height / 15;
        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Time");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + time);

        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Kills");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + kills);

        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f * 2, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Deaths");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f * 2, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + deaths);


        string grade = "A";
        // Fixed at 3, so each band shrinks by 3 enemies. With 12 enemies, a net of 8 is under 9
        // but not under 6, giving C.
        int single = 3;

        if (kills - deaths < 2)
        {
            grade = ("B");
        }
        if (kills - deaths < numberOfEnemies - single)
        {
            grade = ("C");
        }
        if (kills - deaths < numberOfEnemies - single * 2)
        {
            grade = ("D");
        }
        if (kills - deaths < numberOfEnemies - single * 3)
        {
            grade = ("E");
        }
        if (kills - deaths < numberOfEnemies - single * 4)
        {
            grade = ("F");
        }

        GUI.Box(new Rect(Screen.width / 3.75f, Screen.height / 1.4f, Screen.width / 4, (Screen.width / 4) / 3.094f), System.String.Empty, "Grade");
        skin.label.fontSize = Screen.height / 6;
        GUI.color = Color.red;
        GUI.Label(new Rect(Screen.width / 3.75f + Screen.width / 4 * 1.2f, Screen.height / 1.4f, Screen.width / 4, (Screen.width / 4) / 3.094f), grade);

    }

    void LoadNextLevel()
    {
        // A nextLevel of 10 sends the player to Main Menu. Any other value first saves the
        // unlocked-missions array under LevelsComplete, then loads the scene named by appending
        // the number, so nextLevel 3 loads Mission 3.
        if (nextLevel != 10)
        {
            PlayerPrefsX.SetBoolArray("LevelsComplete", MainMenu.missionsUnlocked);
            FindObjectOfType<FadeGUI>().StartLoading("Mission " + nextLevel);
        }
        else
        {
            FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
        }
    }
}
