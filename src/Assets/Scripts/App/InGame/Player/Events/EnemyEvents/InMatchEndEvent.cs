/*
 * Body of the hub's "MatchEnd" message, naming the winning team and the match id.
 */
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;

namespace Assets.Scripts.App.InGame.Player.Events.EnemyEvents
{
    public class InMatchEndEvent
    {
        public TeamType WinnerTeam { get; set; }
        public int MatchId { get; set; }
    }
}
