/*
 * Reads a match file and an access token into the static GameApiContext, then builds the match
 * scene from plain game objects wired together by hand. Join has to run before Build, because
 * Build sizes the scoreboard from GameApiContext.Teams. Build creates the network managers, ten
 * spawn points, the bullet and character prefabs, the screens, a hidden scoreboard and the players
 * object. It then hands the managers, prefabs and UI to PlayerActionsScript and
 * PlayerBulletActionsScript. Prefabs stay out of the frame loop, and only their clones run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.Core.GeneralModels;
using Assets.Scripts.App.InGame.Player;
using Assets.Scripts.App.InGame.ScreensScripts;
using Assets.Scripts.App.Network.GameNetworkManagers;
using Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent;
using Game.Core.Helpers;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    // The lobby's and the engine's part: the match context, and the match scene's objects as the
    // scene would hold them, with every link the scripts read. Used by the start and the tests.
    public static class Scene
    {
        public static void Join(string apiAddress, string accessToken, string matchFile)
        {
            // The file needs a MatchId and a Teams array whose entries fit TeamModel; a missing
            // MatchId makes the int cast fail.
            var match = JObject.Parse(File.ReadAllText(matchFile));
            GameApiContext.ApiAddress = apiAddress;
            GameApiContext.AccessToken = accessToken;
            // The token's UserId claim must be an integer string; otherwise int.Parse throws, and
            // the rest of the context stays unset.
            GameApiContext.UserId = int.Parse(TokenHelper.GetUserIdFromToken(accessToken, "UserId"));
            GameApiContext.LanguageId = "tr";
            GameApiContext.MatchId = (int)match["MatchId"];
            GameApiContext.Teams = match["Teams"].ToObject<List<TeamModel>>();
            // First throws when no team lists this user; if both teams list the user, the first
            // listed team is taken.
            GameApiContext.Team = GameApiContext.Teams.First(t => t.Users.Any(u => u.UserId == GameApiContext.UserId)).TeamType;
        }

        public static PlayerActionsScript Build()
        {
            var network = new GameObject("Network");
            var networkManager = network.AddComponent<NetworkManagerForGame>();
            var hubManager = network.AddComponent<HubManagerForGame>();

            // Each team's points lie on the forward axis, the teams 20 apart; every character spawns facing forward.
            var spawnPoints = Enumerable.Range(0, 10).Select(i => new GameObject($"SpawnPoint{i}")).ToList();
            // Points 0 to 4 get z = -10 to -14 and points 5 to 9 get z = 10 to 14.
            for (var i = 0; i < 10; i++)
                spawnPoints[i].transform.position = new Vector3(0, 0, i < 5 ? -10 - i : 5 + i);

            // As a prefab the bullet never runs itself; its Rigidbody lets the engine move clones
            // by velocity and test them against characters.
            var bullet = Engine.Prefab(new GameObject("Bullet"));
            bullet.AddComponent<Bullet>().destroyAfterBounce = 0.1f;
            bullet.AddComponent<Rigidbody>();

            var character = Engine.Prefab(new GameObject("Character"));
            character.AddComponent<CharacterController>();
            var canvas = Child("Canvas", character, Vector3.zero);
            canvas.AddComponent<Canvas>();
            // The canvas, and with it the health bar and crosshair, starts inactive in the prefab.
            canvas.SetActive(false);
            var health = Child("Health", canvas, Vector3.zero);
            // Built with a RectTransform so that the cast, when it is assigned to
            // FireScript.crosshair, succeeds.
            var crosshair = new GameObject("Crosshair", typeof(RectTransform));
            crosshair.transform.SetParent(canvas.transform);
            var fireAudio = character.AddComponent<FireAudioScript>();
            fireAudio.fireSound = new AudioClip { name = "fire" };
            var fire = character.AddComponent<FireScript>();
            // The fire point and the light share one local spot, one unit up and 0.6 ahead of the
            // character's origin.
            fire.firePoint = Child("FirePoint", character, new Vector3(0, 1, 0.6f)).transform;
            fire.bulletPrefab = bullet;
            fire.crosshair = (RectTransform)crosshair.transform;
            fire.fireAudioScript = fireAudio;
            Child("Light", character, new Vector3(0, 1, 0.6f)).AddComponent<Light>();
            character.AddComponent<PlayerBulletShineScript>();
            var healthBar = character.AddComponent<PlayerHealthBar>();
            // These fields are set by name through reflection, so renaming them in PlayerHealthBar
            // makes GetField return null and this line throw.
            Engine.Set(healthBar, "healthbar", health.AddComponent<Slider>());
            Engine.Set(healthBar, "fillImage", health.AddComponent<Image>());

            var screens = new GameObject("Screens").AddComponent<ScreenManagerScript>();
            screens.MatchBeforeScreen = new GameObject("MatchBeforeScreen");
            screens.DeadScreen = new GameObject("DeadScreen");
            screens.MatchEndScreen = new GameObject("MatchEndScreen");
            screens.MatchEndScreenText = Text("MatchEndText", screens.MatchEndScreen);

            var board = new GameObject("Scoreboard");
            var scoreBoard = board.AddComponent<ScoreBoardScript>();
            // There is one row per user of all teams: with two teams of three, rows 1 to 6 give
            // Player1 to Player6, Kills1 to Kills6 and Deaths1 to Deaths6.
            var players = Enumerable.Range(1, GameApiContext.Teams.Sum(t => t.Users.Count)).ToList();
            scoreBoard.UsernameTexts = players.Select(i => Text($"Player{i}", board)).ToList();
            scoreBoard.KillTexts = players.Select(i => Text($"Kills{i}", board)).ToList();
            scoreBoard.DeadTexts = players.Select(i => Text($"Deaths{i}", board)).ToList();
            scoreBoard.Team1Score = Text("Team1Score", board);
            scoreBoard.Team2Score = Text("Team2Score", board);
            board.SetActive(false);
            new GameObject("LeaderBoard").AddComponent<LeaderBoardToggle>().canvasObject = board;

            var playerObjects = new GameObject("Players");
            var actions = playerObjects.AddComponent<PlayerActionsScript>();
            actions._networkManagerForGame = networkManager;
            actions._hubManagerForGame = hubManager;
            actions.SpawnPoints = spawnPoints;
            actions.CharacterPrefab = character;
            actions.ScreenManagerScript = screens;
            actions.ScoreBoardScript = scoreBoard;
            actions.SmokeEffectPrefab = Engine.Prefab(new GameObject("Smoke"));
            actions.BackgroundAudio = new AudioClip { name = "music" };
            // The bullet actions share the network manager and reach the player actions through
            // the reference set below.
            var bulletActions = playerObjects.AddComponent<PlayerBulletActionsScript>();
            bulletActions._networkManagerForGame = networkManager;
            bulletActions._playersActionsScript = actions;
            // The caller gets the player actions; Main ignores them.
            return actions;
        }

        /// <summary>
        /// A child of a prefab object belongs to that prefab, so characters' children built here
        /// are cloned with them.
        /// </summary>
        static GameObject Child(string name, GameObject parent, Vector3 localPosition)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// Each text is a TextMeshProUGUI on its own child object at the parent's origin.
        /// </summary>
        static TMP_Text Text(string name, GameObject parent) => Child(name, parent, Vector3.zero).AddComponent<TextMeshProUGUI>();
    }
}
