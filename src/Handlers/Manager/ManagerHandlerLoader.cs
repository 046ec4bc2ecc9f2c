using Filter.Handlers.Instances;
using Filter.Networking.Instances;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Filter.Handlers.Manager
{
    class ManagerHandlerLoader : HandlerLoader
    {
        public ManagerHandlerLoader()
        {
            // Header and type dictionaries are created on demand; when two methods share a header
            // and type, the first one found is kept.
            foreach (var HandlerMethods in FilterAssembly.FindHandlers<ManagerPacketHandler>())
            {
                var Attribute = HandlerMethods.PacketAttribute;
                var Method = HandlerMethods.MethodInfo;

                if (!Handlers.ContainsKey(Attribute.Header))
                    Handlers.Add(Attribute.Header, new Dictionary<byte, System.Reflection.MethodInfo>());

                if (!Handlers[Attribute.Header].ContainsKey(Attribute.Type))
                    Handlers[Attribute.Header].Add(Attribute.Type, Method);
            }
        }

        /// <summary>
        /// Runs the packet's handler when its first parameter is for Sender's side; a handler that
        /// throws drops Sender. False when there is none, so that the packet is handed on.
        /// </summary>
        public bool Dispatch(Client Sender, Packet Packet)
        {
            MethodInfo Method = GetHandler(Packet.Header, Packet.Type);
            if (Method == null || !Method.GetParameters()[0].ParameterType.IsInstanceOfType(Sender))
                return false;

            try
            {
                GetAction(Method, new object[] { Sender, Packet })();
            }
            catch (Exception) { Sender.Disconnect(); }
            return true;
        }
    }
}
