/*
 * UDP server address and port from the configurations endpoint; IpAddress must parse with
 * IPAddress.Parse.
 */
namespace Assets.Scripts.Services.MatchServices
{
    public class SocketConfigurationModel
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
    }
}
