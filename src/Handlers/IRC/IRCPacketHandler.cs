/*
 * Tags IRC handler methods with header and type bytes. The enum form always uses header 1.
 */
using Filter.Handlers.Manager;
using Filter.Handlers.Instances;
using System;
using Filter.Networking.Manager;
using Filter.Networking.Instances;

namespace Filter.Handlers.IRC
{
    class IRCPacketHandler : PacketHandlerAttribute
    {
        public IRCPacketHandler(byte Header, byte Type) : base(Header, Type) { }
        public IRCPacketHandler(IRC1TypeServer Type) : this(1, Convert.ToByte(Type)) { }
    }
}
