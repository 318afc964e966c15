/*
 * A projectile that damages any Entity it hits, optionally spawning an impact effect, and destroys
 * itself on any collision or after 8 seconds.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float damage;
    public GameObject peopleEffect;
    private void Start()
    {
        Destroy(gameObject, 8);

    }
    void OnCollisionEnter(Collision other)
    {
        if (other.collider.GetComponent<Entity>())
        {
            other.collider.GetComponent<Entity>().TakeDamage(damage);
            if (peopleEffect)
            {
                Instantiate(peopleEffect, transform.position, transform.rotation);

            }
        }
        Destroy(gameObject);
    }
}
