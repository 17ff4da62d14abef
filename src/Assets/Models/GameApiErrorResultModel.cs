/*
 * Shape of an API error body; HttpClientHelper puts its Message on the error queue.
 */
namespace Assets.Models
{
    public class GameApiErrorResultModel
    {
        public string Message { get; set; }
    }
}
