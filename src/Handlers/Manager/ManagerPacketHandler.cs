using Filter.Handlers.Instances;
using System;

namespace Filter.Handlers.Manager
{
    class ManagerPacketHandler : PacketHandlerAttribute
    {
        public ManagerPacketHandler(byte Header, byte Type) : base(Header, Type) { }
        /// <summary>
        /// Each enum's values are registered under the header in its name.
        /// </summary>
        public ManagerPacketHandler(Manager2TypeServer Type) : this((byte)2, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager3TypeServer Type) : this((byte)3, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager4TypeClient Type) : this((byte)4, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager8TypeClient Type) : this((byte)8, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager9TypeServer Type) : this((byte)9, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager22TypeServer Type) : this((byte)22, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager29TypeClient Type) : this((byte)29, Convert.ToByte(Type)) { }
        public ManagerPacketHandler(Manager38TypeClient Type) : this((byte)38, Convert.ToByte(Type)) { }
    }
}
