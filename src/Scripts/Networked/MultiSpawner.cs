/*
 * Runs a wave-based enemy spawner and its on-screen display for a networked match. Start schedules
 * Spawn every second and Check every four seconds, and each forwards to a command, so spawning,
 * wave counting and the loss test happen on the server while the synced fields carry the results
 * to clients. A wave ends once its whole quota has been spawned and no object tagged "Enemy"
 * remains. ChangeWaves then waits five seconds and raises both the wave and its quota.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class MultiSpawner : NetworkBehaviour
{
    #region Variables
    public GameObject[] normalEnemies;
    public GameObject[] specialEnemies;
    public GameObject spawnEffect;
    public Transform[] enemySpawnPoints;
    /// <summary>
    /// Zero-based wave counter; CmdSpawnEnemies also uses it to raise the chance of special
    /// enemies.
    /// </summary>
    [SyncVar]
    public int wave;
    [SyncVar]
    public int enemiesInWave = 5;
    [SyncVar]
    public int maxEnemiesAtOnce = 12;
    [SyncVar]
    public int enemiesSpawned;
    public float timeBetweenWaves = 10;
    [SyncVar]
    public bool waveComplete = false;
    [SyncVar]
    public bool failed;
    [SyncVar]
    private float time;
    [SyncVar]
    public int kills = 0;
    [SyncVar]
    public int deaths = 0;
    public GUISkin skin;
    #endregion

    #region Base Functions
    void Start()
    {
        // Both timers fire at once, so spawning and the loss check begin right at start.
        InvokeRepeating("Spawn", 0, 1);
        InvokeRepeating("Check", 0, 4);
    }
    void Check()
    {
        CmdCheckLoss();
    }
    void Spawn()
    {
        CmdSpawnEnemies();
    }

    [Command]
    void CmdSpawnEnemies()
    {
        // While the next wave is pending nothing spawns, and the completion branch below cannot
        // start a second ChangeWaves.
        if (waveComplete) { return; }

        if (enemiesSpawned < enemiesInWave)
        {
            // Caps how many enemies are alive at the same time; a tick that finds the cap reached
            // does nothing and the next tick tries again.
            if (GameObject.FindGameObjectsWithTag("Enemy").Length < maxEnemiesAtOnce)
            {
                // A special enemy spawns when Random.value plus wave/100 reaches 0.95, which gives
                // about 5% at wave 0 and about 15% at wave 10, and every spawn is special from
                // wave 95 on.
                float calculate = wave / 100f;
                calculate = Mathf.Clamp(calculate, 0, 45);
                int spawnPoint = Random.Range(0, enemySpawnPoints.Length);
                GameObject enemyToSpawn = null;
                if (Random.value + calculate < 0.95f)
                {
                    enemyToSpawn = Instantiate(normalEnemies[Random.Range(0, normalEnemies.Length)],
                        enemySpawnPoints[spawnPoint].position, enemySpawnPoints[spawnPoint].rotation);
                }
                else
                {
                    enemyToSpawn = Instantiate(specialEnemies[Random.Range(0, specialEnemies.Length)],
                        enemySpawnPoints[spawnPoint].position, enemySpawnPoints[spawnPoint].rotation);
                }

                CmdAddSpawned();
                NetworkServer.Spawn(enemyToSpawn);
                GameObject newSpawnEffect = Instantiate(spawnEffect, enemySpawnPoints[spawnPoint].position, enemySpawnPoints[spawnPoint].rotation);
                NetworkServer.Spawn(newSpawnEffect);
            }
        }
        else if (enemiesSpawned >= enemiesInWave && GameObject.FindGameObjectsWithTag("Enemy").Length == 0 && !waveComplete)
        {
            // Setting waveComplete first stops later ticks from entering this branch again during
            // the pause.
            waveComplete = true;
            enemiesSpawned = 0;
            StartCoroutine(ChangeWaves());
        }
    }

    [Command]
    void CmdAddSpawned()
    {
        enemiesSpawned = enemiesSpawned + 1;
        // The clamp keeps the count at or below the quota, so "Enemies left" never includes a
        // negative remainder.
        enemiesSpawned = Mathf.Clamp(enemiesSpawned, 0, enemiesInWave);
    }

    [Command]
    void CmdIncreaseWave()
    {
        wave = wave + 1;
        // Adds five times the new wave number to the old quota: from 5 it goes to 10 at wave 1, 20
        // at wave 2 and 35 at wave 3.
        enemiesInWave = enemiesInWave + (wave * 5);
        waveComplete = false;
    }
    void OnGUI()
    {
        GUI.skin = skin;
        skin.label.fontSize = Screen.height / 25;

        if (!waveComplete)
        {
            // Enemies left is the number still to spawn plus the "Enemy"-tagged objects currently
            // in the scene.
            GUI.Label(new Rect(Screen.width / 2 - Screen.width / 5 / 2, Screen.height / 8, Screen.width / 5, Screen.height / 10),
                "Wave: " + wave + "\nEnemies left: " + ((enemiesInWave - enemiesSpawned) + GameObject.FindGameObjectsWithTag("Enemy").Length));
        }
        else
        {
            GUI.Label(new Rect(Screen.width / 2 - Screen.width / 5 / 2, Screen.height / 8, Screen.width / 5, Screen.height / 10),
                "Wave Complete!");
        }

        // Nothing here clears failed, so the summary overlay stays until Quit is pressed.
        if (failed)
        {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");
            skin.label.fontSize = Screen.height / 15;
            // Each summary row is a quarter of the screen wide with its height derived from that
            // width. Rows stack 1.2 row heights apart, and each value sits 1.2 box widths to the
            // right of its label.
            GUI.Box(new Rect(Screen.width / 3.5f, (Screen.height / 4.5f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Time");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, (Screen.height / 4.5f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + time);
            GUI.Box(new Rect(Screen.width / 3.5f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Kills");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + kills);
            GUI.Box(new Rect(Screen.width / 3.5f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f * 2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Deaths");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f * 2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + deaths);
            if (GUI.Button(new Rect(Screen.width / 2 - Screen.width / 10, Screen.height / 1.5f, Screen.width / 5, (Screen.width / 5) / 2.075f), "", "Quit"))
            {
                // Sets the offline scene to the main menu before shutting the network down, then
                // removes the server script and starts the fade to the menu.
                FindObjectOfType<NewServerScript>().offlineScene = "Main Menu";
                NetworkManager.Shutdown();
                DestroyImmediate(FindObjectOfType<NewServerScript>());
                Destroy(FindObjectOfType<NewServerScript>());
                FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
            }
        }
    }

    IEnumerator ChangeWaves()
    {
        enemiesSpawned = 0;
        yield return new WaitForSeconds(5);
        CmdIncreaseWave();
        enemiesSpawned = 0;
        waveComplete = false;
    }
    #endregion

    #region Custom Functions
    [Command]
    public void CmdIncreaseKills()
    {
        kills = kills + 1;
    }
    [Command]
    public void CmdIncreaseDeaths()
    {
        deaths = deaths + 1;
    }
    [Command]
    public void CmdCheckLoss()
    {
        PlayerCharacterController[] characters = FindObjectsOfType<PlayerCharacterController>();
        // Starts as a loss and is cleared by the first living controller, so a scene with no
        // PlayerCharacterController at all also counts as a loss.
        bool tempFailed = true;
        for(int i = 0; i < characters.Length; i ++)
        {
            if (!characters[i].dead)
            {
                tempFailed = false;
                break;
            }
        }
        if(tempFailed)
        {
            // Check keeps running every four seconds, so while all players stay dead this time is
            // overwritten with a later value on each check.
            time = Time.timeSinceLevelLoad;
            failed = true;
        }
    }


    #endregion
}
