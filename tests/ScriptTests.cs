using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Game.Core.Helpers;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Jobs that need only the engine: each script as a scene would hold it.
    public class ScriptTests
    {
        [Fact]
        public void TokenHelperReadsAClaimAndNullForAnUnreadableToken()
        {
            var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("UserId", "7") }));

            Assert.Equal("7", TokenHelper.GetUserIdFromToken(token, "UserId"));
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
            Assert.Equal("Selected values:\n2 - 0", text.text);

            withPlaceholder.value = -1;
            sample.OnButtonClick();
            Assert.Equal("Error: Please make a selection", text.text);
            Engine.Quit();
        }
    }
}
