/*
 * Fetches the UDP server address and port from the game API. It returns null when the request
 * fails, and any server message goes onto the error queue.
 */
using Assets.Models;
using Assets.Script.Core.GeneralModels;
using System.Net.Http;
using System.Threading.Tasks;

namespace Assets.Scripts.Services.MatchServices
{
    public class MatchService
    {
        public async Task<SocketConfigurationModel> GetSocketConfigurations()
        {
            // The leading slash joins onto the "/api" base.
            var request = HttpClientHelper.CreateRequest("/Matches/Socket/Configurations", HttpMethod.Get);
            return await HttpClientHelper.SendRequest<SocketConfigurationModel>(request);
        }
    }
}
