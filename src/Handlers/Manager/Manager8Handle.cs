/*
 * Filters chat from game clients before it reaches the world manager. Whispers and party, guild
 * and academy messages all go through HandleChat, which takes commands and drops a muted
 * character's text; a whisper to a character with anti whisper is answered by a filter whisper
 * instead. Anything not taken is forwarded unchanged, since forwarding resends the whole packet
 * however much of it was read.
 */
using System.Linq;

using Filter.Networking.Instances;
using Filter.Networking.Manager;
using Filter.Utilities;

namespace Filter.Handlers.Manager
{
    class Manager8Handle
    {
        /// <summary>
        /// The receiver's name in a 16-byte field, then a length byte and the text.
        /// </summary>
        [ManagerPacketHandler(Manager8TypeClient.WhisperMessage)]
        public static void HandleWhisperMessage(ManagerClient ClientSocket, Packet ClientPacket)
        {
            string Receiver, Message;
            if (!ClientPacket.ReadString(out Receiver, 16) || !ClientPacket.ReadString(out Message))
            {
                ClientSocket.Disconnect();
                return;
            }
            if (HandleChat(ClientSocket, ClientPacket, Message))
                return;

            // AsEnumerable runs the match in memory, so names compare regardless of case; a name
            // with no character gives null and the whisper goes on.
            var ReceiverCharacter = Program.CharacterData.tCharacters.AsEnumerable().Where(sID => sID.sID.ToLower() == Receiver.ToLower()).FirstOrDefault();
            if (ReceiverCharacter != null && Program.GameFilterData.AntiWhispers.Any(nCharNo => nCharNo.nCharNo == ReceiverCharacter.nCharNo))
            {
                Echo.SendWhisper(ClientSocket, "{0} has anti whisper enabled and cannot be whispered.", ReceiverCharacter.sID);
                return;
            }
            ClientSocket.Server.SendPacket(ClientPacket);
        }

        /// <summary>
        /// Party, guild and academy messages: a length byte, then the text.
        /// </summary>
        [ManagerPacketHandler(Manager8TypeClient.PartyMessage)]
        [ManagerPacketHandler(Manager29TypeClient.GuildMessage)]
        [ManagerPacketHandler(Manager38TypeClient.AcademyMessage)]
        public static void HandleMessage(ManagerClient ClientSocket, Packet ClientPacket)
        {
            string Message;
            if (!ClientPacket.ReadString(out Message))
            {
                ClientSocket.Disconnect();
                return;
            }
            if (!HandleChat(ClientSocket, ClientPacket, Message))
                ClientSocket.Server.SendPacket(ClientPacket);
        }

        /// <summary>
        /// A command goes to Command.HandleCommand, and a muted character's message is dropped; true
        /// when either took the message.
        /// </summary>
        private static bool HandleChat(ManagerClient ClientSocket, Packet ClientPacket, string Message)
        {
            // Commands are checked first, so a muted character can still use them, and a command
            // is never forwarded.
            if (Message.StartsWith("&"))
            {
                Command.HandleCommand(ClientSocket, ClientPacket, Message);
                return true;
            }
            // The mute table is matched against the character picked at slot select.
            if (Program.GameFilterData.Muteds.Any(nCharNo => nCharNo.nCharNo == ClientSocket.Character.nCharNo))
            {
                Echo.SendWhisper(ClientSocket, "You are muted, your message has not been sent.");
                return true;
            }
            return false;
        }
    }
}
