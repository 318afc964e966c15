/*
 * Static coroutines, run through StartCoroutine, that move the shared alphaVal or the global
 * AudioListener volume linearly from its current value to a goal over a given time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Fade : MonoBehaviour {
    public static float alphaVal;
    public static float brightness;
    public static IEnumerator FadeScreen(float goal, float speed)
    {
        float elapsedTime = 0.0f;
       float startVal = alphaVal;

        // speed is a duration in seconds; zero or less skips the loop and snaps straight to goal.
        while (elapsedTime < speed)
        {
            alphaVal = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        alphaVal = goal;
    }
    public static IEnumerator FadeAudio(float goal, float speed)
    {
        float elapsedTime = 0.0f;
        float startVal = AudioListener.volume;

        while (elapsedTime < speed)
        {
            AudioListener.volume = Mathf.Lerp(startVal, goal, elapsedTime / speed);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        AudioListener.volume =  goal;
    }
}
