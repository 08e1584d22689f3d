// Not part of the Photon client library: the framing this stand-in uses on its TCP link, shared
// with the server stand-in (stubs/PuzzleServer). It is not Photon's wire protocol.
// A frame is [int32 big-endian length of what follows][byte kind][byte code][payload].
using System;
using System.Buffers.Binary;
using System.IO;

namespace ExitGames.Client.Photon
{
    public static class Framing
    {
        /// <summary>
        /// Kinds of frame: an operation sent by the client, a server's response to one, a server event.
        /// </summary>
        public const byte Operation = 0;
        public const byte Response = 1;
        public const byte Event = 2;

        public static void Write(Stream stream, byte kind, byte code, byte[] payload)
        {
            var frame = new byte[6 + payload.Length];
            BinaryPrimitives.WriteInt32BigEndian(frame, 2 + payload.Length);
            frame[4] = kind;
            frame[5] = code;
            payload.CopyTo(frame, 6);
            stream.Write(frame, 0, frame.Length);
            stream.Flush();
        }

        /// <summary>
        /// Reads one whole frame. False when the stream ends, before or inside a frame.
        /// </summary>
        public static bool Read(Stream stream, out byte kind, out byte code, out byte[] payload)
        {
            kind = code = 0;
            payload = null;
            var header = new byte[4];
            if (!ReadAll(stream, header))
                return false;
            var body = new byte[BinaryPrimitives.ReadInt32BigEndian(header)];
            if (body.Length < 2 || !ReadAll(stream, body))
                return false;
            kind = body[0];
            code = body[1];
            payload = body.AsSpan(2).ToArray();
            return true;
        }

        private static bool ReadAll(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }
    }
}
