/*
 * Runs a networked first-person player on touch screens: it turns two touches into stick movement
 * and camera look, draws the immediate-mode HUD (health, pause menu, weapon picker, quick chat,
 * injury and promotion overlays), and sends shots, weapon switches, flame state and respawn steps
 * to the server as commands that fan out to every copy of the player as client RPCs. Start picks
 * the three loadout weapons for the local player. OnGUI and most of Update then act only on the
 * local instance, while SyncVars (name, active weapon name, flaming) and RPCs keep remote copies'
 * third-person model, flames and sounds in step. Chat log, message counter and aim sensitivity are
 * static, so all player objects in the process share them. Update notices death and starts a
 * respawn coroutine whose path depends on whether the network scene is Survival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class PlayerCharacterController : Entity
{
    /// <summary>
    /// Full-screen texture drawn over the view, faded by injuryOpac while hurt and shown solid
    /// while dead.
    /// </summary>
    public Texture injury;
    /// <summary>
    /// Alpha of the injury overlay, moved between 0 and 1 only by ChangeInjuryOpac and reset by
    /// Injury; OnGUI skips drawing at 0.
    /// </summary>
    private float injuryOpac;

    [Header("")]
    public GameObject guidePrefab;
    /// <summary>
    /// Cooldown flag for SpawnGuide: cleared on each spawn and set again by ResetGuide ten seconds
    /// later.
    /// </summary>
    bool canSpawnGuide = true;

    #region Just for moving around and looking around (4 finger controls)
    //Moving/Looking Stuff
    #region Non-Declared Stuff
    [SyncVar]
    public string playerName;
    /// <summary>
    /// Skin whose named styles ("Pause", "Fire", "AnalogueBG", weapon names and so on) give every
    /// GUI box and button in OnGUI its look.
    /// </summary>
    public GUISkin skin;
    #endregion

    #region Declared Stuff
    /// <summary>
    /// Yaw in degrees, applied to the body in Update; set from the look finger's drag.
    /// </summary>
    public float xAngle;
    /// <summary>
    /// Pitch in degrees, clamped to plus or minus upDownRange in Update before it reaches the
    /// camera and spine.
    /// </summary>
    public float yAngle;

    /// <summary>
    /// Yaw and pitch captured when the look finger touches down, so each drag sets the angle as
    /// that start value plus the total offset rather than adding per frame.
    /// </summary>
    float xAngTemp, yAngTemp;
    /// <summary>
    /// Diameters in pixels of the stick background and knob, set in Start as a fifth of screen
    /// height; at 1080 pixels high that gives 216 and 162.
    /// </summary>
    float analogueSize, miniAnalogueSize;

    /// <summary>
    /// Top walking speed, scaled by stick deflection; OnGUI also draws the stick only while this is
    /// above zero.
    /// </summary>
    public float moveSpeed = 4f;
    public bool pressing;
    /// <summary>
    /// Current strafe and forward speeds, fed to the CharacterController and both animators each
    /// frame.
    /// </summary>
    float forwardSpeed, sideSpeed;
    /// <summary>
    /// Handle of the running injury fade-out, kept so a new hit can stop it before starting again.
    /// </summary>
    Coroutine co;

    /// <summary>
    /// Static, so the value set by the pause-menu slider (120 to 480) carries over to every player
    /// object in the process.
    /// </summary>
    public static float aimSensitivity = 240;
    [Header("Looking Stuff")]
    public float upDownRange = 60f;
    #endregion
    #endregion

    #region Just for attacking and guides
    #region Declared Stuff
    /// <summary>
    /// Button areas in GUI coordinates (origin top-left); the touch checks in OnGUI flip them to
    /// touch coordinates, whose origin is bottom-left.
    /// </summary>
    Rect attackRect, guideRect;
    #endregion //Declared stuff

    #region Just for Shooting Stuff
    //Gun stuff
    [SerializeField]
    [Header("Weapons")]
    public Gun currentGun;
    public LayerMask mask;
    public ParticleSystem flameEffect;
    public GameObject rocketEffect;


    /// <summary>
    /// Synced flame state, set only through CmdSetFlame; Update on every copy starts or stops the
    /// flame effect from it.
    /// </summary>
    [SyncVar]
    public bool flaming;
    #endregion

    /// <summary>
    /// Stick deflection on each axis in the range -1 to 1, computed from the knob position in
    /// Update.
    /// </summary>
    float xMovePercent, yMovePercent;

    /// <summary>
    /// Knob centre in GUI pixels; the -400 start and -500 reset put it off-screen while no move
    /// finger is down.
    /// </summary>
    float xMovePos = -400f, yMovePos = -400f;
    /// <summary>
    /// Stick centre in GUI pixels, set where the move finger first touched; a value at or below
    /// zero means no move finger, and Update's walking branch checks for it.
    /// </summary>
    float xMovePosTemp = -400f, yMovePosTemp = -400f;

    /// <summary>
    /// Full width of the health bar, fixed at field initialisation as a quarter of the screen width
    /// using integer division.
    /// </summary>
    float maxHealthBarLength = Screen.width / 4;

    #region Gun stuff
    /// <summary>
    /// Whether the weapon drop-down list is open.
    /// </summary>
    bool showGuns;
    #endregion
    #endregion

    #region 3rd Person Stuff
    [Header("Animation")]
    [SerializeField]
    public Animator weaponAnim;
    /// <summary>
    /// The three loadout weapons' first-person animators, filled by index in Start (0 primary, 1
    /// secondary, 2 sidearm) and listed by the weapon picker.
    /// </summary>
    public Animator[] primarySecondarySidearm;
    /// <summary>
    /// Every first-person weapon object; Start, RpcSetGun and RpcPlaySound look entries up by
    /// orderInLoadout or by object name.
    /// </summary>
    public AnimEvents[] possibleWeapons;
    /// <summary>
    /// Clips played by Play, chosen by index.
    /// </summary>
    public AudioClip[] animSounds;

    [Header("MultiPlayerAnims")]
    public Animator multiPlayerAnim;
    /// <summary>
    /// Name of the weapon in use, synced so every copy can test for "Flame" in Update, choose a
    /// gunshot clip in RpcPlaySound and skip reloading in CmdReload. OnGUI pushes it through
    /// CmdChangeName whenever it differs from the local weaponAnim.
    /// </summary>
    [SyncVar]
    public string currentWeaponActive;
    [SerializeField]
    public GameObject[] thirdPersonWeapons;
    #endregion

    /// <summary>
    /// Current drawn width of the health bar, recomputed by AdjustLengthHP each GUI pass.
    /// </summary>
    float healthBarLength;
    /// <summary>
    /// True while a respawn coroutine runs, so Update does not start a second one.
    /// </summary>
    bool spawning;
    /// <summary>
    /// Stays false for two seconds after a respawn finishes, until SetSpawny runs, so Update starts
    /// no new respawn even if dead still reads true on this client.
    /// </summary>
    bool canRespawn = true;
    /// <summary>
    /// Scene camera used in Survival while dead; CameraDeath finds it by tag and CmdRespawnSurvival
    /// turns it off again.
    /// </summary>
    Camera deathCam;
    #region Mobile Stuff
    /// <summary>
    /// Finger ids tracking the stick and look touches; 20 marks no finger.
    /// </summary>
    int moveFinger = 20, lookFinger = 20;
    #endregion //Mobile Stuff

    [Header("Pause Stuff")]
    public bool paused;

    [Header("Comms")]
    public static List<string> chatLog;
    public bool chatting;
    /// <summary>
    /// Quick-chat lines. Each is the style name of its button and the text added to the log, so
    /// chat messages send only an index.
    /// </summary>
    public string[] possibleChats;
    /// <summary>
    /// Alpha of the chat log panel, faded by ChangeChatOpac; the panel is drawn only while above
    /// zero.
    /// </summary>
    public float chatLogAlpha;
    public float promotionAlpha;

    /// <summary>
    /// Handles for the promotion banner and chat panel fades, so a new fade can stop the running
    /// one.
    /// </summary>
    Coroutine promCo, chatCo;

    /// <summary>
    /// Scroll position of the chat log, started at infinity so the view opens at the bottom.
    /// </summary>
    Vector2 scrollPos;
    /// <summary>
    /// Static count of chat messages received by any player object in the process. Each instance's
    /// seen counter trails it, and OnGUI shows the log once per gap.
    /// </summary>
    static int said;
    int seen;
    void Awake()
    {
        // Starts at full health with a full-length bar.
        health = maxHealth;
        healthBarLength = maxHealthBarLength;
        scrollPos.y = Mathf.Infinity;
        MainMenu.playedAd = false;

        // The fade overlay is used only by the local player; Start turns it back on for that
        // instance.
        if (!isLocalPlayer)
        {
            GetComponent<FadeGUI>().enabled = false;
        }
    }
    #region Players Comms
    /// <summary>
    /// Runs on the server and rebroadcasts so every client appends the same line. Only the index
    /// travels, and each client turns it into text from its own possibleChats.
    /// </summary>
    [Command]
    void CmdAddToChat(string name, int sentence)
    {
        RpcChatUpdate(name, sentence);
    }
    [ClientRpc]
    void RpcChatUpdate(string name, int sentence)
    {
        Debug.Log(sentence);
        // chatLog is shared, so the line is added once per client RPC; said goes up with it, and
        // the local player's OnGUI sees the gap and shows the log.
        chatLog.Add(name + possibleChats[sentence]);
        said++;
    }

    /// <summary>
    /// Fades the chat log in over a quarter second, holds it for two seconds, then fades it out
    /// over one second. Stopping chatCo first keeps two fades from fighting over chatLogAlpha.
    /// </summary>
    public IEnumerator ShowChatLog()
    {
        if (chatCo != null)
        StopCoroutine(chatCo);

        chatCo = StartCoroutine(ChangeChatOpac(1f, 0.25f));

        yield return new WaitForSeconds(2f);

        if (chatCo != null)
        StopCoroutine(chatCo);

        chatCo = StartCoroutine(ChangeChatOpac(0f, 1f));
    }

    /// <summary>
    /// Moves chatLogAlpha from its current value to goal over speed seconds (speed is a duration).
    /// The last assignment lands exactly on goal, because the last loop step stops short of t = 1.
    /// </summary>
    IEnumerator ChangeChatOpac(float goal, float speed)
    {
        Debug.Log(playerName);
        float elapsedTime = 0f;
        float startVal = chatLogAlpha;

        while (elapsedTime < speed)
        {
            chatLogAlpha = Mathf.Lerp(startVal, goal, (elapsedTime / speed));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        chatLogAlpha = goal;
    }
    #endregion //Players Comms
    void Start()
    {
        // The local player always starts with an empty shared log; remote instances create it only
        // if no list exists yet.
        if (isLocalPlayer || chatLog == null)
        chatLog = new List<string>();

        startCol = Color.white;

        injuryOpac = 0f;
        // Stick sizes scale with screen height so they keep their proportion across devices.
        analogueSize = Screen.height / 5;
        miniAnalogueSize = analogueSize * 0.75f;

        // Guide button sits near the lower-right corner with a side of a tenth of screen width. At
        // 1920 by 1080, using integer division: x = 1920 - 320 = 1600, y = 1080 - 192 - 24 = 864,
        // size 192. The attack button is the same size, placed 1.2 heights higher at y = 633.6.
        guideRect = new Rect(Screen.width - Screen.width / 6, Screen.height - Screen.width / 10 - Screen.width / 80, Screen.width / 10, Screen.width / 10);
        attackRect = new Rect(guideRect.x, guideRect.y - guideRect.height * 1.2f, guideRect.width, guideRect.height);

        #region Move stuff to other players
        // Copies of other players must not render or listen from their own cameras, and their body
        // renderers go to layer 10.
        if (!isLocalPlayer)
        {
            cam.GetComponent<Camera>().enabled = false;
            cam.GetComponent<AudioListener>().enabled = false;
            foreach (Renderer child in multiPlayerAnim.GetComponentsInChildren<Renderer>())
            {
                child.gameObject.layer = 10;
            }
        }
        #endregion
        #region Hide the server GUI
        // Hides the connection menu once a player exists.
        if (FindObjectOfType<NewServerScript>())
        {
            FindObjectOfType<NewServerScript>().showGUI = false;
        }
        #endregion
        // Half a second later, writes the synced playerName into the name label on every instance,
        // remote players included.
        Invoke("SetName", 0.5f);

        if (isLocalPlayer)
        {
            // Matches each weapon's orderInLoadout against the saved loadout choices: the primary
            // and secondary compare directly, and the sidearm compares against its saved value
            // plus 11.
            for (int i = 0; i < possibleWeapons.Length; i++)
            {
                if (possibleWeapons[i].orderInLoadout == Loadout.primSecSid[0])
                {
                    primarySecondarySidearm[0] = possibleWeapons[i].GetComponent<Animator>();
                }
                if (possibleWeapons[i].orderInLoadout == Loadout.primSecSid[1])
                {
                    primarySecondarySidearm[1] = possibleWeapons[i].GetComponent<Animator>();
                }
                if (possibleWeapons[i].orderInLoadout == 11 + Loadout.primSecSid[2])
                {
                    primarySecondarySidearm[2] = possibleWeapons[i].GetComponent<Animator>();
                }
            }

            // The primary starts active, and the server is told so the third-person model and
            // currentGun follow on all clients.
            weaponAnim = primarySecondarySidearm[0];
            currentGun = weaponAnim.GetComponentInChildren<Gun>();

            CmdSetGun(weaponAnim.name);
            weaponAnim.gameObject.SetActive(true);

            CmdSetName(MainMenu.playerName);
            GetComponent<FadeGUI>().enabled = true;
        }

        CmdReload();
    }

    /// <summary>
    /// Ad display runs only on clients that are not also the server.
    /// </summary>
    void ShowAdvertisement()
    {
        if (!isServer)
        {
            FindObjectOfType<PlayRewardedAd>().ShowAd();
        }
    }

    #region Change weapon and stuff
    [Command]
    void CmdSetGun(string gun)
    {
        RpcSetGun(gun);
    }

    /// <summary>
    /// Runs on every client's copy of this player. "M1911" and "P8" switch the third-person rig to
    /// its pistol pose; any other name sets the rifle pose.
    /// </summary>
    [ClientRpc]
    void RpcSetGun(string gun)
    {
        if (gun == "M1911" || gun == "P8")
        {
            multiPlayerAnim.SetBool("UsingPistol", true);
        }
        
        else
        {
            multiPlayerAnim.SetBool("UsingPistol", false);
        }

        foreach(GameObject e in thirdPersonWeapons)
        {
            if (e.name == gun)
            {
                e.SetActive(true);
            }
            else
            {
                e.SetActive(false);
            }
        }
		
		// Also points this copy's weaponAnim and currentGun at the named first-person weapon, so
		// remote copies know which gun to use, then asks for a reload to fill its magazine.
		foreach (AnimEvents e in possibleWeapons)
        {
			if (e.name == gun)
            {
                weaponAnim = e.GetComponent<Animator>();
                currentGun = weaponAnim.GetComponentInChildren<Gun>();
            }
        }

        CmdReload();
    }
    #endregion

    /// <summary>
    /// Sets the synced active-weapon name on the server.
    /// </summary>
    [Command]
    void CmdChangeName(string boi)
    {
        currentWeaponActive = boi;
    }

    void OnGUI()
    {

        if (!isLocalPlayer)
        {
            return;
        }

        // Keeps the synced weapon name in step with whatever weapon the local player switched to.
        if (currentWeaponActive != weaponAnim.name)
        {
            CmdChangeName(weaponAnim.name);
        }

        // One new message per GUI pass starts a show-and-fade of the chat log. Several arrivals
        // are worked off one at a time until seen catches up with said.
        if (said > seen)
        {
            StartCoroutine(ShowChatLog());
            seen++;
        }

        GUI.skin = skin;

        if (dead == false)
        {
            if (GUI.Button(new Rect(0f, 0f, Screen.width / 12, Screen.width / 12), string.Empty, "Pause"))
            {
                paused = !paused;
            }

            if (paused)
            {
                // Pause panel. Buttons are centred with equal spacing on each side of the
                // remaining width: at 1920 wide the column is 640, a button height is 640 / 5.87 ≈
                // 109, the Continue button is ≈ 506.6 wide, leaving ≈ 66.7 on each side.
                GUI.Box(new Rect(Screen.width / 3.3f, 0, Screen.width / 2.525f, Screen.height), string.Empty, "Background");

                GUILayout.BeginArea(new Rect(Screen.width / 3, Screen.height / 4.25f, Screen.width / 3, Screen.height / 1.25f));
                GUILayout.BeginHorizontal();
                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 4.646f)) / 2);

                if (GUILayout.Button(string.Empty, "Continue", GUILayout.Width(Screen.width / 3 / 5.87f * 4.646f), GUILayout.Height(Screen.width / 3 / 5.87f)))
                {
                    paused = false;
                }

                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 4.646f)) / 2);
                GUILayout.EndHorizontal();
                GUILayout.Space(Screen.height / 10);
                GUILayout.Button(string.Empty, "Sensitivity", GUILayout.Height(Screen.width / 3 / 5.87f));
                GUILayout.Space(Screen.height / 80);
                // Writes straight into the static sensitivity used by the look drag in Update.
                aimSensitivity = GUILayout.HorizontalSlider(aimSensitivity, 120f, 480f, GUILayout.Height(Screen.width / 3 / 10));
                GUILayout.Space(Screen.height / 10);
                GUILayout.BeginHorizontal();
                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 2.075f)) / 2);

                if (GUILayout.Button(string.Empty, "Quit", GUILayout.Width(Screen.width / 3 / 5.87f * 2.075f), GUILayout.Height(Screen.width / 3 / 5.87f)))
                {
                    // Quitting points the network manager's offline scene at the main menu, shuts
                    // networking down, removes the server script and starts the fade-to-load of
                    // "Main Menu".
                    FindObjectOfType<NewServerScript>().offlineScene = "Main Menu";
                    NetworkManager.Shutdown();
                    DestroyImmediate(FindObjectOfType<NewServerScript>());
                    Destroy(FindObjectOfType<NewServerScript>());
                    FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
                }

                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 2.075f)) / 2);
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
            }
            else
            {
                #region Health management
                // Colour is applied only to the icon and fill; startCol restores it before the
                // background frame is drawn.
                AdjustLengthHP();
                GUI.color = healthCol;
                GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80, Screen.height / 80, Screen.width / 15, Screen.width / 15), string.Empty, "Health Icon");
                GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80 + (Screen.width / 12), Screen.height / 80 + Screen.width / 30 - Screen.height / 30, healthBarLength, Screen.height / 15), string.Empty, "Health Bar Fill");
                GUI.color = startCol;
                GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80 + (Screen.width / 12), Screen.height / 80 + Screen.width / 30 - Screen.height / 30, Screen.width / 4, Screen.height / 15), string.Empty, "Health Bar BG");
                #endregion

                #region Injury Stuff
                if (injuryOpac > 0)
                {
                    // Draws the overlay at injuryOpac alpha, then puts GUI alpha back to 1 for the
                    // elements drawn after it.
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, injuryOpac);
                    GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), injury, ScaleMode.StretchToFill);
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
                }
                #endregion


                #region Movement Analogue
                if (moveSpeed > 0)
                {
                    // Background is centred on where the move finger first touched, the knob on
                    // its clamped current position; both sit off-screen while no finger is down.
                    GUI.Box(new Rect(xMovePosTemp - analogueSize / 2, yMovePosTemp - analogueSize / 2, analogueSize, analogueSize), string.Empty, "AnalogueBG");
                    GUI.Box(new Rect(xMovePos - miniAnalogueSize / 2, yMovePos - miniAnalogueSize / 2, miniAnalogueSize, miniAnalogueSize), string.Empty, "AnalogueStick");
                }
                #endregion

                GUI.Box(new Rect(Screen.width / 2 - Screen.height / 30, Screen.height / 2 - Screen.height / 30, Screen.height / 15, Screen.height / 15), string.Empty, "Crosshair");

                #region Attack Button
                // Tapping the fire button toggles the weapon animator's Firing flag, and for the
                // flamethrower also flips the synced flaming state.
                if (GUI.Button(attackRect, string.Empty, "Fire"))
                {
                    weaponAnim.SetBool("Firing", !weaponAnim.GetBool("Firing"));

                    if (weaponAnim.name == "Flame")
                    {
                        CmdSetFlame(!flaming);
                    }
                }
                #endregion

                #region Guns and stuff
                // The current weapon's button, styled by its own name, toggles the drop-down; a
                // down arrow below opens it too.
                if (GUI.Button(new Rect(Screen.width - (Screen.width / 4 * 1.075f), Screen.height / 40, Screen.width / 4, (Screen.width / 4) / 5.915f), string.Empty, weaponAnim.name))
                {
                    showGuns = !showGuns;
                }

                if (!showGuns)
                {
                    if (GUI.Button(new Rect(Screen.width - (Screen.width / 4 * 1.075f / 2) - Screen.width / 60, Screen.height / 40 + (Screen.width / 4) / 5.915f * 1.1f, Screen.width / 30, Screen.width / 30), string.Empty, "DownArrow"))
                    {
                        showGuns = true;
                    }
                }

                if (showGuns)
                {
                    // The drop-down area is two buttons tall and lists every loadout weapon except
                    // the active one.
                    GUILayout.BeginArea(new Rect(Screen.width - Screen.width / 4 * 1.075f, Screen.height / 40 + (Screen.width / 4) / 5.915f * 1.1f, Screen.width / 4, (Screen.width / 4) / 5.915f * 1.1f * 2));
                    for (int i = 0; i < primarySecondarySidearm.Length; i++)
                    {
                        if (primarySecondarySidearm[i].name != weaponAnim.name)
                        {
                            if (GUILayout.Button(string.Empty, primarySecondarySidearm[i].name, GUILayout.Height(Screen.width / 4 / 5.915f)))
                            {
                                // Swaps the visible first-person weapon, points currentGun at it
                                // and tells the server so other clients swap their third-person
                                // model.
                                weaponAnim.gameObject.SetActive(false);
                                primarySecondarySidearm[i].gameObject.SetActive(true);
                                weaponAnim = primarySecondarySidearm[i];
                                currentGun = weaponAnim.GetComponentInChildren<Gun>();

                                CmdSetGun(weaponAnim.name);

                                showGuns = false;
                            }
                            GUILayout.Space((Screen.width / 4 / 5.915f) / 10);
                        }
                    }
                    GUILayout.EndArea();

                    if (GUI.Button(new Rect(Screen.width - (Screen.width / 4 * 1.075f / 2) - Screen.width / 60, Screen.height / 40 + (Screen.width / 4) / 5.915f * 1.1f * 3.1f, Screen.width / 30, Screen.width / 30), string.Empty, "UpArrow"))
                    {
                        showGuns = false;
                    }
                }
                #endregion


                #region Guide buttons
                if (GUI.Button(guideRect, string.Empty, "Guide"))
                {
                    SpawnGuide();
                }
                #endregion

                #region Mobile Shenanigans
                foreach (Touch touch in Input.touches)
                {
                    #region Mobile Attack Control
                    if (touch.phase == TouchPhase.Began)
                    {
                        // A touch that begins inside the fire button starts firing and turns the
                        // synced flame on.
                        if (new Rect(attackRect.x, Screen.height - attackRect.y - attackRect.height, attackRect.width, attackRect.height).Contains(touch.position))
                        {
                            weaponAnim.SetBool("Firing", true);
                            CmdSetFlame(true);
                        }
                    }
                    #endregion

                    #region Spawn the guide
                    if (touch.phase == TouchPhase.Began)
                    {
                        if (new Rect(guideRect.x, Screen.height - guideRect.y - guideRect.height, guideRect.width, guideRect.height).Contains(touch.position))
                        {
                            SpawnGuide();
                        }
                    }
                    #endregion

                    #region Mobile Attack Shenanigans
                    // Lifting any finger on the right half of the screen stops firing and turns
                    // the flame off.
                    if (touch.phase == TouchPhase.Ended)
                    {
                        if (new Rect(Screen.width / 2, 0f, Screen.width / 2, Screen.height).Contains(touch.position))
                        {
                            weaponAnim.SetBool("Firing", false);
                            CmdSetFlame(false);
                        }
                    }
                    #endregion
                }
                #endregion


                #region Chat Controls
                // Quick-chat button toggles a column of preset messages below it.
                if (GUI.Button(new Rect(Screen.width / 2, Screen.height / 40, Screen.width / 6, Screen.width / 6 / 3.171f), string.Empty, "QuickChat"))
                {
                    chatting = !chatting;
                }
                
                if (chatting)
                {
                    GUILayout.BeginArea(new Rect(Screen.width / 2, Screen.height / 40 + Screen.width / 6 / 3.171f, Screen.width / 6, Screen.width / 6 / 3.171f * 7));
                    
                    for (int i = 0; i < possibleChats.Length; i++)
                    {
                        if (GUILayout.Button(string.Empty, possibleChats[i], GUILayout.Height(Screen.width / 6 / 3.171f)))
                        {
                            // Sends the sender's name with the chosen index; the server spreads it
                            // to all clients through RpcChatUpdate.
                            CmdAddToChat(playerName + ": ", i);
                            chatting = false;
                        }
                    }
                    GUILayout.EndArea();

                }

                

                if (chatLogAlpha > 0)
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, chatLogAlpha);
                    GUI.Box(new Rect(0 , Screen.height / 4, Screen.width / 4, Screen.height / 2), string.Empty);
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, chatLogAlpha);
                    GUILayout.BeginArea(new Rect(0 , Screen.height / 4, Screen.width / 4, Screen.height / 2));
                    // The scroll view draws every logged line at a font size of a twenty-fifth of
                    // screen height.
                    GUILayout.BeginScrollView(scrollPos, GUIStyle.none, GUIStyle.none);

                    for (int a = 0; a < chatLog.Count; a++)
                    {
                        skin.label.fontSize = Screen.height / 25;
                        GUILayout.Label(chatLog[a]);
                    }

                    GUILayout.EndScrollView();
                    GUILayout.EndArea();
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
                }

                // Promotion banner, faded by LevelUp.
                if (promotionAlpha > 0)
                {
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, promotionAlpha);
                    GUI.Box(new Rect(Screen.width / 4, Screen.height / 6, Screen.width / 2, (Screen.width / 2) / 3.174f), string.Empty, "Promoted");
                    GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
                }
                #endregion
            }
        }
        else
        {
            if (dead == true)
            {
                // While dead, the injury texture covers the whole screen at the current GUI alpha.
                GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), injury, ScaleMode.StretchToFill);
            }
        }
    }

    #region Animation stuff
    /// <summary>
    /// Plays one of animSounds through the third-person rig's audio source with a small random
    /// pitch change of 0.95 to 1.05.
    /// </summary>
    void Play(int i)
    {
        multiPlayerAnim.GetComponent<AudioSource>().pitch = Random.Range(0.95f, 1.05f);
        multiPlayerAnim.GetComponent<AudioSource>().PlayOneShot(animSounds[i]);
    }

    void ResetMelee()
    {

    }
    #endregion

    void Update()
    {
        #region Flamethrower Stuff
        // Runs on every copy, driven by the synced weapon name and flaming flag, so all players
        // see and hear a teammate's flamethrower start and stop.
        if (!dead)
        {
            if (currentWeaponActive == "Flame")
            {
                if (flaming)
                {
                    if (!flameEffect.isPlaying)
                    {
                        flameEffect.Play();
                        flameEffect.GetComponent<AudioSource>().Play();
                    }
                }
                else if(!flaming)
                {
                    if (flameEffect.isPlaying)
                    {
                        flameEffect.Stop();
                        flameEffect.GetComponent<AudioSource>().Stop();
                    }
                }
            }
        }
        #endregion

        // Everything below acts only for the player this client owns.
        if (!isLocalPlayer)
        {
            return;
        }

        #region Respawn Stuff
        // Survival uses its own respawn path, which waits for the wave to end; other scenes use
        // the timed respawn.
        if (dead && !spawning && canRespawn)
        {
            if(NetworkManager.networkSceneName == "Survival")
            {
                StartCoroutine(CmdRespawnSurvival());
            }
            else
            {
                StartCoroutine(CmdRespawn());
            }
        }
        #endregion

        #region Crazy nuke stuff
        // Keyboard shortcuts: Space applies 4 damage and E grants 25 EXP.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TakeDamage(4f);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            RpcIncreaseEXP(25f);
        }
        #endregion

        #region Moving Control
        //FIRST PERSON
        if (!dead)
        {
            #region Mobile Control
            for (int i = 0; i < Input.touchCount; i++)
            {

                #region Look Setters
                // A touch beginning on the right half becomes the look finger and stores its start
                // point and the angles at that moment.
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        lookFinger = Input.touches[i].fingerId;
                        firstPointAim =  Input.touches[i].position;

                        xAngTemp = xAngle;
                        yAngTemp = yAngle;
                    }
                }
                #endregion
                #region Looking Control
                if (Input.touches[i].phase == TouchPhase.Moved && Input.touches[i].fingerId == lookFinger)
                {
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        secondPointAim = Input.touches[i].position;
                        // Angle offsets scale with sensitivity over screen size: at 1920 wide and
                        // sensitivity 240, dragging 960 pixels right adds 120 degrees of yaw.
                        // Vertical drag uses half the sensitivity over height, and moving up
                        // lowers yAngle.
                        xAngle = xAngTemp + (secondPointAim.x - firstPointAim.x) * aimSensitivity / Screen.width;
                        yAngle = yAngTemp - (secondPointAim.y - firstPointAim.y) * aimSensitivity /2 / Screen.height;
                    }
                }
                #endregion

                #region Normal Movement

                #region Move Setters
                // A touch beginning on the left half becomes the move finger; its y is flipped
                // into GUI coordinates to place the stick.
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    if (Input.touches[i].position.x < Screen.width / 2)
                    {
                        moveFinger = Input.touches[i].fingerId;
                        firstPointMove =  Input.touches[i].position;
                        xMovePosTemp = firstPointMove.x;
                        yMovePosTemp = Screen.height - firstPointMove.y;
                    }
                }
                #endregion
                #region Walking Control
                // Runs for every phase of the move finger, including the frame it touches down,
                // while a stick centre is set.
                if (Input.touches[i].fingerId == moveFinger && xMovePosTemp > 0)
                {
                    secondPointMove = Input.touches[i].position;
                    xMovePos = xMovePosTemp + (secondPointMove.x - firstPointMove.x);
                    yMovePos = yMovePosTemp - (secondPointMove.y - firstPointMove.y);

                    // Keeps the knob within half the stick size of the centre, which limits
                    // deflection to plus or minus 1.
                    xMovePos = Mathf.Clamp(xMovePos, xMovePosTemp - (analogueSize / 2), xMovePosTemp + (analogueSize / 2));
                    yMovePos = Mathf.Clamp(yMovePos, yMovePosTemp - (analogueSize / 2), yMovePosTemp + (analogueSize / 2));

                    // Reduces to (knob - centre) / half size. With a 216 pixel stick, 54 pixels
                    // right gives 0.5. Y uses centre - knob, because GUI y grows downward, so
                    // pushing up is forward. At zero offset the division by zero yields -0 and the
                    // value stays 0.
                    xMovePercent = (1 * 100) / -((analogueSize / 2) / (xMovePosTemp - xMovePos)) / 100;
                    yMovePercent = (1 * 100) / ((analogueSize / 2) / (yMovePosTemp - yMovePos)) / 100;

                    // Deflections within plus or minus 0.2 count as none; otherwise speed is
                    // deflection times moveSpeed, for example 0.5 × 4 = 2.
                    if (xMovePercent < -0.2f || xMovePercent > 0.2f)
                    {
                        sideSpeed = xMovePercent * moveSpeed;
                    }
                    else
                    {
                        sideSpeed = 0f;
                    }

                    if (yMovePercent < -0.2f || yMovePercent > 0.2f)
                    {
                        forwardSpeed = yMovePercent * moveSpeed;
                    }
                    else
                    {
                        forwardSpeed = 0f;
                    }
                }
                #endregion
                #region Resetters
                // Lifting the move finger stops walking, hides the stick off-screen and frees the
                // finger slot.
                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == moveFinger)
                {
                    forwardSpeed = 0f;
                    sideSpeed = 0f;
                    xMovePos = -500f;
                    yMovePos = -500f;
                    xMovePosTemp = -500f;
                    yMovePosTemp = -500f;

                    moveFinger = 20;
             }

                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == lookFinger)
                {
                    lookFinger = 20;
                }
                #endregion
                #endregion
            }
            #endregion

            #region Motion Stuff
            if (GetComponent<CharacterController>())
            {
                // Motion is built in the body's rotation with a constant downward -8.4 on y so the
                // controller keeps pressing toward the ground.
                motion = transform.rotation * new Vector3(sideSpeed, -8.4f, forwardSpeed);
                // Scales the whole vector by 0.7 only when both axes are at full deflection, which
                // slows full diagonals.
                motion *= (Mathf.Abs(xMovePercent) == 1 && Mathf.Abs(yMovePercent) == 1) ? .7f : 1f;
                if (multiPlayerAnim)
                {
                    multiPlayerAnim.SetFloat("Forward", forwardSpeed);
                    multiPlayerAnim.SetFloat("Side", sideSpeed);
                }

                if (weaponAnim)
                {
                    weaponAnim.SetFloat("MoveSpeed", new Vector2(sideSpeed, forwardSpeed).magnitude);
                }

                GetComponent<CharacterController>().Move(motion * Time.deltaTime);
            }
            #endregion
            #region Cam Stuff
            if (transform.parent != null)
            {
                // Yaw turns the body, using local rotation when the player is parented to
                // something.
                transform.localRotation = Quaternion.Euler(0f, xAngle, 0f);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0f, xAngle, 0f);
            }

            yAngle = Mathf.Clamp(yAngle, -upDownRange, upDownRange);
            // Pitch turns only the camera and the spine pivot. spineToRotate then copies
            // spineReference's world rotation every frame.
            cam.localRotation = Quaternion.Euler(yAngle, 0f, 0f);

            spineRotatePoint.localEulerAngles = new Vector3(yAngle, 0, 0);
            spineToRotate.eulerAngles = spineReference.eulerAngles;
            #endregion
        }
        #endregion
    }

    /// <summary>
    /// Bar and colour follow the health fraction. At 50 of 100: width is half of
    /// maxHealthBarLength, green = 0.5 - 0.5 = 0, red = 0.8 - 0.5 = 0.3. At full health green is
    /// 0.5 and red -0.2.
    /// </summary>
    void AdjustLengthHP()
    {
        healthBarLength = maxHealthBarLength * (health / maxHealth);
        healthCol.g = (health / maxHealth) - 0.5f;
        healthCol.r = 0.8f - (health / maxHealth);
        healthCol.a = 1f;
    }

    /// <summary>
    /// Flash on hit: opacity restarts at 0, rises to full in 0.1 s, holds until 0.2 s, then fades
    /// out over 0.8 s. Only the fade-out handle is stored, so a new hit stops the pending fade-out
    /// before its own.
    /// </summary>
    public IEnumerator Injury()
    {
        injuryOpac = 0f;

        if (co != null)
        StopCoroutine(co);

        StartCoroutine(ChangeInjuryOpac(1f, 0.1f));
        yield return new WaitForSeconds(0.2f);

        co = StartCoroutine(ChangeInjuryOpac(0f, 0.8f));
    }

    /// <summary>
    /// Same timed lerp as ChangeChatOpac, applied to injuryOpac.
    /// </summary>
    IEnumerator ChangeInjuryOpac(float goal, float speed)
    {
        float elapsedTime = 0f;
        float startVal = injuryOpac;

        while (elapsedTime < speed)
        {
            injuryOpac = Mathf.Lerp(startVal, goal, (elapsedTime / speed));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        injuryOpac = goal;
    }

    #region Needed for shooting
    /// <summary>
    /// Sends the camera ray and first fire point's pose to the server, which applies all hit,
    /// damage and ammo logic.
    /// </summary>
    public void BoomBoom()
    {
        CmdShootGun(cam.position, cam.forward, currentGun.firePoints[0].position, currentGun.firePoints[0].rotation);
    }

    [Command]
    void CmdShootGun(Vector3 aimPos, Vector3 fwd, Vector3 muzzlePos, Quaternion muzzleRot)
    {
        if (currentGun.CanShoot())
        {
            currentGun.nextPossibleShootTime = Time.time + currentGun.secondsBetweenShots;

            RaycastHit hit;

            if (Physics.Raycast(aimPos, fwd, out hit, 200f, mask))
            {
                // Damage goes to an Entity on the hit collider, or failing that one on a parent.
                // Either case spawns a flesh impact on all clients; other surfaces get a stone
                // impact at the hit point.
                if (hit.collider.GetComponent<Entity>())
                {
                    hit.collider.GetComponent<Entity>().TakeDamage(currentGun.bulletDamage);
                    GameObject bulletimpactEffect = Instantiate(Resources.Load("BulletImpactFleshSmallEffect") as GameObject, hit.collider.ClosestPoint(hit.point), currentGun.aimPoint.rotation);
                    NetworkServer.Spawn(bulletimpactEffect);
                    // If the target is dead after the hit, the shooter gains 5 EXP, Survival
                    // counts a kill, and the collider is turned off so later rays pass through.
                    if (hit.collider.GetComponent<Entity>().dead)
                    {
                        RpcIncreaseEXP(5f);
                        if (SceneManager.GetActiveScene().name == "Survival")
                        {
                            FindObjectOfType<MultiSpawner>().CmdIncreaseKills();
                        }
                        hit.collider.enabled = false;
                    }
                }
                else if (hit.collider.GetComponentInParent<Entity>())
                {
                    hit.collider.GetComponentInParent<Entity>().TakeDamage(currentGun.bulletDamage);
                    GameObject bulletimpactEffect = Instantiate(Resources.Load("BulletImpactFleshSmallEffect") as GameObject, hit.collider.ClosestPoint(hit.point), currentGun.aimPoint.rotation);
                    NetworkServer.Spawn(bulletimpactEffect);
                    if (hit.collider.GetComponentInParent<Entity>().dead)
                    {
                        RpcIncreaseEXP(5f);
                        if (SceneManager.GetActiveScene().name == "Survival")
                        {
                            FindObjectOfType<MultiSpawner>().CmdIncreaseKills();
                        }
                        hit.collider.enabled = false;
                    }
                }
                else
                {
                    GameObject bulletimpactEffect = Instantiate(Resources.Load("BulletImpactStoneEffect") as GameObject, hit.point, currentGun.aimPoint.rotation);
                    NetworkServer.Spawn(bulletimpactEffect);
                }
            }

			RpcCheckFlash (muzzlePos, muzzleRot);

            // Every counted shot uses one round; the new count is sent to clients, which start the
            // reload animation at zero.
            currentGun.currentAmmoInMag--;
            RpcPlaySound();
            RpcSetAmmo(currentGun.currentAmmoInMag);
            RpcSetReload();
        }
    }

    [ClientRpc]
	void RpcCheckFlash(Vector3 muzzlePos, Quaternion muzzleRot)
	{
		// Each client spawns its own unnetworked muzzle flash at the sent pose, turned 90 degrees
		// about y, only if the current gun has one.
		if (currentGun != null && currentGun.muzzleFlash)
		{
			GameObject gunshotFlash = Instantiate(Resources.Load("MuzzleFlashEffect") as GameObject, muzzlePos, muzzleRot);
			gunshotFlash.transform.Rotate(0f, 90f, 0f);
		}
	}

    [Command]
    void CmdSetFlame(bool flame)
    {
        // Synced to all copies; Update on each turns the flame effect on or off from it.
        flaming = flame;
    }

    /// <summary>
    /// Starts the reload animation once the magazine is empty.
    /// </summary>
    void RpcSetReload()
    {
        if (currentGun.currentAmmoInMag == 0)
        {
                weaponAnim.SetBool("Reloading", true);
        }
    }
	
    [ClientRpc]
	void RpcPlaySound()
	{
		// Picks the AudioSource of the weapon whose name matches the synced active weapon and
		// plays its clip through the third-person rig with a little random pitch.
		AudioSource gunshotSound = null;

		foreach (AnimEvents weapon in possibleWeapons)
		{
			if (weapon.name == currentWeaponActive)
			{
				gunshotSound = weapon.GetComponent<AudioSource>();
			}
		}
		multiPlayerAnim.GetComponent<AudioSource>().pitch = Random.Range (0.95f, 1.05f);
		multiPlayerAnim.GetComponent<AudioSource>().PlayOneShot(gunshotSound.clip);
	}
	
    [Command]
    public void CmdReload()
    {
        // The flamethrower and the weapon named "AT" are never refilled here; other guns get a
        // full magazine, and the count is sent to all clients.
        if (currentWeaponActive != "Flame" && currentWeaponActive != "AT")
        {
            if (currentGun != null)
            {
                currentGun.currentAmmoInMag = currentGun.ammoPerMag;

                RpcSetAmmo(currentGun.currentAmmoInMag);
            }
        }
    }
    #endregion

    #region Needed for exp and gun and stuff
    #region NetworkStuff
    [Command]
    public void CmdSetName(string nameToSet)
    {
        // Sets the synced name on the server and updates the server's label at once; other clients
        // pick it up when their delayed SetName runs.
        playerName = nameToSet;
        GetComponentInChildren<TextMesh>().text = playerName;
        SetName();
    }

    void SetName()
    {
        GetComponentInChildren<TextMesh>().text = playerName;
    }

    #region Setammo and Shit
    [ClientRpc]
    void RpcSetAmmo(int i)
    {
        // Clients overwrite their magazine count with the server's and start reloading at zero.
        if(currentGun != null)
        {
            currentGun.currentAmmoInMag = i;

            if (currentGun.currentAmmoInMag == 0)
            {
                weaponAnim.SetBool("Reloading", true);
            }
        }
    }
    #endregion
    #region Respawn Stuff
    /// <summary>
    /// Local-only timed respawn: death pose, weapon hidden, camera sinks, collider and controller
    /// turned off everywhere, a death recorded in EndLevel. Then a 2 s wait, a 1 s fade out, a move
    /// to a spawn point, 1 s, and a fade in. The player is then restored, healed through a -1000
    /// TakeDamage call, reloaded and marked alive on the server.
    /// </summary>
    IEnumerator CmdRespawn()
    {
        Debug.Log("Respawning");
        spawning = true;
        canRespawn = false;

        multiPlayerAnim.SetBool("Dead", true);
        weaponAnim.gameObject.SetActive(false);

        StartCoroutine(CameraDeath());
        CmdDoDeathStuff();

        FindObjectOfType<EndLevel>().AddDeath();

        yield return new WaitForSeconds(2f);
        StartCoroutine(Fade.FadeScreen(1f, 1f));

        yield return new WaitForSeconds(1f);
        // Moves to the first NetworkStartPosition found, the same one each time.
        transform.position = FindObjectOfType<NetworkStartPosition>().transform.position;

        yield return new WaitForSeconds(1f);
        StartCoroutine(Fade.FadeScreen(0f, 1f));

        multiPlayerAnim.SetBool("Dead", false);
        weaponAnim.gameObject.SetActive(true);

        CmdDoSpawnStuff();
        cam.localPosition = new Vector3(0f, 0.5f, 0f);
        TakeDamage(-1000f);
        CmdReload();
        CmdNotDead();

        ShowAdvertisement();

        spawning = false;
        Invoke("SetSpawny", 2f);
    }

    /// <summary>
    /// Survival respawn: reports the death and a loss check to the spawner, plays death, then waits
    /// frame by frame until the spawner reports the wave complete. After that it moves to a spawn
    /// point and restores the player, switching back from the survival death camera to the player
    /// camera.
    /// </summary>
    IEnumerator CmdRespawnSurvival()
    {
        Debug.Log("RespawningSurvival");
        spawning = true;
        canRespawn = false;

        MultiSpawner spawner = FindObjectOfType<MultiSpawner>();

        spawner.CmdCheckLoss();
        spawner.CmdIncreaseDeaths();

        multiPlayerAnim.SetBool("Dead", true);
        weaponAnim.gameObject.SetActive(false);

        StartCoroutine(CameraDeath());
        CmdDoDeathStuff();
        while (!spawner.waveComplete)
        {
            yield return null;
        }

            transform.position = FindObjectOfType<NetworkStartPosition>().transform.position;

            multiPlayerAnim.SetBool("Dead", false);
            weaponAnim.gameObject.SetActive(true);

            CmdDoSpawnStuff();
            deathCam.enabled = false;
            deathCam.GetComponent<AudioListener>().enabled = false;
            cam.gameObject.SetActive(true);
            cam.localPosition = new Vector3(0f, 0.5f, 0f);
            TakeDamage(-1000f);
            CmdReload();
            CmdNotDead();
            spawning = false;
            Invoke("SetSpawny", 2f);
    }

    /// <summary>
    /// Removes the player tag and turns off collision and movement on every client, so the body no
    /// longer blocks or counts as a target.
    /// </summary>
    [Command]
    void CmdDoDeathStuff()
    {
        RpcDoDeathStuff();
    }

    [ClientRpc]
    void RpcDoDeathStuff()
    {
        gameObject.tag = "Untagged";
        GetComponent<Collider>().enabled = false;
        GetComponent<CharacterController>().enabled = false;
    }


    [Command]
    void CmdDoSpawnStuff()
    {
        RpcDoSpawnStuff();
    }

    /// <summary>
    /// Reverses RpcDoDeathStuff on every client.
    /// </summary>
    [ClientRpc]
    void RpcDoSpawnStuff()
    {
        gameObject.tag = "Player";
        GetComponent<Collider>().enabled = true;
        GetComponent<CharacterController>().enabled = true;
    }

    void SetSpawny()
    {
        canRespawn = true;
    }

    [Command]
    void CmdNotDead()
    {
        dead = false;
    }
    #endregion

    /// <summary>
    /// Lowers the camera from its current local position to y = -0.75 over one second. In Survival
    /// it then swaps to the scene camera tagged "SurvivalCam" and shows an ad on non-server
    /// clients.
    /// </summary>
    IEnumerator CameraDeath()
    {
        Vector3 startPos = cam.localPosition;
        Vector3 endPos = new Vector3(0f, -0.75f, 0f);
        float elapsedTime = 0f;

        while (elapsedTime < 1f)
        {
            cam.localPosition = Vector3.Lerp(startPos, endPos, (elapsedTime / 1f));
            elapsedTime += Time.deltaTime;
            yield return null;
        }

        if (NetworkManager.networkSceneName == "Survival")
        {
            cam.gameObject.SetActive(false);
            deathCam = GameObject.FindGameObjectWithTag("SurvivalCam").GetComponent<Camera>();
            deathCam.enabled = true;
            deathCam.GetComponent<AudioListener>().enabled = true;
            ShowAdvertisement();
        }
    }
    #endregion
    #region Exp And Loot Crate

    /// <summary>
    /// Broadcast to all clients, but only the owning client stores anything. EXP and level live in
    /// local PlayerPrefs.
    /// </summary>
    [ClientRpc]
    void RpcIncreaseEXP(float exp)
    {
        if (!isLocalPlayer)
        {
            return;
        }

        PlayerPrefs.SetFloat("EXP", PlayerPrefs.GetFloat("EXP") + exp);

        // Reaching the goal raises the level, resets EXP to 0 with any excess dropped, and sets
        // the next goal to level × 100 (reaching level 3 makes it 300) before showing the
        // promotion banner.
        if (PlayerPrefs.GetFloat("EXP") >= MainMenu.goalExp)
        {
            PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);
            PlayerPrefs.SetFloat("EXP", 0f);

            MainMenu.goalExp = PlayerPrefs.GetInt("Level") * 100;

            StartCoroutine(LevelUp());
        }
    }

    /// <summary>
    /// Banner fades in over 0.5 s from zero, then a fade-out over 1 s starts two seconds after the
    /// fade-in began.
    /// </summary>
    public IEnumerator LevelUp()
    {
        promotionAlpha = 0f;

        if (promCo != null)
        StopCoroutine(promCo);

        promCo = StartCoroutine(ChangeLevelOpac(1f, 0.5f));
        yield return new WaitForSeconds(2f);

        promCo = StartCoroutine(ChangeLevelOpac(0f, 1f));
    }

    IEnumerator ChangeLevelOpac(float goal, float speed)
    {
        float elapsedTime = 0f;
        float startVal = promotionAlpha;

        while (elapsedTime < speed)
        {
            promotionAlpha = Mathf.Lerp(startVal, goal, (elapsedTime / speed));
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        promotionAlpha = goal;
    }
    #endregion
    #region Rocket Launcher
    /// <summary>
    /// Aims the rocket fire point at whatever the camera ray hits within 200 units, on any layer,
    /// or at a point 200 units ahead if nothing is hit. It then asks the server to spawn the rocket
    /// there.
    /// </summary>
    public void CmdShootRocket()
    {

        RaycastHit hit;

        if (Physics.Raycast(cam.position, cam.forward, out hit, 200f))
        {
            if (hit.collider != null)
            {
                rocketFirePoint.LookAt(hit.point);
            }
            else
            {
                rocketFirePoint.LookAt(cam.position + cam.forward * 200f);
            }
        }
        else
        {
            rocketFirePoint.LookAt(cam.position + cam.forward * 200f);
        }

        CmdSpawnRocket(rocketFirePoint.position, rocketFirePoint.rotation);
    }

    [Command]
    void CmdSpawnRocket(Vector3 firePos, Quaternion fireRot)
    {
        // The rocket is created on the server and spawned on all clients.
        GameObject rocket = Instantiate(rocketEffect, firePos, fireRot);

        NetworkServer.Spawn(rocket);
    }
    #endregion
    #endregion

    void SpawnGuide()
    {
        // In Survival the flag is cleared on every call, so guides never spawn there.
        if (SceneManager.GetActiveScene().name == "Survival")
        {
            canSpawnGuide = false;
        }

        if (canSpawnGuide)
        {
            // The guide is made 4 units below the player with a plain Instantiate, so it exists
            // only on this client. The next one is allowed after ten seconds.
            Instantiate(guidePrefab, transform.position - (Vector3.up * 4f), transform.rotation);
            canSpawnGuide = false;
            Invoke("ResetGuide", 10f);
        }
    }

    void ResetGuide()
    {
        canSpawnGuide = true;
    }


}
