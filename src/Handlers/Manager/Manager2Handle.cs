using Filter.Networking.Instances;
using Filter.Networking.Manager;

namespace Filter.Handlers.Manager
{
    class Manager2Handle
    {
        [ManagerPacketHandler(Manager2TypeServer.SetXor)]
        public static void HandleSetXor(ManagerServer ServerSocket, Packet ServerPacket)
        {
            short XorOffset;
            if (!ServerPacket.ReadInt16(out XorOffset))
            {
                ServerSocket.Disconnect();
                return;
            }

            // The game client encrypts from the offset for the filter, and the filter for the world
            // manager; each side's position moves on with what that side gets.
            ServerSocket.Crypto = new FiestaCrypto(XorOffset);
            ServerSocket.Client.Crypto = new FiestaCrypto(XorOffset);
            ServerSocket.Client.SendPacket(ServerPacket);
            ServerSocket.Client.Receive();
        }
    }
}
