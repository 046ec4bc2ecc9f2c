/*
 * Gathers every method tagged with IRCPacketHandler into the base Handlers table, keyed first by
 * header and then by type.
 */
using Filter.Handlers.IRC;
using Filter.Handlers.Instances;
using System;
using System.Collections.Generic;

namespace Filter.Handlers.IRC
{
    class IRCHandlerLoader : HandlerLoader
    {
        public IRCHandlerLoader()
        {
            foreach (var HandlerMethods in FilterAssembly.FindHandlers<IRCPacketHandler>())
            {
                var Attribute = HandlerMethods.PacketAttribute;
                var Method = HandlerMethods.MethodInfo;

                if (!Handlers.ContainsKey(Attribute.Header))
                    Handlers.Add(Attribute.Header, new Dictionary<byte, System.Reflection.MethodInfo>());

                // If two methods claim the same header and type, the first one found is kept and
                // later ones are ignored.
                if (!Handlers[Attribute.Header].ContainsKey(Attribute.Type))
                    Handlers[Attribute.Header].Add(Attribute.Type, Method);
            }
        }
    }
}
