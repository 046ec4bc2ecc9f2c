/*
 * Holds the filter's own tables: characters with anti trade, anti whisper or a mute, jail terms,
 * queued experience clears and location updates, and lottery ticket counts keyed by nUserNo. The
 * flag tables and Jail are keyed by character number, so a character appears in each of them at
 * most once.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.ComponentModel.DataAnnotations;

namespace Filter.Database.GameFilter
{
    /// <summary>
    /// The filter's own database. The game applies jail, exp clear and location rows at its next login.
    /// </summary>
    class GameFilterContext : DbContext
    {
        public GameFilterContext(DbContextOptions Options) : base(Options) { }

        public DbSet<AntiTrade> AntiTrades { get; set; }
        public DbSet<AntiWhisper> AntiWhispers { get; set; }
        public DbSet<Muted> Muteds { get; set; }
        public DbSet<Jail> Jails { get; set; }
        public DbSet<EXPClear> EXPClears { get; set; }
        public DbSet<LocationUpdate> LocationUpdates { get; set; }
        public DbSet<LotteryTicket> LotteryTickets { get; set; }
    }

    class AntiTrade
    {
        [Key]
        public int nCharNo { get; set; }
    }

    class AntiWhisper
    {
        [Key]
        public int nCharNo { get; set; }
    }

    class Muted
    {
        [Key]
        public int nCharNo { get; set; }
    }

    class Jail
    {
        [Key]
        public int nCharNo { get; set; }
        public DateTime OutTime { get; set; }
    }

    class EXPClear
    {
        /// <summary>
        /// A separate generated ID lets the same character have several queued rows, unlike the
        /// flag tables.
        /// </summary>
        [Key]
        public int ID { get; set; }
        public int nCharNo { get; set; }
    }

    class LocationUpdate
    {
        [Key]
        public int ID { get; set; }
        public int nCharNo { get; set; }
    }

    class LotteryTicket
    {
        [Key]
        public int nUserNo { get; set; }
        public int TicketCount { get; set; }
    }
}
