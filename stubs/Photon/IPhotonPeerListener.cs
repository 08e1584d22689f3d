// Stand-in for ExitGames.Client.Photon.IPhotonPeerListener (Photon client library): what a
// PhotonPeer calls back, always from inside PhotonPeer.Service().
namespace ExitGames.Client.Photon
{
    public interface IPhotonPeerListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnOperationResponse(OperationResponse operationResponse);
        void OnEvent(EventData eventData);
        void OnStatusChanged(StatusCode statusCode);
    }
}
