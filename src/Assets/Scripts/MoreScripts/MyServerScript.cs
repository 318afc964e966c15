/*
 * Lobby network manager behind the server browser. MakeItGo keeps the root object across scene
 * loads, scales the skin fonts to screen height, points the matchmaker at Unity's service and
 * lists matches at once and then every five seconds. Update turns a drag over the list area into
 * scrolling and blocks taps until 0.3 s after the finger lifts. Server callbacks turn away
 * connections past maxPlayers and record when the occupied lobby slots are ready.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.NetworkSystem;
using System.ComponentModel;

namespace UnityEngine.Networking
{
	[EditorBrowsable (EditorBrowsableState.Never)]
	public class MyServerScript : NetworkLobbyManager {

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

		public void MakeItGo(){
			// The root, not just this object, is kept so the whole hierarchy survives scene loads.
			DontDestroyOnLoad (transform.root.gameObject);
			skin.button.fontSize = Screen.height / 40;
			skin.label.fontSize = Screen.height / 20;
			skin.textField.fontSize = Screen.height / 40;
			skin.customStyles [0].fontSize = Screen.height / 30;
			SetMatchHost ("mm.unet.unity3d.com", 443, true);
			// Clearing every pending invoke keeps repeated calls from stacking refresh timers; it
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
			matchMaker.ListMatches (0, (1000), string.Empty, true, 0, 0, OnMatchList);
		}

		void Update(){
			// handle all touches (made for server browser)
			if (Input.touchCount > 0){
				touch = Input.touches [0];
				// Touch y is flipped because touches count from the bottom of the screen and the
				// GUI rect counts from the top.
				if (new Rect (Screen.width / 30, Screen.height / 4 + Screen.height / 10, (Screen.width / 1.125f), Screen.height / 1.6f).Contains (new Vector2 (touch.position.x, Screen.height - touch.position.y))) {
					if (touch.phase == TouchPhase.Moved) {
						canPress = false;
						CancelInvoke ("SetCanClick");
						scrollPos.y += touch.deltaPosition.y;
					}else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled){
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

		public override void OnLobbyServerPlayersReady(){
			bool allReady = true;
			// Empty slots are skipped, so only occupied slots decide readiness; this method only
			// ever raises the field.
			for (int i = 0; i < lobbySlots.Length; i++) {
				if (lobbySlots [i] != null) {
					allReady &= lobbySlots [i].readyToBegin;
				}
			}

			if (allReady) {
				this.allReady = true;
			}
		}

		public override void OnClientDisconnect(NetworkConnection conn)
		{
			base.OnClientDisconnect(conn);
			Network.Disconnect(conn.connectionId);
		}

		public override void OnServerConnect(NetworkConnection conn)
		{
			// With maxPlayers 4 and 4 players already joined, the fifth connection is dropped
			// before the base can give it a slot.
			if (numPlayers >= maxPlayers){
				conn.Disconnect ();
				return;
			}
			base.OnServerConnect (conn);
		}

		void CheckReady(){
			bool allReady = true;
			for (int i = 0; i < lobbySlots.Length; i++) {
				if (lobbySlots [i] != null) {
					if (!lobbySlots [i].readyToBegin) {
						allReady = false;
						break;
					}
				}
			}
			this.allReady = allReady;
		}
	}
}
