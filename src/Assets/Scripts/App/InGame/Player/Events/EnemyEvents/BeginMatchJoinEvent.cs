/*
 * Message body for a character joining a match: its game Guid, the owning user's id and a position
 * in socket form.
 */
using Assets.Scripts.Core.GeneralModels;
using System;

namespace Assets.Scripts.App.InGame.Player.Events.EnemyEvents
{
    public class BeginMatchJoinEvent
    {
        public Guid CharacterId { get; set; }
        public int UserId { get; set; }
        public Vector3ModelForSocket Position { get; set; }
    }
}
