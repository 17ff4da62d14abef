/*
 * Tracks an opponent's remaining hits locally and, when asked, reports each hit and any resulting
 * kill over the match's SignalR hub connection.
 */
using Assets.Scripts.App.InGame.Player.Events.EnemyEvents;
using Assets.Scripts.App.Network.GameNetworkManagers;
using Assets.Scripts.Core.Helpers;
using Microsoft.AspNetCore.SignalR.Client;
using System;
using UnityEngine;


public class Enemy : MonoBehaviour
{
    int health = 5;
    public GameObject smokeEffectPrefab;
    public Guid MainCharacterId;
    public Guid EnemyId;

    public HubManagerForGame HubManagerForGame;
    /// <summary>
    /// When sendToHub is false, health never refills, so once it reaches zero later calls do
    /// nothing; a sent kill reads collisionPosition.Value, so that call needs a position.
    /// </summary>
    public void TakeDamage(bool sendToHub, Vector3? collisionPosition = null)
    {
        if (health > 0)
        {
            health--;
            if (sendToHub)
            {
                // The returned task is discarded, so the send runs without being awaited here.
                _ = HubManagerForGame.HubConnection.SendAsync("Hit", new InMatchHitEvent()
                {
                    AffectedId = EnemyId,
                    AffectingId = MainCharacterId
                });
                // Example: starting at 5, the fifth sent hit drops health to 0, sends Kill with
                // the collision position, then refills health to 5.
                if(health <= 0)
                {
                    _ = HubManagerForGame.HubConnection.SendAsync("Kill", new InMatchKillEvent
                    {
                        AffectedId = EnemyId,
                        AffectingId = MainCharacterId,
                        Position = SocketHelper.Vector3ModelForSocketCreator(collisionPosition.Value)

                    });
                    health = 5;
                }
            }
        }
    }



}
