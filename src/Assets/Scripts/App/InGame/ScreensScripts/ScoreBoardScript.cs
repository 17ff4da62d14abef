/*
 * Keeps a scoreboard whose counts live only in TMP_Text strings. UpdateTexts resets both team
 * scores and fills one row per username, and each increase method parses the displayed number,
 * adds one and writes it back. Rows are found by their username text, so UpdateTexts must run
 * before any kill or death is counted.
 */
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Assets.Scripts.App.InGame.ScreensScripts
{
    public class ScoreBoardScript : MonoBehaviour
    {
        public List<TMP_Text> UsernameTexts;
        public List<TMP_Text> KillTexts;
        public List<TMP_Text> DeadTexts;

        public TMP_Text Team1Score;
        public TMP_Text Team2Score;

        public void IncreaseTeamScore(TeamType teamType)
        {
            // TeamType.Team1 raises the first score; any other value raises the second.
            if (teamType == TeamType.Team1)
                Team1Score.text = $"{int.Parse(Team1Score.text) + 1}";
            else
                Team2Score.text = $"{int.Parse(Team2Score.text) + 1}";
        }

        public void UpdateTexts(List<string> usernames)
        {
            Team1Score.text = "0";
            Team2Score.text = "0";

            for (int i = 0; i < usernames.Count; i++)
            {
                // All three lists need at least usernames.Count entries; rows past that count keep
                // their previous text.
                DeadTexts[i].text = "0";
                KillTexts[i].text = "0";
                UsernameTexts[i].text = usernames[i];
            }
        }

        public void IncreaseKill(string username)
        {
            // Takes the first row whose displayed name equals username, so the name must be one
            // that UpdateTexts wrote.
            var index = UsernameTexts.FindIndex(x => x.text == username);
            KillTexts[index].text = $"{int.Parse(KillTexts[index].text) + 1}";
        }

        public void IncreaseDead(string username)
        {
            var index = UsernameTexts.FindIndex(x => x.text == username);
            DeadTexts[index].text = $"{int.Parse(DeadTexts[index].text) + 1}";
        }
    }
}
