using System;
using System.Net;
using System.Net.Sockets;

using Filter.Networking.Instances;

namespace Filter.Networking.Manager
{
    /// <summary>
    /// A game client's link to the world manager, made when the client connects; either side
    /// dropping drops the other.
    /// </summary>
    internal class ManagerServer : Client
    {
        public FiestaCrypto Crypto;
        public ManagerClient Client;

        public ManagerServer(ManagerClient Client) : base(IPAddress.Parse(Program.ConfigValues["Manager_IP"]), Convert.ToInt32(Program.ConfigValues["Manager_Port"]))
        {
            this.Client = Client;
            Client.Server = this;
            if (this.IsConnected != 0)
                Client.Disconnect();
            else
                this.Receive();
        }

        /// <summary>
        /// Encrypted with the world manager's XOR; the lock keeps the XOR position in step with the
        /// order in which packets go out.
        /// </summary>
        public void SendPacket(Packet ClientPacket)
        {
            if (this.IsConnected != 0)
                return;

            byte[] Data;
            lock (this)
            {
                ClientPacket.ToArray(this.Crypto, out Data);
                this.Send(Data);
            }
        }

        public override void Connected() { }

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

            if (!Program.ManagerHandlers.Dispatch(this, Packet))
                this.Client.SendPacket(Packet);
        }

        public override void Disconnected()
        {
            this.Client?.Disconnect();
        }
    }
}
