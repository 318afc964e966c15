/*
 * Measures the round trip to one address with Unity's Ping and keeps the last result in pingTime;
 * a new measurement starts only after the previous one finishes.
 */
using UnityEngine;
using System.Collections;
using System.Net.Sockets;
using System.Collections.Generic;

public class PingChecker : MonoBehaviour {

	public float pingTime = 0f;

	Ping pingToSend;
	bool isChecking = false;

	public void CheckShit(string serverAd){
		if (!isChecking) {
			StartCoroutine (StartPing (serverAd));
		}
	}

	IEnumerator StartPing(string ip){
		isChecking = true;
		WaitForSeconds shortWait = new WaitForSeconds (0);
		Ping p = new Ping (ip);
		while (!p.isDone) {
			yield return shortWait;
		}
		pingTime = p.time;
		isChecking = false;
	}
}
