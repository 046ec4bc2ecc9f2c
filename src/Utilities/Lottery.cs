/*
 * Runs a repeating lottery on a System.Timers.Timer. Create must be called before StartLottery,
 * which does nothing unless Lottery_Enabled is true; otherwise it sets DrawDate Lottery_Timer
 * hours ahead, starts the timer and announces the time left. On each tick the handler stops the
 * timer, reads every ticket row from GameFilterData and picks a winner weighted by TicketCount. It
 * then announces the result, credits the pot (tickets times Lottery_Price) to the winner's
 * tUserMoneys row in CharacterData and deletes all tickets. Finally it resets DrawDate and
 * restarts the timer. LotteryTime formats the time remaining until DrawDate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Filter.Utilities
{
    class Lottery
    {
        private System.Timers.Timer LotteryTimer;
        /// <summary>
        /// The moment of the next draw, reset each time the timer is restarted; LotteryTime
        /// measures from it.
        /// </summary>
        public DateTime DrawDate;

        public void Create()
        {
            LotteryTimer = new System.Timers.Timer();
            // Although AutoReset is on, the handler stops and restarts the timer itself, so each
            // Start begins a full fresh interval.
            LotteryTimer.AutoReset = true;
            LotteryTimer.Elapsed += LotteryTimer_Elapsed;
            // Lottery_Timer hours, as DrawDate counts.
            LotteryTimer.Interval = TimeSpan.FromHours(Convert.ToInt32(Program.ConfigValues["Lottery_Timer"])).TotalMilliseconds;
        }
        public void StartLottery()
        {
            if (Convert.ToBoolean(Program.ConfigValues["Lottery_Enabled"]) == false)
            {
                return;
            }

            DrawDate = DateTime.Now.AddHours(Convert.ToInt32(Program.ConfigValues["Lottery_Timer"]));
            LotteryTimer.Start();
            Echo.SendWorldMessage(true, "The lottery will be drawn in: {0}.", LotteryTime());
        }
        public void LotteryTimer_Elapsed(object Sender, System.Timers.ElapsedEventArgs Args)
        {
            // Stopping first means the next interval starts only when Start is called after the
            // draw finishes, not while this one runs.
            LotteryTimer.Stop();
            Echo.SendWorldMessage(true, "The lottery is being drawn...");
            // ToList takes one snapshot, so the sum, the total and the selection all see the same
            // rows.
            List<Database.GameFilter.LotteryTicket> Tickets = Program.GameFilterData.LotteryTickets.ToList();
            // With no tickets there is no pot and nothing to clear; the next draw is scheduled.
            if (Tickets.Sum(Ticket => Ticket.TicketCount) == 0)
            {
                Echo.SendWorldMessage(true, "No one has joined the lottery.");
                DrawDate = DateTime.Now.AddHours(Convert.ToInt32(Program.ConfigValues["Lottery_Timer"]));
                LotteryTimer.Start();
                return;
            }
            int TotalTicketsPurchased = 0;
            foreach (Database.GameFilter.LotteryTicket Ticket in Tickets)
            {
                TotalTicketsPurchased += Ticket.TicketCount;
            }
            Random RandomLottery = new Random();
            // Each ticket is one chance: the winning row is the one that holds the drawn ticket.
            int Generated = RandomLottery.Next(0, TotalTicketsPurchased);
            // First subtracts each row's count from Generated in order until it goes negative.
            // With counts [3,5,2] and Generated 6: 6-3=3, then 3-5=-2, so the second row wins.
            // Values 0-2, 3-7 and 8-9 map to the three rows.
            Database.GameFilter.LotteryTicket WinningTicket = Tickets.First(Ticket => (Generated -= Ticket.TicketCount) < 0);
            // Null when the winner is offline or has no character selected; only the announcement
            // depends on this.
            var Winner =
                Program.ManagerLoggedIn.Where(Character => Character.Character != null
                 && Character.Character.nUserNo == WinningTicket.nUserNo).FirstOrDefault();
            if (Winner != null)
            {
                // The pot is TotalTicketsPurchased times Lottery_Price: for example, 10 tickets at
                // 1000 gives 10000, shown through Money.ConvertMoney.
                Echo.SendWorldMessage(true, "{0} has won the lottery. Winnings: {1}.", Winner.Character.sID, Money.ConvertMoney(TotalTicketsPurchased * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])));
                Echo.SendWhisper(Winner, "You have won {0} from the lottery.", Money.ConvertMoney(TotalTicketsPurchased * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])));
            }
            else
            {
                Echo.SendWorldMessage(true, "Someone has won the lottery. Winnings: {0}.", Money.ConvertMoney(TotalTicketsPurchased * Convert.ToInt32(Program.ConfigValues["Lottery_Price"])));

            }
            // Money is credited whether or not the winner is online, as long as a tUserMoneys row
            // exists.
            var User = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == WinningTicket.nUserNo).FirstOrDefault();
            if (User != null)
            {
                // Reload refreshes the tracked entity from the database, so the addition uses the
                // current balance rather than a cached one.
                Program.CharacterData.Entry(User).Reload();
                User = Program.CharacterData.tUserMoneys.Where(nUserNo => nUserNo.nUserNo == WinningTicket.nUserNo).FirstOrDefault();
                User.nUserMoney += TotalTicketsPurchased * Convert.ToInt32(Program.ConfigValues["Lottery_Price"]);
                Program.CharacterData.SaveChanges();
            }

            // Every ticket row is removed only after the payout, so the next draw starts with an
            // empty pot.
            Program.GameFilterData.LotteryTickets.RemoveRange(Program.GameFilterData.LotteryTickets);
            Program.GameFilterData.SaveChanges();
            DrawDate = DateTime.Now.AddHours(Convert.ToInt32(Program.ConfigValues["Lottery_Timer"]));
            LotteryTimer.Start();
        }
        public string LotteryTime()
        {
            // Components come from the TimeSpan and days are not capped. For example, 25h30m left
            // gives "1Days 1Hours 30Minutes 0Seconds"; a passed DrawDate gives negative parts.
            TimeSpan Span = DrawDate - DateTime.Now;
            return string.Format("{0}Days {1}Hours {2}Minutes {3}Seconds", Span.Days, Span.Hours, Span.Minutes, Span.Seconds);
        }
    }
}
