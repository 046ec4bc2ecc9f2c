/*
 * Wraps one TCP connection, either an accepted socket or one it dials in its constructor, for
 * subclasses that react through the four abstract callbacks. Receive starts a background thread
 * that splits the stream into bodies and hands each to Received, while Send writes under a lock on
 * the socket. A failed read, a failed send or an exception thrown by Received each end in
 * Disconnect, which closes down once and then calls Disconnected.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Filter.Networking.Instances
{
    /// <summary>
    /// One connection. IsConnected is 0 while the link is up and is set once when it drops.
    /// </summary>
    abstract class Client
    {
        public Socket ClientSocket;
        public IPEndPoint EndPoint;
        public int IsConnected;

        public Client(Socket AcceptedSocket, IPEndPoint AcceptedEndPoint)
        {
            this.ClientSocket = AcceptedSocket;
            this.EndPoint = AcceptedEndPoint;
        }

        /// <summary>
        /// Connects at once, then calls Connected or ConnectFailed.
        /// </summary>
        public Client(IPAddress Address, int Port)
        {
            this.EndPoint = new IPEndPoint(Address, Port);
            this.ClientSocket = new Socket(Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                this.ClientSocket.Connect(this.EndPoint);
            }
            catch (SocketException Exception)
            {
                // This runs inside the base constructor, so the subclass's own constructor body
                // has not run yet and fields it sets are still unset.
                this.ConnectFailed(Exception);
                return;
            }
            this.Connected();
        }

        public abstract void Connected();
        public abstract void ConnectFailed(SocketException Exception);
        public abstract void Received(byte[] Buffer);
        public abstract void Disconnected();

        /// <summary>
        /// Reads on a thread of its own, splitting the stream into packet bodies, until the link drops.
        /// </summary>
        public void Receive()
        {
            new Thread(this.ReceiveLoop) { IsBackground = true }.Start();
        }

        private void ReceiveLoop()
        {
            try
            {
                while (this.IsConnected == 0)
                {
                    // A first byte of 5 means a 5-byte body. A first byte of 0 means a two-byte
                    // length follows, so 0, 0x2C, 0x01 gives a 300-byte body on a little-endian
                    // machine.
                    byte[] Length = this.ReadExactly(1);
                    if (Length[0] == 0)
                        Length = this.ReadExactly(2);

                    this.Received(this.ReadExactly(Length.Length == 1 ? Length[0] : BitConverter.ToUInt16(Length, 0)));
                }
            }
            catch (Exception) { }
            this.Disconnect();
        }

        private byte[] ReadExactly(int Count)
        {
            byte[] Data = new byte[Count];
            for (int Read = 0; Read < Count;)
            {
                int Size = this.ClientSocket.Receive(Data, Read, Count - Read, SocketFlags.None);
                // A zero-byte read means the other side closed. Throwing here ends ReceiveLoop,
                // which then disconnects.
                if (Size == 0)
                    throw new SocketException((int)SocketError.ConnectionReset);
                Read += Size;
            }
            return Data;
        }

        public void Send(byte[] Data)
        {
            try
            {
                // The lock keeps Send calls from different threads from interleaving their bytes
                // on the socket.
                lock (this.ClientSocket)
                    this.ClientSocket.Send(Data);
            }
            catch (Exception) { this.Disconnect(); }
        }

        public void Disconnect()
        {
            // Only the first call, from any thread, gets 0 back and goes on to close the socket
            // and call Disconnected.
            if (Interlocked.Exchange(ref this.IsConnected, 1) != 0)
                return;

            // Shutdown first, so that what was sent still arrives before the link closes.
            try
            {
                this.ClientSocket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException) { }
            this.ClientSocket.Close();
            this.Disconnected();
        }
    }
}
