/*
 * Starts the filter: reads the key=value settings, opens the three SQLite databases, loads item
 * and class names and the packet handlers, then opens the game client listener, the optional IRC
 * link, the boss respawn timers and the lottery. Everything it sets up lives in static fields
 * shared by the handlers and sockets running on their own threads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using Microsoft.EntityFrameworkCore;

using Filter.Database.Account;
using Filter.Database.Character;
using Filter.Database.GameFilter;
using Filter.Handlers.IRC;
using Filter.Handlers.Manager;
using Filter.Networking.IRC;
using Filter.Networking.Manager;
using Filter.Utilities;

namespace Filter
{
    static class Program
    {
        public static Dictionary<string, string> ConfigValues;

        public static IRCHandlerLoader IRCHandlers;
        public static ManagerHandlerLoader ManagerHandlers;

        public static Dictionary<int, IRCClient> IRCConnections = new Dictionary<int, IRCClient>();
        public static IRCListener IRCListen;
        public static IRCServer IRCConnect;

        /// <summary>
        /// Game clients that have chosen a character; adding and removing lock the list.
        /// </summary>
        public static List<ManagerClient> ManagerLoggedIn = new List<ManagerClient>();

        public static AccountContext AccountData;
        public static CharacterContext CharacterData;
        public static GameFilterContext GameFilterData;

        public static Dictionary<int, string> ItemNames;
        public static Dictionary<int, string> ClassNames;

        public static Lottery TheLottery;
        /// <summary>
        /// Boss death packets look up their timer here by announcement id.
        /// </summary>
        public static List<RespawnTimer> BossRespawns;

        /// <summary>
        /// The settings file is the first argument, else the Filter.ini beside the program. Runs until
        /// it is stopped.
        /// </summary>
        static void Main(string[] Args)
        {
            Start(Args.Length > 0 ? Args[0] : Path.Combine(AppContext.BaseDirectory, "Filter.ini"));
            // The listener accepts on a background thread, which would not keep the process alive
            // by itself.
            Thread.Sleep(Timeout.Infinite);
        }

        public static void Start(string SettingsPath)
        {
            // A line like Filter_Port = 9000 gives the key Filter_Port and the value 9000; only
            // the first = splits, lines without one are skipped, and a repeated key throws.
            ConfigValues = File.ReadLines(SettingsPath).Where(Line => Line.Contains('=')).Select(Line => Line.Split('=', 2))
                .ToDictionary(Pair => Pair[0].Trim(), Pair => Pair[1].Trim());

            AccountData = new AccountContext(new DbContextOptionsBuilder().UseSqlite(ConfigValues["Database_Account"]).Options);
            CharacterData = new CharacterContext(new DbContextOptionsBuilder().UseSqlite(ConfigValues["Database_Character"]).Options);
            GameFilterData = new GameFilterContext(new DbContextOptionsBuilder().UseSqlite(ConfigValues["Database_GameFilter"]).Options);
            // Creates the schema for a database that does not exist yet; it does not migrate an
            // existing one.
            AccountData.Database.EnsureCreated();
            CharacterData.Database.EnsureCreated();
            GameFilterData.Database.EnsureCreated();

            // Item names live beside the settings, an id and a name a line.
            ItemNames = File.ReadLines(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(SettingsPath)), "ItemNames.txt"))
                .Where(Line => Line.Contains(' ')).Select(Line => Line.Split(' ', 2)).ToDictionary(Pair => Convert.ToInt32(Pair[0]), Pair => Pair[1]);
            // Class numbers start at 1 in this order: Fighter is 1 and Templar 27.
            ClassNames = ("Fighter CleverFighter Warrior Gladiator Knight Cleric HighCleric Paladin HolyKnight Guardian Archer HawkArcher " +
                "Scout SharpShooter Ranger Mage WizMage Enchanter Warlock Wizard Trickster Gambit Renegade Spectre Reaper Crusader Templar")
                .Split(' ').Select((Name, Index) => (Name, Index)).ToDictionary(Class => Class.Index + 1, Class => Class.Name);

            IRCHandlers = new IRCHandlerLoader();
            // Handlers are loaded before the listener, which starts accepting as soon as it is
            // built.
            ManagerHandlers = new ManagerHandlerLoader();

            new ManagerListener(Convert.ToInt32(ConfigValues["Filter_Port"]));

            // Convert.ToBoolean takes True or False in any case and throws on other text.
            if (Convert.ToBoolean(ConfigValues["IRC_Enabled"]))
            {
                if (Convert.ToBoolean(ConfigValues["IRC_MainServer"]))
                    IRCListen = new IRCListener();
                else
                    IRCConnect = new IRCServer(ConfigValues["IRC_ConnectIP"]);
            }

            BossRespawns = new List<RespawnTimer>();
            // Boss_Count 2 reads the Boss1_ and Boss2_ keys; a missing key throws.
            for (int i = 1; i < Convert.ToInt32(ConfigValues["Boss_Count"]) + 1; i++)
            {
                RespawnTimer Boss = new RespawnTimer();
                Boss.AnnouncementID = Convert.ToInt32(ConfigValues[$"Boss{i}_AnnouncementID"]);
                Boss.CheckName = ConfigValues[$"Boss{i}_CheckName"];
                Boss.BossName = ConfigValues[$"Boss{i}_BossName"];
                Boss.RespawnSeconds = Convert.ToInt64(ConfigValues[$"Boss{i}_RespawnSeconds"]);
                Boss.Create();
                BossRespawns.Add(Boss);
            }

            TheLottery = new Lottery();
            TheLottery.Create();
            TheLottery.StartLottery();

            Console.WriteLine("The filter is up: game clients on port {0}, world manager at {1}:{2}.",
                ConfigValues["Filter_Port"], ConfigValues["Manager_IP"], ConfigValues["Manager_Port"]);
        }
    }
}
