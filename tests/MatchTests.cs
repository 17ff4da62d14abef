using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.App.InGame.Player;
using Assets.Scripts.App.InGame.Player.Events.EnemyEvents;
using Assets.Scripts.App.InGame.Player.Events.PlayerBulletActionsEvent;
using Assets.Scripts.Core.Helpers;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Match play, through the start's scene against the server stand-in; the test plays Ayse.
    public class MatchTests
    {
        /// <summary>
        /// The condition is never true, so frames run for the whole span and the false result is
        /// dropped.
        /// </summary>
        static void Wait(double seconds) => Match.RunUntil(() => false, seconds);

        /// <summary>
        /// The first five spawn points are taken as Team1's, the team our player Ali joins.
        /// </summary>
        static IEnumerable<Vector3> Team1Points(PlayerActionsScript scene) => scene.SpawnPoints.Take(5).Select(p => p.transform.position);

        [Fact]
        public void CharacterSpawnsHiddenAtItsTeamAndBeginMatchShowsIt()
        {
            using var match = new Match();
            var scene = match.Join();
            var character = scene.MainCharacter.GameObject;
            Assert.Equal(Match.Ali, scene.MainCharacter.Id);
            Assert.False(character.activeSelf);
            // Assert.Contains uses Vector3.Equals, which goes through ==, so the spawn position
            // only has to match within 1e-5.
            Assert.Contains(character.transform.position, Team1Points(scene));
            Assert.True(scene.ScreenManagerScript.MatchBeforeScreen.activeSelf);

            match.Begin();
            Assert.False(scene.ScreenManagerScript.MatchBeforeScreen.activeSelf);
        }

        [Fact]
        public void OtherPlayersMovementSpawnsAndMovesAnEnemyAndOursReachesThem()
        {
            using var match = new Match();
            var scene = match.Join();

            // OtherMoves resends the movement every frame and returns once our client has an
            // object for Ayse at exactly that position.
            var enemy = match.OtherMoves(new Vector3(0, 0, 10));
            Assert.Equal("Enemy", enemy.tag);
            Assert.NotNull(enemy.GetComponent<Enemy>());
            Assert.False(enemy.GetComponent<FireScript>().Enabled);
            Assert.False(enemy.GetComponentInChildren<Camera>().enabled);
            // The enemy can exist before it shows, so the test waits for activeSelf rather than
            // asserting it.
            Assert.True(Match.RunUntil(() => enemy.activeSelf));
            for (var i = 0; i < 50; i++)
                match.OtherMoves(new Vector3(0, 0, 10));
            // After fifty more identical moves, the same object comes back. Movement for a known
            // id moves that object and spawns no second one. The Active flag can lag one step
            // behind the position.
            Assert.Same(enemy, match.OtherMoves(new Vector3(1, 0, 12), false));
            // What each message queued runs by the next frame, not one action a frame.
            Engine.Frame(1 / 60f);
            Engine.Frame(1 / 60f);
            Assert.False(enemy.activeSelf);

            // Data is a JObject, so ObjectId is cast to Guid to find a movement of our own
            // character that reached the other player.
            Assert.True(Match.RunUntil(() => match.OtherGot.Any(m => m.MethodName == "PlayerMovement" && (Guid)m.Data["ObjectId"] == Match.Ali)));
        }

        [Fact]
        public void AClickFiresOneBulletASecondAndTellsTheOtherPlayer()
        {
            using var match = new Match();
            match.Join();
            match.Begin();
            // Lets just over a second of frames pass before the first click, a second being the
            // spacing between shots that the test name gives.
            Wait(1.1);

            Input.Hold(new[] { "Mouse0" });
            Assert.True(Match.RunUntil(() => match.OtherGot.Any(m => m.MethodName == "CreateBullet" && (Guid)m.Data["CharacterId"] == Match.Ali)));
            Assert.Single(Match.Objects("Bullet(Clone)"));
            Input.Hold(new[] { "Mouse0" });
            Wait(0.3);
            // 0.3 seconds after a second press, there is still exactly one bullet, and the next
            // assertion checks that only one CreateBullet message reached the other player.
            Assert.Single(Match.Objects("Bullet(Clone)"));
            Assert.Single(match.OtherGot, m => m.MethodName == "CreateBullet");
        }

        [Fact]
        public void OtherPlayersShotFlashesTheirLightAndPlaysTheirSound()
        {
            using var match = new Match();
            match.Join();
            var enemy = match.OtherMoves(new Vector3(0, 0, 10));
            Wait(0.8);
            var light = enemy.GetComponentInChildren<Light>();
            var sound = enemy.GetComponent<AudioSource>();
            Assert.False(sound.isPlaying);

            // The shot arrives as the other player's own UDP message, with Ayse as the shooter.
            match.OtherSend("CreateBullet", new CreateBulletEvent { CharacterId = Match.Ayse, ObjectId = Guid.NewGuid() });
            Assert.True(Match.RunUntil(() => light.intensity > 2.5f));
            Assert.True(sound.isPlaying);
        }

        [Fact]
        public void BulletsHitTheEnemyEveryFifthHitKillsAndWallsStopThem()
        {
            using var match = new Match();
            var scene = match.Join();
            match.Begin();
            var enemy = match.OtherMoves(new Vector3(0, 0, 10));
            Wait(1.1);

            Input.Hold(new[] { "Mouse0" });
            // The first hit comes from our bullet. The three direct TakeDamage calls bring the
            // count to four, which must not kill. The fifth call gives the kill, and five Hit
            // events in all are heard.
            Assert.True(Match.RunUntil(() => match.OtherHeard.Contains($"Hit {Match.Ayse}")));
            for (var i = 0; i < 3; i++)
                enemy.GetComponent<Enemy>().TakeDamage(true, enemy.transform.position);
            Wait(0.5);
            Assert.DoesNotContain($"Kill {Match.Ayse}", match.OtherHeard);
            enemy.GetComponent<Enemy>().TakeDamage(true, enemy.transform.position);
            Assert.True(Match.RunUntil(() => match.OtherHeard.Contains($"Kill {Match.Ayse}")));
            Assert.Equal(5, match.OtherHeard.Count(h => h.StartsWith("Hit")));

            var wall = new GameObject("Wall") { tag = "Wall" };
            wall.AddComponent<CharacterController>();
            // The wall stands 3 units along +z from our character. The wait that follows lets the
            // firing interval pass again.
            wall.transform.position = scene.MainCharacter.GameObject.transform.position + new Vector3(0, 0, 3);
            Wait(1);
            Input.Hold(new[] { "Mouse0" });
            Assert.True(Match.RunUntil(() => Match.Objects("Bullet(Clone)").Count == 1));
            // The single bullet must disappear within 0.6 seconds of appearing.
            Assert.True(Match.RunUntil(() => Match.Objects("Bullet(Clone)").Count == 0, 0.6));
        }

        [Fact]
        public void FiveHitsKillUsAndWeRespawnAtOurTeamAfterFiveSeconds()
        {
            using var match = new Match();
            var scene = match.Join();
            match.Begin();
            var character = scene.MainCharacter.GameObject;
            var health = character.GetComponentInChildren<Slider>();
            var hit = new InMatchHitEvent { AffectedId = Match.Ali, AffectingId = Match.Ayse };

            for (var i = 1; i < 5; i++)
            {
                match.OtherInvokes("Hit", hit);
                // The lambda reads i while RunUntil runs inside the same pass, so each hit is
                // checked against its own value: 80, 60, 40, then 20.
                Assert.True(Match.RunUntil(() => health.value == 100 - 20 * i));
            }
            match.OtherInvokes("Hit", hit);
            Assert.True(Match.RunUntil(() => scene.ScreenManagerScript.DeadScreen.activeSelf));
            Assert.False(character.activeSelf);
            Wait(4);
            Assert.False(character.activeSelf);
            // The character stays hidden for 4 seconds and must show within the next 3, so it
            // respawns between 4 and 7 seconds after the dead screen.
            Assert.True(Match.RunUntil(() => character.activeSelf, 3));
            Assert.False(scene.ScreenManagerScript.DeadScreen.activeSelf);
            Assert.Contains(character.transform.position, Team1Points(scene));
        }

        [Fact]
        public void AKillCountsOnTheScoreboardAndKeepsTheKilledHidden()
        {
            using var match = new Match();
            var scene = match.Join();
            var enemy = match.OtherMoves(new Vector3(0, 0, 10));
            Assert.True(Match.RunUntil(() => enemy.activeSelf));

            match.OtherInvokes("Kill", new InMatchKillEvent { AffectingId = Match.Ali, AffectedId = Match.Ayse, Position = SocketHelper.Vector3ModelForSocketCreator(new Vector3(0, 0, 10)) });
            Assert.True(Match.RunUntil(() => !enemy.activeSelf));
            // The kill leaves exactly one smoke object at the reported position.
            Assert.Single(Match.Objects("Smoke(Clone)"));
            var board = scene.ScoreBoardScript;
            Assert.Equal(("Ali", "1", "0"), (board.UsernameTexts[0].text, board.KillTexts[0].text, board.DeadTexts[0].text));
            Assert.Equal(("Ayse", "0", "1"), (board.UsernameTexts[1].text, board.KillTexts[1].text, board.DeadTexts[1].text));
            // One kill by Ali gives row 0 (Ali) 1 kill and 0 deaths, row 1 (Ayse) 0 kills and 1
            // death, and a team score of 1 to 0.
            Assert.Equal(("1", "0"), (board.Team1Score.text, board.Team2Score.text));

            // Movement that arrives after the kill, with Active left true, must not show the
            // killed enemy again.
            match.OtherMoves(new Vector3(0, 0, 11));
            Wait(0.3);
            Assert.False(enemy.activeSelf);
            Assert.True(Match.RunUntil(() => Match.Objects("Smoke(Clone)").Count == 0, 2));
        }

        [Fact]
        public void MatchEndShowsTheWinnerHidesUsAndStopsSending()
        {
            // With a one-kill limit, Ayse's single kill (Ayse is Team2) ends the match, and the
            // end screen shows the text expected for that winner.
            using var match = new Match(winKills: 1);
            var scene = match.Join();
            match.Begin();

            match.OtherInvokes("Kill", new InMatchKillEvent { AffectingId = Match.Ayse, AffectedId = Match.Ali, Position = SocketHelper.Vector3ModelForSocketCreator(Vector3.zero) });
            Assert.True(Match.RunUntil(() => scene.ScreenManagerScript.MatchEndScreen.activeSelf));
            Assert.Equal("Maviler kazandı", scene.ScreenManagerScript.MatchEndScreenText.text);
            Assert.False(scene.MainCharacter.GameObject.activeSelf);
            Wait(0.3);
            // The first wait lets messages already in flight arrive. They are cleared, and a
            // further 0.6 seconds of frames must bring none.
            match.OtherGot.Clear();
            Wait(0.6);
            Assert.Empty(match.OtherGot);
        }
    }
}
