/*
 * Lets manager handlers be marked with a typed enum value instead of raw bytes, pairing each enum
 * with its packet header.
 */
using Filter.Handlers.Instances;
using System;

namespace Filter.Handlers.Manager
{
    class ManagerPacketHandler : PacketHandlerAttribute
    {
        /// <summary>
        /// For marking a handler with raw header and type bytes.
        /// </summary>
        public ManagerPacketHandler(byte Header, byte Type) : base(Header, Type) { }
        /// <summary>
        /// Each enum's values are registered under the header in its name.
        /// </summary>
        public ManagerPacketHandler(Manager2TypeServer Type) : this(2, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager3TypeServer Type) : this(3, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager4TypeClient Type) : this(4, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager8TypeClient Type) : this(8, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager9TypeServer Type) : this(9, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager22TypeServer Type) : this(22, Convert.ToByte(Type)) { }
        /// <summary>
        /// For example, a Manager29TypeClient value is registered under header 29 with that value
        /// as its type; Convert.ToByte throws for a value above 255.
        /// </summary>
        public ManagerPacketHandler(Manager29TypeClient Type) : this(29, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager38TypeClient Type) : this(38, Convert.ToByte(Type)) { }
    }
}
