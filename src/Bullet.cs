/*
 * Reacts to a projectile's collisions: a wall schedules its removal after destroyAfterBounce
 * seconds, and an enemy also schedules removal and reports a networked hit.
 */
using System;
using Microsoft.AspNetCore.SignalR.Client;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public float destroyAfterBounce;

    public Guid? MainCharacterId { get; set; }
    public Guid? From { get; set; }

    public HubConnection HubConnection { get; set; }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Wall")
        {
            Destroy(gameObject, destroyAfterBounce);
            return;
        }
        // A null id also passes these checks, because a null Guid? compares unequal to Guid.Empty;
        // only ids set to Guid.Empty stop the hit.
        if(MainCharacterId != Guid.Empty && (From != Guid.Empty) && collision.gameObject.tag == "Enemy")
        {
            var enemy = collision.gameObject.GetComponent<Enemy>();
            Destroy(gameObject, destroyAfterBounce);
            enemy.TakeDamage(true, collision.transform.position);

        }
    }
}
