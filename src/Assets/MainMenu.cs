/*
 * Draws the game's front menu with Unity's immediate-mode GUI and sends the player to
 * single-player missions, survival, hosting or joining a networked game, the shop, or the
 * settings. Start restores saved progress and preferences from PlayerPrefs and removes extra
 * network manager objects. OnGUI then runs on every GUI event and picks one screen from a set of
 * boolean flags, returning early for the region, mission, game-mode and name screens. Entries in
 * mainButtons and playButtons serve as both style names and method names, so a click reaches
 * methods such as Play, Options, Offline, Host or Join through Invoke. Host and Join fall back to
 * the name screen when no name is stored, and StartHosting or Join hand control to the server
 * object and disable this component.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

public class MainMenu : MonoBehaviour
{
	
	
	/// <summary>
	/// Used on every screen except the rank bar; Start overwrites the sizes of its slider styles
	/// and of custom style 21 using the screen height.
	/// </summary>
	public GUISkin skin;
	/// <summary>
	/// Switched in at the end of OnGUI for the level icon and EXP bar, so it needs a "Rank N" style
	/// for every level the player can reach.
	/// </summary>
	public GUISkin rankSkin;
	/// <summary>
	/// Each entry is a GUI style name and also the name of a method on this component, called
	/// through Invoke when its button is clicked. While play is true only entry 0 stays visible,
	/// and while options is true only entry 1 does, so the order of entries matters.
	/// </summary>
	public string[] mainButtons;
	/// <summary>
	/// Drawn as the second column while play is true; as with mainButtons, each entry must match a
	/// method name on this component.
	/// </summary>
	public string[] playButtons;
	
	/// <summary>
	/// Play and Options set these two flags and the Back buttons clear them; OnGUI reads them to
	/// choose between the plain menu and the two side panels.
	/// </summary>
	public bool play;
	public bool options;
	/// <summary>
	/// Shows the name screen; joining and hosting record which action Accept resumes afterwards.
	/// </summary>
	public bool enteringName;
	public bool joining;
	public bool hosting;
    /// <summary>
    /// Set by Offline or Host. In multiplayer the Campaign and Survival choice goes to
    /// StartHosting, and in single player it leads either to the mission carousel or to the
    /// Survival scene.
    /// </summary>
    public bool selectingGameMode;
    public bool campaign;
    public bool survival;
	
	/// <summary>
	/// When this is true and selectingGameMode is false, OnGUI shows only the mission carousel.
	/// </summary>
	public bool singlePlayer;
	public bool selectingLevel;

    /// <summary>
    /// Set in Start when no region is stored; while it is true the region picker covers everything
    /// else.
    /// </summary>
    public bool selectingRegion;

    /// <summary>
    /// Static, so it keeps its value while the app runs. Start shows the picker when this holds
    /// fewer than three characters, which the initial empty value does, and each region button
    /// stores a fixed address here.
    /// </summary>
    public static string regionPing = string.Empty;

    public string[] missions;
    /// <summary>
    /// Kept within 0–4 by OnGUI and shown as 1–5 in the style names and scene names.
    /// </summary>
    public int missionSelected;

    /// <summary>
    /// Static, so the startup ad plays at most once per run even if the menu scene loads again.
    /// </summary>
    public static bool playedAd;

    /// <summary>
    /// Five entries with only the first one true by default; Start replaces them with the saved
    /// LevelsComplete array when the stored one is longer than two.
    /// </summary>
    public static bool[] missionsUnlocked;


	/// <summary>
	/// Loaded from PlayerPrefs in Start and edited on the name screen, but saved only when Accept
	/// is pressed with at least three characters.
	/// </summary>
	public static string playerName;
	/// <summary>
	/// EXP needed for the current level, Level * 100; for example, level 3 gives 300.
	/// </summary>
	public static float goalExp;




	/// <summary>
	/// Holds NewServerScript. Start destroys every other object tagged NetworkManagerThing, and
	/// StartHosting and Join activate this one.
	/// </summary>
	public GameObject server;

	/// <summary>
	/// Both values are recomputed on every GUI event by AdjustEXPBar.
	/// </summary>
	public float barLength;
	public float maxBarLength;
	

	// Use this for initialization
	void Start ()
	{
        // Default progress unlocks only the first mission; the saved array below replaces it when
        // one exists.
        missionsUnlocked = new bool[5];
        missionsUnlocked[0] = true;

        // The first launch only sets the HasPlayed flag. Later launches show an ad, once per run
        // through playedAd.
        if (PlayerPrefs.GetInt("HasPlayed") == 1)
        {
            if (!playedAd)
            {
                playedAd = true;
                FindObjectOfType<PlayRewardedAd>().ShowAd();
            }
        }
        else
            PlayerPrefs.SetInt("HasPlayed", 1);

        // Integer division: a 1080-pixel screen gives 54-pixel slider and thumb sizes.
        skin.horizontalSlider.fixedHeight = Screen.height / 20;
        skin.horizontalSliderThumb.fixedHeight = Screen.height / 20;
        skin.horizontalSliderThumb.fixedWidth = Screen.height / 20;
        skin.customStyles[21].fontSize = Screen.height / 15;

        // An empty name makes Host and Join open the name screen first.
        if (PlayerPrefs.HasKey("PlayerName"))
            playerName = PlayerPrefs.GetString("PlayerName");
		else
			playerName = string.Empty;


		// An empty saved array counts as missing, and the default loadout {0, 1, 0} is used
		// instead.
		if (PlayerPrefsX.GetIntArray ("PrimSecSide").Length > 0)
			Loadout.primSecSid = PlayerPrefsX.GetIntArray ("PrimSecSide");
		else
			Loadout.primSecSid = new int[]{ 0, 1, 0 };


		// Level must exist before goalExp is computed; a new player starts at level 1, which gives
		// a goal of 100.
		if(!PlayerPrefs.HasKey("Level"))
			PlayerPrefs.SetInt("Level", 1);


		goalExp = (PlayerPrefs.GetInt("Level") * 100);
		

		// The comparison against server.gameObject keeps the referenced server and destroys every
		// other tagged copy.
		foreach (GameObject manager in GameObject.FindGameObjectsWithTag("NetworkManagerThing")) {
			if(manager != server.gameObject)
				Destroy(manager);
		}

		// A saved purchase flag unlocks every loadout item each time the menu starts.
		if (PlayerPrefsX.GetBool ("BoughtAllGuns"))
			GetComponent<Loadout> ().SetAllUnlocked ();

        // The saved array is used only when it is longer than two. Otherwise the defaults are
        // written so the key exists on the next launch.
        if(PlayerPrefsX.GetBoolArray("LevelsComplete").Length > 2)
            missionsUnlocked = PlayerPrefsX.GetBoolArray("LevelsComplete");
        else
            PlayerPrefsX.SetBoolArray("LevelsComplete", missionsUnlocked);

        // Quality level 0 is shown as High in the Textures row, and it replaces any earlier choice
        // each time Start runs.
        QualitySettings.SetQualityLevel(0, true);

        // Gives the AO row a stored "False" value before the options panel first reads it.
        if (!PlayerPrefs.HasKey("AO"))
            PlayerPrefs.SetString("AO", "False");

        // A region is asked for only while regionPing holds fewer than three characters; the
        // selection survives later menu reloads in the same run.
        if (MainMenu.regionPing.Length < 3)
            selectingRegion = true;
	}
	
	/// <summary>
	/// Runs for every GUI event, so each button call both draws and reacts. Screens are tested in a
	/// fixed order: region picker, mission carousel, game mode, then the main menu with name entry
	/// and the play and options panels. The early returns also skip the rank bar on those screens.
	/// </summary>
	void OnGUI ()
	{
		
		// The main skin must be set before any control is drawn; rankSkin replaces it only at the
		// end.
		GUI.skin = skin;

		// A smoke backdrop covering the left two thirds, drawn first on every screen.
		GUI.Box (new Rect (0, 0, Screen.width / 1.5f, Screen.height), string.Empty, "Smoke");

        if (selectingRegion)
        {
            // A full-screen black box hides the menu under the region picker.
            GUI.Box(new Rect(0, 0, Screen.width, Screen.height), string.Empty, "Black");
            // play the region thingo

            GUI.Box(new Rect(Screen.width / 6, Screen.height / 40, Screen.width / 1.5f, (Screen.width / 1.5f) / 6.849f), string.Empty, "RegionTitle");

            // A centred column: on a 1920-wide screen x = 960 - 240 = 720 and the width is 480.
            GUILayout.BeginArea(new Rect(Screen.width / 2 - Screen.width / 8, Screen.height / 3.6f, Screen.width / 4, Screen.height / 1.5f));

            // Height is the column width divided by 2.56 to keep the image's shape: 480 / 2.56 =
            // 187.5 pixels.
            if (GUILayout.Button(string.Empty, "America", GUILayout.Height((Screen.width / 4) / 2.56f)))
            {
                // Each region button stores its address and closes the picker; the return below
                // keeps the rest of the menu undrawn for this event.
                regionPing = "203.0.113.10";
                selectingRegion = false;
            }

            GUILayout.Space(Screen.height / 20);

            if (GUILayout.Button(string.Empty, "Europe", GUILayout.Height((Screen.width / 4) / 2.56f)))
            {
                regionPing = "203.0.113.20";
                selectingRegion = false;
            }

            GUILayout.Space(Screen.height / 20);

            if (GUILayout.Button(string.Empty, "Asia", GUILayout.Height((Screen.width / 4) / 2.56f)))
            {
                regionPing = "203.0.113.30";
                selectingRegion = false;
            }


            GUILayout.EndArea();

            return;
        }


        // Reached after Offline and then Campaign, because the Campaign button clears
        // selectingGameMode in single player.
        if (singlePlayer && !selectingGameMode) {
			GUI.Box(new Rect(Screen.width / 3, Screen.height / 40, Screen.width / 3, (Screen.width / 3)/ 4.06f), string.Empty, "MissionTitle" + (missionSelected + 1));

			// Clicking the mission picture loads the scene named "Mission N" through FadeGUI,
			// where N is the index plus one.
			if(GUI.Button(new Rect(Screen.width / 6, (Screen.height / 2) - ((Screen.width / 2) / 1.77f)/2, Screen.width / 1.5f, (Screen.width / 1.5f) / 1.77f), string.Empty, "Mission " + (missionSelected +1))) {
				//Play Mission
				FindObjectOfType<FadeGUI>().StartLoading("Mission " + (missionSelected +1));
			}

			// The arrows move the index by one, and the clamp after both stops it at the first and
			// fifth mission.
			if(GUI.Button(new Rect(Screen.width / 6 - Screen.width / 10 - Screen.width / 40, Screen.height / 2 - Screen.width / 20, Screen.width / 10, Screen.width / 10), string.Empty, "LeftArrow")) {
				missionSelected -= 1;
			}
			if(GUI.Button(new Rect(Screen.width/6 + Screen.width / 1.5f + Screen.width / 40, Screen.height / 2 - Screen.width / 20, Screen.width / 10, Screen.width / 10), string.Empty, "RightArrow")) {
				missionSelected +=1;
			}

			// 0–4 covers the five missions, whose style and scene names run from 1 to 5.
			missionSelected = Mathf.Clamp(missionSelected, 0, 4);

			// selectingGameMode is already false here, so clearing singlePlayer returns to the
			// main menu.
			if(GUI.Button(new Rect(Screen.width / 40, Screen.height - (Screen.width / 10) * 1.1f, Screen.width / 10, Screen.width / 10), string.Empty , "Back")) {
				singlePlayer = false;
			}

			return;
		}

		if (Input.GetKeyDown (KeyCode.A)) {
			GetComponent<Loadout> ().SetAllUnlocked ();
		}

		// In multiplayer both modes go to StartHosting. In single player, Campaign opens the
		// carousel on the next event and Survival loads the Survival scene directly.
		if (selectingGameMode) {
			GUI.Box (new Rect (Screen.width / 4, Screen.height / 6, Screen.width / 2, (Screen.width / 2) / 5.505f), string.Empty, "Game Type");
            
			if(GUI.Button(new Rect(Screen.width / 3, (Screen.height / 2.5f), Screen.width / 3, (Screen.width / 3) / 4.491f), string.Empty, "Campaign")) {
				campaign = true;
                survival = false;
                if (!singlePlayer)
                    StartHosting();
                else
                    selectingGameMode = false;
			}
            
			if(GUI.Button(new Rect(Screen.width / 3, (Screen.height / 1.6f), Screen.width / 3, (Screen.width / 3) / 4.491f), string.Empty, "Survival")) {
				survival = true;
                campaign = false;
                if (!singlePlayer)
                    StartHosting();
                else
                    FindObjectOfType<FadeGUI>().StartLoading("Survival");
			}

            return;
		}else {
			
			// A top-right row of square buttons, each height / 7 on a side, with width / 80 gaps.
			GUILayout.BeginArea(new Rect(Screen.width / 1.4f , Screen.height / 40, Screen.width / 3, Screen.height / 7));
			
			
			GUILayout.BeginHorizontal ();
			
			if (GUILayout.Button (string.Empty, "Support", GUILayout.Width (Screen.height / 7), GUILayout.Height (Screen.height / 7))) {
                FindObjectOfType<PlayRewardedAd>().ShowRewardedAd(false);  
			}

			GUILayout.Space(Screen.width / 80);
			
			if (GUILayout.Button (string.Empty, "Merch", GUILayout.Width (Screen.height / 7), GUILayout.Height (Screen.height / 7))) {

				// Opens an external store page in the browser.
				Application.OpenURL ("https://teespring.com/stores/galvetia?page=1");
			}
			
			GUILayout.Space(Screen.width / 80);
			
			if (GUILayout.Button (string.Empty, "Face", GUILayout.Width (Screen.height / 7), GUILayout.Height (Screen.height / 7))) {
                // Uses the installed app's own link when its package is found by
                // checkPackageAppIsPresent; otherwise it opens the web page.
                if (checkPackageAppIsPresent("com.facebook.katana"))
                {
                    Application.OpenURL("fb://page/1813298958929321");
                }
                else
                    Application.OpenURL("https://www.facebook.com/MedalOfValorGame/" );
			}
			
			GUILayout.Space(Screen.width / 80);
								
			GUILayout.EndHorizontal ();
			
			GUILayout.EndArea ();

            // A row of four store links shown only on the plain main menu, hidden while the play
            // or options panel is open.
            if (!options && !play)
            {
                //More Games
                GUILayout.BeginArea(new Rect(Screen.width / 40, Screen.height - (Screen.height / 7) * 1.05f, (Screen.width / 2.5f), Screen.height / 7));


                GUILayout.BeginHorizontal();

                if (GUILayout.Button(string.Empty, "MOV1", GUILayout.Width(Screen.height / 7), GUILayout.Height(Screen.height / 7)))
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.Company.BOV");
                }

                GUILayout.Space(Screen.width / 80);

                if (GUILayout.Button(string.Empty, "MOV2", GUILayout.Width(Screen.height / 7), GUILayout.Height(Screen.height / 7)))
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.Company.Valor");
                }

                GUILayout.Space(Screen.width / 80);

                if (GUILayout.Button(string.Empty, "MOV3", GUILayout.Width(Screen.height / 7), GUILayout.Height(Screen.height / 7)))
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.GalveTia.MedalOfValor3");
                }

                GUILayout.Space(Screen.width / 80);

                if (GUILayout.Button(string.Empty, "MOV4", GUILayout.Width(Screen.height / 7), GUILayout.Height(Screen.height / 7)))
                {
                    Application.OpenURL("https://play.google.com/store/apps/details?id=com.GalveTia.MedalOfValor4");
                }

                GUILayout.EndHorizontal();

                GUILayout.EndArea();
            }
			
			// Hidden once NeverShowAds is stored as "True". The x value is width / 1.4 + 2 ×
			// (height / 7 + width / 80), which lines it up under the third top-right button, one
			// row lower.
			if(PlayerPrefs.GetString("NeverShowAds") != "True") {
				if (GUI.Button(new Rect(Screen.width / 1.4f + (Screen.height / 7 + Screen.width / 80) * 2, (Screen.height / 40) + Screen.height / 7 * 1.1f, Screen.height / 7, Screen.height / 7), string.Empty, "NoAds"))
				{
                    InAppPurchases.instance.BuyNoAds();
				}
			}

			// The Shop appears only on the plain main menu. Enabling Loadout and disabling this
			// component hands drawing to Loadout, because a disabled behaviour gets no OnGUI
			// calls.
			if(!play && !options && !enteringName && !selectingGameMode) {
				if(GUI.Button(new Rect(Screen.width - Screen.width/3.5f, Screen.height/3, Screen.width/4, (Screen.width/4)/0.82f), string.Empty, "Shop")) {
					GetComponent<Loadout>().enabled = true;
					GetComponent<MainMenu>().enabled = false;
				}
			}
			
			GUI.Box (new Rect (Screen.width / 40, Screen.height / 40, Screen.width / 1.75f, (Screen.width / 1.75f) / 8.391f), string.Empty, "Title"); 
			
			if(enteringName) {
				GUI.Box(new Rect(Screen.width / 40, Screen.height/3, Screen.width/3, (Screen.width/3) / 6.448f), string.Empty, "EnterName");
				// Prefixing string.Empty turns a null name into "". The edited text is written
				// back on every event, so the field changes at once but is saved only on Accept.
				playerName = GUI.TextField(new Rect(Screen.width / 40, (Screen.height/3) + (Screen.width/3) / 6.448f * 1.2f, Screen.width/2, (Screen.width/2) / 6.448f), string.Empty + playerName, "NameBG");
				// The button is drawn first and the length test comes after it, so a click with
				// fewer than three characters is ignored. After saving, the pending Join or Host
				// runs again and now finds a name.
				if(GUI.Button(new Rect(Screen.width / 40 + Screen.width/1.9f, (Screen.height/3) + (Screen.width/3) / 6.448f * 1.2f, (Screen.width/2) / 6.448f, (Screen.width/2) / 6.448f), string.Empty, "Accept")  && playerName.Length >= 3) {
					PlayerPrefs.SetString("PlayerName", playerName);
					enteringName = false;
					if(joining)
						Join();
					else if(hosting)
						Host();
				}
				return;
			}
			
			// Each row is (width / 2.75) / 5.145 high with half of that as a gap; on a 1920-wide
			// screen that is about 135.7 and 67.9 pixels.
			GUILayout.BeginArea (new Rect (Screen.width / 40, Screen.height/3, Screen.width / 2.75f, Screen.height / 1.5f));
			
			for (int t = 0; t < mainButtons.Length; t++) {
				if (!play && !options) {
					if (GUILayout.Button (string.Empty, mainButtons [t], GUILayout.Height ((Screen.width / 2.75f) / 5.145f))) {
						// Delay 0 calls the method with the entry's name on this component; an
						// entry named Play would call Play.
						Invoke (mainButtons [t], 0);
					}
				} else {
					// Only the button for the open panel is still drawn, and its clicks are
					// ignored. The others become equal spaces so it keeps its position.
					if(play) {
						if(t == 0) {
							GUILayout.Button (string.Empty, mainButtons [t], GUILayout.Height ((Screen.width / 2.75f) / 5.145f));
						}
						else 
							GUILayout.Space((Screen.width / 2.75f) / 5.145f);
					}
                    else if(options)
                    {
                        if (t == 1)
                        {
                            GUILayout.Button(string.Empty, mainButtons[t], GUILayout.Height((Screen.width / 2.75f) / 5.145f));
                        }
                        else
                            GUILayout.Space((Screen.width / 2.75f) / 5.145f);
                    }

				}
				GUILayout.Space ((((Screen.width / 2.75f) / 5.145f) / 2));
			}
			

			
			GUILayout.EndArea ();
			
			if(play) {
				// The second column starts just right of the first: width / 40 + width / 2.75 +
				// width / 20.
				GUILayout.BeginArea(new Rect(Screen.width / 40 + (Screen.width / 2.75f) + (Screen.width/20), Screen.height/3, Screen.width/2.75f, Screen.height/1.5f));
				
				for (int t = 0; t < playButtons.Length; t++) {
					if (GUILayout.Button (string.Empty, playButtons [t], GUILayout.Height ((Screen.width / 2.75f) / 5.145f))) {
						Invoke (playButtons [t], 0);
					}
					GUILayout.Space ((((Screen.width / 2.75f) / 5.145f) / 2));
				}
				
				GUILayout.EndArea();

                // Clearing play restores the full button column on the next event.
                if (GUI.Button(new Rect(Screen.width / 40, Screen.height - (Screen.width / 10) * 1.1f, Screen.width / 10, Screen.width / 10), string.Empty, "Back"))
                {
                    play = false;
                }
			}
            else if (options)
            {
                // The options panel uses the same column as the play buttons, but starts higher
                // and is taller.
                GUILayout.BeginArea(new Rect(Screen.width / 40 + (Screen.width / 2.75f) + (Screen.width / 20), Screen.height / 4,  Screen.width / 3.7795277f, Screen.height / 1.25f));

                // The Detail row stores Low, Med or High under "Detail", and On or Off styles mark
                // the current one. Any click writes the value and calls DoShit on each
                // DetailSetting in the scene.
                GUILayout.Box(string.Empty, "Detail", GUILayout.Width(Screen.width / 6), GUILayout.Height((Screen.width / 6) / 3.162162f));
                GUILayout.Space(Screen.height / 50);
                GUILayout.BeginHorizontal();
                if (PlayerPrefs.GetString("Detail") != "Low")
                {
                    if (GUILayout.Button(string.Empty, "LowOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "Low");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "LowOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "Low");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }
                if(PlayerPrefs.GetString("Detail") != "Med") {
                    if (GUILayout.Button(string.Empty, "MedOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "Med");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "MedOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "Med");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }
                // A missing Detail key shows High as selected, so High is the default.
                if (PlayerPrefs.GetString("Detail") == "High" || !PlayerPrefs.HasKey("Detail"))
                {
                    if (GUILayout.Button(string.Empty, "HighOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "High");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }
                else if (PlayerPrefs.GetString("Detail") != "High")
                {
                    if (GUILayout.Button(string.Empty, "HighOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("Detail", "High");
                        foreach (DetailSetting ds in FindObjectsOfType<DetailSetting>())
                        {
                            ds.DoShit();
                        }
                    }
                }

                GUILayout.EndHorizontal();
                GUILayout.Space(Screen.height/75);
                GUILayout.Box(string.Empty, "Line", GUILayout.Height(Screen.width / 3.7795277f / 80));
                GUILayout.Space(Screen.height/75);

                // The Textures row maps Low to quality level 2, Med to 1 and High to 0. Passing
                // true to SetQualityLevel also applies the expensive settings.
                GUILayout.Box(string.Empty, "Textures", GUILayout.Width(Screen.width / 4), GUILayout.Height((Screen.width / 4) / 4.927928f));
                GUILayout.Space(Screen.height / 50);
                GUILayout.BeginHorizontal();
                if (QualitySettings.GetQualityLevel() != 2)
                {
                    if (GUILayout.Button(string.Empty, "LowOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(2, true);
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "LowOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(2, true);
                    }
                }
                if (QualitySettings.GetQualityLevel() != 1)
                {
                    if (GUILayout.Button(string.Empty, "MedOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(1, true);
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "MedOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(1, true);
                    }
                }
                if (QualitySettings.GetQualityLevel() != 0)
                {
                    if (GUILayout.Button(string.Empty, "HighOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(0, true);
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "HighOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        QualitySettings.SetQualityLevel(0, true);
                    }
                }

                GUILayout.EndHorizontal();
                GUILayout.Space(Screen.height / 75);
                GUILayout.Box(string.Empty, "Line", GUILayout.Height(Screen.width / 3.7795277f / 80));
                GUILayout.Space(Screen.height / 75);

                // The AO row stores "True" or "False" and then calls FadeGUI.ChangeAO on this
                // object so the change takes effect.
                GUILayout.Box(string.Empty, "Ambient Occlusion", GUILayout.Height(Screen.width/3/9.818f));
                GUILayout.Space(Screen.height / 75);

                GUILayout.BeginHorizontal();
                if (PlayerPrefs.GetString("AO") == "False")
                {
                    if (GUILayout.Button(string.Empty, "OnOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("AO", "True");

                        GetComponent<FadeGUI>().ChangeAO();
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "OnOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("AO", "True");

                        GetComponent<FadeGUI>().ChangeAO();
                    }
                }
                if (PlayerPrefs.GetString("AO") == "True")
                {
                    if (GUILayout.Button(string.Empty, "OffOff", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("AO", "False");

                        GetComponent<FadeGUI>().ChangeAO();
                    }
                }
                else
                {
                    if (GUILayout.Button(string.Empty, "OffOn", GUILayout.Width(Screen.width / 3.7795277f / 3f), GUILayout.Height(Screen.width / 3.7795277f / 3f / 2.2702703f)))
                    {
                        PlayerPrefs.SetString("AO", "False");

                        GetComponent<FadeGUI>().ChangeAO();
                    }
                }

                GUILayout.EndHorizontal();
                GUILayout.EndArea();

                // Clearing options restores the full button column on the next event.
                if (GUI.Button(new Rect(Screen.width / 40, Screen.height - (Screen.width / 10) * 1.1f, Screen.width / 10, Screen.width / 10), string.Empty, "Back"))
                {
                    options = false;
                }
            }
			
		}
		
		// Switched here so that only the rank icon and EXP bar use the rank styles.
		GUI.skin = rankSkin;


		// Recomputed on every event so that the bar follows EXP and screen size.
		AdjustEXPBar ();
		
		
		// The icon style is "Rank " plus the saved level. On a 1080-high screen the box is 112.5
		// pixels high and about 144.5 wide, centred on x = width / 1.675.
		GUI.Box (new Rect (Screen.width / 1.675f - (Screen.height / 12) * 1.25f * 0.642f, Screen.height - (Screen.height / 12) * 1.40f, ((Screen.height / 12) * 1.25f * 0.642f) * 2, (Screen.height / 12) * 1.25f), string.Empty, "Rank " + PlayerPrefs.GetInt ("Level"));
		
		// The background is always width / 3 long; the fill below shares its origin and has
		// barLength as its width.
		GUI.Box (new Rect (Screen.width / 1.55f, Screen.height - (Screen.height / 12) * 1.25f, Screen.width / 3, Screen.height / 12), string.Empty, "RankBack");
		
		GUI.Box (new Rect (Screen.width / 1.55f, Screen.height - (Screen.height / 12) * 1.25f, barLength, Screen.height / 12), string.Empty, "RankFill");
		
		
	}
	
	/// <summary>
	/// Example: width 1200 gives 400 as the maximum; EXP 150 against a goal of 300 gives a
	/// 200-pixel fill.
	/// </summary>
	void AdjustEXPBar(){
		maxBarLength = Screen.width / 3;
		
		// The ratio is not limited, so the fill length follows EXP directly, including values
		// above goalExp.
		barLength = maxBarLength * (PlayerPrefs.GetFloat ("EXP") / goalExp);
	}
	
	/// <summary>
	/// Play and Options are reached only through Invoke from matching button names.
	/// </summary>
	void Play(){
		play = true;
	}
	void Options(){
		options = true;
	}
	
	void Quit(){
		Application.Quit ();
	}

    /// <summary>
    /// Opens game-mode selection in single player; Campaign then leads to the mission carousel and
    /// Survival to its scene.
    /// </summary>
    void Offline() {
		singlePlayer = true;
		selectingGameMode = true;
	}
	
	/// <summary>
	/// With a name, this goes straight to game-mode selection. Without one, hosting is marked so
	/// that Accept calls Host again.
	/// </summary>
	void Host(){
        if (playerName.Length > 0)
        {
            selectingGameMode = true;
        }
        else
        {
            hosting = true;
            enteringName = true;
        }
	}

    /// <summary>
    /// Activates the server, asks it to show hosting and starts it, then disables this menu. The
    /// campaign or survival flags and the Survival online scene are written to NewServerScript only
    /// after MakeItGo has been called.
    /// </summary>
    void StartHosting()
    {

        server.SetActive(true);
        server.GetComponent<NewServerScript>().showingHost = true;
        server.GetComponent<NewServerScript>().MakeItGo();
        GetComponent<MainMenu>().enabled = false;
        hosting = true;

        selectingGameMode = false;
        if (campaign)
        {
            server.GetComponent<NewServerScript>().campaign = true;
            server.GetComponent<NewServerScript>().survival = false;
        }
        else if (survival)
        {
            server.GetComponent<NewServerScript>().survival = true;
            server.GetComponent<NewServerScript>().campaign = false;
            server.GetComponent<NewServerScript>().onlineScene = "Survival";
        }
    }
	
	/// <summary>
	/// With a name, this activates and starts the server, asks it to show the server view and
	/// disables this menu. Without one, joining is marked so that Accept calls Join again.
	/// </summary>
	void Join(){
        if (playerName.Length > 0)
        {
            server.SetActive(true);
            server.GetComponent<NewServerScript>().MakeItGo();

            server.GetComponent<NewServerScript>().showingServer = true;

            GetComponent<MainMenu>().enabled = false;
        }
        else
        {
            joining = true;
            enteringName = true;
        }
	}

    /// <summary>
    /// Asks Android through JNI for the current activity's package manager and its installed
    /// packages. It scans them one by one and returns true on the first package name that matches
    /// exactly; if none matches, it returns false.
    /// </summary>
    bool checkPackageAppIsPresent(string package)
    {
        AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject ca = up.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaObject packageManager = ca.Call<AndroidJavaObject>("getPackageManager");

        AndroidJavaObject appList = packageManager.Call<AndroidJavaObject>("getInstalledPackages", 0);
        int num = appList.Call<int>("size");
        for (int i = 0; i < num; i++)
        {
            AndroidJavaObject appInfo = appList.Call<AndroidJavaObject>("get", i);
            string packageNew = appInfo.Get<string>("packageName");
            if (packageNew.CompareTo(package) == 0)
            {
                return true;
            }
        }

        return false;
    }
}
