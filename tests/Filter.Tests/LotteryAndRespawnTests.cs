/*
 * Checks the lottery and boss respawn commands. SetUp writes both players' money straight into
 * tUserMoneys with raw SQL and replaces the ticket rows. Money reads a balance back with
 * AsNoTracking, because raw SQL bypasses EF Core's change tracker and a tracked entity could still
 * hold the old amount. Sums in the replies use Money.ConvertMoney's format, and the balances below
 * show that a ticket costs 100,000 copper, or 100 Silver.
 */
using System;
using System.Linq;

using Filter.Database.GameFilter;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace Filter.Tests
{
    public class LotteryAndRespawnTests
    {
        private static void SetUp(long AliceMoney, long BobMoney, params LotteryTicket[] Tickets)
        {
            TestFilter.Start();
            // EF Core's ExecuteSql takes a FormattableString, so the interpolated amounts are sent
            // as SQL parameters.
            Program.CharacterData.Database.ExecuteSql($"UPDATE tUserMoneys SET nUserMoney = {AliceMoney} WHERE nUserNo = 1");
            Program.CharacterData.Database.ExecuteSql($"UPDATE tUserMoneys SET nUserMoney = {BobMoney} WHERE nUserNo = 2");
            // Every ticket row is removed before the given ones are added, so each test starts
            // with exactly those tickets, saved in one SaveChanges.
            Program.GameFilterData.LotteryTickets.RemoveRange(Program.GameFilterData.LotteryTickets);
            Program.GameFilterData.LotteryTickets.AddRange(Tickets);
            Program.GameFilterData.SaveChanges();
        }

        private static long Money(int nUserNo)
        {
            return Program.CharacterData.tUserMoneys.AsNoTracking().Single(Money => Money.nUserNo == nUserNo).nUserMoney;
        }

        [Fact]
        public void BuyAndDrawPaysTheWinnerAndClearsTheTickets()
        {
            // Alice starts with 5,000,000 copper and Bob with 100,000, the price of one ticket.
            SetUp(5000000, 100000);
            using var Alice = Player.Login("alice", "Alice");
            using var Bob = Player.Login("bob", "Bob");
            using var Admin = Player.Login("admin", "Admin");
            Assert.Equal(5, Alice.Say("&Lottery").Count);
            Assert.Equal("&Lottery ForceDraw [50] - Draws the lottery.", Admin.Say("&Lottery").Last());

            Assert.Equal(new[] { "Please enter the amount of tickets you would like to buy. Useage: &Lottery Buy >>Ticket Amount<<." }, Bob.Say("&Lottery Buy"));
            Assert.Equal(new[] { "No injection thanks. ~Belrarex." }, Bob.Say("&Lottery Buy 1;"));
            Assert.Equal(new[] { "Please enter a valid amount. Input: one." }, Bob.Say("&Lottery Buy one"));
            // A number too large is rejected with the same reply as a word.
            Assert.Equal(new[] { "Please enter a valid amount. Input: 99999999999." }, Bob.Say("&Lottery Buy 99999999999"));
            // 10 is the most tickets one player may hold.
            Assert.Equal(new[] { "Sorry you cant buy more then 10 tickets. Input: 11." }, Bob.Say("&Lottery Buy 11"));
            // Bob's 100,000 copper shows as 100 Silver, enough for one ticket but not for two.
            Assert.Equal(new[] { "You do not have the right amount of money in your storage. Need: 0Gem 0Gold 100Silver 0Copper. Have: 0Gem 0Gold 100Silver 0Copper." },
                Bob.Say("&Lottery Buy 2"));
            Assert.Equal(new[] { "You have not bought any tickets yet." }, Bob.Say("&Lottery Status"));
            Assert.Equal(new[] { "You bought 1 lottery tickets. Good Luck." }, Bob.Say("&Lottery Buy 1"));

            Assert.Equal(new[] { "You bought 3 lottery tickets. Good Luck." }, Alice.Say("&Lottery Buy 3"));
            Assert.Equal(new[] { "You bought 2 lottery tickets. Good Luck." }, Alice.Say("&Lottery Buy 2"));
            // Alice holds 3 + 2 = 5 tickets, and 5 + 6 = 11 would pass the limit of 10.
            Assert.Equal(new[] { "You currently have 5 tickets, you cannot buy 6 more. You can only buy 10 maximum." }, Alice.Say("&Lottery Buy 6"));
            Assert.Equal(new[] { "You currently have 5 tickets." }, Alice.Say("&Lottery Status"));
            // Alice has 5,000,000 - 5 x 100,000 = 4,500,000 left, and Bob's one ticket took all of
            // his 100,000.
            Assert.Equal(4500000, Money(1));
            Assert.Equal(0, Money(2));
            // Six tickets at 100,000 each make 600,000 copper, shown as 600 Silver.
            Assert.Equal(new[] { "There is a total of 0Gem 0Gold 600Silver 0Copper in the lottery." }, Alice.Say("&Lottery Jackpot"));
            Assert.StartsWith("The lottery will be drawn in: 0Days 5Hours ", Alice.Say("&Lottery Draw").Single());

            Assert.Equal(new[] { "Sorry i dont recognise that command, please type &Lottery for commands." }, Alice.Say("&Lottery ForceDraw"));
            // Take(2) is used because the draw's result lines follow these two.
            Assert.Equal(new[] { "Force drawing the lottery...", "The lottery is being drawn..." }, Admin.Say("&Lottery ForceDraw").Take(2));
            // The whole 600,000 goes to one winner, so Alice's 4,500,000 plus Bob's 0 grows by
            // exactly that amount.
            Assert.Equal(4500000 + 0 + 600000, Money(1) + Money(2));
            // The winner is whichever player's balance rose.
            var Winner = Money(1) > 4500000 ? Alice : Bob;
            Assert.Equal(new[] { "The lottery is being drawn...", $"{Winner.Name} has won the lottery. Winnings: 0Gem 0Gold 600Silver 0Copper.", "You have won 0Gem 0Gold 600Silver 0Copper from the lottery." },
                Winner.Say(null));
            Assert.Empty(Program.GameFilterData.LotteryTickets.AsNoTracking());
        }

        [Fact]
        public void AnEmptyDrawSchedulesTheNextOne()
        {
            // A ticket row with a count of 0 is treated as no one having joined.
            SetUp(0, 0, new LotteryTicket { nUserNo = 1, TicketCount = 0 });
            using var Admin = Player.Login("admin", "Admin");
            // DrawDate is moved into the past so the test can see the next draw being scheduled
            // afresh, about five hours on.
            Program.TheLottery.DrawDate = DateTime.Now.AddHours(-1);
            Assert.Equal(new[] { "Force drawing the lottery...", "The lottery is being drawn...", "No one has joined the lottery." }, Admin.Say("&Lottery ForceDraw"));
            Assert.StartsWith("The lottery will be drawn in: 0Days 5Hours ", Admin.Say("&Lottery Draw").Single());
        }

        [Fact]
        public void EachTicketIsOneChance()
        {
            // The draw is repeated 20 times because the winner is chosen at random; a holder of 0
            // tickets must never win.
            for (int i = 1; i <= 20; i++)
            {
                SetUp(0, 0, new LotteryTicket { nUserNo = 1, TicketCount = 0 }, new LotteryTicket { nUserNo = 2, TicketCount = 1 });
                // The timer's handler is called directly with a null sender and null args, so no
                // player needs to log in.
                Program.TheLottery.LotteryTimer_Elapsed(null, null);
                // Bob's single ticket makes the pot 100,000, and he receives all of it.
                Assert.Equal((0, 100000), (Money(1), Money(2)));
            }
        }

        [Fact]
        public void BossDeathStartsTheCountdown()
        {
            using var Alice = Player.Login("alice", "Alice");
            // Boss names are matched without regard to case, as golem and Golem show.
            Assert.Equal(new[] { "Please specify one of the following bosses:", "&RespawnTime Golem.", "&RespawnTime Dragon." }, Alice.Say("&RespawnTime"));
            Assert.Equal(new[] { "World boss not found. Input: Troll." }, Alice.Say("&RespawnTime Troll"));
            Assert.Equal(new[] { "The Stone Golem is still alive." }, Alice.Say("&RespawnTime Golem"));

            // Header 9 type 0x59 with the bytes 1, 0 carries the number 1 as a little-endian
            // short, which the filter maps to the Stone Golem. "[9,89]" is the same header and
            // type in decimal (0x59 is 89).
            Alice.World.Send(Peer.Body(9, 0x59, 1, 0));
            // The respawn is about an hour away, so a reply read right after the death shows 59
            // minutes.
            Assert.StartsWith("The Stone Golem has been laid to rest, they will respawn again in: 0Days 0Hours 59Minutes", Alice.Texts(null, "[9,89]").Single());
            Assert.StartsWith("The Stone Golem will respawn in: 0Days 0Hours 59Minutes", Alice.Say("&RespawnTime golem").Single());
            // A repeated death while the countdown runs gives no new announcement.
            Alice.World.Send(Peer.Body(9, 0x59, 1, 0));
            Assert.Empty(Alice.Texts(null, "[9,89]"));

            // Number 2 is the Red Dragon, whose respawn is only seconds away, so it is reported
            // alive again just after.
            Alice.World.Send(Peer.Body(9, 0x59, 2, 0));
            Assert.Equal(new[] { "[9,89]" }, Alice.Texts(null, "The Red Dragon will be respawning in a few seconds.").Skip(1));
            Assert.Equal(new[] { "The Red Dragon is still alive." }, Alice.Say("&RespawnTime Dragon"));
        }
    }
}
