// Stand-in for ExitGames.Client.Photon.DebugLevel (Photon client library): only used as the type
// of IPhotonPeerListener.DebugReturn's parameter, which this stand-in never calls.
namespace ExitGames.Client.Photon
{
    public enum DebugLevel
    {
    }
}
