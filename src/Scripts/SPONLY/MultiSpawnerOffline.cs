/*
 * Runs the same wave spawner and display for single-player play, with plain fields and direct
 * calls in place of synced fields and commands. Start removes the whole GameObject when a
 * NewServerScript exists and otherwise schedules only Spawn, once per second. Unlike the networked
 * spawner it schedules no loss check, so failed turns true only when CmdCheckLoss is called.
 * Enemies and effects are instantiated locally, and Quit only starts loading the main menu.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

public class MultiSpawnerOffline : MonoBehaviour
{
    #region Variables
    public GameObject[] normalEnemies;
    public GameObject[] specialEnemies;
    public GameObject spawnEffect;
    public Transform[] enemySpawnPoints;
    public int wave;
    public int enemiesInWave = 5;
    public int maxEnemiesAtOnce = 12;
    public int enemiesSpawned;
    public float timeBetweenWaves = 10;
    public bool waveComplete = false;
    public bool failed;
    public int kills = 0;
    public int deaths = 0;
    private float time;
    public GUISkin skin;
    #endregion

    #region Base Functions
    void Start()
    {
        // A NewServerScript in the scene marks a networked session, where MultiSpawner spawns
        // instead of this component.
        if(FindObjectOfType<NewServerScript>())
        {
            Destroy(gameObject);
        }
        InvokeRepeating("Spawn", 0, 1);
    }
    void Spawn()
    {
        CmdSpawnEnemies();
    }

    void CmdSpawnEnemies()
    {
        // Blocks spawning during the pause between waves and keeps the completion branch from
        // running twice.
        if (waveComplete) { return; }

        if (enemiesSpawned < enemiesInWave)
        {
            if (GameObject.FindGameObjectsWithTag("Enemy").Length < maxEnemiesAtOnce)
            {
                // Raises the odds of a special enemy by one percentage point per wave: at wave 20
                // a special spawns when Random.value is at least 0.75, which is about 25%.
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

                // Counts the enemy toward the quota in the same tick it is created, so the cap on
                // the next tick sees it.
                CmdAddSpawned();
                Instantiate(spawnEffect, enemySpawnPoints[spawnPoint].position, enemySpawnPoints[spawnPoint].rotation);
            }
        }
        else if (enemiesSpawned >= enemiesInWave && GameObject.FindGameObjectsWithTag("Enemy").Length == 0 && !waveComplete)
        {
            // Resets the count and hands the next wave to ChangeWaves, which waits five seconds.
            waveComplete = true;
            enemiesSpawned = 0;
            StartCoroutine(ChangeWaves());
        }
    }

    void CmdAddSpawned()
    {
        enemiesSpawned = enemiesSpawned + 1;
        // The clamp keeps enemiesSpawned from passing the quota, which keeps the spawn branch and
        // the completion test consistent.
        enemiesSpawned = Mathf.Clamp(enemiesSpawned, 0, enemiesInWave);
    }

    void CmdIncreaseWave()
    {
        wave = wave + 1;
        // The quota grows by five times the new wave number: 5, 10, 20, 35, 55 for waves 0 through
        // 4.
        enemiesInWave = enemiesInWave + (wave * 5);
        waveComplete = false;
    }
    void OnGUI()
    {
        GUI.skin = skin;
        skin.label.fontSize = Screen.height / 25;

        if (!waveComplete)
        {
            // The remaining count adds the enemies not yet spawned to the tagged ones still in the
            // scene.
            GUI.Label(new Rect(Screen.width / 2 - Screen.width / 5 / 2, Screen.height / 8, Screen.width / 5, Screen.height / 10),
                "Wave: " + wave + "\nEnemies left: " + ((enemiesInWave - enemiesSpawned) + GameObject.FindGameObjectsWithTag("Enemy").Length));
        }
        else
        {
            GUI.Label(new Rect(Screen.width / 2 - Screen.width / 5 / 2, Screen.height / 8, Screen.width / 5, Screen.height / 10),
                "Wave Complete!");
        }

        if (failed)
        {
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), "");
            skin.label.fontSize = Screen.height / 15;
            GUI.Box(new Rect(Screen.width / 3.5f, (Screen.height / 4.5f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Time");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, (Screen.height / 4.5f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + time);
            GUI.Box(new Rect(Screen.width / 3.5f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Kills");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + kills);
            GUI.Box(new Rect(Screen.width / 3.5f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f * 2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "", "Deaths");
            GUI.Label(new Rect(Screen.width / 3.5f + Screen.width / 4 * 1.2f, ((Screen.height / 4.5f) + (Screen.width / 4) / 4.737f * 1.2f * 2f), Screen.width / 4, (Screen.width / 4) / 4.737f), "" + deaths);
            if (GUI.Button(new Rect(Screen.width / 2 - Screen.width / 10, Screen.height / 1.5f, Screen.width / 5, (Screen.width / 5) / 2.075f), "", "Quit"))
            {
                // With no network session to end, quitting only starts the fade to the main menu.
                FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
            }
        }
    }

    /// <summary>
    /// Clears the count before and after the wait, then raises the wave and lets spawning resume.
    /// </summary>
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
    /// <summary>
    /// Counts stay local to this component and are shown only on the failure summary.
    /// </summary>
    public void CmdIncreaseKills()
    {
        kills = kills + 1;
    }
    public void CmdIncreaseDeaths()
    {
        deaths = deaths + 1;
    }
    public void CmdCheckLoss()
    {
        PlayerCharacterController[] characters = FindObjectsOfType<PlayerCharacterController>();
        // The flag stays true unless some controller is not dead, so an empty scene counts as a
        // loss.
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
            // Records the time since the level loaded and shows the summary overlay through OnGUI.
            time = Time.timeSinceLevelLoad;
            failed = true;
        }
    }


    #endregion
}
