/*
 * Spawns its explosion prefab where it first collides, then destroys itself.
 */
using UnityEngine;

public class Grenade : MonoBehaviour
{
    public GameObject explosion;

    void OnCollisionEnter(Collision other)
    {
        Instantiate(explosion, transform.position, transform.rotation);
        Destroy(gameObject);
    }
}
