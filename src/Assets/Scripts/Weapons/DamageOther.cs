/*
 * Deals a fixed damage to an Entity, or failing that an EntityOffline, struck by this object's
 * particles or trigger, skipping targets whose root tag matches this object's root tag.
 */
using UnityEngine;

public class DamageOther : MonoBehaviour
{
    public float damage=0.5f;

    private void OnParticleCollision(GameObject other)
    {
        // Entity is checked first, so an object with both components is damaged only once per hit.
        if (other.GetComponent<Entity>() && other.transform.root.tag != transform.root.tag)
        {
            other.GetComponent<Entity>().TakeDamage(damage);


        }
        else if (other.GetComponent<EntityOffline>() && other.transform.root.tag != transform.root.tag)
        {
            other.GetComponent<EntityOffline>().TakeDamage(damage);
        }

    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.GetComponent<Entity>() && other.transform.root.tag != transform.root.tag)
        {
            other.GetComponent<Entity>().TakeDamage(damage);


        }
        else if (other.GetComponent<EntityOffline>() && other.transform.root.tag != transform.root.tag)
        {
            other.GetComponent<EntityOffline>().TakeDamage(damage);


        }

    }

    void DestroySelf()
    {

        Destroy(gameObject);
    }

}
