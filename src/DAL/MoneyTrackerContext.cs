/*
 * An EF Core context over categories, users and statement entries, with the in-memory provider set
 * in OnConfiguring under the name MoneyTracker. Model building seeds users and categories from
 * Excel files read by DALHelper. The options constructor calls EnsureCreated so that this seed
 * data is in the store before the first query.
 */
using Microsoft.EntityFrameworkCore;
using DALTETEC.MoneyTracker.Helpers;
using DALTETEC.MoneyTracker.Model;
using System.Collections.Generic;

namespace DALTETEC.MoneyTracker.DAL
{
    public class MoneyTrackerContext : DbContext
    {
        public MoneyTrackerContext(DbContextOptions<MoneyTrackerContext> options)
            : base(options)
        {
            // EnsureCreated creates and seeds the store only when it does not exist yet. Later
            // contexts find the named database already there and skip seeding.
            Database.EnsureCreated();
        }

        /// <summary>
        /// This constructor does not call EnsureCreated, so it relies on another instance having
        /// created the store.
        /// </summary>
        public MoneyTrackerContext() : base()
        {
        }

        public DbSet<Category> Categories { get; set; }

        public DbSet<UserDetail> UserDetails { get; set; }

        public DbSet<StatementEntry> StatementEntries { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);

            optionsBuilder.UseInMemoryDatabase("MoneyTracker");
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);

            // These keys get values from the provider when rows are added, which is why the
            // controllers' copies leave them unset.
            modelBuilder.Entity<UserDetail>().Property(e => e.UserDetailId).ValueGeneratedOnAdd();
            modelBuilder.Entity<StatementEntry>().Property(e => e.StatementEntryId).ValueGeneratedOnAdd();

            //Excel_Retrieval
            List<UserDetail> userDetailList = DALHelper.ReadExcel_Entity<UserDetail>("UserDetail.xlsx");
            // HasData needs each seed row to carry its key value. The model is built once and
            // cached, so the Excel files are read at that point, not per request.
            foreach (var item in userDetailList)
            {
                modelBuilder.Entity<UserDetail>().HasData(item);
            }

            // Category rows are seeded the same way, and their key values come from the
            // spreadsheet.
            List<Category> categoryList = DALHelper.ReadExcel_Entity<Category>("Category.xlsx");
            foreach (var item in categoryList)
            {
                modelBuilder.Entity<Category>().HasData(item);
            }
        }
    }
}
