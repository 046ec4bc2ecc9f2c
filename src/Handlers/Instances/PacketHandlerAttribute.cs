using System;

namespace Filter.Handlers.Instances
{
    /// <summary>
    /// Marks a static handler method with the header and type of the packet it handles; a method may
    /// carry more than one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    class PacketHandlerAttribute : Attribute
    {
        public byte Header;
        public byte Type;

        public PacketHandlerAttribute(byte Header, byte Type)
        {
            this.Header = Header;
            this.Type = Type;
        }
    }
}
