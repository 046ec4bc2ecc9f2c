/*
 * Passes the manager server's KingdomQuestList packet on to the linked client. The client is
 * dropped if its Account or Character is unset.
 */
using Filter.Networking.Instances;
using Filter.Networking.Manager;

namespace Filter.Handlers.Manager
{
    class Manager22Handle
    {
        [ManagerPacketHandler(Manager22TypeServer.KingdomQuestList)]
        public static void HandleKingdomQuestList(ManagerServer ServerSocket, Packet ServerPacket)
        {
            // Nothing is done once the link has dropped.
            if (ServerSocket.IsConnected != 0) return;

            if (ServerSocket.Client.Account == null || ServerSocket.Client.Character == null)
            {
                ServerSocket.Client.Disconnect();
                return;
            }

            // The connect messages are sent once per client, and before the forwarded packet. The
            // flag is set afterwards so later lists skip them.
            if (!ServerSocket.Client.SentMessages)
            {
                ServerSocket.Client.SendConnectMessages();
                ServerSocket.Client.SentMessages = true;
            }

            ServerSocket.Client.SendPacket(ServerPacket);
        }
    }
}
