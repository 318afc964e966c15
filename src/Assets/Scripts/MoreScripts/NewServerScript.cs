/*
 * Network manager that draws its own menu in immediate-mode GUI: a server browser that lists
 * matchmaker matches, and a host screen for server name, player count and mission. The host packs
 * name, game type and its own ping into the match name as "name/type/ping", and the browser splits
 * that string back apart for each row. showingServer and showingHost pick the screen, showGUI
 * hides everything once a join or create is sent, and canPress, driven by Update's touch handling,
 * gates joining. Every back button stops the matchmaker, re-enables the MainMenu component and
 * deactivates this object.
 */
using UnityEngine;
using System;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using System.ComponentModel;

namespace UnityEngine.Networking
{
	[EditorBrowsableAttribute(EditorBrowsableState.Never)]
	[AddComponentMenu("Network/NetworkManagerHUD")]
	public class NewServerScript : NetworkManager {

		#region variables
		[SerializeField] public int offsetX;       // the offset of the GUI elements in the X
		[SerializeField] public int offsetY;        // the offset of the GUI elements in the Y
		[SerializeField][Header("")] public bool showGUI = true;
		[Header ("ServerView")]public GUISkin skin;
		public MainMenu mmmm;
		public PingChecker pingCheck;
		Vector2 scrollPos;
		Touch touch;
		public bool selectingLevel = false;
		public bool allReady = false;
		public bool showingServer = false;
		public bool showingHost = false;
		public bool canPress = false;
		[Header("HostThing")]Vector2 levelScrollPos;
		public string[] missions;
		public int missionSelected;
		public bool campaign;
		public bool survival;
		#endregion

		/// <summary>
		/// Font sizes follow screen height: 1080 px gives buttons 27, labels 54 and the first
		/// custom style 36.
		/// </summary>
		public void MakeItGo(){
			skin.button.fontSize = Screen.height / 40;
			skin.label.fontSize = Screen.height / 20;
			skin.textField.fontSize = Screen.height / 40;
			skin.customStyles [0].fontSize = Screen.height / 30;
			SetMatchHost ("mm.unet.unity3d.com", 443, true);
			// Clearing all pending invokes keeps repeated calls from stacking refresh timers; it
			// also drops a pending SetCanClick, which the last line makes up for.
			CancelInvoke ();
			if (!IsInvoking ("Refresh")) {
				InvokeRepeating ("Refresh", 0, 5);
			}
			Refresh ();
			showGUI = true;
			SetCanClick ();
		}

		private void Refresh(){
			SetMatchHost ("mm.unet.unity3d.com", 443, true);
			// Requests page 0 with up to 1000 public matches and no name filter; OnMatchList
			// stores the reply in matches, which OnGUI reads.
			matchMaker.ListMatches (0, (1000), string.Empty, true, 0, 0, OnMatchList);
		}

		void Update(){
			// handle all touches (made for server browser)
			if (Input.touchCount > 0){
				touch = Input.touches [0];
				// The rect is the same as the list scroll area in OnGUI, so only drags over the
				// list scroll it; y is flipped because touches count from the bottom and GUI rects
				// from the top.
				if (new Rect (Screen.width / 30, Screen.height / 4 + Screen.height / 10, (Screen.width / 1.125f), Screen.height / 1.6f).Contains (new Vector2 (touch.position.x, Screen.height - touch.position.y))) {
					if (touch.phase == TouchPhase.Moved) {
						canPress = false;
						CancelInvoke ("SetCanClick");
						scrollPos.y += touch.deltaPosition.y;
					}else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
						// Re-enabling only after 0.3 s stops the finger lift that ends a drag from
						// counting as a tap on a match row.
						Invoke ("SetCanClick", 0.3f);
					}
				}
			}
			if (!showGUI) {
				return;
			}
		}

		private void SetCanClick(){
			canPress = true;
		}

		/// <summary>
		/// GUI.skin is set before the showGUI check, so every GUI pass uses this skin even while
		/// the menu is hidden.
		/// </summary>
		private void OnGUI(){
			GUI.skin = skin;
			if (!showGUI) {
				return;
			}
			GUI.Box (new Rect (0, 0, Screen.width / 1.5f, Screen.height), string.Empty, "Smoke");
			// if the server is being shown, Init the server GUI
			if (showingServer) {
				// if the server is active, show the shutdown button
				if (NetworkServer.active || NetworkClient.active)
				{
					// This screen shows once a join has started a client; leaving destroys this
					// manager, and because Unity carries out Destroy at the end of the frame, the
					// lines after it still run.
					if (GUI.Button(new Rect(Screen.width / 40, Screen.height - (Screen.width / 12 * 1.1f), Screen.width / 12, Screen.width / 12), string.Empty, "Back"))
					{
						showingHost = false;
						showingServer = false;
						StopClient ();
						StopMatchMaker ();
						Destroy (gameObject);
						mmmm.enabled = true;
						gameObject.SetActive (false);
					}
				}// if the server is in-active, show the start and back buttons
				else if(!NetworkServer.active && !NetworkClient.active)
				{
					GUI.Box(new Rect(Screen.width / 30, Screen.height / 40, Screen.width / 2, (Screen.width / 2) / 7.083f), string.Empty, "MP Title");
					GUILayout.BeginArea (new Rect (Screen.width / 30, Screen.height / 4, Screen.width / 1.1f, Screen.height / 10));
					GUILayout.BeginHorizontal (GUILayout.Height (Screen.height / 10));
					GUILayout.Box (string.Empty, "Name", GUILayout.Width ((Screen.height / 11) / 0.361f), GUILayout.Height(Screen.height / 11)); // name
					GUILayout.Space (Screen.width / 20);
					GUILayout.Box (string.Empty, "Players", GUILayout.Width ((Screen.height / 11) / 0.239f), GUILayout.Height(Screen.height / 11)); // players
					GUILayout.Space (Screen.width / 20);
					GUILayout.Box (string.Empty, "Game Type", GUILayout.Width ((Screen.height / 11) / 0.185f), GUILayout.Height(Screen.height / 11)); // game type
					GUILayout.Space(Screen.width / 20);
					GUILayout.Box (string.Empty, "Ping", GUILayout.Width ((Screen.height / 11) / 0.446f), GUILayout.Height(Screen.height / 11)); // ping
					GUILayout.EndHorizontal ();
					GUILayout.EndArea ();
					GUILayout.BeginArea (new Rect (Screen.width / 30, Screen.height / 4 + Screen.height / 10, (Screen.width / 1.125f), Screen.height / 1.6f));
					scrollPos = GUILayout.BeginScrollView (scrollPos);
					// matches stays null until the first list reply arrives, so nothing is drawn
					// before then; an empty reply shows a notice instead.
					if (matches != null) {
						if (matches.Count == 0) {
							GUILayout.Box ("No matches found", "Box BG", GUILayout.Height (Screen.height / 14));
						} else {
							for (int i = 0; i < matches.Count; i++) {
								// A name such as "Alpha/Survival/45" splits into host name
								// "Alpha", type "Survival" and host ping 45; missing parts leave
								// an empty type and a ping of 0.
								string[] Name = matches [i].name.Split (char.Parse ("/"));
								string gameType = Name.Length > 1 ? Name [1] : string.Empty;
								int hostPing = 0;
								if (Name.Length > 2) {
									int.TryParse (Name [2], out hostPing);
								}
								// While canPress is false the button is not drawn, so a drag
								// cannot join a match; a click sends the join and hides the menu.
								if (canPress && GUILayout.Button (string.Empty, "Box BG", GUILayout.Height (Screen.height / 14))) {
									matchMaker.JoinMatch (matches [i].networkId, "", "", "", 0, 0, OnMatchJoined);
									showGUI = false;
								}
								// This area lays the labels over the i-th button: each row takes
								// height/14 plus the height/40 gap, so at 1080 px it is 77 + 27 =
								// 104 px, and row 2 starts at 208.
								GUILayout.BeginArea (new Rect (5.0f, ((Screen.height / 14) + (Screen.height / 40)) * i, Screen.width / 1.1f, Screen.height / 14));
								GUILayout.BeginHorizontal ();

								skin.label.alignment = TextAnchor.MiddleLeft;
								// Longer names get smaller text: at 1080 px, "Alpha" gives 1080 /
								// 25 = 43.
								skin.label.fontSize = Screen.height / (20 + Name [0].Length);
								// The name width includes the gap that follows the header's name
								// box, because no space follows it in the row.
								GUILayout.Label (string.Empty + Name [0], GUILayout.Width ((Screen.height / 11) / 0.361f + Screen.width / 20), GUILayout.Height (Screen.height / 14)); // name
								skin.label.alignment = TextAnchor.MiddleRight;
								skin.label.fontSize = Screen.height / 20;
								GUILayout.Label (string.Empty + matches [i].currentSize + "/" + matches [i].maxSize, GUILayout.Width ((Screen.height / 11) / 0.239f)); // num of players/maxnum of players
								GUILayout.Space (Screen.width / 20);
								GUILayout.Label (string.Empty + gameType, GUILayout.Width ((Screen.height / 11) / 0.185f)); // game type
								GUILayout.Space (Screen.width / 20);
								// This runs for every row on each pass, but PingChecker ignores
								// calls while a ping is still in flight, so pingTime holds the
								// last finished result; the ping shown adds the host's ping from
								// the match name.
								pingCheck.CheckShit (MainMenu.regionPing);
								float finalPing = pingCheck.pingTime;
								GUILayout.Label (string.Empty + (finalPing + hostPing), GUILayout.Width ((Screen.height / 11) / 0.446f)); // ping
								GUILayout.EndHorizontal ();
								GUILayout.EndArea ();
								// The last row gets no trailing gap, which keeps the list height
								// consistent with the overlay offsets.
								if (i != matches.Count - 1) {
									GUILayout.Space (Screen.height / 40);
								}

							}
						}
					}
					GUILayout.EndScrollView ();
					GUILayout.EndArea ();
					// Holding an arrow scrolls a quarter of the screen height per second, about
					// 270 px/s at 1080.
					if(GUI.RepeatButton(new Rect(Screen.width / 30 + Screen.width / 1.125f, Screen.height / 4 + Screen.height / 10, Screen.width / 13, Screen.width / 13), string.Empty, "Up")){
						scrollPos.y -= (Screen.height / 4) * Time.deltaTime;
					}
					if(GUI.RepeatButton(new Rect(Screen.width / 30 + Screen.width / 1.125f, Screen.height / 4 + Screen.height / 10 + (Screen.height / 1.6f) - Screen.width / 13, Screen.width / 13, Screen.width / 13), string.Empty, "Down")){
						scrollPos.y += (Screen.height / 4) * Time.deltaTime;
					}
					if (GUI.Button(new Rect(Screen.width - (Screen.width / 12) - (Screen.width / 36), (Screen.width / 36), Screen.width / 12, Screen.width / 12), string.Empty,"Back"))
					{
						showingHost = false;
						showingServer = false;
						StopMatchMaker ();
						mmmm.enabled = true;
						gameObject.SetActive (false);
					}
					if (GUI.Button (new Rect (Screen.width / 1.75f, Screen.height / 40, Screen.width / 4, (Screen.width / 4) / 2.879f), string.Empty, "Donate")) {
						InAppPurchases.instance.BuyDonate ();
					}
				}
			}else if(showingHost)// if the host is being shown, Init the host GUI
			{
				if (NetworkServer.active || NetworkClient.active) { // destroy host
					if (GUI.Button (new Rect (Screen.width / 40, Screen.height - (Screen.width / 12 * 1.1f), Screen.width / 12, Screen.width / 12), string.Empty, "Back")) {
						showingHost = false;
						showingServer = false;
						// The match is removed from the matchmaker listing before the host and
						// client stop.
						matchMaker.DestroyMatch(matchInfo.networkId, 0, OnDestroyMatch);
						StopHost ();
						StopClient ();
						StopMatchMaker ();
						Destroy (gameObject);
						mmmm.enabled = true;
						gameObject.SetActive (false);
					}
				}
				else if(!NetworkServer.active && !NetworkClient.active) // intro Host Options
				{
					GUILayout.BeginArea (new Rect (Screen.width / 4, Screen.height / 40, Screen.width / 2, Screen.height / 1.1f));
					GUILayout.Box (string.Empty, "Host Menu", GUILayout.Width (Screen.width / 2.4f), GUILayout.Height (Screen.width / 2.4f / 5.872f));
					GUILayout.Space (Screen.height / 40);
					GUILayout.Box (string.Empty, "Server Name", GUILayout.Width (Screen.width / 3f), GUILayout.Height (Screen.width / 3f / 6.48f));
					GUILayout.Space (Screen.height / 80);
					skin.textField.fontSize = Screen.height / 15;
					if (!selectingLevel) {
						// The server name is capped at 10 characters; while the level list is
						// open, it is shown as a label that can't be edited.
						matchName = GUILayout.TextField (matchName, 10, GUILayout.Height (Screen.width / 2f / 8f)); //text field for server name
					} else {
						GUILayout.Label (matchName, "TextField", GUILayout.Height (Screen.width / 2f / 8f));
					}
					GUILayout.Space (Screen.height / 40);
					GUILayout.Box (string.Empty, "Max Players",GUILayout.Width (Screen.width / 3f), GUILayout.Height (Screen.width / 3f / 6.62f));
					GUILayout.Space (Screen.height / 80);
					GUILayout.BeginHorizontal ();
					// The choices are 2, 3 or 4 players. The current matchSize uses its style name
					// with "on" added, such as "3on". While a level is being chosen, the choices
					// are drawn as labels, so they can't change.
					for (uint i = 2; i < 5; i++) {
						if (matchSize == i) { //selected number of players
							if (!selectingLevel) {
								if (GUILayout.Button (string.Empty, string.Empty + i + "on", GUILayout.Width (Screen.width / 2 / 5), GUILayout.Height (Screen.width / 2 / 5 / 1.667f))) {
									matchSize = i;
								}
							} else {
								GUILayout.Label (string.Empty, string.Empty + i + "on", GUILayout.Width (Screen.width / 2 / 5), GUILayout.Height (Screen.width / 2 / 5 / 1.667f));
							}
						} else {
							if (!selectingLevel) {
								if (GUILayout.Button (string.Empty, string.Empty + i, GUILayout.Width (Screen.width / 2 / 5), GUILayout.Height (Screen.width / 2 / 5 / 1.667f))) {
									matchSize = i;
								}
							} else {
								GUILayout.Label (string.Empty, string.Empty + i, GUILayout.Width (Screen.width / 2 / 5), GUILayout.Height (Screen.width / 2 / 5 / 1.667f));
							}
						}
						GUILayout.Space (Screen.width / 2 / 5 / 4);
					}
					GUILayout.EndHorizontal ();
					GUILayout.Space (Screen.height / 17);
					GUILayout.Box (string.Empty, "Level", GUILayout.Width (Screen.width / 2 / 4), GUILayout.Height (Screen.width / 2 / 4 / 2.719f));
					GUILayout.Space (Screen.height / 80);
					if (campaign) {
						// missionSelected 0 means no mission has been picked yet, so a placeholder
						// dropdown style is drawn instead of a name.
						if (missionSelected == 0) {
							if (GUILayout.Button (string.Empty, "SelectDD", GUILayout.Height (Screen.width / 2 / 7.246f))) {
								selectingLevel = !selectingLevel;
							}
						} else {
							if (GUILayout.Button (string.Empty + missions [missionSelected], "Box BG", GUILayout.Height (Screen.width / 2 / 7.246f))) {
								selectingLevel = !selectingLevel;
							}
						}
					} else if (survival) {
						GUILayout.Box ("Survival", "Box BG", GUILayout.Height (Screen.width / 2 / 7.246f));
					}
					if (selectingLevel) {
						GUILayout.BeginArea (new Rect (0, Screen.height / 7, Screen.width / 2, Screen.height / 1.625f));
						levelScrollPos = GUILayout.BeginScrollView (levelScrollPos);
						// These buttons index missions 1 to 5, so missions needs at least six
						// entries; a pick also sets onlineScene, the scene the match loads.
						for (int i = 1; i <= 5; i++) {
							if (GUILayout.Button ("Mission " + i, "Box BG", GUILayout.Height (Screen.width / 2 / 7.246f))) {
								missionSelected = i;
								onlineScene = missions [missionSelected];
								selectingLevel = false;
							}
						}
						GUILayout.EndScrollView ();
						GUILayout.EndArea ();
					}
					GUILayout.EndArea ();
					// Ping is read on every pass, so the value sent at Start is the latest
					// finished measurement.
					pingCheck.CheckShit (MainMenu.regionPing);
					float finalPing = pingCheck.pingTime;
					if (GUI.Button (new Rect (Screen.width - Screen.width / 5, Screen.height - (Screen.width / 5) / 2.795f, Screen.width / 6, (Screen.width / 6) / 2.795f), string.Empty, "Start")) {
						// If no mission was chosen, the match falls back to the "Mission 1" scene.
						if (onlineScene == string.Empty) {
							onlineScene = "Mission 1";
						}
						string serverType = string.Empty;
						if (campaign) {
							serverType = "Campaign";
						} else if (survival) {
							serverType = "Survival";
						}
						// This builds the string the browser splits: name "Alpha", campaign mode
						// and ping 32 give "Alpha/Campaign/32"; if neither mode is set, the middle
						// part stays empty.
						matchMaker.CreateMatch (matchName + "/" + serverType + "/" + finalPing, matchSize, true, "", "", "", 0, 0, OnMatchCreate);
						showGUI = false;
		
					}
					if (GUI.Button (new Rect (Screen.width / 40, Screen.height - (Screen.width / 12 * 1.1f), Screen.width / 12, Screen.width / 12), string.Empty, "Back")) {
						showingHost = false;
						showingServer = false;
						// matchInfo is null until a match has been created, so a listing is only
						// removed if one exists.
						if (matchInfo != null) {
							matchMaker.DestroyMatch (matchInfo.networkId, 0, OnDestroyMatch);
						}
						StopMatchMaker ();
						mmmm.enabled = true;
						gameObject.SetActive (false);
					}
				}
			}
		}

		private void OnApplicationQuit(){
			// A listing is removed on quit only while a server is running and a match was created.
			if (NetworkServer.active && matchInfo != null) {
				matchMaker.DestroyMatch(matchInfo.networkId, 0, OnDestroyMatch);
			}
		}

		/// <summary>
		/// This empty override replaces the base handling of a successful client connection, so
		/// nothing runs here.
		/// </summary>
		public override void OnClientConnect (NetworkConnection conn){
			
		}

		public override void OnClientDisconnect(NetworkConnection conn)
		{
			base.OnClientDisconnect(conn);
			Network.Disconnect(conn.connectionId);
		}
	}
}
