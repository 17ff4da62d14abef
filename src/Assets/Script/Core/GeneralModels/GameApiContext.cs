/*
 * Holds process-wide session state as static properties: the token, user, language and match ids
 * that HttpClientHelper and MatchSocketService attach to each call, the team data, and a queue
 * that collects server error messages.
 */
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
        public static Queue<string> ErrorMessageQueue { get; set; } = new Queue<string>();
        public static List<TeamModel> Teams { get; set; }
        public static TeamType Team { get; set; }
        public static Guid MainCharacterId { get; set; }
        public static int SpawnPointIndex { get; set; }
        // The game API's base address, over https; the start and the tests point it at the stand-in here.
        public static string ApiAddress { get; set; } = "https://203.0.113.10";
        /// <summary>
        /// "api" yields ApiAddress + "/api"; HttpClientHelper reads this only once, so ApiAddress
        /// has to be set before that class is first used.
        /// </summary>
        public static string GenerateEndpoint(string endpoint)
        {
            return $"{ApiAddress}/{endpoint}";
        }
    }
}
