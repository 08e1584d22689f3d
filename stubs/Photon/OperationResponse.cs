// Stand-in for ExitGames.Client.Photon.OperationResponse (Photon client library): a frame the
// server sent as the answer to an operation.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class OperationResponse
    {
        public byte OperationCode;
        public Dictionary<byte, object> Parameters;
    }
}
