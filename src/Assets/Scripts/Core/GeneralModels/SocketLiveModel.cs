/*
 * Envelope for every UDP message: session identity, a MethodName that picks the receiver's
 * handler, the payload and its Type.
 */
using System;

namespace Assets.Scripts.Core.GeneralModels
{
    public class SocketLiveModel<T> where T : class
    {
        public string AccessToken { get; set; }
        public int MatchId { get; set; }
        public string MethodName { get; set; }
        public int UserId { get; set; }
        public T Data { get; set; }
        public Type DataType { get; set; }
    }
}
