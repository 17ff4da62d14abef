using Assets.Scripts.Services;
using UnityEngine;

namespace Assets.Scripts.App.Network.GameNetworkManagers
{
    public class NetworkManagerForGame : MonoBehaviour
    {
        public MatchSocketService _matchSocketService;

        // Awake runs before any other script's Start, which reads the service.
        void Awake()
        {
            _matchSocketService = new MatchSocketService();
        }

        // Received events reach their handlers here, on the game loop.
        void Update()
        {
            _matchSocketService.EventHandler();
        }

        void OnApplicationQuit()
        {
            _matchSocketService.Close();
        }
    }
}
