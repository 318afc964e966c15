/*
 * Applies a fixed damage to each Entity that this object's particles collide with.
 */
using UnityEngine;

public class RocketExplosion : MonoBehaviour
{
    public float damage=40;
    void OnParticleCollision(GameObject other)
    {
        if (other.GetComponent<Entity>())
        {
            other.GetComponent<Entity>().TakeDamage(damage);
        }

    }
}
