/*
 * Networked counterpart of EntityOffline. health and dead are SyncVars, so the server's values
 * reach clients. TakeDamage clamps health into 0 to maxHealth, sets dead at 0, and starts Injury
 * on a networked player's controller for positive damage. It also holds the spine transforms the
 * networked player uses.
 */
using UnityEngine;
using UnityEngine.Networking;

public class Entity : NetworkBehaviour
{
    [SyncVar]
    public float health;
    public float maxHealth = 100f;
    [SyncVar]
    public bool dead;

    public Color startCol;
    public Color healthCol;

    [Header("Looking Stuff")]
    public Transform cam;
    public Vector3 motion;
    public Vector2 firstPointAim, secondPointAim;
    public Vector2 firstPointMove, secondPointMove;

    [Header("Spine")]
    public Transform spineRotatePoint;
    public Transform spineToRotate;
    public Transform spineReference;

    public Transform rocketFirePoint;

    public void TakeDamage(float amount)
    {
        health = Mathf.Clamp(health - amount, 0f, maxHealth);
        if (health == 0f)
        {
            dead = true;
        }

        if (amount > 0f && this is PlayerCharacterController)
        {
            StartCoroutine(((PlayerCharacterController)this).Injury());
        }
    }
}
