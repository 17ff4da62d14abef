/*
 * Names the two sides a match's teams belong to.
 */
namespace Assets.Scripts.App.Network.GameNetworkManagers.JoinMatchEvent
{
    public enum TeamType
    {
        Team1,
        Team2
    }
}
