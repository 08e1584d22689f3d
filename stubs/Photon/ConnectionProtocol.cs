// Stand-in for ExitGames.Client.Photon.ConnectionProtocol (Photon client library): the protocol
// named when a PhotonPeer is made. This stand-in always carries its frames over TCP.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol
    {
        Tcp
    }
}
