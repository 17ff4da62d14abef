/*
 * Runs the local side of a match. It spawns the controlled character and its camera, streams that
 * character's transform over the match socket, and mirrors other players' characters from incoming
 * "PlayerMovement" messages, creating each copy the first time its id is seen. Scene changes from
 * network and background callbacks are mostly pushed as closures onto MainThreadActions, a
 * concurrent queue that Update drains every frame. The SignalR handlers for Hit, MatchEnd, Kill
 * and BeginMatch are not registered here; each is wrapped in an action and handed to the hub
 * manager through EnemyListeners. Start sets the call order, because the listeners, the send loop
 * and the coroutine all read MainCharacter, which SetupMainCharacter creates.
 */
using Assets.Scripts.App.InGame.Player.Events;
using Assets.Scripts.App.InGame.Player.Events.EnemyEvents;
using Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents;
using Assets.Scripts.App.InGame.ScreensScripts;
using Assets.Scripts.App.Network.GameNetworkManagers;
using Assets.Scripts.Core;
using Assets.Scripts.Core.GeneralModels;
using Assets.Scripts.Core.Helpers;
using Assets.Scripts.Services;
using UnityEngine;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using Assets.Core.Extensions;
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using Assets.Script.Core.GeneralModels;
using System;

namespace Assets.Scripts.App.InGame.Player
{
    public class PlayerActionsScript : MonoBehaviour
    {
        /// <summary>
        /// Start copies its match socket service, so it must be assigned before Start runs.
        /// </summary>
        public NetworkManagerForGame _networkManagerForGame;
        public HubManagerForGame _hubManagerForGame;
        public MatchSocketService _matchSocketService { get; set; }
        /// <summary>
        /// Every synced character, keyed by its game Guid, including the local MainCharacter.
        /// Remote entries are added by the movement handler, and the Kill handler marks entries
        /// dead.
        /// </summary>
        public Dictionary<Guid, ObjectForSocketModel> SyncGameObjects { get; set; } = new Dictionary<Guid, ObjectForSocketModel>();
        /// <summary>
        /// Filled from socket callbacks, hub callbacks and Task.Run bodies; it is emptied only in
        /// Update, on the main thread.
        /// </summary>
        private ConcurrentQueue<Action> MainThreadActions { get; set; } = new ConcurrentQueue<Action>();
        /// <summary>
        /// The first five entries are Team1 spawn points and the next five belong to the other
        /// team. Every spawn indexes a five-item slice with r.Next(5), so at least ten entries are
        /// needed.
        /// </summary>
        public List<GameObject> SpawnPoints;
        public GameObject CharacterPrefab;
        public ObjectForSocketModel MainCharacter { get; set; }
        /// <summary>
        /// Together with the three properties below, this holds the transform values seen at the
        /// last send. The send loop compares against them to decide whether to send again.
        /// </summary>
        private Vector3 CurrentPosition { get; set; }
        private Quaternion CurrentRotation { get; set; }
        private Vector3 CurrentScale { get; set; }
        private Quaternion CurrentCameraRotation { get; set; }
        /// <summary>
        /// Cleared on quit so that SendMainCharacterUpdates leaves its loop.
        /// </summary>
        private bool SendUpdates = true;
        /// <summary>
        /// Time of the last movement send. Once it is more than 250 ms old, a send is forced even
        /// if nothing moved.
        /// </summary>
        public DateTime LastSend { get; set; } = DateTime.UtcNow;
        public ScreenManagerScript ScreenManagerScript;
        public ScoreBoardScript ScoreBoardScript;
        public GameObject SmokeEffectPrefab;
        public AudioClip BackgroundAudio;
        /// <summary>
        /// Never exits; it checks every 0.25 s for the life of the component. Once MatchEnd is set,
        /// every tick hides the main character again and turns off the dead and pre-match screens,
        /// so anything that reactivates them later is undone within a quarter second.
        /// </summary>
        IEnumerator MatchEndChecker()
        {
            while(true)
            {
                if(ScreenManagerScript.MatchEnd)
                {
                    MainCharacter.Active = false;
                    MainCharacter.GameObject.SetActive(false);
                    ScreenManagerScript.SetActiveDeadScreen(false);
                    ScreenManagerScript.SetActiveMatchBeforeScreen(false);

                }
                yield return new WaitForSeconds(0.25f);
            }
            
        }
        public void OnApplicationQuit()
        {
            // The send loop checks this only at the top of each iteration, so a send already in
            // flight still completes.
            SendUpdates = false;
        }
        public void Start()
        {
            // The socket service must be in place before the setup calls below, which register on
            // it and send through it.
            _matchSocketService = _networkManagerForGame._matchSocketService;
            SetupPrefabs();
            // Passes the scoreboard every username, flattened team by team in TeamType order.
            ScoreBoardScript.UpdateTexts(GameApiContext.Teams.OrderBy(a => a.TeamType).SelectMany(a => a.Users).Select(a => a.Username).ToList());
            SetupMainCharacter();
            SetupUdpListeners();
            SetupSignalRListeners();
            // Not awaited: the loop runs until its first await, then Start goes on to start the
            // coroutine.
            SendMainCharacterUpdates();
            StartCoroutine(MatchEndChecker());
        }
        void SetupPrefabs()
        {
        }
        public void Update()
        {
            // Drains the whole queue every frame, including actions enqueued while draining, so
            // hit, kill and respawn effects apply in arrival order.
            while(MainThreadActions.TryDequeue(out var action))
            {
                action();
            }    
        }
        void SetupUdpListeners()
        {
            // Handles movement snapshots from other clients. A known object gets the new
            // transform; an unknown id spawns a new enemy copy.
            _matchSocketService.On<PlayerMovementEvent>("PlayerMovement", message =>
            {
                try
                {
                    // The local character's own echoed packets are ignored, since the local copy
                    // is driven by PlayerMovementScript.
                    if (message.ObjectId != MainCharacter.Id)
                    {
                        var objectFromList = SyncGameObjects.GetValueOrDefault(message.ObjectId);
                        if (objectFromList.HasValue() && objectFromList.Id != MainCharacter.Id)
                        {
                            var syncGameObject = objectFromList.GameObject;
                            var position = new Vector3(
                                message.Position.X,
                                message.Position.Y,
                                message.Position.Z);

                            var rotation = new Quaternion(
                                 message.Rotation.X,
                                 message.Rotation.Y,
                                 message.Rotation.Z,
                                 message.Rotation.W);

                            var scale = new Vector3(
                                message.Scale.X,
                                message.Scale.Y,
                                message.Scale.Z);
                            // The transform is written directly in the callback. Only activation
                            // changes go through MainThreadActions.
                            syncGameObject.transform.position = position;
                            syncGameObject.transform.rotation = rotation;
                            syncGameObject.transform.localScale = scale;
                            objectFromList.Active = message.Active;
                            // This closure and the one queued below run in order during the same
                            // drain, so the later one decides the final visibility.
                            this.MainThreadActions.Enqueue(() =>
                            {
                                syncGameObject.SetActive(message.Active);
                            });
                            // DeadUpdatedDate is set by the Kill handler. For 3 seconds after a
                            // kill, the copy stays hidden whatever the packet says, so late
                            // packets still carrying Active true cannot show a dead player.
                            // Example: killed at 10.0 s, a packet arrives at 12.0 s; 13.0 is not
                            // less than 12.0, so the else branch hides it. At 13.5 s, the
                            // message's Active is applied.
                            if(objectFromList.DeadUpdatedDate.AddSeconds(3) < DateTime.UtcNow)
                            {
                                if(objectFromList.Active != message.Active)
                                {
                                    objectFromList.Active = message.Active;
                                }
                                this.MainThreadActions.Enqueue(() =>
                                {
                                    if(syncGameObject.activeSelf != message.Active)
                                    {
                                        syncGameObject.SetActive(message.Active);
                                    }   
                                });   
                            }
                            else
                            {
                                if(objectFromList.Active)
                                {
                                    objectFromList.Active = false;
                                }
                                this.MainThreadActions.Enqueue(() =>
                                {
                                    if (syncGameObject.activeSelf)
                                    {
                                        syncGameObject.SetActive(false);
                                    }
                                });
    
                            }

                        }
                        else
                        {
                            // First packet for this id. The copy spawns at a random spawn point of
                            // the local player's team, and that position only holds until the next
                            // packet for this id sets the transform; this first packet's transform
                            // is not applied.
                            GameObject spawnObject;
                            System.Random r= new System.Random();
                            if (GameApiContext.Team == TeamType.Team1)
                            {
                                 spawnObject = Instantiate(CharacterPrefab, SpawnPoints.Take(5).ToList()[r.Next(5)].transform.position, Quaternion.identity);
                            }
                            else
                            {
                                spawnObject = Instantiate(CharacterPrefab, SpawnPoints.Skip(5).Take(5).ToList()[r.Next(5)].transform.position, Quaternion.identity);
                            }
                         

                            // Marks the copy as an enemy and gives it an Enemy component carrying
                            // both ids and the hub manager, which the Hit handler later uses
                            // through TakeDamage.
                            spawnObject.tag = "Enemy";
                            Enemy enemy = spawnObject.AddComponent<Enemy>();
                            enemy.MainCharacterId = MainCharacter.Id;
                            enemy.EnemyId = message.ObjectId;
                            enemy.HubManagerForGame = _hubManagerForGame;
                            FireScript fireScript = spawnObject.GetComponent<FireScript>();
                            GameObject cameraObject = new GameObject("PlayerCamera");
                            Camera playerCamera = cameraObject.AddComponent<Camera>();
                            // A remote copy gets a camera only so its FireScript has one; the
                            // camera stays disabled and firing is switched off, so the copy
                            // neither renders nor shoots locally.
                            playerCamera.enabled = false;
                            fireScript.Enabled = false;
                            cameraObject.transform.SetParent(spawnObject.transform);
                            cameraObject.transform.localPosition = new Vector3(0, 1.5f, 0.2f); // Kameranın karakterin gözleri hizasında olması için
                            cameraObject.transform.rotation = Quaternion.LookRotation(Vector3.forward);

                            fireScript.playerCamera = playerCamera;
                            // A copy that appears after the match ended is kept hidden regardless
                            // of the packet.
                            this.MainThreadActions.Enqueue(() =>
                            {
                                if (ScreenManagerScript.MatchEnd)
                                {
                                    spawnObject.SetActive(false);
                                }
                                else
                                {
                                    spawnObject.SetActive(message.Active);
                                }
                            });
                            // Add cannot hit an existing key here: this branch runs only when the
                            // id had no entry, because a found entry's Id never equals
                            // MainCharacter.Id for this message.
                            this.SyncGameObjects.Add(message.ObjectId, new ObjectForSocketModel
                            {
                                GameObject = spawnObject,
                                UserId = message.UserId,
                                Id = message.ObjectId,
                                ObjectType = GameObjectType.Character,
                                Active = message.Active
                            });
                        }
                    }
                }
                catch (Exception e)
                {
                    // Failures are only logged; the packet is dropped and later packets are still
                    // handled.
                    UnityEngine.Debug.Log(e.Message);
                }
            });
        }
        /// <summary>
        /// Builds the locally controlled character at a random spawn point of its own team, wires
        /// the camera into the movement and fire scripts, and registers it in SyncGameObjects. It
        /// starts hidden with Active false until BeginMatch arrives.
        /// </summary>
        void SetupMainCharacter()
        {
            System.Random r = new System.Random();
            GameObject mainCharacterObject;
            if (GameApiContext.Team == TeamType.Team1)
            {
                mainCharacterObject = Instantiate(CharacterPrefab, SpawnPoints.Take(5).ToList()[r.Next(5)].transform.position, Quaternion.identity);
            }
            else
            {
                mainCharacterObject = Instantiate(CharacterPrefab, SpawnPoints.Skip(5).Take(5).ToList()[r.Next(5)].transform.position, Quaternion.identity);
            }
            BackgroundAudioScript backgroundAudioScript = mainCharacterObject.AddComponent<BackgroundAudioScript>();
            PlayerMovementScript playerMovementScript = mainCharacterObject.AddComponent<PlayerMovementScript>();
            FireScript fireScript = mainCharacterObject.GetComponent<FireScript>();
            backgroundAudioScript.backgroundMusic = BackgroundAudio;
            // Passing true lets this find a Canvas that starts inactive, which is then switched on
            // for the local player only.
            mainCharacterObject.GetComponentInChildren<Canvas>(true).gameObject.SetActive(true);
            playerMovementScript.character = mainCharacterObject;
            GameObject cameraObject = new GameObject("PlayerCamera");
            Camera playerCamera = cameraObject.AddComponent<Camera>();
            cameraObject.transform.SetParent(mainCharacterObject.transform);
            cameraObject.transform.localPosition = new Vector3(0, 1.5f, 0.2f); // Kameranın karakterin gözleri hizasında olması için
            cameraObject.transform.rotation = Quaternion.LookRotation(Vector3.forward);
            playerMovementScript.playerCamera = playerCamera;
            fireScript.playerCamera = playerCamera;
            fireScript._matchSocketService = _matchSocketService;
            fireScript.enabled = true;
            // The Id is the logged-in user's UserIdForGame. First throws if GameApiContext.Teams
            // does not contain GameApiContext.UserId.
            MainCharacter = new ObjectForSocketModel
            {
                GameObject = mainCharacterObject,
                Id = GameApiContext.Teams.SelectMany(a => a.Users).First(a => a.UserId == GameApiContext.UserId).UserIdForGame,
                ObjectType = GameObjectType.Character,
                Active = false,
                UserId = GameApiContext.UserId,
            };
            // The fire script tags its shots with this id; other clients compare it to their
            // MainCharacter.Id to skip their own shots.
            fireScript.mainCharacterId = MainCharacter.Id;
            this.SyncGameObjects.Add(MainCharacter.Id, MainCharacter);
            // Kept inactive until the hub's BeginMatch handler activates it.
            mainCharacterObject.SetActive(false);
            // Polls once per second until the hub connection exists and is connected, then sends
            // "BeginMatchJoin" once and ends. If the send throws, the error is logged and no retry
            // follows.
            Task.Run(async () =>
            {
                try
                {
                    while(true)
                    {
                        if (this._hubManagerForGame.HubConnection.HasValue() && this._hubManagerForGame.HubConnection.State == HubConnectionState.Connected)
                        {
                            await this._hubManagerForGame.HubConnection.SendAsync("BeginMatchJoin");
                            return;
                        }
                        await Task.Delay(1000);
                    }
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log(e.Message);
                }
            });
        }
        /// <summary>
        /// Streams the main character's state until quit, match end or the first exception. A send
        /// happens when position, rotation, scale or camera rotation changed since the last send,
        /// or when 250 ms have passed. A character standing still therefore sends about four
        /// packets a second, while a moving one sends on each pass where something changed.
        /// </summary>
        async Task SendMainCharacterUpdates()
        {
            while (SendUpdates && !ScreenManagerScript.MatchEnd)
            {
                try
                {
                    PlayerMovementScript playerMovement = MainCharacter.GameObject.GetComponent<PlayerMovementScript>();
                    if (this.CurrentPosition != MainCharacter.GameObject.transform.position ||
                                                this.CurrentRotation != MainCharacter.GameObject.transform.rotation ||
                                                this.CurrentScale != MainCharacter.GameObject.transform.localScale ||
                                                this.CurrentCameraRotation != playerMovement.playerCamera.transform.rotation ||
                                                LastSend.AddMilliseconds(250) < DateTime.UtcNow
                                                )
                    {
                        this.CurrentCameraRotation = playerMovement.playerCamera.transform.rotation;
                        this.CurrentScale = MainCharacter.GameObject.transform.localScale;
                        this.CurrentRotation = MainCharacter.GameObject.transform.rotation;
                        this.CurrentPosition = MainCharacter.GameObject.transform.position;
                        await _matchSocketService.Send("PlayerMovement", new PlayerMovementEvent
                        {
                            ObjectId = MainCharacter.Id,
                            UserId = MainCharacter.UserId,
                            Team = GameApiContext.Team,
                            Position = SocketHelper.Vector3ModelForSocketCreator(this.CurrentPosition),
                            Rotation = SocketHelper.QuaternionModelForSocketCreator(this.CurrentRotation),
                            Scale = SocketHelper.Vector3ModelForSocketCreator(this.CurrentScale),
                            Active = MainCharacter.Active,
                        });
                        LastSend = DateTime.UtcNow;
                    }
                    // Yields briefly between checks so the loop does not spin without pausing.
                    await Task.Delay(1);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.Log(e.Message);
                    // Any failure ends streaming for good; nothing restarts this loop.
                    break;
                }
            }
        }
        /// <summary>
        /// Each handler is wrapped in an action that registers it on the hub connection when run,
        /// and the four actions are passed to the hub manager as a queue. Every handler body is
        /// deferred to MainThreadActions.
        /// </summary>
        void SetupSignalRListeners()
        {
            var enemyListeners = new Queue<Action>();
            enemyListeners.Enqueue(() =>
            {
                _hubManagerForGame.HubConnection.On<InMatchHitEvent>("Hit", message =>
                {
                    this.MainThreadActions.Enqueue(() =>
                    {
                        try
                        {
                            // Plays the enemy damage reaction only when the target is a remote
                            // copy and the local player is not the shooter.
                            if (this.SyncGameObjects.GetValueOrDefault(message.AffectedId).GameObject.TryGetComponent(out Enemy enemyScript) && this.MainCharacter.Id != message.AffectingId)
                            {
                                enemyScript.TakeDamage(false);
                            }
                            if (this.MainCharacter.Id == message.AffectedId)
                            {
                                // Each hit on the local character removes 20 health; AddHealth
                                // returns whether that killed it.
                                bool died = this.MainCharacter.GameObject.GetComponent<PlayerHealthBar>().AddHealth(-20);
                                if (died)
                                {
                                    // Runs the death sequence off the main thread so it can wait 5
                                    // seconds: hide now, then respawn, with both steps queued for
                                    // the main thread.
                                    Task.Run(async () =>
                                    {
                                        this.MainThreadActions.Enqueue(() =>
                                        {
                                            if(!ScreenManagerScript.MatchEnd)
                                            {
                                                var characterController = this.MainCharacter.GameObject.GetComponent<CharacterController>();
                                                this.ScreenManagerScript.SetActiveDeadScreen(true);
                                                characterController.enabled = false;
                                                this.MainCharacter.Active = false;
                                                this.MainCharacter.GameObject.SetActive(false);

                                            }
                                
                                        });
                                        await Task.Delay(5000);
                                        MainThreadActions.Enqueue(() =>
                                        {
                                            if (!ScreenManagerScript.MatchEnd)
                                            {
                                                System.Random r = new System.Random();
                                                var characterController = this.MainCharacter.GameObject.GetComponent<CharacterController>();
                                                if (GameApiContext.Team == TeamType.Team1)
                                                {
                                                    // The position is set while the CharacterController
                                                    // is still disabled, and the controller is turned
                                                    // back on afterwards.
                                                    this.MainCharacter.GameObject.transform.position = this.SpawnPoints.Take(5).ToList()[r.Next(5)].transform.position;
                                                }
                                                else
                                                {
                                                    this.MainCharacter.GameObject.transform.position = this.SpawnPoints.Skip(5).Take(5).ToList()[r.Next(5)].transform.position;
                                                }
                                               
                                                this.MainCharacter.Active = true;
                                                this.MainCharacter.GameObject.SetActive(true);
                                                characterController.enabled = true;
                                                this.ScreenManagerScript.SetActiveDeadScreen(false);
                                            }
                                            else
                                            {
                                                // If the match ended during the 5-second wait, the
                                                // character stays hidden and disabled instead of
                                                // respawning.
                                                var characterController = this.MainCharacter.GameObject.GetComponent<CharacterController>();
                                                this.MainCharacter.Active = false;
                                                this.MainCharacter.GameObject.SetActive(false);
                                                characterController.enabled = false;
                                                this.ScreenManagerScript.SetActiveDeadScreen(false);
                                            }
                                            
                                        });
                                    });
                                }
                            }

                        }
                        catch(Exception e)
                        {
                            UnityEngine.Debug.Log(e.Message);
                        }
                        
                    });
               });
            });
            enemyListeners.Enqueue(() =>
            {
                _hubManagerForGame.HubConnection.On<InMatchEndEvent>("MatchEnd", message =>
                {
                    this.MainThreadActions.Enqueue(() =>
                    {
                        // MatchEnd is read by the send loop, MatchEndChecker, the respawn step and
                        // enemy spawning, all of which then keep characters hidden.
                        this.ScreenManagerScript.MatchEnd = true;
                        this.ScreenManagerScript.SetActiveMatchEndScreen(true, message.WinnerTeam);
                        this.MainCharacter.Active = false;
                        this.MainCharacter.GameObject.SetActive(false);
                    });
                });
            });
            enemyListeners.Enqueue(() =>
            {
                _hubManagerForGame.HubConnection.On<InMatchKillEvent>("Kill", message =>
                {
                    this.MainThreadActions.Enqueue(() =>
                    {
                        // The smoke effect is destroyed 2 seconds after it appears.
                        Destroy(Instantiate(SmokeEffectPrefab, new Vector3(message.Position.X, message.Position.Y, message.Position.Z), Quaternion.identity),2);
                        // First throws if either game id is missing from the team lists; the
                        // catch-free handler then stops before the scoreboard updates.
                        var affectedUserName = GameApiContext.Teams
                            .SelectMany(a => a.Users)
                            .First(a => a.UserIdForGame == message.AffectedId)
                            .Username;
                        var affectingUserName = GameApiContext.Teams
                            .SelectMany(a => a.Users)
                            .First(a => a.UserIdForGame == message.AffectingId)
                            .Username;
                        // The point goes to Team1 if the killer is among Team1's users, and to
                        // Team2 otherwise.
                        var teamType = GameApiContext.Teams.First(a => a.TeamType == TeamType.Team1).Users.FirstOrDefault(a => a.UserIdForGame == message.AffectingId).HasValue()
                            ? TeamType.Team1
                            : TeamType.Team2;
                        this.ScoreBoardScript.IncreaseKill(affectingUserName);
                        this.ScoreBoardScript.IncreaseDead(affectedUserName);
                        this.ScoreBoardScript.IncreaseTeamScore(teamType);
                        // The local character is also in SyncGameObjects, so a local death hides
                        // it here as well. For remote copies, DeadUpdatedDate starts the 3-second
                        // window checked in the movement handler.
                        var affectedCharacter = this.SyncGameObjects.GetValueOrDefault(message.AffectedId);
                        if (affectedCharacter.HasValue())
                        {
                            affectedCharacter.Active = false;
                            affectedCharacter.GameObject.SetActive(false);
                            affectedCharacter.DeadUpdatedDate = DateTime.UtcNow;
                        }   
                    });
                });
            });
            enemyListeners.Enqueue(() =>
            {
                // Releases the local character: it becomes active, so the send loop starts
                // reporting Active true, and the pre-match screen closes.
                _hubManagerForGame.HubConnection.On("BeginMatch", () =>
                {
                    this.MainThreadActions.Enqueue(() =>
                    {
                        this.MainCharacter.Active = true;
                        this.MainCharacter.GameObject.SetActive(true);
                        this.ScreenManagerScript.SetActiveMatchBeforeScreen(false);
                        UnityEngine.Debug.Log("maç başladı");
                    });
                });
            });
            // Handed over only after all four registrations are queued.
            this._hubManagerForGame.EnemyListeners = enemyListeners;
        }
    }
}
