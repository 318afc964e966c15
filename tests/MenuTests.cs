/*
 * Drives the main menu the way a player would, clicking controls by name, then reads the log, the
 * stored preferences and the drawn controls to check each menu path. Every test picks a region
 * first. The chosen region is kept in a static field, so reloading "Main Menu" later in a test
 * goes straight to the menu. Purchases and ads go through the store and ad services, which write
 * their answers to the log, so the tests count log lines. The store pays only after
 * Store.paysForTests is set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityStandardAssets.ImageEffects;
using Xunit;

public class MenuTests : Play
{
    [Fact]
    public void RegionIsChosenBeforeTheMainMenu()
    {
        Assert.False(Drawn("Play"));
        Click("Europe");
        // The region button sets the ping address that the menu stores, and only after that are
        // the main menu's buttons, title and rank bar drawn.
        Assert.Equal("203.0.113.20", MainMenu.regionPing);
        foreach (string name in new[] { "Play", "Options", "Quit", "Shop", "Title", "Rank 1", "RankFill" }) Assert.True(Drawn(name), name);
    }

    [Fact]
    public void MenuLinksOpenTheirAddressesSupportShowsAnAdAndQuitQuits()
    {
        Click("America");
        foreach (string link in new[] { "Merch", "Face", "MOV1", "MOV2", "MOV3", "MOV4" }) Click(link);
        // All six links open web addresses. Once the package is listed as installed, the Face link
        // opens the app's own page address instead.
        Assert.Equal(6, Host.log.Count(l => l.StartsWith("open URL: https://")));
        Assert.Contains("open URL: https://www.facebook.com/MedalOfValorGame/", Host.log);
        Host.installedPackages.Add("com.facebook.katana");
        Click("Face");
        Assert.Contains("open URL: fb://page/1813298958929321", Host.log);
        // Support plays the rewarded ad, and the ad service reports it finished, yet no unlock is
        // logged.
        Click("Support");
        Assert.Contains("ad shown: rewardedVideo, watched to the end", Host.log);
        Assert.DoesNotContain(Host.log, l => l.StartsWith("log: Unlock"));
        Click("Quit");
        Assert.Contains("application quit", Host.log);
    }

    [Fact]
    public void OptionsStoreDetailTexturesAndAmbientOcclusion()
    {
        Click("America");
        Click("Options");
        Assert.True(Drawn("HighOn"));
        // Low hides both the medium-detail bushes and the high-detail grass; Med brings back only
        // the bushes, matching the checks in DetailSetting.
        Click("LowOff");
        Assert.Equal("Low", PlayerPrefs.GetString("Detail"));
        Assert.False(Host.Find("Bushes").activeSelf);
        Assert.False(Host.Find("Grass").activeSelf);
        Click("MedOff");
        Assert.True(Host.Find("Bushes").activeSelf);
        Assert.False(Host.Find("Grass").activeSelf);
        // The second LowOff control belongs to the texture row and is expected to set quality
        // level 2.
        Click("LowOff#2");
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.True(Drawn("LowOn"));
        Click("OnOff");
        // The ambient-occlusion choice is stored as the string "True", the text form that
        // PlayerPrefsX.SetBool writes, and it turns the effect component on at once.
        Assert.Equal("True", PlayerPrefs.GetString("AO"));
        Assert.True(Find<ScreenSpaceAmbientOcclusion>().enabled);
        Click("OffOff");
        Assert.False(Find<ScreenSpaceAmbientOcclusion>().enabled);
        Click("Back");
        Assert.True(Drawn("Play"));

        // Reloading the menu runs DetailSetting again; it reads the stored detail level and keeps
        // the grass hidden.
        Host.Load("Main Menu");
        Frames();
        Assert.False(Host.Find("Grass").activeSelf);
    }

    [Fact]
    public void ArmoryEquipsWeaponsThatThePlayerThenHolds()
    {
        // Two unlocked sidearms are stored beforehand so that the P8 can be equipped.
        PlayerPrefsX.SetBoolArray("SideWeaponsUnlocked", new[] { true, true });
        Click("America");
        Click("Shop");
        Click("Thompson");
        Assert.True(Drawn("Weapon: Thompson"));
        Assert.True(Drawn("The Thompson, issued to the front."));
        Click("Equip");
        Click("Primary");
        Click("M1 Garand");
        Click("Equip");
        Click("Secondary");
        Click("P8");
        Click("Equip");
        // Each slot holds an index into its own weapon list, in the order primary, secondary,
        // sidearm, as the player's list below shows. The same three numbers are saved under
        // PrimSecSide as "1,0,1".
        Assert.Equal(new[] { 1, 0, 1 }, Loadout.primSecSid);
        Assert.Equal(new[] { 1, 0, 1 }, PlayerPrefsX.GetIntArray("PrimSecSide"));
        Click("Back");
        Click("Play");
        Click("Offline");
        Click("Campaign");
        Click("Mission 1");
        // Once the mission has loaded, the player holds the primary weapon, the Thompson.
        Wait(4);
        PlayerCharacterControllerOffline player = Find<PlayerCharacterControllerOffline>();
        Assert.Equal("Thompson", player.weaponAnim.name);
        Assert.Equal(new[] { "Thompson", "M1 Garand", "P8" }, player.primarySecondarySidearm.Select(a => a.name));
    }

    [Fact]
    public void RewardedAdUnlocksTheChosenWeaponAndLevelWeaponsStayLocked()
    {
        Click("America");
        Click("Shop");
        // Two weapons wait for level 10, one waits for level 5, and seven more are locked behind
        // ads.
        Assert.Equal(2, Host.controls.Count(c => c.style == "LockedLevel10"));
        Assert.True(Drawn("LockedLevel5"));
        Assert.Equal(7, Host.controls.Count(c => c.kind == "Button" && c.style == "Locked"));
        // Declining closes the prompt with nothing changed. Accepting on the second locked button
        // unlocks index 3 of the first list but not index 2, and the MP40 then shows.
        Click("Locked");
        Assert.True(Drawn("Watch an ad to unlock this weapon?"));
        Click("No");
        Assert.False(Drawn("Watch an ad to unlock this weapon?"));
        Click("Locked#2");
        Click("Yes");
        bool[] unlocked = Find<Loadout>().weaponLists[0].weaponsUnlocked;
        Assert.True(unlocked[3]);
        Assert.False(unlocked[2]);
        Assert.True(Host.OnScreen("MP40"));
    }

    [Fact]
    public void ArmoryUnlocksFlameAtLevelFiveAndMachineGunAndRocketsAtTen()
    {
        // At level 5 the Flame is offered while both level-10 locks remain. At level 10, after a
        // reload, the MG42 and AT are offered and no level lock is drawn.
        PlayerPrefs.SetInt("Level", 5);
        Click("America");
        Click("Shop");
        Assert.True(Host.OnScreen("Flame"));
        Assert.Equal(2, Host.controls.Count(c => c.style == "LockedLevel10"));
        PlayerPrefs.SetInt("Level", 10);
        Host.Load("Main Menu");
        Frames();
        Click("Shop");
        Assert.True(Host.OnScreen("MG42"));
        Assert.True(Host.OnScreen("AT"));
        Assert.False(Drawn("LockedLevel10"));
    }

    [Fact]
    public void PurchasesGrantOnlyWhatTheStorePaysFor()
    {
        Click("America");
        Click("NoAds");
        Click("Shop");
        Click("UnlockAll");
        Click("Back");
        Click("Play");
        Click("Join");
        EnterName("Bob");
        Click("Donate");
        // While the store does not pay, each of the three purchases logs "not paid" and grants
        // nothing.
        Assert.Equal(3, Host.log.Count(l => l.StartsWith("store: ") && l.EndsWith(" not paid")));
        Assert.False(PlayerPrefs.HasKey("NeverShowAds"));
        Assert.False(PlayerPrefsX.GetBool("BoughtAllGuns"));
        Assert.False(Find<Loadout>().weaponLists[0].weaponsUnlocked[2]);

        // Once the store pays, Donate still grants neither ad removal nor weapons. NoAds stores
        // "True" and hides its button, so ShowAd no longer plays the video ad. UnlockAll unlocks
        // every weapon in every list and hides its own button.
        Store.paysForTests = true;
        Click("Donate");
        Assert.False(PlayerPrefs.HasKey("NeverShowAds"));
        Assert.False(PlayerPrefsX.GetBool("BoughtAllGuns"));
        Click("Back");
        Click("NoAds");
        Assert.Equal("True", PlayerPrefs.GetString("NeverShowAds"));
        Assert.False(Drawn("NoAds"));
        Find<PlayRewardedAd>().ShowAd();
        Assert.DoesNotContain("ad shown: video, watched to the end", Host.log);
        Click("Back");
        Click("Shop");
        Click("UnlockAll");
        Assert.True(PlayerPrefsX.GetBool("BoughtAllGuns"));
        Assert.All(Find<Loadout>().weaponLists, list => Assert.All(list.weaponsUnlocked, Assert.True));
        Assert.False(Drawn("UnlockAll"));
    }

    [Fact]
    public void MissionArrowsStayWithinOneToFiveAndTheMissionLoadsBehindTheLoadingScreen()
    {
        Click("America");
        Click("Play");
        Click("Offline");
        Click("Campaign");
        // Pressing left at mission 1 and five rights from there both stay within 1 to 5; three
        // lefts from 5 land on mission 2.
        Click("LeftArrow");
        Assert.True(Drawn("MissionTitle1"));
        for (int i = 0; i < 5; i++) Click("RightArrow");
        Assert.True(Drawn("Mission 5"));
        Click("LeftArrow");
        Click("LeftArrow");
        Click("LeftArrow");
        Assert.True(Drawn("MissionTitle2"));

        // Host.Click is used rather than Click so that no frames pass before the loading screen is
        // watched.
        Host.Click("Mission 2");
        float full = 0, fullAt = 0, last = -1;
        // Each frame, the fill must never shrink and a loading text must be drawn. The first frame
        // the fill matches the background width is recorded, and the scene must switch 2 to 2.2 s
        // after it. The 10 s limit ends the loop if the scene never changes.
        while (Scene == "Main Menu" && Time.time < 10)
        {
            Host.Step();
            Control fill = Host.controls.Find(c => c.style == "LoadingFill");
            if (fill == null) continue;
            Assert.True(fill.rect.width >= last);
            Assert.Contains(Host.controls, c => c.style.StartsWith("Loading") && c.style != "LoadingFill" && c.style != "LoadingBackground");
            last = fill.rect.width;
            if (full == 0 && last > 0 && last == Host.controls.Find(c => c.style == "LoadingBackground").rect.width) { full = last; fullAt = Time.time; }
        }
        Assert.Equal("Mission 2", Scene);
        Assert.True(full > 0);
        Assert.InRange(Time.time - fullAt, 2f, 2.2f);
    }
}
