/*
 * Body of the socket "CreateBullet" message; CharacterId names the character that fired.
 */
using System;

namespace Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent
{
    public class CreateBulletEvent
    {
        public Guid ObjectId { get; set; }
        public Guid CharacterId { get; set; }
    }
}
