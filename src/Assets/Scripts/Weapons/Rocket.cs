/*
 * Spawns an explosion at the first recorded collision point when this object's particle system
 * hits something, reading up to 16 collision events.
 */
using UnityEngine;
using UnityEngine.UI;

public class Rocket : MonoBehaviour
{
    public GameObject explosion;
    void OnParticleCollision(GameObject other)
    {
        ParticleCollisionEvent[] collisionParticles = new ParticleCollisionEvent[16];
        ParticlePhysicsExtensions.GetCollisionEvents(GetComponent<ParticleSystem>(), other, collisionParticles);
        Instantiate(explosion, collisionParticles[0].intersection, transform.rotation);
    }
}
