/*
 * Collects every non-abstract type deriving from Packet, directly or indirectly, in the assembly
 * of the concrete container subclass, for Packet.LoadPackets to register.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Network.Core.Logger;

namespace Network.Core.Packets
{
    public abstract class PacketContainer
    {
        internal List<Type> Packets { get; set; }

        protected PacketContainer()
        {
            Packets = new List<Type>();
            var assembly = GetType().Assembly;
            var types = assembly.GetTypes()
                .Where(c => c.IsSubclassOf(typeof(Packet))).ToArray();
            foreach (var type in types)
            {
                if (type.IsAbstract) continue;
                Packets.Add(type);
                NetworkLogger.Log($"Add packet: {type.FullName}");
            }
        }
    }
}
