using System.Linq;

using Filter.Networking.Instances;
using Filter.Networking.Manager;

namespace Filter.Handlers.Manager
{
    class Manager3Handle
    {
        /// <summary>
        /// The game client's world login: the account name in a 256-byte field comes first.
        /// </summary>
        [ManagerPacketHandler(Manager3TypeServer.Transfer)]
        public static void HandleTransfer(ManagerClient ClientSocket, Packet ClientPacket)
        {
            string Username;
            if (!ClientPacket.ReadString(out Username, 256))
            {
                ClientSocket.Disconnect();
                return;
            }

            ClientSocket.Account = Program.AccountData.tAccounts.Where(sUsername => sUsername.sUsername == Username).FirstOrDefault();
            ClientSocket.Server.SendPacket(ClientPacket);
        }
    }
}
