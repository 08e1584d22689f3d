/*
 * Builds a table from packet type to handler instance by reflecting over the assembly of the
 * concrete container subclass, so handlers must live there. Each non-abstract handler is created
 * through a public parameterless constructor, and its packet type is read from the
 * PacketHandler<T> base it derives from. Packet.LoadHandlers later copies this table into the
 * global registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Utility;
using Network.Core.Logger;

namespace Network.Core.Packets
{
    public abstract class HandlerContainer
    {
        internal Dictionary<Type, PacketHandler> Handlers { get; set; }

        protected HandlerContainer()
        {
            Handlers = new Dictionary<Type, PacketHandler>();
            var assembly = GetType().Assembly;
            var types = assembly.GetTypes()
                .Where(c => TypeUtility.IsSubclassOfGeneric(c,typeof(PacketHandler<>)))
                .ToArray();
            foreach (var type in types)
            {
                if (type.IsAbstract) continue;
                // GetConstructors returns public constructors only, so a handler whose
                // parameterless constructor is not public is skipped with an error.
                var constructor = type.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 0);
                if (constructor == null)
                {
                    NetworkLogger.LogError($"Default constructor for handler '{type.FullName}' not found.");
                    continue;
                }

                var handler = (PacketHandler) constructor.Invoke(new object[0]);
                if (handler == null)
                {
                    NetworkLogger.LogError($"Error while create handler '{type.FullName}'");
                    continue;
                }

                Type current = type;
                Type packetType = null;
                // Walks up the base types until the closed PacketHandler<T> is found, so handlers
                // deriving through intermediate classes still resolve.
                while (current != null)
                {
                    if(current.IsGenericType && current.GetGenericTypeDefinition() == typeof(PacketHandler<>))
                    {
                        packetType = current.GetGenericArguments()[0];
                        break;
                    }
                    current = current.BaseType;
                }

                if (packetType == null)
                {
                    NetworkLogger.LogError($"Logic error. Can't find packet for handler: {type.FullName}");
                    continue;
                }

                NetworkLogger.Log($"Add handler for packet '{packetType.FullName}': {type.FullName}");
                // Dictionary.Add throws if two handlers target the same packet type, which aborts
                // the whole constructor.
                Handlers.Add(packetType, handler);
            }

        }
    }
}
