/*
 * Plays the offline campaign and survival scenes through the touch controls, checking combat,
 * movement, damage, experience, grades and the flow from one mission to the next. Most tests begin
 * with StartMission, which leaves a mission loaded and running for 4 seconds. Walk drags on the
 * left half of the screen, Key sends keys one frame apart, and Player looks up the current offline
 * player on every use. Each Space press costs the player 4 health and each E press gives 25
 * experience, and several tests count presses on that basis.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

public class MissionTests : Play
{
    static PlayerCharacterControllerOffline Player { get { return Find<PlayerCharacterControllerOffline>(); } }

    [Fact]
    public void OfflineMissionShootsEnemiesDownReloadsSwitchesWalksTurnsAndPauses()
    {
        StartMission(1);
        foreach (string name in new[] { "Pause", "Health Bar Fill", "Crosshair", "Fire", "M1 Garand", "Guide" }) Assert.True(Drawn(name), name);

        // Fire stays on from here until the next Fire click. After 4 s every offline enemy is dead
        // and 15 experience has been earned.
        Click("Fire");
        Wait(4);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<EnemyOffline>());
        Assert.Equal(15, PlayerPrefs.GetFloat("EXP"));
        Gun gun = Player.currentGun;
        // Steps frames until the magazine runs dry, with a cap of 300 frames. After the 1.6 s
        // reload, fire is still held, so one round may already be spent.
        for (int i = 0; i < 300 && gun.currentAmmoInMag > 0; i++) Host.Step();
        Assert.Equal(0, gun.currentAmmoInMag);
        Wait(1.6f);
        Assert.True(gun.currentAmmoInMag >= gun.ammoPerMag - 1);
        Click("Fire");

        Click("M1 Garand");
        Click("Thompson");
        Assert.Equal("Thompson", Player.weaponAnim.name);
        Assert.True(Drawn("Thompson"));

        // One second of walking moves the player about 4 units forward. A 100-pixel drag on the
        // right half at the default sensitivity of 240 turns the player about 18 to 19.5 degrees.
        Walk(1);
        Assert.InRange(Player.transform.position.z, 3.5f, 4.5f);
        Host.Touch(900, 300, TouchPhase.Began, 1);
        Host.Step();
        Host.Touch(1000, 300, TouchPhase.Moved, 1);
        Frames();
        Assert.InRange(Player.transform.eulerAngles.y, 18, 19.5f);

        // The pause slider writes the static aimSensitivity, which Play resets to 240 before each
        // test.
        Click("Pause");
        Host.Slide(400);
        Frames();
        Assert.Equal(400, PlayerCharacterControllerOffline.aimSensitivity);
        Click("Continue");
        Assert.True(Drawn("Fire"));
        Click("Pause");
        Click("Quit");
        Wait(3);
        Assert.Equal("Main Menu", Scene);
    }

    [Fact]
    public void FlamethrowerBurnsTheEnemyAheadAndHostedRocketsExplodeAtTheAim()
    {
        // The loadout indices are set directly, skipping the armory, before the mission starts.
        Loadout.primSecSid = new[] { 9, 10, 0 };
        StartMission(1);
        Walk(1);
        Click("Fire");
        Assert.True(Player.flameEffect.isPlaying);
        // After 1 s of flame the first enemy is hurt but still alive. After 10 s it is gone, the
        // second enemy remains, and the player is unhurt.
        Wait(1);
        Assert.InRange(Host.Find("Enemy 1").GetComponent<EnemyOffline>().health, 50, 99);
        Wait(9);
        Assert.Null(Host.Find("Enemy 1"));
        Assert.NotNull(Host.Find("Enemy 2"));
        Assert.Equal(100, Player.health);
        Click("Fire");
        Assert.False(Player.flameEffect.isPlaying);

        // The second part hosts the same mission with a networked player and fires a rocket. It
        // explodes at z 9.5 and takes 40 of Enemy 1's 100 health.
        NetworkServer.active = true;
        NetworkManager manager = new GameObject("Manager").AddComponent<NetworkManager>();
        manager.playerPrefab = Scenes.Player(true);
        manager.ServerChangeScene("Mission 1");
        Wait(0.5f);
        Click("Flame");
        Click("AT");
        Click("Fire");
        Wait(2.5f);
        Assert.Equal(9.5f, Host.Find("Explosion(Clone)").transform.position.z, 2);
        Assert.Equal(60, Host.Find("Enemy 1").GetComponent<Enemy>().health);
    }

    [Fact]
    public void GuideWalksToTheEndOnceInTenSecondsAndNeverInSurvival()
    {
        StartMission(1);
        // A second click while a guide is walking spawns nothing. The guide is between z 15 and 30
        // after 6 s, a click after 10.5 s adds a second guide, and all guides are gone 20 s later.
        // In Survival no guide ever spawns.
        Click("Guide");
        Click("Guide");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<Guide>());
        Wait(6);
        Assert.InRange(Host.Find("Guide(Clone)").transform.position.z, 15, 30);
        Wait(4.5f);
        Click("Guide");
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<Guide>().Length);
        Wait(20);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Guide>());

        Host.Load("Survival");
        Frames();
        Click("Guide");
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<Guide>());
    }

    [Fact]
    public void DamageShowsTheInjuryAndDeathRespawnsAtTheStartWithFullHealthAndMagazine()
    {
        StartMission(1);
        Walk(1);
        // One Space press costs 4 health and shows the injury overlay; 24 more presses take the
        // remaining 96 to 0, killing the player.
        Key(KeyCode.Space);
        Assert.Equal(96, Player.health);
        Assert.Contains(Host.controls, c => c.kind == "DrawTexture" && c.text == "Injury");
        Assert.True(Host.controls.Find(c => c.style == "Health Bar Fill").rect.width < Host.controls.Find(c => c.style == "Health Bar BG").rect.width);
        Player.currentGun.currentAmmoInMag = 3;
        Key(KeyCode.Space, 24);
        Assert.True(Player.dead);
        Assert.Equal(1, Find<EndLevelOffline>().deaths);
        // Four seconds later the player is back at z 0 with full health and a full magazine, even
        // though the magazine was set to 3.
        Wait(4);
        Assert.False(Player.dead);
        Assert.Equal(100, Player.health);
        Assert.Equal(0, Player.transform.position.z);
        Assert.Equal(Player.currentGun.ammoPerMag, Player.currentGun.currentAmmoInMag);
    }

    [Fact]
    public void ExperienceRaisesTheLevelAtLevelTimesHundred()
    {
        StartMission(1);
        // Three E presses give 3 × 25 = 75 experience, below the 1 × 100 that level 1 needs. The
        // fourth press reaches 100, which raises the level to 2 and resets experience to 0.
        Key(KeyCode.E, 3);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        Assert.Equal(75, PlayerPrefs.GetFloat("EXP"));
        Key(KeyCode.E);
        Assert.Equal(2, PlayerPrefs.GetInt("Level"));
        Assert.Equal(0, PlayerPrefs.GetFloat("EXP"));
        Wait(0.5f);
        Assert.True(Drawn("Promoted"));
        Click("Pause");
        Click("Quit");
        Wait(3);
        Assert.True(Drawn("Rank 2"));
    }

    [Fact]
    public void MissionEndShowsTheResultThenTheNextMissionAndAfterTheFifthTheMenu()
    {
        // Starting at mission 4, ten seconds of walking reaches the end, and the result panel
        // gives a B. Four seconds later mission 5 loads, and ending mission 5 returns to the menu.
        StartMission(4);
        Walk(10);
        foreach (string name in new[] { "Title", "Time", "Kills", "Deaths", "Grade", "B" }) Assert.True(Drawn(name), name);
        Wait(4);
        Assert.Equal("Mission 5", Scene);
        Walk(10);
        Wait(4);
        Assert.Equal("Main Menu", Scene);
    }

    /// <summary>
    /// Sets kills, deaths and the enemy count through set, lets one frame draw the result panel,
    /// and returns the text of the last label drawn, which is the grade.
    /// </summary>
    static string Grade(int kills, int deaths, int enemies, Action<int, int, int> set)
    {
        set(kills, deaths, enemies);
        Host.Step();
        return Host.controls.FindLast(c => c.kind == "Label").text;
    }

    [Fact]
    public void GradesFollowKillsDeathsEnemiesAndPlayers()
    {
        Host.Load("Mission 1");
        EndLevelOffline offline = Find<EndLevelOffline>();
        offline.beatenLevel = true;
        Action<int, int, int> setOffline = (k, d, e) => { offline.kills = k; offline.deaths = d; offline.numberOfEnemies = e; };
        // Worked cases: 3 kills of 3 enemies gives A, 1 of 3 gives B, 4 of 10 gives C, 3 of 10
        // gives D, 10 of 20 gives E, and 5 deaths drop 2 of 20 to F.
        Assert.Equal("A", Grade(3, 0, 3, setOffline));
        Assert.Equal("B", Grade(1, 0, 3, setOffline));
        Assert.Equal("C", Grade(4, 0, 10, setOffline));
        Assert.Equal("D", Grade(3, 0, 10, setOffline));
        Assert.Equal("E", Grade(10, 0, 20, setOffline));
        Assert.Equal("F", Grade(2, 5, 20, setOffline));

        UnityEngine.Object.Destroy(offline.gameObject);
        // The online panel gets a skin and a first frame before its fields are set. With the same
        // 5 kills of 10 enemies, one player gives C and zero players give D.
        EndLevel online = new GameObject("End").AddComponent<EndLevel>();
        online.skin = new GUISkin();
        Host.Step();
        online.beatenLevel = true;
        Action<int, int, int> setOnline = (k, d, e) => { online.kills = k; online.deaths = d; online.numberOfEnemies = e; };
        online.players = 1;
        Assert.Equal("C", Grade(5, 0, 10, setOnline));
        online.players = 0;
        Assert.Equal("D", Grade(5, 0, 10, setOnline));
    }

    [Fact]
    public void OfflineSurvivalWavesGrowAndDeathShowsTheLoss()
    {
        Click("America");
        Click("Play");
        Click("Offline");
        Click("Survival");
        Wait(4);
        Assert.Equal("Survival", Scene);
        // Wave 0 holds 5 enemies, and each spawns at z 12, 16 or 20.
        Assert.True(Drawn("Wave: 0\nEnemies left: 5"));
        Wait(1.5f);
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        Assert.NotEmpty(enemies);
        Assert.All(enemies, e => Assert.Contains(e.transform.position.z, new[] { 12f, 16f, 20f }));
        Click("Fire");
        MultiSpawnerOffline spawner = Find<MultiSpawnerOffline>();
        // Fires until the wave completes, with a cap of 600 frames. The next wave begins 5.1 s
        // later as wave 1 with 10 enemies.
        for (int i = 0; i < 600 && !spawner.waveComplete; i++) Host.Step();
        Frames(1);
        Assert.True(Drawn("Wave Complete!"));
        Assert.Equal(5, spawner.kills);
        Wait(5.1f);
        Assert.Equal(1, spawner.wave);
        Assert.Equal(10, spawner.enemiesInWave);
        Click("Fire");
        // 25 Space presses take the player's 100 health to 0, which ends survival with the loss
        // panel and one recorded death.
        Key(KeyCode.Space, 25);
        Wait(2);
        foreach (string name in new[] { "Time", "Kills", "Deaths", "Quit" }) Assert.True(Drawn(name), name);
        Assert.Equal(1, spawner.deaths);
        Click("Quit");
        Wait(3);
        Assert.Equal("Main Menu", Scene);
    }
}
