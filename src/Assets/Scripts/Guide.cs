/*
 * Steers a NavMeshAgent toward the level end, taken from EndLevel or else EndLevelOffline. Every
 * two seconds it checks the distance, and it destroys its object six seconds after coming within
 * two units.
 */
using UnityEngine;

public class Guide : MonoBehaviour {

	UnityEngine.AI.NavMeshAgent agent;
	public Transform target;
	// Use this for initialization
	void Start () {
		agent = GetComponent<UnityEngine.AI.NavMeshAgent>();
		InvokeRepeating("Check", 2, 2);
		if (FindObjectOfType<EndLevel>())
			target = FindObjectOfType<EndLevel>().transform;
		else if (FindObjectOfType<EndLevelOffline>())
			target = FindObjectOfType<EndLevelOffline>().transform;
		UnityEngine.AI.NavMeshHit closestHit;
		// Uses the navmesh point nearest the target, searching 100 units across all areas.
		UnityEngine.AI.NavMesh.SamplePosition(target.position, out closestHit, 100, -1);
		agent.SetDestination(closestHit.position);
	}

	void Check() {
		if (agent.remainingDistance < 2 && !IsInvoking("DestroySelf"))
			Invoke("DestroySelf", 6);
	}

	void DestroySelf() {
		Destroy(gameObject);
	}
}
