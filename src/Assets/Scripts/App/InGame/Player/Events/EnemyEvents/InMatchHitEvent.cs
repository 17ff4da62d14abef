/*
 * Body of the hub's "Hit" message, giving the shooter's and the target's game Guids.
 */
using System;

namespace Assets.Scripts.App.InGame.Player.Events.EnemyEvents
{
    public class InMatchHitEvent
    {
        public Guid AffectingId { get; set; }
        public Guid AffectedId { get; set; }
    }
}
