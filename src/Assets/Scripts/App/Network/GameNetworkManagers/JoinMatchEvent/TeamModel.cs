/*
 * Shapes of a match's team list: each team's side and its users, each with a numeric id, a game
 * Guid and a username.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent
{
    public class TeamModel
    {
        public TeamType TeamType { get; set; }
        public List<TeamUserModel> Users { get; set; }
    }

    public class TeamUserModel
    {
        public int UserId { get; set; }
        public Guid UserIdForGame { get; set; }
        public string Username { get; set; }
    }
}
