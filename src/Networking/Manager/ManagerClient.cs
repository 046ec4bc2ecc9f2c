using System.Net;
using System.Net.Sockets;

using Filter.Database.Account;
using Filter.Database.Character;
using Filter.Networking.Instances;
using Filter.Utilities;

namespace Filter.Networking.Manager
{
    /// <summary>
    /// A game client. Its link to the world manager is made at once; reading starts once the world
    /// manager's SetXor has set up the crypto.
    /// </summary>
    internal class ManagerClient : Client
    {
        public FiestaCrypto Crypto;
        public ManagerServer Server;

        public tAccount Account;
        public tCharacter Character;
        public bool SentMessages;

        public ManagerClient(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint) : base(AcceptedSocket, AcceptedEndPoint)
        {
            new ManagerServer(this);
        }

        public void SendPacket(Packet ServerPacket)
        {
            if (this.IsConnected != 0)
                return;

            byte[] Data;
            ServerPacket.ToArray(out Data);
            this.Send(Data);
        }

        public void ReloadAccount()
        {
            Program.AccountData.Entry(this.Account).Reload();
        }

        public void SendConnectMessages()
        {
            Echo.SendWhisper(this, "Welcome {0}. Type &Help to see the commands you can use.", this.Character.sID);
        }

        public override void Connected() { }
        public override void ConnectFailed(SocketException Exception) { }

        /// <summary>
        /// A packet with a handler for the client's side runs it; any other is handed on to the world
        /// manager.
        /// </summary>
        public override void Received(byte[] Buffer)
        {
            if (this.IsConnected != 0)
                return;

            this.Crypto.Crypt(Buffer, 0, Buffer.Length);
            Packet Packet = new Packet(Buffer);
            if (!Packet.SetHeaderAndType())
            {
                this.Disconnect();
                return;
            }

            if (!Program.ManagerHandlers.Dispatch(this, Packet))
                this.Server.SendPacket(Packet);
        }

        public override void Disconnected()
        {
            lock (Program.ManagerLoggedIn)
                Program.ManagerLoggedIn.Remove(this);
            this.Server?.Disconnect();
        }
    }
}
