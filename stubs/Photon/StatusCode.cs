// Stand-in for ExitGames.Client.Photon.StatusCode (Photon client library): the peer states a
// listener is told of through OnStatusChanged. Only the names matter here.
namespace ExitGames.Client.Photon
{
    public enum StatusCode
    {
        Connect,
        Disconnect,
        TimeoutDisconnect,
        DisconnectByServer,
        DisconnectByServerUserLimit,
        DisconnectByServerLogic,
        EncryptionEstablished,
        EncryptionFailedToEstablish
    }
}
