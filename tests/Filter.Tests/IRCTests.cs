/*
 * Checks the link between filter servers on port 8970, played from both ends by raw Peer sockets.
 * The side that accepts a link first sends header 1 type 2 with the bytes 2, 0, and both peers
 * then use FiestaCrypto(2). The connecting side encrypts its messages and names itself with a 1/3
 * check string. Handshake plays a connecting server against this filter acting as the main server,
 * while the test's own listener plays the main server against this filter acting as a peer.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using Filter.Networking.Instances;
using Filter.Networking.IRC;
using Xunit;

namespace Filter.Tests
{
    public class IRCTests
    {
        private static Peer Handshake(string CheckString)
        {
            var Server = Peer.Connect(8970);
            Assert.Equal(Peer.Body(1, 2, 2, 0), Server.Read());
            Server.Encrypt = new FiestaCrypto(2);
            Server.Send(Peer.Body(1, 3, Peer.Text(CheckString)));
            return Server;
        }

        /// <summary>
        /// Port 8970 is fixed, so both sides run in order here: first this filter as a server that is
        /// not the main one, then as the main one.
        /// </summary>
        [Fact]
        public void LinksAsPeerAndAsMainServer()
        {
            using var Alice = Player.Login("alice", "Alice");
            using var Admin = Player.Login("admin", "Admin");
            // Restart is a staff command, so for Alice it is unknown.
            Assert.Equal(new[] { "Sorry i dont recognise that command, please type &IRC for commands." }, Alice.Say("&IRC Restart"));
            // Nothing listens on 8970 yet, so the filter, not being the main server, fails to
            // reach the main one.
            Assert.Equal(new[] { "Restarting the IRC...", "Could not connect to IRC server." }, Admin.Say("&IRC Restart"));

            var MainServer = new TcpListener(IPAddress.Loopback, 8970);
            MainServer.Start();
            Assert.Equal(new[] { "Restarting the IRC...", "IRC successfully restarted." }, Admin.Say("&IRC Restart"));
            // The filter connects as a peer: it is sent the 1/2 greeting and must answer with the
            // check string FirstServerCheck, encrypted with offset 2.
            using (var Main = new Peer(MainServer.AcceptSocket()))
            {
                Main.Send(Peer.Body(1, 2, 2, 0));
                Main.Decrypt = new FiestaCrypto(2);
                Assert.Equal(Peer.Body(1, 3, Peer.Text("FirstServerCheck")), Main.Read());
                // A 1/0 from the main server must be answered with 1/1.
                Main.Send(Peer.Body(1, 0));
                Assert.Equal(Peer.Body(1, 1), Main.Read());
            }
            MainServer.Stop();

            // From here this filter is the main server: a fresh IRCListener takes port 8970, which
            // the test listener has just released.
            Program.ConfigValues["IRC_MainServer"] = "true";
            Program.IRCListen = new IRCListener();
            Assert.Equal(new[] { "Restarting the IRC...", "IRC successfully restarted." }, Admin.Say("&IRC Restart"));
            Assert.Equal(new[] { "There are no servers connected to the IRC." }, Admin.Say("&IRC Servers"));

            using var Second = Handshake("SecondServerCheck");
            // The second server is kept under key 2 once its check string is accepted; this is
            // polled because it happens on the filter's side.
            Assert.True(TestFilter.WaitFor(() => Program.IRCConnections.ContainsKey(2)));
            // A second link with the same check string and a link with an unknown check string are
            // both closed, so Read gives null.
            using (var Duplicate = Handshake("SecondServerCheck"))
                Assert.Null(Duplicate.Read());
            using (var Stranger = Handshake("Wrong"))
                Assert.Null(Stranger.Read());
            Assert.Equal(Peer.Body(1, 0), Second.Read());
            Second.Send(Peer.Body(1, 1));
            // Only the first link from Second is kept.
            Assert.Equal(new[] { 2 }, Program.IRCConnections.Keys);

            // Servers and Status are open to players, and names are matched without regard to
            // case. First is known but not connected here.
            Assert.Equal(new[] { "The servers currently connected are:", "- Second" }, Alice.Say("&IRC Servers"));
            Assert.Equal(new[] { "The server is currently connected." }, Alice.Say("&IRC Status second"));
            Assert.Equal(new[] { "The server is currently disconnected." }, Alice.Say("&IRC Status First"));
            Assert.Equal(new[] { "Server not found. Please type &IRC Servers." }, Alice.Say("&IRC Status Third"));
            Assert.Equal(new[] { "Please enter a server to check the status of. Useage: &IRC Status >>Server Name<<." }, Alice.Say("&IRC Status"));
            // A player sees five lines of IRC help; staff also see Restart as the last line.
            Assert.Equal(5, Alice.Say("&IRC").Count);
            Assert.Equal("&IRC Restart [50] - Restarts the IRC.", Admin.Say("&IRC").Last());

            Second.Dispose();
            // Closing Second's socket removes it from IRCConnections, which is polled with
            // WaitFor.
            Assert.True(TestFilter.WaitFor(() => Program.IRCConnections.Count == 0));
            try
            {
                // With IRC_Enabled off, the IRC commands get this reply; the setting is restored
                // in finally because ConfigValues is shared.
                Program.ConfigValues["IRC_Enabled"] = "false";
                Assert.Equal(new[] { "The IRC is not enabled on this server." }, Alice.Say("&IRC Servers"));
            }
            finally { Program.ConfigValues["IRC_Enabled"] = "true"; }
        }
    }
}
