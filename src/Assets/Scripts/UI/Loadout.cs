/*
 * Builds the armory and loadout screen as an immediate-mode GUI. Start sets up fonts and loads or
 * seeds the saved unlock flags. OnGUI draws the scrolling weapon list, the current loadout and one
 * modal dialog, and writes the loadout and unlocks back to preferences on every call. Pressing a
 * weapon opens a detail popup and the Equip flow. Pressing a locked weapon opens an ad-unlock
 * prompt, which UnlockWeapon completes later. Update turns touch drags over the list into
 * scrolling and blocks presses until shortly after the finger lifts.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// Parallel arrays, all indexed by the same weapon index. Each possibleWeapons entry is both the
/// displayed name and the GUIStyle name used to draw that weapon.
/// </summary>
[System.Serializable]
public class WeaponList
{
	public string[] possibleWeapons;
	public bool[] weaponsUnlocked;
	public int[] prices;
	public float[] fireRate;
	public int[] clipCapacity;

	public string[] weaponInfo;
}

public class Loadout : MonoBehaviour 
{
	public GUISkin skin;

	public WeaponList[] weaponLists;

	/// <summary>
	/// Static loadout indices shared across instances. Slots 0 and 1 (primary and secondary) index
	/// weaponLists[0], and slot 2 (sidearm) indexes weaponLists[1].
	/// </summary>
	public static int[] primSecSid;

	Vector2 scrollPos;
	Vector2 scrollPos2;

	Touch touch;

	public bool poppingUp;
	public bool equipping;
	/// <summary>
	/// Cleared while a drag scrolls the list, so lifting the finger after a scroll does not also
	/// press the weapon under it.
	/// </summary>
	public bool canPress = true;
	public bool unlocking;
	public bool boughtAll;

	public int popUpList;
	public int popUpWeapon;

	/// <summary>
	/// Fonts scale with screen width. At 1280 pixels wide, Screen.width / 40 gives 32-point text.
	/// </summary>
	void Start ()
	{
		// Restyles the first 13 custom styles of the skin, so the skin must define at least that
		// many.
		for (int i = 0; i < 13; i++) 
		{
			skin.customStyles [i].fontSize = Screen.width / 40;
			skin.customStyles [i].fontStyle = FontStyle.Bold;
			skin.customStyles [i].alignment = TextAnchor.LowerRight;
			skin.customStyles [i].normal.textColor = Color.white;
			skin.customStyles [i].hover.textColor = Color.white;
			skin.customStyles [i].active.textColor = Color.white;
		}

		skin.label.fontSize = Screen.width / 40;
		skin.verticalScrollbar.fixedWidth = Screen.width / 30;
		skin.verticalScrollbarThumb.fixedWidth = Screen.width / 30;

		// A stored array longer than 3 replaces the Inspector defaults. Otherwise the defaults are
		// written so later reads find a full array.
		if (PlayerPrefsX.GetBoolArray ("MainWeaponsUnlocked").Length > 3) 
		{
			weaponLists [0].weaponsUnlocked = PlayerPrefsX.GetBoolArray ("MainWeaponsUnlocked");
		} 
		else 
		{
			PlayerPrefsX.SetBoolArray ("MainWeaponsUnlocked", weaponLists [0].weaponsUnlocked);
		}

		// Same load-or-seed step for sidearms, with a threshold of more than 1 entry.
		if (PlayerPrefsX.GetBoolArray ("SideWeaponsUnlocked").Length > 1) 
		{
			weaponLists [1].weaponsUnlocked = PlayerPrefsX.GetBoolArray ("SideWeaponsUnlocked");
		} 
		else 
		{
			PlayerPrefsX.SetBoolArray ("SideWeaponsUnlocked", weaponLists [1].weaponsUnlocked);
		}
		
		// Level rewards are reapplied on each start. They are not tied to the stored flags, so
		// reaching a level always restores these unlocks.
		if (PlayerPrefs.GetInt ("Level") >= 5) 
		{
			weaponLists [0].weaponsUnlocked[9] = true;
		}

		if (PlayerPrefs.GetInt ("Level") >= 10) 
		{
			weaponLists [0].weaponsUnlocked[6] = true;
			weaponLists [0].weaponsUnlocked[10] = true;
		}
	}

	void OnGUI () 
	{
		// Saves on every GUI event, so any change made in the dialogs below persists by the next
		// call.
		PlayerPrefsX.SetIntArray ("PrimSecSide", primSecSid);
		PlayerPrefsX.SetBoolArray ("MainWeaponsUnlocked", weaponLists [0].weaponsUnlocked);
		PlayerPrefsX.SetBoolArray ("SideWeaponsUnlocked", weaponLists [1].weaponsUnlocked);

		GUI.skin = skin;

		GUI.Box (new Rect (0, 0, Screen.width/1.5f, Screen.height), string.Empty, "Smoke");

		// Hidden while the weapon popup is open, so the player cannot leave with the dialog half
		// done.
		if (!poppingUp && GUI.Button (new Rect (Screen.width/2.4f, Screen.height-(Screen.width/6/1.805f), Screen.width/6, Screen.width/6/1.805f), string.Empty, "Back"))
		{
			GetComponent<MainMenu> ().enabled = true;
			GetComponent<Loadout> ().enabled = false;
		}

		GUI.Box (new Rect (Screen.width / 20, Screen.height/20, Screen.width / 3.5f, Screen.width / 3.5f/ 4.374f), string.Empty, "Armory");
		GUILayout.BeginArea (new Rect (Screen.width / 20, Screen.height/4, Screen.width/3.25f, Screen.height/1.5f));
		scrollPos = GUILayout.BeginScrollView (scrollPos);

		// After SetAllUnlocked sets boughtAll, the unlock-all button and its spacing disappear.
		if (!boughtAll) 
		{
			// While any dialog flag is set, entries are drawn as Labels instead of Buttons, so
			// nothing behind the dialog can be clicked.
			if (!poppingUp && !equipping && !unlocking) 
			{
				if (GUILayout.Button (string.Empty, "UnlockAll", GUILayout.Height (Screen.width / 4 / 2.972f))) 
				{
					InAppPurchases.instance.BuyNoWeaponAds ();
				}
			}
			else 
			{
				GUILayout.Label (string.Empty, "UnlockAll", GUILayout.Height (Screen.width / 4 / 2.972f));
			}

			GUILayout.Space(Screen.height/40);
		}

		for (int i = 0; i < weaponLists.Length; i++) 
		{
			for (int j = 0; j < weaponLists[i].possibleWeapons.Length; j++) 
			{
				// Row heights divide a quarter of the screen width. At 1280 wide, 320 / 5.915 is
				// about 54 pixels, so rows scale with resolution.
				if (weaponLists [i].weaponsUnlocked [j]) 
				{
					if (!poppingUp && !equipping && !unlocking) 
					{
						// canPress is checked after the button call, so the button still draws but
						// a press that ends a drag is ignored.
						if(GUILayout.Button (string.Empty, weaponLists[i].possibleWeapons[j], GUILayout.Height (Screen.width / 4 / 5.915f)) && canPress)
						{
							PopUp (i, j);
						}
					} 
					else 
					{
						GUILayout.Label (string.Empty, weaponLists[i].possibleWeapons[j], GUILayout.Height (Screen.width / 4 / 5.915f));
					}
				} 
				else 
				{
					if (!poppingUp && !equipping && !unlocking) 
					{
						GUILayout.Box (string.Empty, weaponLists[i].possibleWeapons[j], GUILayout.Height (Screen.width / 4 / 5.915f));

						// Only weapons other than these three get a clickable "Locked" overlay
						// that leads to the ad prompt. These three show level-requirement overlays
						// instead and can only be unlocked by the level checks in Start.
						if (weaponLists [i].possibleWeapons [j] != "MG42" && weaponLists [i].possibleWeapons [j] != "AT" && weaponLists [i].possibleWeapons [j] != "Flame") 
						{
							// GetLastRect returns the rect of the box just laid out, so the
							// overlay sits exactly on that row.
							if (GUI.Button (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "Locked") && canPress) 
							{
								Unlock (i, j);
							}
						} 
						else 
						{
							if (weaponLists [i].possibleWeapons [j] == "MG42" || weaponLists [i].possibleWeapons [j] == "AT") 
							{
								GUI.Box (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "LockedLevel10");
							}
							else if (weaponLists [i].possibleWeapons [j] == "Flame") 
							{
								GUI.Box (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "LockedLevel5");
							}
						}
					} 
					else 
					{
						// Same layout as the interactive branch, with every overlay drawn as an
						// inert Box.
						GUILayout.Label (string.Empty, weaponLists[i].possibleWeapons[j], GUILayout.Height (Screen.width / 4 / 5.915f));

						if (weaponLists [i].possibleWeapons [j] != "MG42" && weaponLists [i].possibleWeapons [j] != "AT" && weaponLists [i].possibleWeapons [j] != "Flame") 
						{
							GUI.Box (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "Locked");
						} 
						else 
						{
							if (weaponLists [i].possibleWeapons [j] == "MG42" || weaponLists [i].possibleWeapons [j] == "AT") 
							{
								GUI.Box (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "LockedLevel10");
							}
							else if (weaponLists [i].possibleWeapons [j] == "Flame") 
							{
								GUI.Box (new Rect (GUILayoutUtility.GetLastRect ()), string.Empty, "LockedLevel5");
							}
						}
					}
				}

				GUILayout.Space (Screen.height/40);
			}
		}

		GUILayout.EndScrollView ();
		GUILayout.EndArea ();

		GUI.Box (new Rect (Screen.width/2.5f, 0, Screen.width/100, Screen.height), string.Empty, "Line");
		GUI.Box (new Rect (Screen.width / 1.9f, Screen.height/20, Screen.width / 3.5f, Screen.width / 3.5f / 4.647f), string.Empty, "Loadout");

		GUILayout.BeginArea (new Rect (Screen.width/1.4f, Screen.height/5, Screen.width/4, Screen.height/1.25f));

		GUILayout.Box (string.Empty, "Primary", GUILayout.Height (Screen.width/4/4.826f));
		GUILayout.Space (Screen.height/100);
		GUILayout.Box (string.Empty, "Line", GUILayout.Height (Screen.height/100));
		GUILayout.Space(Screen.height / 40);
		// Primary and secondary both name weapons from weaponLists[0]. The sidearm below uses
		// weaponLists[1].
		GUILayout.Box (string.Empty, weaponLists [0].possibleWeapons [primSecSid [0]], GUILayout.Height (Screen.width/4/5.915f));
		GUILayout.Space(Screen.height / 40);
		GUILayout.Box (string.Empty, "Secondary", GUILayout.Height (Screen.width/4/4.798f));
		GUILayout.Space (Screen.height/100);
		GUILayout.Box (string.Empty, "Line", GUILayout.Height (Screen.height/100));
		GUILayout.Space(Screen.height / 40);
		GUILayout.Box (string.Empty, weaponLists [0].possibleWeapons [primSecSid [1]], GUILayout.Height (Screen.width/4/5.915f));
		GUILayout.Space(Screen.height / 40);
		GUILayout.Box (string.Empty, "SideArm", GUILayout.Height (Screen.width/4/4.543f));
		GUILayout.Space (Screen.height/100);
		GUILayout.Box (string.Empty, "Line", GUILayout.Height (Screen.height/100));
		GUILayout.Space(Screen.height / 40);
		GUILayout.Box (string.Empty, weaponLists [1].possibleWeapons [primSecSid [2]], GUILayout.Height (Screen.width/4.5f/5.915f));

		GUILayout.EndArea ();

		// The No button only closes the prompt. Yes hands off to the rewarded ad, and the prompt
		// stays open until UnlockWeapon clears unlocking.
		if (unlocking) 
		{
			GUI.Box (new Rect (Screen.width/4, Screen.height/4, Screen.width/2, Screen.height/2), string.Empty);
			GUI.Label (new Rect (Screen.width/4, Screen.height/2, Screen.width/2, Screen.height/2), "Watch an ad to unlock this weapon?");
			if (GUI.Button (new Rect ((Screen.width/4) - (Screen.width/8/4), (Screen.height)/1.5f, Screen.width/8, Screen.width/8/1.805f), string.Empty, "No")) 
			{
				unlocking = false;
			}

			if (GUI.Button (new Rect ((Screen.width/4 + Screen.width/2) - ((Screen.width/8)*0.75f), (Screen.height)/1.5f, Screen.width/8, Screen.width/8/1.805f), string.Empty, "Yes")) 
			{
				FindObjectOfType<PlayRewardedAd> ().ShowRewardedAd (true);
			}
		}

		if (poppingUp) 
		{
			GUI.Box (new Rect (Screen.width/4, Screen.height/12, Screen.width/2, Screen.height/1.25f), string.Empty);

			// The first popup stage shows details. The equipping stage then asks which
			// primary-list slot to fill.
			if (!equipping) 
			{
				skin.label.fontSize = Screen.width / 40;
				GUI.Label (new Rect (Screen.width/4, Screen.height/12, Screen.width/2, Screen.height/4), "Weapon: " + weaponLists [popUpList].possibleWeapons [popUpWeapon]);
				GUI.Box (new Rect (Screen.width/4, Screen.height/4f, Screen.width/2, Screen.width/2/5.915f), string.Empty, weaponLists[popUpList].possibleWeapons[popUpWeapon]);
				// Smaller font for the scrolling description. It is reset to width / 40 at the top
				// of this stage on each draw.
				skin.label.fontSize = Screen.width / 50;
				GUILayout.BeginArea (new Rect ((Screen.width/4) + (Screen.width/2.2f/10), (Screen.height/4) + (Screen.width/2/5.75f), Screen.width / 2.5f, Screen.height/2.75f));
				scrollPos2 = GUILayout.BeginScrollView (scrollPos2);
				GUILayout.Label (weaponLists [popUpList].weaponInfo [popUpWeapon]);
				GUILayout.EndScrollView ();
				GUILayout.EndArea ();

				if (GUI.Button (new Rect ((Screen.width/4) - (Screen.width/8/4), (Screen.height)/1.25f, Screen.width/8, Screen.width/8/1.805f), string.Empty, "Back")) 
				{
					poppingUp = false;
				}

				if (GUI.Button (new Rect ((Screen.width/4 + Screen.width/2) - ((Screen.width/8)*0.75f), (Screen.height)/1.25f, Screen.width/8, Screen.width/8/1.805f), string.Empty, "Equip")) 
				{
					// Main-list weapons need a slot choice. A sidearm has only one slot and is
					// assigned at once.
					if (popUpList == 0) 
					{
						equipping = true;
					} 
					else if (popUpList == 1) 
					{
						primSecSid [2] = popUpWeapon;
						poppingUp = false;
					}
				}
			} 
			else 
			{
				if (GUI.Button (new Rect (Screen.width/3, (Screen.height)/3f, Screen.width/3, Screen.width/3/4.826f), string.Empty, "Primary")) 
				{
					primSecSid [0] = popUpWeapon;
					poppingUp = false;
					equipping = false;
				}

				if (GUI.Button (new Rect (Screen.width/3, (Screen.height/3f) + (Screen.width/2/4), Screen.width/3, Screen.width/3/4.798f), string.Empty, "Secondary")) 
				{
					primSecSid [1] = popUpWeapon;
					poppingUp = false;
					equipping = false;
				}
			}
		}
	}

	/// <summary>
	/// Unlocks every entry in both lists and saves them right away, rather than waiting for the
	/// next OnGUI call.
	/// </summary>
	public void SetAllUnlocked ()
	{
		for (int i = 0; i < weaponLists [0].weaponsUnlocked.Length; i++) 
		{
			weaponLists [0].weaponsUnlocked [i] = true;
		}

		for (int i = 0; i < weaponLists [1].weaponsUnlocked.Length; i++) 
		{
			weaponLists [1].weaponsUnlocked [i] = true;
		}

		PlayerPrefsX.SetBoolArray ("MainWeaponsUnlocked", weaponLists [0].weaponsUnlocked);
		PlayerPrefsX.SetBoolArray ("SideWeaponsUnlocked", weaponLists [1].weaponsUnlocked);

		boughtAll = true;
	}

	/// <summary>
	/// Public completion step for the ad prompt. It unlocks the weapon chosen by the last Unlock
	/// call through popUpList and popUpWeapon. The new flag is saved on the next OnGUI call.
	/// </summary>
	public void UnlockWeapon()
	{
		weaponLists [popUpList].weaponsUnlocked[popUpWeapon] = true;
		Debug.Log ("Unlock " + weaponLists [popUpList].possibleWeapons [popUpWeapon]);
		unlocking = false;
	}

	void Update () 
	{
		if (Input.touchCount > 0) 
		{
			touch = Input.touches [0];

			// Touch y counts up from the bottom of the screen while GUI rects count down from the
			// top, so y is flipped before testing against the list area.
			if (new Rect (Screen.width / 20, Screen.height/4, Screen.width/3.5f, Screen.height/1.5f).Contains (new Vector2 (touch.position.x, Screen.height - touch.position.y))) 
			{
				if (touch.phase == TouchPhase.Moved) 
				{
					canPress = false;
					// Cancels any re-enable still pending from an earlier release, so presses stay
					// blocked for the whole drag.
					CancelInvoke ("SetCanClick");
					// Adding the finger's upward movement to the scroll offset moves the content
					// with the finger.
					scrollPos.y += touch.deltaPosition.y;
				} 
				else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) 
				{
					// Presses are enabled again 0.25 seconds after the finger lifts.
					Invoke ("SetCanClick", 0.25f);
				}
			}
		}
	}

	void SetCanClick ()
	{
		canPress = true;
	}

	void PopUp (int list, int weapon)
	{
		popUpList = list;
		popUpWeapon = weapon;
		// Resets the description scroll so each newly opened weapon starts at the top of its text.
		scrollPos2 = Vector2.zero;
		poppingUp = true;
	}

	/// <summary>
	/// Only records the target and raises the prompt. The unlock itself happens in UnlockWeapon.
	/// </summary>
	void Unlock (int list, int weapon)
	{
		popUpList = list;
		popUpWeapon = weapon;
		unlocking = true;
	}
}
