/*
 * Builds and sends JSON requests to the game API through one shared HttpClient. CreateRequest
 * stamps each request with the current language id and bearer token from GameApiContext. The
 * SendRequest overloads then either deserialize the body into T or report success as a bool. On a
 * non-success status both overloads try to read a Message error body, push its text onto
 * GameApiContext.ErrorMessageQueue, and return null or false.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Text;
using Assets.Core.Extensions;
using Assets.Script.Core.GeneralModels;

namespace Assets.Models
{
    public static class HttpClientHelper
    {
        private static readonly HttpClient client = new HttpClient();
        /// <summary>
        /// Computed once, when the type is first used, so later changes to
        /// GameApiContext.ApiAddress don't reach any request.
        /// </summary>
        private static readonly string BaseUrl = GameApiContext.GenerateEndpoint("api");
        public static async Task<T> SendRequest<T>(HttpRequestMessage request) where T : class
        {
            var response = await client.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return JsonConvert.DeserializeObject<T>(responseContent);
            }
            else
            {
                // A body that isn't JSON throws JsonException, which is swallowed; a body that
                // yields no object leaves errorModel null, so nothing is queued.
                GameApiErrorResultModel errorModel = null;
                try
                {
                    errorModel = JsonConvert.DeserializeObject<GameApiErrorResultModel>(responseContent);
                }
                catch (JsonException)
                {
                }
                if (errorModel.HasValue())
                {
                    GameApiContext.ErrorMessageQueue.Enqueue(errorModel.Message);
                }
                return null;
            }
        }
        public static async Task<bool> SendRequest(HttpRequestMessage request)
        {
            var response = await client.SendAsync(request);
            var responseContent = await response.Content.ReadAsStringAsync();

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                // Same error handling as the generic overload; only the return value differs.
                GameApiErrorResultModel errorModel = null;
                try
                {
                    errorModel = JsonConvert.DeserializeObject<GameApiErrorResultModel>(responseContent);
                }
                catch (JsonException)
                {
                }
                if (errorModel.HasValue())
                {
                    GameApiContext.ErrorMessageQueue.Enqueue(errorModel.Message);
                }
                return false;
            }
        }


        public static HttpRequestMessage CreateRequest(string endpoint, HttpMethod method, string content = "")
        {
            // The endpoint is appended as is, so it needs a leading slash:
            // "/Matches/Socket/Configurations" becomes ApiAddress +
            // "/api/Matches/Socket/Configurations".
            var request = new HttpRequestMessage(method, BaseUrl + endpoint);
            request.Headers.Add("Accept", "application/json");
            request.Headers.Add("Language-Id", GameApiContext.LanguageId);
            // The token and language id are read when the request is built, so a request created
            // before they are set carries the old values.
            request.Headers.Add("Authorization", $"Bearer {GameApiContext.AccessToken}");

            // Null or empty content sends no body and no content type.
            if (!string.IsNullOrEmpty(content))
            {
                var stringContent = new StringContent(content, Encoding.UTF8, "application/json");
                request.Content = stringContent;
            }

            return request;
        }
    }
}
