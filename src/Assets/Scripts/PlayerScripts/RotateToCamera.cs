/*
 * Turns the object about its vertical axis toward a camera from another hierarchy, at most 180
 * degrees per second, so that its forward axis points away from that camera.
 */
using UnityEngine;

public class RotateToCamera : MonoBehaviour {
    public Transform thingToLookAt;
    Quaternion targetRotation;

	void Start () {
        Camera[] cams = FindObjectsOfType<Camera>();
        foreach (Camera cam in cams) 
        {
            // Cameras in this object's own hierarchy are skipped; if several others exist, the
            // last one found wins.
            if (cam.transform.root != transform.root)
            {
                thingToLookAt = cam.transform;
            }
        }
	}
	
	void Update () {
        if (!thingToLookAt) { return; }
        Vector3 targetPosition = new Vector3(thingToLookAt.position.x,thingToLookAt.position.y,
                           thingToLookAt.position.z) ;
        targetRotation = Quaternion.LookRotation(targetPosition - new Vector3(transform.position.x, transform.position.y + 4, transform.position.z));
        transform.eulerAngles = Vector3.up * Mathf.MoveTowardsAngle(transform.eulerAngles.y, targetRotation.eulerAngles.y + 180, 180 * Time.deltaTime);
	}
}
