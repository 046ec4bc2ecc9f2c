/*
 * Maps the game's character tables for the filter to read through EF Core: each class is one
 * table's row, and each DbSet on the context is the table queried. The chat and slot handlers find
 * a character by account number and slot, or by name, through the one context held in
 * Program.CharacterData.
 */
using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Filter.Database.Character
{
    /// <summary>
    /// The game's Character database (SQL Server in the game; SQLite here). nUserNo is the account's nEMID.
    /// </summary>
    class CharacterContext : DbContext
    {
        /// <summary>
        /// The options carry the provider and the connection; Program builds them with UseSqlite.
        /// </summary>
        public CharacterContext(DbContextOptions Options) : base(Options) { }

        public DbSet<tCharacter> tCharacters { get; set; }
        public DbSet<tCharacterShape> tCharacterShapes { get; set; }
        public DbSet<tItem> tItems { get; set; }
        public DbSet<tUserMoney> tUserMoneys { get; set; }
        public DbSet<tGuild> tGuilds { get; set; }
        public DbSet<tGuildMember> tGuildMembers { get; set; }
        public DbSet<tGuildAcademyMember> tGuildAcademyMembers { get; set; }
        public DbSet<tMarriage> tMarriages { get; set; }
    }

    class tCharacter
    {
        /// <summary>
        /// Under EF Core's conventions an int key like this one is generated by the database on
        /// insert when no value is set.
        /// </summary>
        [Key]
        public int nCharNo { get; set; }
        public int nUserNo { get; set; }
        public int nSlotNo { get; set; }
        public string sID { get; set; }
        public int nLevel { get; set; }
        public int nFame { get; set; }
        public long nMoney { get; set; }
        public int nStrength { get; set; }
        public int nDexterity { get; set; }
        public int nConstitute { get; set; }
        public int nIntelligence { get; set; }
        public int nMentalPower { get; set; }
        public int nAdminLevel { get; set; }
    }

    class tCharacterShape
    {
        /// <summary>
        /// Keyed by character number alone, so each character has at most one shape row; the guild,
        /// academy and marriage rows below are keyed the same way.
        /// </summary>
        [Key]
        public int nCharNo { get; set; }
        public int nClass { get; set; }
        public int nGender { get; set; }
    }

    class tItem
    {
        /// <summary>
        /// Items are keyed by their own long number; nOwner is not a key, so one owner can hold
        /// many rows.
        /// </summary>
        [Key]
        public long nItemKey { get; set; }
        public int nOwner { get; set; }
        public int nStorageType { get; set; }
        public int nStorage { get; set; }
        public int nItemID { get; set; }
    }

    class tUserMoney
    {
        [Key]
        public int nUserNo { get; set; }
        public long nUserMoney { get; set; }
    }

    class tGuild
    {
        [Key]
        public int nNo { get; set; }
        public string sName { get; set; }
    }

    class tGuildMember
    {
        [Key]
        public int nCharNo { get; set; }
        public int nNo { get; set; }
    }

    class tGuildAcademyMember
    {
        [Key]
        public int nCharNo { get; set; }
        public int nNo { get; set; }
    }

    class tMarriage
    {
        [Key]
        public int nCharNo { get; set; }
        public int nPartnerCharNo { get; set; }
        public int nStatus { get; set; }
    }
}
