/*
 * Starts at full health and destroys its object once dead.
 */
using UnityEngine;

public class Enemy : Entity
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
