using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

using Microsoft.EntityFrameworkCore;

using Filter.Networking.Instances;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Filter.Tests
{
    /// <summary>
    /// Starts the filter once for the run, as Main does, from the shipped settings with loopback ports,
    /// IRC as a server that is not the main one, the second boss back after a second, and databases of
    /// its own loaded with stubs/*.sql.
    /// The tests play the game clients and the world manager.
    /// </summary>
    static class TestFilter
    {
        public const int FilterPort = 19010;
        public const int ManagerPort = 19110;
        public static TcpListener WorldManager;

        public static void Start()
        {
            lock (typeof(TestFilter))
            {
                if (WorldManager != null)
                    return;

                string Folder = Directory.CreateTempSubdirectory("filter-tests").FullName;
                var Overrides = new Dictionary<string, string>
                {
                    ["Filter_Port"] = FilterPort.ToString(),
                    ["Manager_Port"] = ManagerPort.ToString(),
                    ["IRC_MainServer"] = "false",
                    ["Boss2_RespawnSeconds"] = "1",
                    ["Database_Account"] = $"Data Source={Folder}/Account.db",
                    ["Database_Character"] = $"Data Source={Folder}/Character.db",
                    ["Database_GameFilter"] = $"Data Source={Folder}/GameFilter.db",
                };
                File.WriteAllLines(Path.Combine(Folder, "Filter.ini"), File.ReadLines(Path.Combine(AppContext.BaseDirectory, "Filter.ini"))
                    .Select(Line => Overrides.TryGetValue(Line.Split('=')[0], out string Value) ? Line.Split('=')[0] + "=" + Value : Line));
                File.Copy(Path.Combine(AppContext.BaseDirectory, "ItemNames.txt"), Path.Combine(Folder, "ItemNames.txt"));

                WorldManager = new TcpListener(IPAddress.Loopback, ManagerPort);
                WorldManager.Start();
                Program.Start(Path.Combine(Folder, "Filter.ini"));
                Program.AccountData.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Account.sql")));
                Program.CharacterData.Database.ExecuteSqlRaw(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Character.sql")));
            }
        }

        /// <summary>
        /// Waits up to five seconds for what another thread of the filter does.
        /// </summary>
        public static bool WaitFor(Func<bool> Condition)
        {
            for (int i = 0; i < 100 && !Condition(); i++)
                Thread.Sleep(50);
            return Condition();
        }
    }

    /// <summary>
    /// One end of a link in the game's wire format, with its own framing; Encrypt and Decrypt, when
    /// set, XOR what it sends and what it reads.
    /// </summary>
    class Peer : IDisposable
    {
        public Socket Socket;
        public FiestaCrypto Encrypt;
        public FiestaCrypto Decrypt;

        public Peer(Socket Socket)
        {
            this.Socket = Socket;
            this.Socket.ReceiveTimeout = 10000;
        }

        public static Peer Connect(int Port)
        {
            var Socket = new Socket(SocketType.Stream, ProtocolType.Tcp);
            Socket.Connect(IPAddress.Loopback, Port);
            return new Peer(Socket);
        }

        public static byte[] Body(int Header, int Type, params byte[] Data)
        {
            return BitConverter.GetBytes((ushort)(Header << 10 | Type)).Concat(Data).ToArray();
        }

        public static byte[] Text(string Value, int Width = 0)
        {
            byte[] Data = Encoding.Latin1.GetBytes(Value);
            return Width == 0 ? Data.Prepend((byte)Data.Length).ToArray() : Data.Concat(new byte[Width - Data.Length]).ToArray();
        }

        public void Send(byte[] Body)
        {
            Body = (byte[])Body.Clone();
            this.Encrypt?.Crypt(Body, 0, Body.Length);
            byte[] Length = Body.Length < 256 ? new[] { (byte)Body.Length } : new byte[] { 0, (byte)Body.Length, (byte)(Body.Length >> 8) };
            this.Socket.Send(Length.Concat(Body).ToArray());
        }

        /// <summary>
        /// The next body, or null once the other side has closed the link.
        /// </summary>
        public byte[] Read()
        {
            byte[] Length = this.ReadExactly(1);
            if (Length?[0] == 0)
                Length = this.ReadExactly(2);
            byte[] Body = Length == null ? null : this.ReadExactly(Length.Length == 1 ? Length[0] : BitConverter.ToUInt16(Length, 0));
            if (Body != null)
                this.Decrypt?.Crypt(Body, 0, Body.Length);
            return Body;
        }

        private byte[] ReadExactly(int Count)
        {
            byte[] Data = new byte[Count];
            for (int Read = 0, Size; Read < Count; Read += Size)
            {
                Size = this.Socket.Receive(Data, Read, Count - Read, SocketFlags.None);
                if (Size == 0)
                    return null;
            }
            return Data;
        }

        public void Dispose()
        {
            this.Socket.Close();
        }
    }

    /// <summary>
    /// A game client logged in through the filter, and the world manager's end of its link.
    /// </summary>
    class Player : IDisposable
    {
        public Peer Client;
        public Peer World;
        public string Name;

        /// <summary>
        /// Connects; the world manager sends SetXor with Offset, which reaches the client.
        /// </summary>
        public static Player Connect(short Offset = 100)
        {
            TestFilter.Start();
            var Player = new Player { Client = Peer.Connect(TestFilter.FilterPort) };
            Player.World = new Peer(TestFilter.WorldManager.AcceptSocket());
            Player.World.Send(Peer.Body(2, 7, BitConverter.GetBytes(Offset)));
            Xunit.Assert.Equal(Peer.Body(2, 7, BitConverter.GetBytes(Offset)), Player.Client.Read());
            Player.Client.Encrypt = new FiestaCrypto(Offset);
            Player.World.Decrypt = new FiestaCrypto(Offset);
            return Player;
        }

        /// <summary>
        /// The world login and the choice of the account's first character; the world manager's
        /// KingdomQuestList brings the welcome.
        /// </summary>
        public static Player Login(string Username, string Name)
        {
            var Player = Connect();
            Player.Name = Name;
            Player.Client.Send(Peer.Body(3, 15, Peer.Text(Username, 256)));
            Player.Client.Send(Peer.Body(4, 1, 0));
            Xunit.Assert.Equal(Peer.Body(3, 15, Peer.Text(Username, 256)), Player.World.Read());
            Xunit.Assert.Equal(Peer.Body(4, 1, 0), Player.World.Read());
            Player.World.Send(Peer.Body(22, 0x1D));
            Xunit.Assert.Equal(new[] { $"Welcome {Name}. Type &Help to see the commands you can use." }, Player.Texts(null, "[22,29]"));
            return Player;
        }

        /// <summary>
        /// Says Text in the party chat, then &Ping; gives the whispers, world messages and "[header,type]"
        /// of other packets read before Pong, or before the filter closed the link.
        /// </summary>
        public List<string> Say(string Text)
        {
            return this.Texts(Text, "Pong");
        }

        public List<string> Texts(string Text, string Until)
        {
            if (Text != null)
                this.Client.Send(Peer.Body(8, 0x14, Peer.Text(Text)));
            if (Until == "Pong")
                this.Client.Send(Peer.Body(8, 0x14, Peer.Text("&Ping")));

            var Texts = new List<string>();
            for (byte[] Body; (Body = this.Client.Read()) != null;)
            {
                int Opcode = BitConverter.ToUInt16(Body);
                string Line = Opcode == (8 << 10 | 0x0D) ? Encoding.Latin1.GetString(Body, 20, Body[19])
                    : Opcode == (8 << 10 | 0x11) ? Encoding.Latin1.GetString(Body, 3, Body[2]) : $"[{Opcode >> 10},{Opcode & 1023}]";
                if (Line == Until)
                    return Texts;
                Texts.Add(Line);
            }
            return Texts;
        }

        public void Dispose()
        {
            this.Client.Dispose();
            this.World.Dispose();
            TestFilter.WaitFor(() => !Program.ManagerLoggedIn.ToList().Any(Client => Client.Character?.sID == this.Name));
        }
    }
}
