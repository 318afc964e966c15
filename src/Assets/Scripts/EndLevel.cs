/*
 * Ends a networked level. When a player touches this trigger, the server marks the level beaten
 * and records kills and elapsed time in synced fields. After a short wait and a fade, it moves the
 * session to the next scene, or shuts networking down and returns to the menu. Once the level is
 * beaten, OnGUI reads the synced fields to draw a results screen with a letter grade. AddDeath
 * feeds the deaths count through a server command.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class EndLevel : NetworkBehaviour {

    [SyncVar]
    public bool beatenLevel = false;
    
    [SyncVar]
    public float time;
    
    [SyncVar]
    public int kills;
    [SyncVar]
    public int deaths;
    
    [SyncVar]
    public int numberOfEnemies;

    [SyncVar]
    public int players;

    public string nextLevel;

    public GUISkin skin;

    bool loading = false;

    Color startCol;

	// Use this for initialization
	void Start () {
        // Counted once at start; kills are later derived as this count minus the enemies still
        // present, so kills means enemies removed since Start.
        numberOfEnemies = FindObjectsOfType<Enemy>().Length;
        players = FindObjectsOfType<PlayerCharacterController>().Length;
        startCol = GUI.color;
	}
	
    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<PlayerCharacterController>())
        {
            CmdSetWin();
        }
    }

    [Command]
    void CmdSetWin()
    {
        beatenLevel = true;
        // beatenLevel is set on every call, but the loading flag lets only the first call record
        // stats and start the coroutine, so repeated trigger entries do not restart the scene
        // change.
        if (!loading)
        {
            kills = numberOfEnemies - FindObjectsOfType<Enemy>().Length;
            time = Time.timeSinceLevelLoad;
            loading = true;
            StartCoroutine(LoadNextLevel());
        }
    }

    public void AddDeath()
    {
        CmdAddDeath();
    }

    [Command]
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

        // The row height is (width/4)/4.737 and rows are spaced 1.2 heights apart. At 1920 wide, a
        // row is about 101 px tall, the next row starts about 122 px lower, and value labels sit
        // at width/3.5 + width/4*1.2, about 1125 px from the left.
        GUI.Box(new Rect(Screen.width / 6, Screen.height / 10, (Screen.width / 1.5f), (Screen.width / 1.5f) / 8.274f), System.String.Empty, "Title");

        skin.label.fontSize = Screen.height / 15;
        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Time");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + time);

        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Kills");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + kills);

        GUI.Box(new Rect(Screen.width / 3.5f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f * 2, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty, "Deaths");
        GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, Screen.height / 3 + (Screen.width / 4) / 4.737f * 1.2f * 2, Screen.width / 4, (Screen.width / 4) / 4.737f), System.String.Empty + deaths);


        // The checks run from easiest to hardest, and each later match overwrites the grade, so
        // the lowest band that net kills fall under wins. With one player, single is 3. For 20
        // enemies, 15 kills and 2 deaths, the net is 13: that is under 17 and 14 but not under 11,
        // giving D.
        string grade = "A";
        int single = 2;
        single += players;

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

        GUI.Box(new Rect(Screen.width / 3.75f, Screen.height/1.4f, Screen.width / 4, (Screen.width / 4) / 3.094f), System.String.Empty, "Grade");
        skin.label.fontSize = Screen.height / 6;
        GUI.color = Color.red;
        GUI.Label (new Rect(Screen.width / 3.75f + Screen.width / 4 * 1.2f, Screen.height / 1.4f, Screen.width / 4, (Screen.width / 4) / 3.094f), grade);
        
    }

    IEnumerator LoadNextLevel()
    {
        
        // Three seconds leave the results screen up before the one-second fade, and the scene
        // change runs only after both waits.
        yield return new WaitForSeconds(3);
        StartCoroutine(Fade.FadeScreen(1.0f, 1.0f));
        yield return new WaitForSeconds(1);
        // Any scene not named Mission 5 moves the whole session on through the server's scene
        // change, using the onlineScene read back from the NetworkManager found. Mission 5 instead
        // tears networking down and loads the menu locally.
        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Mission 5") {
            FindObjectOfType<NewServerScript>().onlineScene = nextLevel;
            FindObjectOfType<NetworkManager>().ServerChangeScene(FindObjectOfType<NetworkManager>().onlineScene);
        }
        else
        {
            FindObjectOfType<NewServerScript>().offlineScene = "Main Menu";
            NetworkManager.Shutdown();
            DestroyImmediate (FindObjectOfType<NewServerScript> ());
            Destroy (FindObjectOfType<NewServerScript> ());

			FindObjectOfType<FadeGUI> ().StartLoading("Main Menu");

        }
    }

}
