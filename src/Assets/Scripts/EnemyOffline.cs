/*
 * Offline enemy: starts at full health and destroys its object once dead.
 */
using UnityEngine;

public class EnemyOffline : EntityOffline
{
    void Start()
    {
        health = maxHealth;
    }

    void Update()
    {
        if (dead)
        {
            Destroy(gameObject);
        }
    }
}
