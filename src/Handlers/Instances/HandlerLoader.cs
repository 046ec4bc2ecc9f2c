/*
 * Maps a packet's header and type bytes to the reflected handler method. Subclasses fill the map,
 * and callers look up a method and wrap it into a call they can run later.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Filter.Handlers.Instances
{
    class HandlerLoader
    {
        public Dictionary<byte, Dictionary<byte, MethodInfo>> Handlers;
        public HandlerLoader()
        {
            Handlers = new Dictionary<byte, Dictionary<byte, MethodInfo>>();
        }

        public bool HasHandler(byte Header, byte Type)
        {
            if (Handlers.ContainsKey(Header) && Handlers[Header].ContainsKey(Type))
                return true;
            return false;
        }

        /// <summary>
        /// Does the same two-level lookup as HasHandler but returns the method itself, or null if
        /// either key is missing.
        /// </summary>
        public MethodInfo GetHandler(byte Header, byte Type)
        {
            Dictionary<byte, MethodInfo> Data;
            MethodInfo Function;

            if (Handlers.TryGetValue(Header, out Data) && Data.TryGetValue(Type, out Function))
            {
                return Function;
            }

            return null;
        }

        /// <summary>
        /// Invoke is given a null target, so only static handlers work. The Args are captured now
        /// and passed on each run of the Action.
        /// </summary>
        public Action GetAction(MethodInfo TypeMethod, params object[] Args)
        {
            return () =>
            {
                TypeMethod.Invoke(null, Args);
            };
        }
    }
}
