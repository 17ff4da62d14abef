/*
 * Exercises game scripts inside a test engine. Each test builds GameObjects and components the way
 * a scene would hold them, advances simulated frames with Run, feeds simulated input with Hold,
 * and then asserts on transforms, components or UI state. The engine is shared by every test, so
 * parallel test runs are switched off and each test ends by quitting the engine.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Game.Core.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Scripts that need only the engine, each as a scene would hold it.
    public class ScriptTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test and disposes it afterwards, so
        /// Engine.Quit runs after every test and the next test starts from an empty engine.
        /// </summary>
        public void Dispose() => Engine.Quit();

        /// <summary>
        /// Steps the engine at a fixed 1/60 s per frame, so Run(30) is half a second of game time.
        /// </summary>
        static void Run(int frames)
        {
            for (var i = 0; i < frames; i++)
                Engine.Frame(1 / 60f);
        }

        static void Hold(string key = null, float vertical = 0)
        {
            // A null key gives an empty key set. The Vertical axis is set on every call and
            // defaults to 0, so Hold() with no arguments holds nothing and stops forward input.
            Input.Hold(key == null ? new string[0] : new[] { key }, new Dictionary<string, float> { ["Vertical"] = vertical });
        }

        [Fact]
        public void PlayerMovementWalksRunsCrouchesAndJumps()
        {
            var player = new GameObject("Player");
            var controller = player.AddComponent<CharacterController>();
            var movement = player.AddComponent<PlayerMovementScript>();
            movement.character = player;
            movement.playerCamera = new GameObject("Camera").AddComponent<Camera>();
            movement.playerCamera.transform.SetParent(player.transform);
            movement.walkSpeed = 4f; // as set in the inspector
            // Two frames pass before any input, so the scripts finish their setup first.
            Run(2);

            Hold(vertical: 1);
            Run(30);
            var walked = player.transform.position.z;
            Hold("LeftShift", 1);
            Run(30);
            // Walking at speed 4 for 30 frames of 1/60 s gives 4 × 0.5 = 2 units, which lies
            // inside 1.9 to 2.1.
            Assert.InRange(walked, 1.9f, 2.1f);
            // Over the same half second, holding LeftShift must cover more than 1.8 times the
            // walked distance.
            Assert.True(player.transform.position.z - walked > 1.8f * walked);

            Hold("R");
            Run(1);
            // Crouching gives a y scale of 0.725, half the standing scale of 1.45 that is checked
            // after landing.
            Assert.Equal(0.725f, player.transform.localScale.y);

            // Jump is held for one frame and then released, so the rise comes from a single press.
            Hold("Jump");
            Run(1);
            Hold();
            Run(5);
            Assert.True(player.transform.position.y > 0.1f && !controller.isGrounded);
            Run(60);
            // After 60 more frames the player is back at height 0 and grounded, and the crouch has
            // ended.
            Assert.True(player.transform.position.y == 0 && controller.isGrounded);
            Assert.Equal(1.45f, player.transform.localScale.y);
            var landed = player.transform.position.z;
            Hold(vertical: 1);
            Run(30);
            // A half-second walk after landing again covers the first walked distance, to within
            // 0.01.
            Assert.Equal(walked, player.transform.position.z - landed, 0.01f);
        }

        [Fact]
        public void TabShowsAndHidesTheScoreboard()
        {
            var canvas = new GameObject("Scoreboard");
            canvas.SetActive(false);
            new GameObject("Toggle").AddComponent<LeaderBoardToggle>().canvasObject = canvas;

            Hold("Tab");
            Run(2);
            Assert.True(canvas.activeSelf);
            // Holding Tab again hides the canvas that the first hold showed.
            Hold("Tab");
            Run(1);
            Assert.False(canvas.activeSelf);
        }

        [Fact]
        public void HealthBarClampsColoursAndReportsDeathAtFullHealth()
        {
            var player = new GameObject("Player");
            var bar = player.AddComponent<PlayerHealthBar>();
            var slider = player.AddComponent<Slider>();
            var fill = player.AddComponent<Image>();
            // Fields are set by name, as the inspector would set them.
            Engine.Set(bar, "healthbar", slider);
            Engine.Set(bar, "fillImage", fill);
            Run(1);
            Assert.Equal(100, slider.maxValue);

            // Health goes from 100 to 70. No death is reported, and the fill turns the green given
            // here.
            Assert.False(bar.AddHealth(-30));
            Assert.Equal(70, slider.value);
            Assert.Equal(new Color(0f, 0.8f, 0f).ToString(), fill.color.ToString());
            // Adding 50 at 70 stops at the maximum of 100.
            Assert.False(bar.AddHealth(50));
            Assert.Equal(100, slider.value);
            // 100 − 95 leaves 5, and the fill turns red.
            Assert.False(bar.AddHealth(-95));
            Assert.Equal(Color.red.ToString(), fill.color.ToString());

            // Taking 45 at 5 health reports death, and the bar is reset to 100.
            Assert.True(bar.AddHealth(-45));
            Assert.Equal(100, slider.value);
            Assert.Equal(new Color(0.5f, 1f, 0f).ToString(), fill.color.ToString());
        }

        [Fact]
        public void MusicLoopsAtATenthAndTheFireSoundIs3D()
        {
            var player = new GameObject("Player");
            player.AddComponent<BackgroundAudioScript>().backgroundMusic = new AudioClip { name = "music" };
            var gun = new GameObject("Gun");
            var fire = gun.AddComponent<FireAudioScript>();
            Run(1);
            // Play is called after one frame, when the component has had a frame to start.
            fire.Play();

            var music = player.GetComponent<AudioSource>();
            Assert.True(music.loop && music.isPlaying && music.clip.name == "music");
            Assert.Equal(0.1f, music.volume);
            Assert.True(gun.GetComponent<AudioSource>().isPlaying);
            // A spatial blend of 1 makes the sound fully 3D.
            Assert.Equal(1f, gun.GetComponent<AudioSource>().spatialBlend);
        }

        [Fact]
        public void FlashRisesToMaxIntensityAndComesBack()
        {
            var player = new GameObject("Player");
            var light = new GameObject("Light").AddComponent<Light>();
            light.transform.SetParent(player.transform);
            var shine = player.AddComponent<PlayerBulletShineScript>();

            var highest = 0f;
            // Samples 40 frames to catch the peak intensity. The light must rise above 2.8 and
            // fall back below 1.2.
            for (var i = 0; i < 40; i++)
            {
                Run(1);
                highest = Math.Max(highest, light.intensity);
            }
            Assert.True(highest > 2.8f && light.intensity < 1.2f);

            // Starting Flash again by hand brings the intensity back above 2.5 within 14 frames.
            shine.StartCoroutine(shine.Flash());
            Run(14);
            Assert.True(light.intensity > 2.5f);
        }

        [Fact]
        public void TokenHelperReadsAClaimAndNullForAnUnreadableToken()
        {
            // Builds a token whose UserId claim is "7".
            var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("UserId", "7") }));

            Assert.Equal("7", TokenHelper.GetUserIdFromToken(token, "UserId"));
            // A malformed string gives null instead of throwing.
            Assert.Null(TokenHelper.GetUserIdFromToken("not a token", "UserId"));
        }

        [Fact]
        public void DropdownSampleShowsBothValuesOrTheErrorWithoutASelection()
        {
            var sample = new GameObject("Sample").AddComponent<DropdownSample>();
            var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
            var withoutPlaceholder = new GameObject("Without").AddComponent<TMP_Dropdown>();
            var withPlaceholder = new GameObject("With").AddComponent<TMP_Dropdown>();
            Engine.Set(sample, "text", text);
            Engine.Set(sample, "dropdownWithoutPlaceholder", withoutPlaceholder);
            Engine.Set(sample, "dropdownWithPlaceholder", withPlaceholder);

            withoutPlaceholder.value = 2;
            withPlaceholder.value = 0;
            sample.OnButtonClick();
            // Dropdown values 2 and 0 are joined as "2 - 0".
            Assert.Equal("Selected values:\n2 - 0", text.text);

            // A value of −1 on the dropdown with a placeholder counts as no selection.
            withPlaceholder.value = -1;
            sample.OnButtonClick();
            Assert.Equal("Error: Please make a selection", text.text);
        }
    }
}
