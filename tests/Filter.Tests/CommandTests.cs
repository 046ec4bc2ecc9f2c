/*
 * Checks each chat command against the exact text the filter answers with, usage and error replies
 * included, for the accounts alice, bob and admin, whose stats the expected strings assume. Where
 * a command changes stored data, the test reads the data back with AsNoTracking, so EF Core
 * queries the database rather than handing back an already tracked entity with old values. Players
 * without staff rights get only the player commands. Staff commands sent by them are handed on to
 * the world manager as plain chat.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Filter.Tests
{
    public class CommandTests
    {
        /// <summary>
        /// NoInjection is the reply to names holding characters such as ' ; . - or !. NotFound
        /// echoes the typed name, so it fits only the input Nobody.
        /// </summary>
        private const string NoInjection = "No injection thanks. ~Belrarex.";
        private const string NotFound = "Player does not exist, please make sure you typed the name correctly. Input: Nobody.";

        [Fact]
        public void AntiTrade()
        {
            using var Alice = Player.Login("alice", "Alice");
            Assert.Equal(new[] { "The anti trade module is currently disabled on you. This means that you can be traded." }, Alice.Say("&AntiTrade"));
            Assert.Equal(new[] { "Anti trade module has been enabled." }, Alice.Say("&AntiTrade on"));
            Assert.Equal(new[] { "Anti trade module is already enabled." }, Alice.Say("&AntiTrade on"));
            Assert.Equal(new[] { "The anti trade module is currently enabled on you. This means that no one can trade you." }, Alice.Say("&antitrade"));
            Assert.Equal(new[] { "Anti trade module has been disabled." }, Alice.Say("&AntiTrade Off"));
            Assert.Equal(new[] { "Anti trade module is already disabled." }, Alice.Say("&AntiTrade off"));
            Assert.Equal(new[] { "Sorry that state is not recognised. Useage: &AntiTrade >>ON/OFF" }, Alice.Say("&AntiTrade x"));
        }

        [Fact]
        public void ChangePassword()
        {
            using var Alice = Player.Login("alice", "Alice");
            Assert.Equal(new[] { "Please enter a new password. Useage: &ChangePassword >>New Password<<." }, Alice.Say("&ChangePassword"));
            // A 32-character password is one over the limit of 31 shown in the reply.
            Assert.Equal(new[] { "New password too long. Your Length: 32. Maximum Length: 31." }, Alice.Say("&ChangePassword " + new string('a', 32)));
            Assert.Equal(new[] { NoInjection }, Alice.Say("&ChangePassword a'b"));

            Assert.Equal(new[] { "Your password has been updated to Secret1." }, Alice.Say("&ChangePassword Secret1"));
            // nEMID 1 is alice's account; with MD5Passwords off, the password is stored as typed.
            Assert.Equal("Secret1", Program.AccountData.tAccounts.AsNoTracking().Single(Account => Account.nEMID == 1).sUserPass);
            try
            {
                // ConfigValues is shared by every test, so the switch to MD5 storage is undone in
                // finally, even when an assert fails.
                Program.ConfigValues["MD5Passwords"] = "true";
                Assert.Equal(new[] { "Your password has been updated to alice." }, Alice.Say("&ChangePassword alice"));
                // With MD5Passwords on, the stored value is the lowercase hex MD5 of the UTF-8
                // password, while the reply still shows the plain text.
                Assert.Equal(Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes("alice"))),
                    Program.AccountData.tAccounts.AsNoTracking().Single(Account => Account.nEMID == 1).sUserPass);
            }
            finally { Program.ConfigValues["MD5Passwords"] = "false"; }
        }

        [Fact]
        public void Equipment()
        {
            using var Bob = Player.Login("bob", "Bob");
            Assert.Equal(new[] { "Please enter a players name. Useage: &Equipment >>Player Name<<." }, Bob.Say("&Equipment"));
            Assert.Equal(new[] { NoInjection }, Bob.Say("&Equipment Al-ice"));
            Assert.Equal(new[] { NotFound }, Bob.Say("&Equipment Nobody"));
            // Only filled slots are listed, the name is matched without regard to case, and the
            // Weapon1 slot reads as Weapon Slot #1.
            Assert.Equal(new[] { "Alice has the following equiped:", "- Helmet: Iron Helmet.", "- Armor: Leather Armor.", "- Weapon Slot #1: Short Sword." }, Bob.Say("&Equipment alice"));
            Assert.Equal(new[] { "Admin seems to have nothing equiped." }, Bob.Say("&Equipment Admin"));
        }

        [Fact]
        public void ExpClearAndUnstuckRecordARowAndDisconnect()
        {
            // Five countdown lines, from 5 down to 1 second, come before each command's final
            // notice.
            var Countdown = new[] { 5, 4, 3, 2 }.Select(Seconds => $"You will be disconnected in {Seconds} seconds.").Append("You will be disconnected in 1 seconds");
            using (var Bob = Player.Login("bob", "Bob"))
            {
                Assert.Equal(Countdown.Append("You will be disconnected to fix your exp."), Bob.Say("&ExpClear"));
                // Read gives null once the filter has closed Bob's connection.
                Assert.Null(Bob.Client.Read());
            }
            // The row for character 2, Bob, is checked after the using block, once the disconnect
            // is done.
            Assert.Contains(Program.GameFilterData.EXPClears.AsNoTracking(), Row => Row.nCharNo == 2);

            // Bob logs in afresh because ExpClear ended his first session.
            using (var Bob = Player.Login("bob", "Bob"))
            {
                Assert.Equal(Countdown.Append("You will be disconnected to fix your location."), Bob.Say("&Unstuck"));
                Assert.Null(Bob.Client.Read());
            }
            Assert.Contains(Program.GameFilterData.LocationUpdates.AsNoTracking(), Row => Row.nCharNo == 2);
        }

        [Fact]
        public void Help()
        {
            using var Alice = Player.Login("alice", "Alice");
            using var Admin = Player.Login("admin", "Admin");
            // &Help with no page number is page 1, and players have three pages.
            Assert.Equal(Alice.Say("&Help 1"), Alice.Say("&Help"));
            Assert.Equal("Page 1/3 To access other pages type &Help >>Page Number<<.", Alice.Say("&Help").Last());
            Assert.Equal("&Info >>Player Name<< - Gets information about a player.", Alice.Say("&Help 2")[1]);
            Assert.Equal("Page 3/3 To access other pages type &Help >>Page Number<<.", Alice.Say("&Help 3").Last());
            // For a player, &Help Staff and a page past the last one get the same usage reply.
            Assert.Equal(new[] { "Sorry i dont understand. Useage: &Help >>Page Number<<." }, Alice.Say("&Help Staff"));
            Assert.Equal(new[] { "Sorry i dont understand. Useage: &Help >>Page Number<<." }, Alice.Say("&Help 4"));

            // Staff help has two pages, and the word Staff is matched without regard to case.
            Assert.Equal("Page 1/2 To access other pages type &Help Staff >>Page Number<<.", Admin.Say("&Help staff").Last());
            Assert.Equal("&WorldMessage >>Message<< [10] - Sends a world message.", Admin.Say("&Help Staff 2")[1]);
            Assert.Equal(new[] { "Sorry i dont understand. Useage: &Help Staff >>Page Number<<." }, Admin.Say("&Help Staff 3"));
        }

        [Fact]
        public void Info()
        {
            using var Bob = Player.Login("bob", "Bob");
            Assert.Equal(new[] { "Please enter a players name. Useage: &Info >>Player Name<<." }, Bob.Say("&Info"));
            Assert.Equal(new[] { NoInjection }, Bob.Say("&Info Alice;"));
            Assert.Equal(new[] { NotFound }, Bob.Say("&Info Nobody"));
            // The Money line has Money.ConvertMoney's format and traces back to 250,123,456
            // copper: / 100000000 gives 2 Gem, / 1000000 % 100 gives 50 Gold, / 1000 % 1000 gives
            // 123 Silver and % 1000 gives 456 Copper.
            Assert.Equal(new[] { "Information about Alice:", "Level: 40", "Fame: 120", "Money: 2Gem 50Gold 123Silver 456Copper", "STR: 50", "DEX: 30",
                "END: 40", "INT: 10", "SPR: 12", "Class: Cleric", "Gender: Female", "Guild: Wanderers", "Marriage Status: In relationship", "Partner name: Bob" },
                Bob.Say("&Info alice"));
            // Skip(9) passes the header, Level, Fame, Money and the five stats (1+1+1+1+5 lines).
            // After Gender, Admin has no Guild line and, being alone, no Partner name line.
            Assert.Equal(new[] { "Class: Fighter", "Gender: Male", "Marriage Status: Alone" }, Bob.Say("&Info Admin").Skip(9));
        }

        [Fact]
        public void Link()
        {
            using var Alice = Player.Login("alice", "Alice");
            Assert.Equal(new[] { "Please speify the link you require:", "&Link Website.", "&Link Forum." }, Alice.Say("&Link"));
            // The link name is matched without regard to case.
            Assert.Equal(new[] { "Our forum: http://localhost/forum/" }, Alice.Say("&Link forum"));
            // An unknown link name is echoed as typed.
            Assert.Equal(new[] { "Link not found. Input: Shop." }, Alice.Say("&Link Shop"));
        }

        [Fact]
        public void PlayerOnline()
        {
            using var Alice = Player.Login("alice", "Alice");
            Assert.Equal(new[] { "Player enter a player to check the status of. Useage: &PlayerOnline >>Player Name<<." }, Alice.Say("&PlayerOnline"));
            Assert.Equal(new[] { NoInjection }, Alice.Say("&PlayerOnline B.ob"));
            Assert.Equal(new[] { NotFound }, Alice.Say("&PlayerOnline Nobody"));
            // The offline reply echoes the name as typed (bob), while the online reply at the end
            // uses the stored name Bob.
            Assert.Equal(new[] { "bob is currently offline." }, Alice.Say("&PlayerOnline bob"));
            using var Bob = Player.Login("bob", "Bob");
            Assert.Equal(new[] { "Bob is currently online." }, Alice.Say("&PlayerOnline bob"));
        }

        [Fact]
        public void RequireHelp()
        {
            using var Alice = Player.Login("alice", "Alice");
            // Staff are looked up at the time of the call, so Alice gets this reply until Admin
            // logs in.
            Assert.Equal(new[] { "Sorry but i could not find any staff online." }, Alice.Say("&RequireHelp"));
            using var Admin = Player.Login("admin", "Admin");
            Assert.Equal(new[] { "Admin is currently active, i will message them for you." }, Alice.Say("&RequireHelp"));
            // The staff member is told who asked for help; Say(null) only collects that message.
            Assert.Equal(new[] { "Alice requires your help, please message them." }, Admin.Say(null));
        }

        [Fact]
        public void JailAndUnJail()
        {
            using var Admin = Player.Login("admin", "Admin");
            using var Bob = Player.Login("bob", "Bob");
            // Bob is not staff, so &Jail goes on as plain chat and gets no reply.
            Assert.Empty(Bob.Say("&Jail Admin"));
            Assert.Equal(Peer.Body(8, 0x14, Peer.Text("&Jail Admin")), Bob.World.Read());

            Assert.Equal(new[] { "Please enter a player to be jailed. Useage: &Jail >>Player Name<< >>Time (Hours)<<." }, Admin.Say("&Jail"));
            Assert.Equal(new[] { NoInjection }, Admin.Say("&Jail Bob!"));
            // 72 hours is the upper limit; 73 is refused, with both numbers shown.
            Assert.Equal(new[] { "You cannot jail for more then 72 hours. You tried to jail for 73 hours." }, Admin.Say("&Jail Bob 73"));
            Assert.Equal(new[] { "Please enter a valid time. Input: six." }, Admin.Say("&Jail Bob six"));
            // No time is given, yet the reply reports the unknown name.
            Assert.Equal(new[] { NotFound }, Admin.Say("&Jail Nobody"));
            Assert.Equal(new[] { "Player will be jailed next time they join the game. Time: 2 hours." }, Admin.Say("&Jail bob 2"));
            // Bob is online and is told at once, even though the reply to Admin speaks of his next
            // login.
            Assert.Equal(new[] { "You have been jailed for 2 hours." }, Bob.Texts(null, null));
            // OutTime is set two hours from the jailing, just before this check, so the window
            // runs from 1.9 to 2 hours ahead of now.
            Assert.InRange(Program.GameFilterData.Jails.AsNoTracking().Single(Jail => Jail.nCharNo == 2).OutTime, DateTime.Now.AddHours(1.9), DateTime.Now.AddHours(2));
            // A second jail of the same character is refused while the first one lasts.
            Assert.Equal(new[] { "Player is already jailed." }, Admin.Say("&Jail Bob"));

            Assert.Equal(new[] { "Please enter a player to be jailed. Useage: &UnJail >>Player Name<<." }, Admin.Say("&UnJail"));
            Assert.Equal(new[] { "Player is not jailed." }, Admin.Say("&UnJail Alice"));
            // Unjailing keeps the row, which Single still finds, and moves OutTime to now or
            // earlier.
            Assert.Equal(new[] { "Player will be taken out of jail next time they login." }, Admin.Say("&UnJail Bob"));
            Assert.True(Program.GameFilterData.Jails.AsNoTracking().Single(Jail => Jail.nCharNo == 2).OutTime <= DateTime.Now);
        }

        [Fact]
        public void KickOut()
        {
            using var Admin = Player.Login("admin", "Admin");
            Assert.Equal(new[] { "Please enter a player to be kicked. Useage: &KickOut >>Player Name<<." }, Admin.Say("&KickOut"));
            // The offline reply echoes the typed name.
            Assert.Equal(new[] { "Player is not online. Input: Bob" }, Admin.Say("&KickOut Bob"));
            using var Bob = Player.Login("bob", "Bob");
            Assert.Equal(new[] { "Player has been kicked from the server." }, Admin.Say("&KickOut bob"));
            // Bob is told he was kicked before his connection ends.
            Assert.Equal(new[] { "You have been kicked from the server." }, Bob.Texts(null, null));
        }

        [Fact]
        public void WorldMessage()
        {
            using var Alice = Player.Login("alice", "Alice");
            using var Admin = Player.Login("admin", "Admin");
            Assert.Equal(new[] { "Please enter a world message to send. Useage: &WorldMessage >>Message<<." }, Admin.Say("&WorldMessage"));
            // The | symbol is refused and named in the reply.
            Assert.Equal(new[] { "The roar you tried to send had a invalid symbol in. Invalid Symbol: |." }, Admin.Say("&WorldMessage a|b"));
            // Admin receives the world message as well as Alice.
            Assert.Equal(new[] { "Hello everyone!" }, Admin.Say("&WorldMessage Hello everyone!"));
            Assert.Equal(new[] { "Hello everyone!" }, Alice.Say(null));
        }
    }
}
