using System;
using System.Collections.Generic;
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;

namespace Assets.Script.Core.GeneralModels
{
    public static class GameApiContext
    {
        public static string AccessToken { get; set; }
        public static int UserId { get; set; }
        public static string LanguageId { get; set; }
        public static int MatchId { get; set; }
        public static Queue<string> ErrorMessageQueue { get; set; }
        public static List<TeamModel> Teams { get; set; }
        public static TeamType Team { get; set; }
        public static Guid MainCharacterId { get; set; }
        public static int SpawnPointIndex { get; set; }
        public static string GenerateEndpoint(string endpoint)
        {
            return $"http://203.0.113.10/{endpoint}";
        }
    }
}
