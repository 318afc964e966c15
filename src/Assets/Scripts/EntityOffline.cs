/*
 * Health for offline players and enemies. TakeDamage clamps health into 0 to maxHealth and marks
 * dead at 0, so a negative amount heals up to maxHealth. It starts the offline player's Injury
 * coroutine when that player takes positive damage.
 */
using UnityEngine;

public class EntityOffline : MonoBehaviour
{
    public float health;
    public float maxHealth = 100;
    public bool dead;

    public Color startCol;
    public Color healthCol;

    [Header("Looking Stuff")]
    public Transform cam;
    public Vector3 motion;
    public Vector2 firstPointAim, secondPointAim;
    public Vector2 firstPointMove, secondPointMove;

    public Transform rocketFirePoint;

    public void TakeDamage(float amount)
    {
        health = Mathf.Clamp(health - amount, 0, maxHealth);
        if (health == 0)
        {
            dead = true;
        }

        if (amount > 0 && this is PlayerCharacterControllerOffline)
        {
            StartCoroutine(((PlayerCharacterControllerOffline)this).Injury());
        }
    }
}
