/*
 * Builds chat packets and sends them to one manager client or to every client in
 * Program.ManagerLoggedIn. Each method first expands Message with Args through string.Format,
 * which throws FormatException if a placeholder has no matching argument. It then writes fields
 * into a Packet typed by a Manager8 or Manager25 server code and calls SendPacket. The bool
 * overloads of whisper and world message loop over the logged-in list and call the single-client
 * overload, so each recipient gets a freshly built packet.
 */
using System;

namespace Filter.Utilities
{
    class Echo
    {
        public static void SendWhisper(Networking.Manager.ManagerClient ClientSocket, string Message, params object[] Args)
        {
            string FormatMessage = string.Format(Message, Args);
            // The whisper body is written in order: the sender name "Echo" with a length of 16,
            // then the byte 7, then the formatted text through the bool-flagged WriteString
            // overload.
            var Whisper = new Networking.Instances.Packet(Handlers.Manager.Manager8TypeServer.WhisperMessage);
            Whisper.WriteString("Echo", 16);
            Whisper.WriteByte(7);
            Whisper.WriteString(FormatMessage, true);
            ClientSocket.SendPacket(Whisper);
        }
        public static void SendWhisper(bool SendToAll, string Message, params object[] Args)
        {
            foreach (Networking.Manager.ManagerClient ClientSocket in Program.ManagerLoggedIn)
            {
                SendWhisper(ClientSocket, Message, Args);
            }
        }
        public static void SendRoar(string PlayerName, string Message, params object[] Args)
        {
            string FormatMessage = string.Format(Message, Args);
            // The sender name and text are joined with a colon, so PlayerName "Echo" and message
            // "Hi" give "Echo:Hi".
            string DisplayedMessage = string.Format("{0}:{1}", PlayerName, FormatMessage);
            var Packet = new Networking.Instances.Packet(Handlers.Manager.Manager25TypeServer.Roar);
            Packet.WriteByte(11);
            // The length byte is the character count plus one, which is 8 for "Echo:Hi".
            // Convert.ToByte throws OverflowException once the text passes 254 characters, and
            // then nothing is sent.
            Packet.WriteByte(Convert.ToByte(DisplayedMessage.Length + 1));
            Packet.WriteString(DisplayedMessage);
            Packet.WriteByte(0);
            // Unlike the other broadcasts, this one builds a single packet instance and sends that
            // same object to every logged-in client.
            foreach (Networking.Manager.ManagerClient ClientSocket in Program.ManagerLoggedIn)
            {
                ClientSocket.SendPacket(Packet);
            }
        }
        public static void SendRoar(bool UseEcho, string Message, params object[] Args)
        {
            SendRoar("Echo", Message, Args);
        }
        public static void SendWorldMessage(Networking.Manager.ManagerClient ClientSocket, string Message, params object[] Args)
        {
            string FormatMessage = string.Format(Message, Args);
            // A world message carries only the formatted text, with no sender field.
            var WorldMessage = new Networking.Instances.Packet(Handlers.Manager.Manager8TypeServer.WorldMessage);
            WorldMessage.WriteString(FormatMessage, true);
            ClientSocket.SendPacket(WorldMessage);
        }
        public static void SendWorldMessage(bool SendToAll, string Message, params object[] Args)
        {
            foreach (Networking.Manager.ManagerClient ClientSocket in Program.ManagerLoggedIn)
            {
                SendWorldMessage(ClientSocket, Message, Args);
            }
        }
    }
}
