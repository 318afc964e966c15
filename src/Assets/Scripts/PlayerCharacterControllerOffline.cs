/*
 * Runs a single-player, first-person character on a touch screen. Each frame, Update reads
 * touches: the left half of the screen acts as a floating movement stick and the right half as a
 * drag-to-look area. It then moves the CharacterController and turns the body and camera. OnGUI
 * draws the HUD and pause menu from a GUISkin, and turns button presses and touches in the fire
 * and guide rectangles into firing, weapon switching and guide spawning. Shots are resolved at
 * once by CmdShootGun, which raycasts from the camera, damages EntityOffline targets, spends ammo
 * and adds experience stored in PlayerPrefs. When dead becomes true, Update starts one of two
 * respawn coroutines, guarded by the spawning flag, which heal, reload and return the player to
 * the StartPos object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
public class PlayerCharacterControllerOffline : EntityOffline
{
    [Header("")]
    public GameObject guidePrefab;
    public Texture injury;
    public GUISkin skin;
    /// <summary>
    /// Static, so the value set by the pause-menu slider (120 to 480) is shared by every instance.
    /// It is the number of degrees of yaw turned by a drag across the full screen width.
    /// </summary>
    public static float aimSensitivity = 240;
    public float moveSpeed = 4;
    /// <summary>
    /// xAngle is the body's yaw and yAngle the camera's pitch, both in degrees. Update rebuilds
    /// rotations from them every frame.
    /// </summary>
    public float xAngle = 0, yAngle;
    [Header("Looking Stuff")]
    public float upDownRange = 60;
    /// <summary>
    /// Knob centre of the movement stick in GUI coordinates, with y measured from the top. Negative
    /// values draw the stick off-screen while no movement finger is down.
    /// </summary>
    float xMovePos = -400, yMovePos = -400;
    /// <summary>
    /// Where the movement touch began, which is also the centre of the stick background. Update
    /// only moves the knob while xMovePosTemp is above zero.
    /// </summary>
    float xMovePosTemp = -400, yMovePosTemp = -400;
    /// <summary>
    /// Yaw and pitch captured when a look touch begins. The drag offset is added to these, so each
    /// new touch continues from the current view instead of snapping.
    /// </summary>
    float xAngTemp, yAngTemp;
    float injuryOpac;
    float maxHealthBarLength = Screen.width / 4;
    float analogueSize, miniAnalogueSize;
    /// <summary>
    /// fingerId of the tracked move and look touches. Each is set back to 20 when its finger lifts.
    /// </summary>
    int moveFinger = 20, lookFinger = 20;
    public bool pressing;
    /// <summary>
    /// Cleared when a guide is spawned; ResetGuide sets it again 10 seconds later.
    /// </summary>
    bool canSpawnGuide = true;
    /// <summary>
    /// Signed speeds along local x and z. Each is moveSpeed times the stick deflection, or 0 inside
    /// the 0.2 dead zone.
    /// </summary>
    float forwardSpeed, sideSpeed;
    /// <summary>
    /// Holds only the fade-out coroutine started by Injury, so a new hit can stop a running
    /// fade-out.
    /// </summary>
    Coroutine co;
    /// <summary>
    /// Fire and guide button rectangles in GUI space, with the origin at the top-left. The touch
    /// checks flip their y because Touch.position starts at the bottom-left.
    /// </summary>
    Rect attackRect, guideRect;
    [Header("Weapons")]
    public Gun currentGun;
    public LayerMask mask;
    public ParticleSystem flameEffect;
    public GameObject rocketEffect;
    /// <summary>
    /// Read each Update to start or stop flameEffect while the Flame weapon is active; it is
    /// written through CmdSetFlame.
    /// </summary>
    public bool flaming;
    float xMovePercent, yMovePercent;
    bool showGuns;
    float healthBarLength;
    /// <summary>
    /// True while a respawn coroutine runs, so Update starts only one respawn per death.
    /// </summary>
    bool spawning;
    /// <summary>
    /// Opacity of the "Promoted" banner, animated by ChangeLevelOpac and read in OnGUI.
    /// </summary>
    public float promotionAlpha;
    Coroutine promCo;
    [SerializeField]
    [Header("Animation")]
    public Animator weaponAnim;
    /// <summary>
    /// Animators for the three loadout slots, filled in Start from possibleWeapons. weaponAnim is
    /// assigned only from this array.
    /// </summary>
    public Animator[] primarySecondarySidearm;
    public AnimEvents[] possibleWeapons;
    public AudioClip[] animSounds;
    [Header("Pause Stuff")]
    public bool paused;
    Camera deathCam;
    void Awake()
    {
        // The health bar starts at full length, a quarter of the screen width.
        health = maxHealth;
        healthBarLength = maxHealthBarLength;
        MainMenu.playedAd = false;
        // If any NewServerScript exists in the scene, this whole object is destroyed at the end of
        // the frame.
        if(FindObjectOfType<NewServerScript>())
        {
            Destroy(gameObject);
        }
    }
    void Start()
    {
        startCol = GUI.color;
        injuryOpac = 0;
        // Stick background is a fifth of the screen height and the knob three quarters of that. At
        // 1080 px high this gives 216 and 162 px.
        analogueSize = Screen.height / 5;
        miniAnalogueSize = analogueSize * 0.75f;
        // Screen.width is an int, so these divisions truncate. At 1920x1080 this is x = 1600, y =
        // 1080 - 192 - 24 = 864, with a 192 px square.
        guideRect = new Rect(Screen.width - (Screen.width / 6), Screen.height - (Screen.width / 10) - (Screen.width / 80), Screen.width / 10, Screen.width / 10);
        // The fire button sits directly above the guide button with a gap of 0.2 of its height. At
        // 1920x1080 its y is 864 - 230.4 = 633.6.
        attackRect = new Rect(guideRect.x, guideRect.y - (guideRect.height * 1.2f), guideRect.width, guideRect.height);
        Invoke("SetName", 0.5f);
        for (int i = 0; i < possibleWeapons.Length; i++)
        {
            // A weapon fills a slot when its orderInLoadout equals the slot's entry in
            // Loadout.primSecSid. A later match overwrites an earlier one.
            if (possibleWeapons[i].orderInLoadout == Loadout.primSecSid[0])
            {
                primarySecondarySidearm[0] = possibleWeapons[i].GetComponent<Animator>();
            }
            if (possibleWeapons[i].orderInLoadout == Loadout.primSecSid[1])
            {
                primarySecondarySidearm[1] = possibleWeapons[i].GetComponent<Animator>();
            }
            // The sidearm slot is matched against its loadout index plus 11.
            if (possibleWeapons[i].orderInLoadout == Loadout.primSecSid[2] + 11)
            {
                primarySecondarySidearm[2] = possibleWeapons[i].GetComponent<Animator>();
            }
        }
        // The first slot is the weapon shown at start. Its Gun component is taken from its
        // children.
        weaponAnim = primarySecondarySidearm[0];
        currentGun = weaponAnim.GetComponentInChildren<Gun>();
        weaponAnim.gameObject.SetActive(true);
        // Fills the starting magazine, unless the weapon is named Flame or AT.
        CmdReload();
    }
    void OnGUI()
    {
        GUI.skin = skin;
        if (!dead)
        {

            if (GUI.Button(new Rect(0, 0, Screen.width / 12, Screen.width / 12), string.Empty, "Pause"))
            {
                paused = !paused;
            }
            // Returning at the end of this block skips the HUD and all touch handling in OnGUI
            // while paused. Update keeps running.
            if (paused)
            {
                GUI.Box(new Rect(Screen.width / 3.3f, 0, Screen.width / 2.525f, Screen.height), string.Empty, "Background");
                GUILayout.BeginArea(new Rect(Screen.width / 3, Screen.height / 4.25f, Screen.width / 3, Screen.height / 1.25f));
                GUILayout.BeginHorizontal();
                // Equal spacing on both sides centres the button in the area. Its width is the
                // area width / 5.87 * 4.646, so its shape follows its height.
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
                // Writes the static sensitivity directly, so the change applies from the next look
                // drag.
                aimSensitivity = GUILayout.HorizontalSlider(aimSensitivity, 120, 480, GUILayout.Height(Screen.width / 3 / 10));
                GUILayout.Space(Screen.height / 10);
                GUILayout.BeginHorizontal();
                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 2.075f)) / 2);
                if (GUILayout.Button(string.Empty, "Quit", GUILayout.Width(Screen.width / 3 / 5.87f * 2.075f), GUILayout.Height(Screen.width / 3 / 5.87f)))
                {
                    FindObjectOfType<FadeGUI>().StartLoading("Main Menu");
                }
                GUILayout.Space((Screen.width / 3 - (Screen.width / 3 / 5.87f * 2.075f)) / 2);
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
                return;
            }
            // Recomputes bar length and colour from health before they are drawn this pass.
            AdjustLengthHP();
            GUI.color = healthCol;
            GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80, Screen.height / 80, Screen.width / 15, Screen.width / 15), string.Empty, "Health Icon");
            // The fill is drawn with healthCol and the background at full width afterwards in the
            // original colour, both in the same rectangle.
            GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80 + Screen.width / 12, Screen.height / 80 + Screen.width / 30 - Screen.height / 30, healthBarLength, Screen.height / 15), string.Empty, "Health Bar Fill");
            GUI.color = startCol;
            GUI.Box(new Rect(Screen.width / 12 + Screen.width / 80 + Screen.width / 12, Screen.height / 80 + Screen.width / 30 - Screen.height / 30, Screen.width / 4, Screen.height / 15), string.Empty, "Health Bar BG");
            // Covers the screen with the injury texture at injuryOpac alpha, then restores alpha
            // to 1 for the widgets drawn after it.
            if (injuryOpac > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, injuryOpac);
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injury, ScaleMode.StretchToFill);
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1);
            }
            if (moveSpeed > 0)
            {
                //Movement Analogue
                GUI.Box(new Rect(xMovePosTemp - (analogueSize / 2), yMovePosTemp - (analogueSize / 2), analogueSize, analogueSize), string.Empty, "AnalogueBG");
                GUI.Box(new Rect(xMovePos - (miniAnalogueSize / 2), yMovePos - (miniAnalogueSize / 2), miniAnalogueSize, miniAnalogueSize), string.Empty, "AnalogueStick");
            }
            //Crosshair
            GUI.Box(new Rect(Screen.width / 2 - (Screen.height / 30), Screen.height / 2 - Screen.height / 30, Screen.height / 15, Screen.height / 15), string.Empty, "Crosshair");
            // A click toggles Firing. For the Flame weapon it also flips flaming, which Update
            // turns into starting or stopping the particle effect.
            if (GUI.Button(attackRect, string.Empty, "Fire"))
            {
                weaponAnim.SetBool("Firing", !weaponAnim.GetBool("Firing"));
                if (weaponAnim.name == "Flame")
                {
                    CmdSetFlame(!flaming);
                }
            }
            // The active weapon's object name doubles as the GUISkin style name, so each weapon
            // needs a matching style.
            if (GUI.Button(new Rect(Screen.width - ((Screen.width / 4) * 1.075f), Screen.height / 40, Screen.width / 4, (Screen.width / 4) / 5.915f), string.Empty, weaponAnim.name))
            {
                showGuns = !showGuns;
            }
            if (showGuns)
            {
                GUILayout.BeginArea(new Rect(Screen.width - ((Screen.width / 4) * 1.075f), Screen.height / 40 + ((Screen.width / 4) / 5.915f) * 1.1f, Screen.width / 4, ((Screen.width / 4) / 5.915f) * 1.1f * 2));
                for (int i = 0; i < primarySecondarySidearm.Length; i++)
                {
                    // Only the other two weapons get buttons, but the spacing is added for all
                    // three, so the list keeps the same height.
                    if (primarySecondarySidearm[i].name != weaponAnim.name)
                    {
                        if (GUILayout.Button(string.Empty, primarySecondarySidearm[i].name, GUILayout.Height((Screen.width / 4) / 5.915f)))
                        {
                            // Switching hides the old weapon, shows the new one, and reads its Gun
                            // component again so that shooting and reloading use the new magazine.
                            weaponAnim.gameObject.SetActive(false);
                            primarySecondarySidearm[i].gameObject.SetActive(true);
                            weaponAnim = primarySecondarySidearm[i];
                            currentGun = weaponAnim.GetComponentInChildren<Gun>();
                            showGuns = false;
                        }
                    }
                    GUILayout.Space(((Screen.width / 4) / 5.915f) / 10);
                }
                GUILayout.EndArea();
                if (GUI.Button(new Rect(Screen.width - ((((Screen.width / 4) * 1.075f) / 2) + (Screen.width / 60)), Screen.height / 40 + ((Screen.width / 4) / 5.915f) * 1.1f * 3.1f, Screen.width / 30, Screen.width / 30), string.Empty, "UpArrow"))
                {
                    showGuns = false;
                }
            }
            else
            {
                if (GUI.Button(new Rect(Screen.width - ((((Screen.width / 4) * 1.075f) / 2) + (Screen.width / 60)), Screen.height / 40 + ((Screen.width / 4) / 5.915f) * 1.1f, Screen.width / 30, Screen.width / 30), string.Empty, "DownArrow"))
                {
                    showGuns = true;
                }
            }
            if (GUI.Button(guideRect, string.Empty, "Guide"))
            {
                SpawnGuide();
            }
            // Touches are checked against the rectangles directly, so holding a finger on the fire
            // button keeps Firing true until that finger lifts.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // Converts the GUI rect to touch space. At 1920x1080 the fire button's y
                    // becomes 1080 - 633.6 - 192 = 254.4.
                    if (new Rect(attackRect.x, Screen.height - attackRect.y - attackRect.height, attackRect.width, attackRect.height).Contains(touch.position))
                    {
                        weaponAnim.SetBool("Firing", true);
                        CmdSetFlame(true);
                    }
                }
                if (touch.phase == TouchPhase.Began)
                {
                    if (new Rect(guideRect.x, Screen.height - guideRect.y - guideRect.height, guideRect.width, guideRect.height).Contains(touch.position))
                    {
                        SpawnGuide();
                    }
                }
                if (touch.phase == TouchPhase.Ended)
                {
                    // Lifting any finger on the right half of the screen stops firing and flaming,
                    // including a look finger.
                    if (new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height).Contains(touch.position))
                    {
                        weaponAnim.SetBool("Firing", false);
                        CmdSetFlame(false);
                    }
                }

            }
            // The banner is 3.174 times wider than it is tall. Alpha is restored to 1 afterwards.
            if (promotionAlpha > 0)
            {
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, promotionAlpha);
                GUI.Box(new Rect(Screen.width / 4, Screen.height / 6, Screen.width / 2, (Screen.width / 2) / 3.174f), string.Empty, "Promoted");
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, 1f);
            }
        }
        else if (dead)
        {
            // While dead, only the injury texture is drawn, at whatever alpha GUI.color already
            // has.
            GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), injury, ScaleMode.StretchToFill);
        }
    }
    void Play(int i)
    {
        GetComponent<AudioSource>().PlayOneShot(animSounds[i]);
    }
    void ResetMelee()
    {
    }
    // Update is called once per frame
    void Update()
    {
        if (!dead)
        {
            // The particle system and its AudioSource follow flaming. They are only started or
            // stopped on a change, so Play is not called again every frame.
            if (weaponAnim.name == "Flame")
            {
                if (flaming)
                {
                    if (!flameEffect.isPlaying)
                    {
                        flameEffect.Play();
                        flameEffect.GetComponent<AudioSource>().Play();
                    }
                }
                else
                {
                    if (!flaming && flameEffect.isPlaying)
                    {
                        flameEffect.Stop();
                        flameEffect.GetComponent<AudioSource>().Stop();
                    }
                }
            }
        }
        // Survival respawns wait for the wave to finish; other scenes use a fixed delay.
        if (dead && !spawning)
        {
            if (SceneManager.GetActiveScene().name == "Survival")
            {
                StartCoroutine(CmdRespawnSurvival());
            }
            else
            {
                StartCoroutine(CmdRespawn());
            }

        }
        // Space applies 4 damage and E grants 25 experience, whether or not the player is dead.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            TakeDamage(4);
        }
        if (Input.GetKeyDown(KeyCode.E))
        {
            IncreaseEXP(25);
        }
        if (!dead)
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    // A touch starting on the right half becomes the look finger. The current
                    // angles are saved as the base for the drag.
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        lookFinger = Input.touches[i].fingerId;
                        firstPointAim = Input.touches[i].position;
                        xAngTemp = xAngle;
                        yAngTemp = yAngle;
                    }
                }
                if (Input.touches[i].phase == TouchPhase.Moved && Input.touches[i].fingerId == lookFinger)
                {
                    if (Input.touches[i].position.x > Screen.width / 2)
                    {
                        secondPointAim = Input.touches[i].position;
                        // The angle is the base plus a scaled drag offset. With sensitivity 240 on
                        // a 1920 px screen, a 480 px drag right adds 60 degrees of yaw.
                        xAngle = xAngTemp + (secondPointAim.x - firstPointAim.x) * (aimSensitivity) / Screen.width;
                        // Pitch uses half the sensitivity over the screen height and subtracts, so
                        // dragging up looks up. A 270 px upward drag on 1080 px lowers yAngle by
                        // 30.
                        yAngle = yAngTemp - ((secondPointAim.y - firstPointAim.y) * ((aimSensitivity / 2)) / Screen.height);
                    }
                }
                // A touch starting on the left half becomes the move finger and places the stick
                // where it landed.
                if (Input.touches[i].phase == TouchPhase.Began)
                {
                    //If left side of screen
                    if (Input.touches[i].position.x < Screen.width / 2)
                    {
                        moveFinger = Input.touches[i].fingerId;
                        firstPointMove = Input.touches[i].position;
                        xMovePosTemp = firstPointMove.x;
                        // Stored in GUI space (y from the top), the same space the stick is drawn
                        // in.
                        yMovePosTemp = Screen.height - firstPointMove.y;
                    }
                }
                // This runs for every phase of the move finger, including the frame it begins and
                // the frame it ends.
                if (Input.touches[i].fingerId == moveFinger && xMovePosTemp > 0)
                {
                    secondPointMove = Input.touches[i].position;
                    xMovePos = xMovePosTemp + (secondPointMove.x - firstPointMove.x);
                    yMovePos = yMovePosTemp - (secondPointMove.y - firstPointMove.y);
                    // The knob is limited to a square of half the stick size around the touch-down
                    // point, so each axis deflects at most analogueSize / 2.
                    xMovePos = Mathf.Clamp(xMovePos, xMovePosTemp - (analogueSize / 2), xMovePosTemp + (analogueSize / 2));
                    yMovePos = Mathf.Clamp(yMovePos, yMovePosTemp - (analogueSize / 2), yMovePosTemp + (analogueSize / 2));
                    // This reduces to (xMovePos - xMovePosTemp) / (analogueSize / 2), from -1 to
                    // 1. With a 216 px stick and a 54 px drag right it is 0.5. With no offset the
                    // inner division yields infinity and the result is 0.
                    xMovePercent = (100 / -((analogueSize / 2) / (xMovePosTemp - xMovePos))) / 100;
                    // y grows downward in GUI space, so pushing the knob up gives a positive
                    // forward value.
                    yMovePercent = (100 / ((analogueSize / 2) / (yMovePosTemp - yMovePos))) / 100;
                    // Deflections of 0.2 or less are treated as zero. At 0.5 with moveSpeed 4,
                    // sideSpeed becomes 2.
                    if (xMovePercent < -0.2f || xMovePercent > 0.2f)
                    {
                        sideSpeed = xMovePercent * moveSpeed;
                    }
                    else
                    {
                        sideSpeed = 0;
                    }
                    if (yMovePercent < -0.2f || yMovePercent > 0.2f)
                    {
                        forwardSpeed = yMovePercent * moveSpeed;
                    }
                    else
                    {
                        forwardSpeed = 0;
                    }
                }
                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == moveFinger)
                {
                    forwardSpeed = 0;
                    sideSpeed = 0;
                    // Moving the stick to negative coordinates hides it and fails the xMovePosTemp
                    // > 0 check until a new move touch begins.
                    xMovePos = -500;
                    yMovePos = -500;
                    xMovePosTemp = -500;
                    yMovePosTemp = -500;
                    moveFinger = 20;
                }
                if (Input.touches[i].phase == TouchPhase.Ended && Input.touches[i].fingerId == lookFinger)
                {
                    lookFinger = 20;
                }
            }
            if (GetComponent<CharacterController>())
            {
                // The stick speeds are rotated by the body's facing. A constant -8.4 on y keeps
                // pushing the controller down.
                motion = transform.rotation * new Vector3(sideSpeed, -8.4f, forwardSpeed);
                // Only at a clamped corner, where both axes are exactly plus or minus 1, is the
                // whole motion scaled to 0.7.
                motion *= Mathf.Abs(xMovePercent) == 1 && Mathf.Abs(yMovePercent) == 1 ? 0.7f : 1;
                if (weaponAnim)
                {
                    weaponAnim.SetFloat("MoveSpeed", new Vector2(sideSpeed, forwardSpeed).magnitude);
                }
                GetComponent<CharacterController>().Move(motion * Time.deltaTime);
            }
            // With a parent, the yaw is applied relative to it, so the body turns with whatever
            // carries it.
            if (transform.parent != null)
            {
                transform.localRotation = Quaternion.Euler(0, xAngle, 0);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, xAngle, 0);
            }
            // Pitch is clamped to plus or minus upDownRange (60 by default) before it is applied
            // to the camera.
            yAngle = Mathf.Clamp(yAngle, -upDownRange, upDownRange);
            cam.localRotation = Quaternion.Euler(yAngle, 0, 0);
        }
    }
    void AdjustLengthHP()
    {
        // At a health ratio of 0.5, green becomes 0 and red 0.3. At a ratio of 1, green is 0.5 and
        // red -0.2.
        healthBarLength = maxHealthBarLength * (health / maxHealth);
        healthCol.g = health / maxHealth - 0.5f;
        healthCol.r = 0.8f - health / maxHealth;
        healthCol.a = 1;
    }
    public IEnumerator Injury()
    {
        // Starts from zero on every hit. Any earlier fade-out is stopped so that it cannot pull
        // the overlay back down during the flash.
        injuryOpac = 0;
        if (co != null)
        {
            StopCoroutine(co);
        }
        StartCoroutine(ChangeInjuryOpac(1, 0.1f));
        yield return new WaitForSeconds(0.2f);
        // The overlay fades in over 0.1 s, is left alone until 0.2 s after the hit, then fades out
        // over 0.8 s.
        co = StartCoroutine(ChangeInjuryOpac(0, 0.8f));
    }
    IEnumerator ChangeInjuryOpac(float goal, float speed)
    {
        float elapsedTime = 0;
        float startVal = injuryOpac;
        while (elapsedTime < speed)
        {
            // Interpolates from the value at start. The last frame assigns the goal exactly,
            // because elapsed time rarely lands on speed.
            injuryOpac = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        injuryOpac = goal;
    }
    public void BoomBoom()
    {
        // Aims with the camera's position and forward direction, and places the muzzle flash at
        // the gun's first fire point.
        CmdShootGun(cam.position, cam.forward, currentGun.firePoints[0].position, currentGun.firePoints[0].rotation);
    }
    void CmdShootGun(Vector3 aimPos, Vector3 fwd, Vector3 muzzlePos, Quaternion muzzleRot)
    {
        if (currentGun.CanShoot())
        {
            // The fire-rate gate: CanShoot is checked, then the next allowed time is pushed
            // secondsBetweenShots ahead.
            currentGun.nextPossibleShootTime = Time.time + currentGun.secondsBetweenShots;
            RaycastHit hit;
            // The ray reaches at most 200 units and only hits layers in mask.
            if (Physics.Raycast(aimPos, fwd, out hit, 200, mask))
            {
                if (hit.collider.GetComponent<EntityOffline>())
                {
                    // Targets with a PlayerCharacterController take no damage, but still get the
                    // flesh impact effect.
                    if (!hit.collider.GetComponent<PlayerCharacterController>())
                    {
                        hit.collider.GetComponent<EntityOffline>().TakeDamage(currentGun.bulletDamage);
                    }
                    Instantiate(Resources.Load("BulletImpactFleshSmallEffect") as GameObject, hit.collider.ClosestPoint(hit.point), currentGun.aimPoint.rotation);
                    // Every shot that finds the target dead grants 5 experience. Its collider is
                    // then disabled so later rays pass through it, and in Survival the kill is
                    // counted.
                    if (hit.collider.GetComponent<EntityOffline>().dead)
                    {
                        IncreaseEXP(5);
                        hit.collider.enabled = false;
                        if (SceneManager.GetActiveScene().name == "Survival")
                        {
                            FindObjectOfType<MultiSpawnerOffline>().CmdIncreaseKills();
                        }
                    }
                }
                else
                {
                    Instantiate(Resources.Load("BulletImpactStoneEffect") as GameObject, hit.point, currentGun.aimPoint.rotation);
                }
            }
            if (currentGun.muzzleFlash)
            {
                GameObject gunshotFlash = Instantiate(Resources.Load("MuzzleFlashEffect") as GameObject, muzzlePos, muzzleRot);
                // The muzzle flash prefab is turned 90 degrees about its Y axis after spawning.
                gunshotFlash.transform.Rotate(0f, 90f, 0f);
            }
            // Spends one round. RpcSetAmmo and RpcSetReload both set Reloading when the magazine
            // reaches 0.
            currentGun.currentAmmoInMag--;
            RpcPlaySound();
            RpcSetAmmo(currentGun.currentAmmoInMag);
            RpcSetReload();
        }
    }
    void CmdSetFlame(bool flame)
    {
        flaming = flame;
    }
    void RpcSetReload()
    {
        if (currentGun.currentAmmoInMag == 0)
        {
            weaponAnim.SetBool("Reloading", true);
        }
    }
    void RpcPlaySound()
    {
        AudioSource source = weaponAnim.GetComponent<AudioSource>();
        source.PlayOneShot(source.clip);
    }
    public void CmdReload()
    {
        // Flame and AT are never refilled here; other weapons get a full ammoPerMag.
        if (weaponAnim.name == "Flame" || weaponAnim.name == "AT")
        {
            return;
        }
        if (currentGun != null)
        {
            currentGun.currentAmmoInMag = currentGun.ammoPerMag;
            RpcSetAmmo(currentGun.currentAmmoInMag);
        }
    }
    void RpcSetAmmo(int i)
    {
        if (currentGun != null)
        {
            currentGun.currentAmmoInMag = i;
            if (currentGun.currentAmmoInMag == 0)
            {
                weaponAnim.SetBool("Reloading", true);
            }
        }
    }
    IEnumerator CmdRespawn()
    {
        // Setting spawning first stops Update from starting this coroutine again on later frames
        // while dead is still true.
        spawning = true;
        weaponAnim.gameObject.SetActive(false);
        StartCoroutine(CameraDeath());
        GetComponent<Collider>().enabled = false;
        GetComponent<CharacterController>().enabled = false;
        FindObjectOfType<EndLevelOffline>().AddDeath();
        // Sequence: the camera drops for 1 s, then after 2 s the screen fades out over 1 s, the
        // player is moved to StartPos, and the screen fades back in.
        yield return new WaitForSeconds(2);
        StartCoroutine(Fade.FadeScreen(1, 1));
        yield return new WaitForSeconds(1);
        transform.position = GameObject.FindGameObjectWithTag("StartPos").transform.position;
        StartCoroutine(Fade.FadeScreen(0, 1));
        weaponAnim.gameObject.SetActive(true);
        GetComponent<Collider>().enabled = true;
        GetComponent<CharacterController>().enabled = true;
        cam.localPosition = new Vector3(0, 0.5f, 0);
        // Negative damage of 100 heals the player. It is applied before dead is cleared.
        TakeDamage(-100);
        CmdReload();
        // dead is cleared last, so until now Update keeps skipping movement and OnGUI keeps
        // showing the death overlay.
        dead = false;
        spawning = false;
    }
    IEnumerator CmdRespawnSurvival()
    {
        spawning = true;
        MultiSpawnerOffline spawner = FindObjectOfType<MultiSpawnerOffline>();
        // The spawner is told of the death at once, before the camera drop starts.
        spawner.CmdCheckLoss();
        spawner.CmdIncreaseDeaths();
        weaponAnim.gameObject.SetActive(false);
        StartCoroutine(CameraDeath());
        GetComponent<Collider>().enabled = false;
        GetComponent<CharacterController>().enabled = false;
        // Polls every frame until the spawner reports the wave complete, then restores the player.
        while (!spawner.waveComplete)
        {
            yield return null;
        }
        weaponAnim.gameObject.SetActive(true);
        transform.position = GameObject.FindGameObjectWithTag("StartPos").transform.position;
        GetComponent<Collider>().enabled = true;
        GetComponent<CharacterController>().enabled = true;
        // Switches back from the survival camera that CameraDeath enabled, so that only one camera
        // and one AudioListener stay active.
        deathCam.enabled = false;
        deathCam.GetComponent<AudioListener>().enabled = false;
        cam.gameObject.SetActive(true);
        cam.localPosition = new Vector3(0, 0.5f, 0);
        TakeDamage(-100);
        CmdReload();
        dead = false;
        spawning = false;
    }
    IEnumerator CameraDeath()
    {
        // Lowers the camera from its current local position to y = -0.75 over one second,
        // linearly.
        Vector3 camPos = cam.localPosition;
        Vector3 endPos = new Vector3(0, -0.75f, 0);
        float elapsedTime = 0;
        while (elapsedTime < 1)
        {
            cam.localPosition = Vector3.Lerp(camPos, endPos, elapsedTime / 1);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        // In Survival the player camera is turned off and the camera tagged SurvivalCam takes
        // over.
        if (SceneManager.GetActiveScene().name == "Survival")
        {
            cam.gameObject.SetActive(false);
            deathCam = GameObject.FindGameObjectWithTag("SurvivalCam").GetComponent<Camera>();
            deathCam.enabled = true;
            deathCam.GetComponent<AudioListener>().enabled = true;
        }
        // Calls ShowAd on the scene's PlayRewardedAd at the end of every death-camera sequence.
        FindObjectOfType<PlayRewardedAd>().ShowAd();
    }
    void IncreaseEXP(float exp)
    {
        // Experience is kept in PlayerPrefs. Example: at level 2 with goal 200, EXP 190 plus 25
        // makes 215, so the level becomes 3, EXP resets to 0 (the extra 15 is dropped) and the
        // goal becomes 300.
        PlayerPrefs.SetFloat("EXP", PlayerPrefs.GetFloat("EXP") + exp);
        if (PlayerPrefs.GetFloat("EXP") >= MainMenu.goalExp)
        {
            PlayerPrefs.SetInt("Level", PlayerPrefs.GetInt("Level") + 1);
            PlayerPrefs.SetFloat("EXP", 0);
            MainMenu.goalExp = (PlayerPrefs.GetInt("Level")) * 100;
            StartCoroutine(LevelUp());
        }
    }
    public IEnumerator LevelUp()
    {
        // Restarts the banner from zero. It fades in over 0.5 s, waits until 2 s after the start,
        // then fades out over 1 s.
        promotionAlpha = 0;
        if (promCo != null)
        {
            StopCoroutine(promCo);
        }
        promCo = StartCoroutine(ChangeLevelOpac(1, 0.5f));
        yield return new WaitForSeconds(2f);
        promCo = StartCoroutine(ChangeLevelOpac(0, 1));
    }
    IEnumerator ChangeLevelOpac(float goal, float speed)
    {
        float elapsedTime = 0;
        float startVal = promotionAlpha;
        while (elapsedTime < speed)
        {
            promotionAlpha = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        promotionAlpha = goal;
    }
    public void CmdShootRocket()
    {
        RaycastHit hit;
        // Points the rocket fire point at whatever the camera ray hits within 200 units, or at a
        // spot 200 units ahead of the camera.
        if (Physics.Raycast(cam.position, cam.forward, out hit, 200, mask))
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
        // Spawns rocketEffect at the fire point with the rotation just set.
        Instantiate(rocketEffect, rocketFirePoint.position, rocketFirePoint.rotation);
    }
    void SpawnGuide()
    {
        // In Survival this only clears canSpawnGuide, and no guide is spawned.
        if (SceneManager.GetActiveScene().name == "Survival")
        {
            canSpawnGuide = false;
        }
        else
        {
            if (canSpawnGuide)
            {
                // Spawns the guide 4 units below the player, facing the same way. Further guides
                // are blocked until ResetGuide runs 10 seconds later.
                Instantiate(guidePrefab, transform.position - Vector3.up * 4, transform.rotation);
                canSpawnGuide = false;
                Invoke("ResetGuide", 10);
            }
        }
    }
    void ResetGuide()
    {
        canSpawnGuide = true;
    }
}
