/*
 * Starts accepting on port 8970 from its constructor and hands each accepted socket to a new
 * IRCClient, which begins its own key exchange and receiving.
 */
using System.Net;
using System.Net.Sockets;

using Filter.Handlers.IRC;
using Filter.Networking.Instances;

namespace Filter.Networking.IRC
{
    internal class IRCListener : Listener
    {
        public IRCListener() : base(1, 8970)
        {
            this.Accept();
        }

        public override void NewSocket(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint)
        {
            new IRCClient(AcceptedSocket, AcceptedEndPoint);
        }
    }
}
