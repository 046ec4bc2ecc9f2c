/*
 * Serves one accepted IRC connection. On construction it sends a SetXor packet carrying the value
 * 2 and creates a FiestaCrypto from that same value, then starts receiving. Each incoming buffer
 * is decrypted in place and parsed, then routed through Program.IRCHandlers by its header and
 * type. A parse failure, a missing handler or an exception inside the handler disconnects the
 * client. On disconnection the ping timer is disposed, and the client is removed from
 * Program.IRCConnections once an IRCID has been assigned.
 */
using System;
using System.Net;
using System.Net.Sockets;

using System.Timers;

using Filter.Utilities;
using Filter.Handlers.IRC;
using Filter.Networking.Instances;

namespace Filter.Networking.IRC
{
    internal class IRCClient : Client
    {
        private FiestaCrypto Crypto;
        private Timer PingTimer;

        /// <summary>
        /// Stays -1 until other code assigns an ID; Disconnected checks for -1 to skip removal from
        /// Program.IRCConnections.
        /// </summary>
        public int IRCID = -1;

        public IRCClient(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint) : base(AcceptedSocket, AcceptedEndPoint)
        {
            // SendCrypto runs before Receive, so Crypto is already set when the first received
            // buffer is decrypted.
            this.SendCrypto();
            this.Receive();
        }

        public void SendCrypto()
        {
            if (this.IsConnected != 0)
                return;

            this.Crypto = new FiestaCrypto(2);

            Packet Packet = new Packet(IRC1TypeServer.SetXor);
            Packet.WriteInt16(2);

            this.SendPacket(Packet);
        }

        public void StartPing()
        {
            // Pings every 2000 ms until the link drops; Elapsed runs on a thread-pool thread,
            // concurrently with receives.
            this.PingTimer = new Timer();
            this.PingTimer.AutoReset = true;
            this.PingTimer.Elapsed += this.PingTimer_Elapsed;
            this.PingTimer.Interval = 2000;

            this.PingTimer.Start();
        }

        private void PingTimer_Elapsed(object Sender, ElapsedEventArgs Args)
        {
            Packet Packet = new Packet(IRC1TypeServer.Ping);
            this.SendPacket(Packet);
        }

        public void SendPacket(Packet ServerPacket)
        {
            if (this.IsConnected != 0)
                return;

            byte[] Data;
            // Outgoing packets are serialized without passing Crypto, while incoming buffers are
            // decrypted in Received.
            ServerPacket.ToArray(out Data);
            this.Send(Data);
        }

        public override void Connected() { }
        public override void ConnectFailed(SocketException Exception) { }

        public override void Received(byte[] Buffer)
        {
            if (this.IsConnected != 0)
                return;

            if (this.Crypto != null)
            {
                this.Crypto.Crypt(Buffer, 0, Buffer.Length);
            }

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
                    // The handler is invoked with this client and the packet as its two arguments.
                    Action DelegateMethod = Program.IRCHandlers.GetAction(Method, new object[] { this, Packet });
                    DelegateMethod();
                }
                catch (Exception) { this.Disconnect(); }
            }
            else { this.Disconnect(); }
        }

        public override void Disconnected()
        {
            // The null-conditional covers clients for which StartPing was never called.
            this.PingTimer?.Dispose();
            if (this.IRCID != -1)
                Program.IRCConnections.Remove(this.IRCID);
        }
    }
}
