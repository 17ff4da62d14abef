/*
 * Toggles three screen GameObjects for a match. Start shows the pre-match screen and hides the
 * dead and end screens, and each setter switches one screen on or off.
 */
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.App.InGame.ScreensScripts
{
    public class ScreenManagerScript : MonoBehaviour
    {
        public GameObject MatchBeforeScreen;
        public GameObject DeadScreen;
        public GameObject MatchEndScreen;
        public TMP_Text MatchEndScreenText;
        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public bool MatchEnd { get; set; }

        public void Start()
        {
            MatchBeforeScreen.SetActive(true);
            DeadScreen.SetActive(false);
            MatchEndScreen.SetActive(false);
        }

        public void SetActiveMatchEndScreen(bool active, TeamType? winnerTeam = null)
        {
            MatchEndScreen.SetActive(active);
            // Without winnerTeam the end screen keeps whatever text it showed before.
            if (winnerTeam != null)
            {
                // Team1 gets the first label; any other value, Team2 included, gets the second.
                var team = winnerTeam == TeamType.Team1 ? "Kırmızılar" : "Maviler";
                MatchEndScreenText.text = $"{team} kazandı";
            }
        }

        public void SetActiveMatchBeforeScreen(bool active)
        {
            MatchBeforeScreen.SetActive(active);
        }

        public void SetActiveDeadScreen(bool active)
        {
            DeadScreen.SetActive(active);
        }
    }
}
