/*
 * Base of all packets and owner of the static handler registry keyed by concrete packet type.
 * LoadPackets must run before LoadHandlers, because a handler is accepted only for a packet type
 * already loaded. Packets go to and from JSON through Serializer, and Handle dispatches an
 * instance to every handler registered for its exact runtime type.
 */
using System;
using System.Collections.Generic;
using Core.Serialization;
using Network.Core.Connection;
using Network.Core.Logger;

namespace Network.Core.Packets
{
    public abstract class Packet
    {
        public PacketType PacketType { get; set; }

        private static readonly List<Type> s_packets;
        private static readonly Dictionary<Type, List<PacketHandler>> s_handlers;

        static Packet()
        {
            s_packets = new List<Type>();
            s_handlers = new Dictionary<Type, List<PacketHandler>>();
        }

        public static void LoadPackets(PacketContainer packetContainer)
        {
            foreach (var type in packetContainer.Packets)
            {
                // Known types are skipped, so loading a container again keeps the handler lists
                // built so far.
                if (s_packets.Contains(type))
                    continue;

                s_packets.Add(type);
                s_handlers[type] = new List<PacketHandler>();
            }
        }

        public static void LoadHandlers(HandlerContainer handlerContainer)
        {
            foreach (var type in handlerContainer.Handlers)
            {
                if (!s_packets.Contains(type.Key))
                {
                    NetworkLogger.LogError($"Can't add handler '{type.Value.GetType().FullName}' " +
                        $"for packet '{type.Key.FullName}' becouse packet doesn't loaded yet.");
                    continue;
                }

                s_handlers[type.Key].Add(type.Value);
            }
        }

        protected Packet(PacketType packetType)
        {
            PacketType = packetType;
        }

        public string ToJson()
        {
            return Serializer.Serialize(this, true);
        }

        public static Packet FromJson(string json)
        {
            return Serializer.Deserialize<Packet>(json);
        }

        internal void Handle(ClientInfo from)
        {
            try
            {
                // An unloaded packet type raises KeyNotFoundException here, and a throwing handler
                // stops the remaining ones; both are caught and only logged.
                foreach (var handler in s_handlers[GetType()])
                {
                    handler.Handle(this, from);
                }
            }
            catch (Exception e)
            {
                NetworkLogger.LogError($"Error while handling packet: {e.Message}\n{e.StackTrace}");
            }

        }
    }
}
