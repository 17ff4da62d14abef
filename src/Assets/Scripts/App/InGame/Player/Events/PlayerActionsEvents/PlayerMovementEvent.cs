/*
 * Snapshot of one character's transform, owner, team and visibility, sent over the match socket as
 * "PlayerMovement". The local client sends one whenever its main character changes or 250 ms pass,
 * and every receiver applies it to its copy of that character.
 */
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using Assets.Scripts.Core.GeneralModels;
using System;

namespace Assets.Scripts.App.InGame.Player.Events.PlayerActionsEvents
{
    public class PlayerMovementEvent
    {
        public Guid ObjectId { get; set; }
        public int UserId { get; set; }
        public Vector3ModelForSocket Position { get; set; }
        public Vector3ModelForSocket Scale { get; set; }
        public QuaternionModelForSocket Rotation { get; set; }
        public TeamType Team { get; set; }
        public bool Active { get; set; }
    }
}
