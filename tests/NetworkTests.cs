/*
 * Covers hosting, joining, the lobby and the networked survival spawner. Each test makes its own
 * second player or second device, either by instantiating the player prefab or by adding another
 * NetworkManager. Matches are listed and created through the manager's matchMaker, so the tests
 * can read back match names and sizes. The last test runs the same checks on the offline and the
 * online spawner, switching NetworkServer.active between the two passes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Xunit;

public class NetworkTests : Play
{
    [Fact]
    public void HostNamesAndStartsTheMatchThenChatsShootsEndsTheMissionAndQuits()
    {
        Click("America");
        Click("Play");
        Click("Host");
        // A two-letter name is refused: the name prompt stays on screen and nothing is stored. The
        // longer name is accepted.
        EnterName("Al");
        Assert.True(Drawn("EnterName"));
        Assert.False(PlayerPrefs.HasKey("PlayerName"));
        EnterName("Alice");
        Click("Campaign");
        Assert.True(Drawn("Host Menu"));
        Assert.True(Drawn("4on"));
        // The server name is typed with 16 letters, but the listed match name keeps only its first
        // 10, followed by the mode and a last field. Choosing 2 players sets maxSize to 2.
        Type("MyVeryLongServer");
        Click("2");
        Assert.True(Drawn("2on"));
        Click("SelectDD");
        Click("Mission 2");
        Click("Start");
        Wait(1);
        Assert.Equal("Mission 2", Scene);
        Assert.True(NetworkServer.active);
        Assert.True(Find<PlayerCharacterController>().isLocalPlayer);
        List<MatchInfoSnapshot> listed = null;
        Find<NewServerScript>().matchMaker.ListMatches(0, 10, string.Empty, true, 0, 0, (ok, info, list) => listed = list);
        Assert.Equal("MyVeryLong/Campaign/0", listed[0].name);
        Assert.Equal(2, listed[0].maxSize);

        Click("QuickChat");
        Click("Hello");
        Wait(0.3f);
        Assert.True(Drawn("Alice: Hello"));
        // A second player is added at (2, 0, 0), and the chat line is still drawn after it joins.
        PlayerCharacterController other = Object.Instantiate(Find<NewServerScript>().playerPrefab, new Vector3(2, 0, 0), Quaternion.Euler(0, -11.31f, 0)).GetComponent<PlayerCharacterController>();
        Frames();
        Assert.True(Drawn("Alice: Hello"));
        other.currentWeaponActive = "M1 Garand";
        other.currentGun = other.possibleWeapons[0].GetComponent<Gun>();
        other.CmdReload();
        // The second player's four shots kill Enemy 1 without giving the local player any
        // experience; the local player's own kills afterwards bring 10.
        for (int i = 0; i < 4; i++) other.BoomBoom();
        Assert.True(Host.Find("Enemy 1").GetComponent<Enemy>().dead);
        Assert.Equal(0, PlayerPrefs.GetFloat("EXP"));
        Click("Fire");
        Wait(4);
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Assert.Equal(10, PlayerPrefs.GetFloat("EXP"));
        Click("Fire");
        Walk(10);
        Assert.True(Drawn("Grade"));
        // All three kills count toward the result, whoever made them. The next mission loads 5 s
        // later with the local player still local, and quitting shuts the server down.
        Assert.Equal(3, Find<EndLevel>().kills);
        Wait(5);
        Assert.Equal("Mission 3", Scene);
        Assert.True(Find<PlayerCharacterController>().isLocalPlayer);
        Click("Pause");
        Click("Quit");
        Wait(3);
        Assert.Equal("Main Menu", Scene);
        Assert.False(NetworkServer.active);
    }

    [Fact]
    public void JoinListsTheMatchesAndJoinsTheChosenOne()
    {
        Click("America");
        Click("Play");
        Click("Join");
        EnterName("Bob");
        Assert.True(Drawn("MP Title"));
        Assert.True(Drawn("No matches found"));
        Click("Back");
        Assert.True(Drawn("Join"));
        Click("Join");

        // A second manager plays another device that creates a 4-player match with Mission 3 as
        // its online scene. After 5 s the join list shows the match name, 1/4 players, the mode
        // and the last field, and clicking the entry joins Mission 3 as a client only.
        NetworkManager otherDevice = new GameObject("Other device").AddComponent<NetworkManager>();
        otherDevice.onlineScene = "Mission 3";
        otherDevice.SetMatchHost("mm.unet.unity3d.com", 443, true);
        otherDevice.matchMaker.CreateMatch("Carol/Campaign/0", 4, true, string.Empty, string.Empty, string.Empty, 0, 0, (ok, info, match) => { });
        Wait(5);
        foreach (string text in new[] { "Carol", "1/4", "Campaign", "0" }) Assert.True(Drawn(text), text);
        Click("Box BG");
        Wait(1);
        Assert.Equal("Mission 3", Scene);
        Assert.True(NetworkClient.active);
        Assert.False(NetworkServer.active);
        Assert.True(Find<PlayerCharacterController>().isLocalPlayer);
    }

    [Fact]
    public void LobbyReadiesAndUnreadiesAndForceStartLoadsThePlayScene()
    {
        Host.Load("Lobby");
        Frames();
        // The lobby row shows Guest at level 1.
        Assert.True(Drawn("Guest\tLVL: 1"));
        LobbyTestPlayer[] players = Object.FindObjectsOfType<LobbyTestPlayer>();
        // The local tick box toggles readiness on and off. Clicking the second row's box leaves
        // the other player unready, and Start stays off.
        Click("Tick Box");
        Assert.True(players[0].readyToBegin);
        Assert.True(Drawn("Tick Box On"));
        Click("Tick Box On");
        Assert.False(players[0].readyToBegin);
        Click("Tick Box#2");
        Assert.False(players[1].readyToBegin);
        Assert.True(Drawn("Start Off"));

        // Once the other player is ready and the local one ticks again, everyone is ready and
        // Start appears; Force Start then loads Mission 1.
        players[1].SendReadyToBeginMessage();
        Click("Tick Box");
        Assert.True(Find<MyServerScript>().allReady);
        Assert.True(Host.OnScreen("Start"));
        Click("Force Start");
        Wait(1);
        Assert.Equal("Mission 1", Scene);
        Assert.True(Find<PlayerCharacterController>().isLocalPlayer);
    }

    [Fact]
    public void SpawnersKeepAtMostTwelveCompleteAndGrowWavesAndCheckTheLoss()
    {
        GameObject networkedPlayer = Scenes.Player(true);
        foreach (bool online in new[] { false, true })
        {
            NetworkServer.active = online;
            Host.Load("Survival");
            // Using dynamic lets one loop body drive both spawner types, which share these member
            // names.
            dynamic spawner = online ? (object)Find<MultiSpawner>() : Find<MultiSpawnerOffline>();
            // With 13 enemies in the wave, at most 12 are alive at once. Clearing them twice, with
            // 1.5 s for the 13th to appear, completes the wave, and 5 s later wave 1 holds 18.
            spawner.enemiesInWave = 13;
            Wait(14);
            Assert.Equal(12, GameObject.FindGameObjectsWithTag("Enemy").Length);
            for (int wave = 0; wave < 2; wave++)
            {
                foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy")) Object.Destroy(enemy);
                Wait(1.5f);
            }
            Assert.True(spawner.waveComplete);
            Wait(5);
            Assert.Equal(1, spawner.wave);
            Assert.Equal(18, spawner.enemiesInWave);
            Assert.False(spawner.waveComplete);

            // While the second player is alive, CmdCheckLoss does not fail; once that player is
            // marked dead, the check fails.
            PlayerCharacterController other = Object.Instantiate(networkedPlayer, Vector3.zero, Quaternion.identity).GetComponent<PlayerCharacterController>();
            spawner.failed = false;
            spawner.CmdCheckLoss();
            Assert.False(spawner.failed);
            other.dead = true;
            spawner.CmdCheckLoss();
            Assert.True(spawner.failed);

            foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy")) Object.Destroy(enemy);
            // From wave 95 on, every enemy spawned is an officer.
            spawner.wave = 95;
            Wait(2);
            Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Enemy"));
            Assert.All(GameObject.FindGameObjectsWithTag("Enemy"), e => Assert.Equal("Officer(Clone)", e.name));
        }
    }
}
