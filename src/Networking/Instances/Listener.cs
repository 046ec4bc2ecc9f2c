using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Filter.Networking.Instances
{
    /// <summary>
    /// Listens on a port; Accept accepts on a thread of its own and hands each connection to NewSocket.
    /// </summary>
    abstract class Listener
    {
        public int ListenerID;
        public int Port;
        private Socket ListenSocket;

        public Listener(int ListenerID, int Port)
        {
            this.ListenerID = ListenerID;
            this.Port = Port;
            this.Listen();
        }

        private void Listen()
        {
            this.ListenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.ListenSocket.Bind(new IPEndPoint(IPAddress.Any, this.Port));
            this.ListenSocket.Listen(100);
        }

        public void Accept()
        {
            Socket ListenSocket = this.ListenSocket;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Socket AcceptedSocket = ListenSocket.Accept();
                        this.NewSocket(AcceptedSocket, (IPEndPoint)AcceptedSocket.RemoteEndPoint);
                    }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        public abstract void NewSocket(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint);

        /// <summary>
        /// Closes the listening socket and listens again; connections already made stay up.
        /// </summary>
        public void Recreate(IRCRecon Reason)
        {
            this.ListenSocket.Close();
            this.Listen();
            this.Accept();
        }
    }
}
