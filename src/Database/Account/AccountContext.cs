using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;

namespace Filter.Database.Account
{
    /// <summary>
    /// The game's Account database (SQL Server in the game; SQLite here).
    /// </summary>
    class AccountContext : DbContext
    {
        public AccountContext(DbContextOptions Options) : base(Options) { }

        public DbSet<tAccount> tAccounts { get; set; }
    }

    class tAccount
    {
        [Key]
        public int nEMID { get; set; }
        public string sUsername { get; set; }
        public string sUserPass { get; set; }
    }
}
