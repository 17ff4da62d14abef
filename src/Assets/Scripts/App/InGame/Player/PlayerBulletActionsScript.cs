/*
 * Plays another character's firing sound and muzzle flash each time the match socket reports a
 * "CreateBullet" from that character. It looks up the shooter through PlayerActionsScript's
 * MainCharacter and SyncGameObjects, and Start takes the socket service from the network manager.
 */
using Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent;
using Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents;
using Assets.Scripts.App.Network.GameNetworkManagers;
using Assets.Scripts.Services;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Core.Extensions;

namespace Assets.Scripts.App.InGame.Player
{
    public class PlayerBulletActionsScript : MonoBehaviour
    {
        public NetworkManagerForGame _networkManagerForGame;
        public PlayerActionsScript _playersActionsScript;
        private MatchSocketService _matchSocketService;

        public void Start()
        {
            _matchSocketService = _networkManagerForGame._matchSocketService;
            SetupListeners();
        }
        void SetupListeners()
        {
            this._matchSocketService.On<CreateBulletEvent>("CreateBullet", (createBulletMessage) =>
            {
                try
                {
                    // The local player's own shots are skipped.
                    if (createBulletMessage.CharacterId != _playersActionsScript.MainCharacter.Id)
                    {

                        var shooter = _playersActionsScript.SyncGameObjects
                            .GetValueOrDefault(createBulletMessage.CharacterId);

                        // A shooter with no entry yet, because no movement packet has arrived for
                        // it, gets no effect.
                        if (shooter.HasValue())
                        {

                            var bulletShine = shooter.GameObject
                                .GetComponent<PlayerBulletShineScript>();
                            shooter.GameObject
                                .GetComponent<FireAudioScript>().Play();
                            // The flash coroutine runs on this component, not on the shooter, so
                            // it stops if this component's GameObject is deactivated.
                            StartCoroutine(bulletShine.Flash());
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are logged and the message is dropped; later messages are still
                    // handled.
                    UnityEngine.Debug.Log(e.Message);
                }
            });
        }

    }
}
