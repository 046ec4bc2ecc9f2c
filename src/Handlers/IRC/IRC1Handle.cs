/*
 * Answers the first IRC exchange: a Ping gets a Pong, a SetXor sets up the server link's crypto
 * and replies with this server's check string, and a CheckString from a client is matched against
 * the configured entries to pick its IRCID. The entries run from IRC1 to IRC{IRC_Count} in
 * Program.ConfigValues. A client is stored in Program.IRCConnections under its IRCID, and only
 * then is its pinging started.
 */
using Filter.Handlers.Manager;
using Filter.Networking.Instances;
using Filter.Networking.IRC;
using System;

namespace Filter.Handlers.IRC
{
    class IRC1Handle
    {
        [IRCPacketHandler(IRC1TypeServer.Ping)]
        public static void HandlePing(IRCServer ServerSocket, Packet ServerPacket)
        {
            Packet Reply = new Packet(IRC1TypeServer.Pong);
            ServerSocket.SendPacket(Reply);
        }
        [IRCPacketHandler(IRC1TypeServer.Pong)]
        public static void HandlePong(IRCClient ClientSocket, Packet ClientPacket)
        {

        }

        [IRCPacketHandler(IRC1TypeServer.SetXor)]
        public static void HandleSetXor(IRCServer ServerSocket, Packet ServerPacket)
        {
            // Nothing is done once the link has dropped.
            if (ServerSocket.IsConnected != 0) return;

            short XorOffset;
            // The offset is read as a 16-bit value; if the packet is too short to hold one, the
            // link is dropped.
            if (!ServerPacket.ReadInt16(out XorOffset))
            {
                ServerSocket.Disconnect();
                return;
            }

            ServerSocket.Crypto = new FiestaCrypto(XorOffset);

            Packet Reply = new Packet(IRC1TypeServer.CheckString);

            // The first entry flagged ThisServer supplies the string. With IRC_Count 3 and only
            // IRC2_ThisServer true, IRC2_CheckString is written and the loop stops. If none is
            // flagged, the link drops at i == 3. The break comes before that test, so a match on
            // the last entry is still sent.
            for (int i = 1; i < Convert.ToInt32(Program.ConfigValues["IRC_Count"]) + 1; i++)
            {
                if (Convert.ToBoolean(Program.ConfigValues[string.Format("IRC{0}_ThisServer", i)]))
                {
                    Reply.WriteString(Program.ConfigValues[string.Format("IRC{0}_CheckString", i)], true);
                    break;
                }
                if (i == Convert.ToInt32(Program.ConfigValues["IRC_Count"]))
                {
                    ServerSocket.Disconnect();
                    return;
                }
            }

            ServerSocket.SendPacket(Reply);
        }

        [IRCPacketHandler(IRC1TypeServer.CheckString)]
        public static void HandleCheckString(IRCClient ClientSocket, Packet ClientPacket)
        {
            if (ClientSocket.IsConnected != 0) return;

            string CheckString;
            if (!ClientPacket.ReadString(out CheckString))
            {
                ClientSocket.Disconnect();
                return;
            }

            // The IRCID is the first index whose CheckString equals the one received. If nothing
            // matches, the client is dropped when the last index is tried.
            for (int i = 1; i < Convert.ToInt32(Program.ConfigValues["IRC_Count"]) + 1; i++)
            {
                if (Program.ConfigValues[string.Format("IRC{0}_CheckString", i)] == CheckString)
                {
                    ClientSocket.IRCID = i;
                    break;
                }
                if (i == Convert.ToInt32(Program.ConfigValues["IRC_Count"]))
                {
                    ClientSocket.Disconnect();
                    return;
                }
            }

            // Each IRCID can hold only one connection. A second client with the same ID has its
            // IRCID cleared to -1 and is dropped, and the registered one stays.
            if(Program.IRCConnections.ContainsKey(ClientSocket.IRCID))
            {
                ClientSocket.IRCID = -1;
                ClientSocket.Disconnect();
                return;
            }
            Program.IRCConnections.Add(ClientSocket.IRCID, ClientSocket);
            ClientSocket.StartPing();
        }
    }
}
