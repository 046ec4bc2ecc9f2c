/*
 * Tracks one boss's killed state with a countdown. Create must run after RespawnSeconds is set and
 * before StartTimer, because BossTimer is otherwise null. StartTimer sets IsKilled, computes
 * RespawnDate and announces it. The tick clears IsKilled, announces the respawn and stops the
 * timer.
 */
using System;

namespace Filter.Utilities
{
    class RespawnTimer
    {
        public bool IsKilled;
        public int AnnouncementID;
        public string CheckName;
        public string BossName;
        public long RespawnSeconds;
        public DateTime RespawnDate;
        public void Create()
        {
            this.BossTimer = new System.Timers.Timer();
            this.BossTimer.AutoReset = true;
            this.BossTimer.Elapsed += this.BossTimer_Elapsed;
            // Seconds become milliseconds, so 3600 gives 3,600,000. An Interval of zero or less
            // makes the setter throw ArgumentException.
            this.BossTimer.Interval = (RespawnSeconds * 1000);
        }
        public void StartTimer()
        {
            IsKilled = true;
            this.RespawnDate = DateTime.Now.AddSeconds(RespawnSeconds);
            this.BossTimer.Start();
            Echo.SendWorldMessage(true, "{0} has been laid to rest, they will respawn again in: {1}.", this.BossName, this.RespawnTime());
         }
        private void BossTimer_Elapsed(object Sender, System.Timers.ElapsedEventArgs Args)
        {
            IsKilled = false;
            Echo.SendWorldMessage(true, "{0} will be respawning in a few seconds.", this.BossName);
            // Stopping makes each countdown fire once despite AutoReset; the next StartTimer
            // begins a fresh interval.
            this.BossTimer.Stop();
        }
        public string RespawnTime()
        {
            // Same format as Lottery.LotteryTime; the parts go negative once RespawnDate has
            // passed.
            TimeSpan Span = RespawnDate - DateTime.Now;
            return string.Format("{0}Days {1}Hours {2}Minutes {3}Seconds", Span.Days, Span.Hours, Span.Minutes, Span.Seconds);
        }
        private System.Timers.Timer BossTimer;
    }
}
