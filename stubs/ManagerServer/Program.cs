// Stand-in for the game's world manager server, for trying the filter by hand: it listens on the port
// given on its command line, sends each connection a SetXor, decrypts and prints what comes, answers
// SelectCharacter with KingdomQuestList, and sends BossDeath N to every connection on a console line "boss N".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using Filter.Networking.Instances;

namespace ManagerServer
{
    class Program
    {
        private static List<NetworkStream> Connections = new List<NetworkStream>();

        static void Main(string[] Args)
        {
            TcpListener Listener = new TcpListener(IPAddress.Loopback, Convert.ToInt32(Args[0]));
            Listener.Start();
            Console.WriteLine("World manager stand-in listening on port {0}.", Args[0]);
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient Connection = Listener.AcceptTcpClient();
                    new Thread(() => Serve(Connection.GetStream())) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();

            string Line;
            while ((Line = Console.ReadLine()) != null)
            {
                string[] Words = Line.Split(' ');
                if (Words.Length == 2 && Words[0] == "boss" && short.TryParse(Words[1], out short AnnouncementID))
                {
                    lock (Connections)
                        Connections.ForEach(Stream => Send(Stream, 9, 0x59, BitConverter.GetBytes(AnnouncementID)));
                    Console.WriteLine("Sent BossDeath {0} to {1} connection(s).", AnnouncementID, Connections.Count);
                }
            }
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Serve(NetworkStream Stream)
        {
            short XorOffset = (short)Random.Shared.Next(499);
            FiestaCrypto Crypto = new FiestaCrypto(XorOffset);
            Send(Stream, 2, 0x07, BitConverter.GetBytes(XorOffset));
            lock (Connections)
                Connections.Add(Stream);
            try
            {
                while (true)
                {
                    int Length = ReadExactly(Stream, 1)[0];
                    if (Length == 0)
                        Length = BitConverter.ToUInt16(ReadExactly(Stream, 2), 0);
                    byte[] Body = ReadExactly(Stream, Length);
                    Crypto.Crypt(Body, 0, Body.Length);

                    int Opcode = BitConverter.ToUInt16(Body, 0);
                    Console.WriteLine("Header {0}, type {1}, length {2}.", Opcode >> 10, Opcode & 1023, Body.Length);
                    if (Opcode == (4 << 10 | 0x01))
                        Send(Stream, 22, 0x1D, new byte[0]);
                }
            }
            catch (Exception) { }
            lock (Connections)
                Connections.Remove(Stream);
        }

        private static byte[] ReadExactly(NetworkStream Stream, int Count)
        {
            byte[] Data = new byte[Count];
            Stream.ReadExactly(Data, 0, Count);
            return Data;
        }

        /// <summary>
        /// What a server sends is plain: the length, then the opcode and the data.
        /// </summary>
        private static void Send(NetworkStream Stream, int Header, int Type, byte[] Data)
        {
            MemoryStream Packet = new MemoryStream();
            int Length = Data.Length + 2;
            if (Length < 256)
                Packet.WriteByte((byte)Length);
            else
                Packet.Write(new byte[] { 0, (byte)Length, (byte)(Length >> 8) });
            Packet.Write(BitConverter.GetBytes((ushort)(Header << 10 | Type)));
            Packet.Write(Data);
            lock (Stream)
                Stream.Write(Packet.ToArray());
        }
    }
}
