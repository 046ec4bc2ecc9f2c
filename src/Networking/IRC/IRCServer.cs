/*
 * Opens an outgoing connection to the given IP on port 8970, starts receiving once connected and
 * disconnects if the connect fails. Outgoing packets are serialized with the public Crypto field,
 * which this class never assigns itself. Incoming buffers are parsed without decryption and routed
 * through Program.IRCHandlers with this server as the handler's first argument. Any parse failure,
 * missing handler or handler exception ends the connection.
 */
using System;
using System.Net;
using System.Net.Sockets;

using Filter.Handlers.IRC;

using Filter.Networking.Instances;

namespace Filter.Networking.IRC
{
    internal class IRCServer : Client
    {
        public FiestaCrypto Crypto;

        public IRCServer(string ConnectIP) : base(IPAddress.Parse(ConnectIP), 8970) { }

        public void SendPacket(Packet ClientPacket)
        {
            if (this.IsConnected != 0)
                return;

            byte[] Data;
            ClientPacket.ToArray(this.Crypto, out Data);
            this.Send(Data);
        }

        public override void Connected()
        {
            this.Receive();
        }

        public override void ConnectFailed(SocketException Exception)
        {
            this.Disconnect();
        }

        public override void Received(byte[] Buffer)
        {
            if (this.IsConnected != 0)
                return;

            Packet Packet = new Packet(Buffer);
            if (!Packet.SetHeaderAndType())
            {
                this.Disconnect();
                return;
            }

            if (Program.IRCHandlers.HasHandler(Packet.Header, Packet.Type))
            {
                try
                {
                    System.Reflection.MethodInfo Method = Program.IRCHandlers.GetHandler(Packet.Header, Packet.Type);
                    Action DelegateMethod = Program.IRCHandlers.GetAction(Method, new object[] { this, Packet });
                    DelegateMethod();
                }
                catch (Exception) { this.Disconnect(); }
            }
            else { this.Disconnect(); }
        }

        /// <summary>
        /// Nothing is released on disconnect, unlike IRCClient, which disposes its ping timer.
        /// </summary>
        public override void Disconnected() { }
    }
}
