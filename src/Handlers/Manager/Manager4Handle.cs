/*
 * Records which character a game client plays when it picks a slot, and adds the client to the
 * shared logged-in list before the packet is passed to the world manager.
 */
using System.Linq;

using Filter.Networking.Instances;
using Filter.Networking.Manager;

namespace Filter.Handlers.Manager
{
    class Manager4Handle
    {
        /// <summary>
        /// One byte, the slot of the account's character the game client plays.
        /// </summary>
        [ManagerPacketHandler(Manager4TypeClient.SelectCharacter)]
        public static void HandleSelectCharacter(ManagerClient ClientSocket, Packet ClientPacket)
        {
            byte Slot;
            if (!ClientPacket.ReadByte(out Slot) || ClientSocket.Account == null)
            {
                ClientSocket.Disconnect();
                return;
            }

            // Null when the account has no character in that slot; the packet is still passed on.
            ClientSocket.Character = Program.CharacterData.tCharacters.Where(nUserNo => nUserNo.nUserNo == ClientSocket.Account.nEMID && nUserNo.nSlotNo == Slot).FirstOrDefault();
            lock (Program.ManagerLoggedIn)
            {
                // Picking a slot again doesn't add the client twice.
                if (!Program.ManagerLoggedIn.Contains(ClientSocket))
                    Program.ManagerLoggedIn.Add(ClientSocket);
            }
            ClientSocket.Server.SendPacket(ClientPacket);
        }
    }
}
