// Stand-in for ExitGames.Client.Photon.EventData (Photon client library): a frame the server sent
// on its own.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;
    }
}
