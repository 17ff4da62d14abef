/*
 * Body of the hub's "Kill" message: the killer's and the victim's game Guids, plus where the kill
 * happened, which is used to place the smoke effect.
 */
using Assets.Scripts.Core.GeneralModels;
using System;

namespace Assets.Scripts.App.InGame.Player.Events.EnemyEvents
{
    public class InMatchKillEvent
    {
        public Guid AffectingId { get; set; }
        public Guid AffectedId { get; set; }
        public Vector3ModelForSocket Position { get; set; }
    }
}
