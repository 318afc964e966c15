/*
 * Draws a full-screen black overlay whose opacity follows Fade.alphaVal, and swaps it for a
 * loading screen while another scene loads asynchronously. On start it fades the screen and audio
 * in after one second, and applies the "AO" preference to an ambient occlusion effect on this
 * object or a child. StartLoading runs the load coroutine and a half-second timer that cycles the
 * loading label. OnGUI reads the shared loading flag, loadBarProg and loadingInt every frame.
 * Scene activation is held back until the load reaches 0.9, then allowed two seconds later.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class FadeGUI : MonoBehaviour {

	public GUISkin skin;

	AsyncOperation ao;

	private float loadBarLength = Screen.width/1.5f;

	private float loadBarProg;
	/// <summary>
	/// Each entry names a GUI skin style rather than display text, and OnGUI draws the entry at
	/// loadingInt.
	/// </summary>
	public string [] loadingWords = {"Loading", "Loading1", "Loading2", "Loading3"};

	public bool loading;
	public int loadingInt;

	void Start() {
		StartCoroutine(GoGoGo());
        ChangeAO();
	}

	public void ChangeAO() {
        // Only the exact strings "True" and "False" change the effect, so a missing or other value
        // leaves it as it is. A component on this object takes precedence over one on a child.
        if (PlayerPrefs.GetString("AO") == "True") {

            if (GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>())
            {
                GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled = true;
            }
            else if (GetComponentInChildren<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>())
            {
                GetComponentInChildren<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled = true;
            }
        }
        else if (PlayerPrefs.GetString("AO") == "False") {
            if (GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>())
            {
                GetComponent<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled = false;
            }
            else if (GetComponentInChildren<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>())
            {
                GetComponentInChildren<UnityStandardAssets.ImageEffects.ScreenSpaceAmbientOcclusion>().enabled = false;
            }
        }
    }

	IEnumerator GoGoGo() {
		// Starting fully black and silent lets the fades below run from 1 to 0 on screen and from
		// 0 to 1 on audio.
		Fade.alphaVal = 1;
		AudioListener.volume = 0;

		loading = false;

		yield return new WaitForSeconds(1f);

		StartCoroutine(Fade.FadeScreen(0, 2));
		StartCoroutine(Fade.FadeAudio(1, 2));
		
		if(SceneManager.GetActiveScene().name != "Survival")
		{
			// The ad is shown only outside Survival and Main Menu, and only when this object has
			// PlayerCharacterControllerOffline.
			if(SceneManager.GetActiveScene().name != "Main Menu" && GetComponent<PlayerCharacterControllerOffline>())
				FindObjectOfType<PlayRewardedAd>().ShowAd();
		}
	}

	public void StartLoading(string levelName) {

		// Stops a second load or a second label timer from starting while one is running.
		if (loading)
			return;
		
		StartCoroutine(LoadLevelWithRealProgress(levelName));
		InvokeRepeating("ChangeLoading", 0, 0.5f);

		loading = true;
	}

	void OnGUI() {
		GUI.skin = skin;
		GUI.depth = 0;
		if (!loading) {
            skin.label.fontSize = Screen.height / 20;
			GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, Fade.alphaVal); //Modifies opacity by changing the alpha of GUI Skin
			// At alpha 0 this full-screen "Black" box is invisible.
			GUI.Box(new Rect(0,0,Screen.width, Screen.height), string.Empty, "Black");
            GUI.color = new Color (GUI.color.r, GUI.color.g, GUI.color.b, 1); //Resets GUI Skin's color
		}
		if (loading) {
				GUI.Box(new Rect(0,0,Screen.width, Screen.height), string.Empty, "Black");
				// The box is a third of the screen wide and width/3.75 tall, so a 1920-pixel width
				// gives 640 by about 170.7.
				GUI.Box(new Rect(Screen.width/2 - Screen.width/6, Screen.height/1.35f, Screen.width/3, Screen.width/3/3.75f), string.Empty, loadingWords[loadingInt]);

				ShowLoading();
		}

	}

	void ShowLoading() {
		// Both boxes share a left edge and top, and the fill width grows from 0 to loadBarLength
		// as loadBarProg rises.
		GUI.Box (new Rect(Screen.width/2-loadBarLength/2, Screen.height-Screen.height/10, loadBarProg, Screen.height/14), string.Empty, "LoadingFill");
		GUI.Box (new Rect(Screen.width/2-loadBarLength/2, Screen.height-Screen.height/10, loadBarLength, Screen.height/14), string.Empty, "LoadingBackground");
	}

	void ChangeLoading() {
		// Cycles through the styles and wraps after the last, so four entries give 0, 1, 2, 3, 0.
		if (loadingInt < loadingWords.Length - 1) {
			loadingInt += 1;
		} else if (loadingInt == loadingWords.Length - 1) {
			loadingInt = 0;
		}
	}

	public IEnumerator LoadLevelWithRealProgress(string scon) {

		loading = true;

		yield return new WaitForSeconds(0.25f);

		ao = SceneManager.LoadSceneAsync(scon);
		// With activation off, progress stops at 0.9 and isDone stays false, so the loop keeps
		// polling until ActivateScene runs.
		ao.allowSceneActivation = false;
		
		while (!ao.isDone)
		{
			loadBarProg = loadBarLength * ao.progress;

			// At 0.9 the data is loaded but waiting, so the bar is shown full and activation is
			// scheduled two seconds later.
			if (ao.progress == 0.9f) {
				loadBarProg = loadBarLength;

				Invoke("ActivateScene", 2);
			}
				
			yield return null;
		}
	}

	void ActivateScene() {
		ao.allowSceneActivation = true;
	}
}
