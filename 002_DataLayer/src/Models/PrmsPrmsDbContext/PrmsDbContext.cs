/*
 * EF Core context that holds every table of the app. OnModelCreating sets the relationships that
 * conventions alone would not set and adds the seed rows. The seeded roles, app services, packages
 * and case types have fixed Guid keys, because HasData needs explicit keys and other rows (users,
 * permissions, payments) refer to them by id. SystemRoleIds supplies the role keys, so code can
 * compare against them without a query.
 */
using DataLayer.Models;
using Microsoft.EntityFrameworkCore;

namespace GarsaLia.Models.PrmsPrmsDbContext
{
    public class PrmsDbContext : DbContext
    {
        public PrmsDbContext(DbContextOptions<PrmsDbContext> options) : base(options)
        {
        }

        public DbSet<User> Users { get; set; }
        public DbSet<SystemRole> SystemRoles { get; set; }
        public DbSet<Role> Roles { get; set; }
        public DbSet<Permission> Permissions { get; set; }
        public DbSet<AppService> AppServices { get; set; }
        public DbSet<Package> Packages { get; set; }
        public DbSet<Payment> Payments { get; set; }
        public DbSet<StripeSetting> StripeSettings { get; set; }
        public DbSet<DashboardReport> DashboardReports { get; set; }
        public DbSet<PoliceTemplate> PoliceTemplates { get; set; }
        public DbSet<CoverTemplate> CoverTemplates { get; set; }
        public DbSet<MarketingLibrary> MarketingLibraries { get; set; }
        public DbSet<PlaceHolder> PlaceHolders { get; set; }
        public DbSet<Coordinate> Coordinates { get; set; }
        public DbSet<Report> Reports { get; set; }
        public DbSet<Case> Cases { get; set; }
        public DbSet<CaseType> CaseTypes { get; set; }
        public DbSet<CaseLog> CaseLogs { get; set; }
        public DbSet<CaseMarketing> CaseMarketings { get; set; }
        public DbSet<CasePassenger> CasePassengers { get; set; }
        public DbSet<PrinterPreferences> PrinterPreferences { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Unique index: a second user with the same Email fails at save even without the check
            // that AddSubscriber makes first.
            modelBuilder.Entity<User>().HasIndex(x => x.Email).IsUnique();
            // Deleting a user deletes the accounts whose ParentId points to it.
            modelBuilder.Entity<User>().HasMany(x => x.Children).WithOne().HasForeignKey(x => x.ParentId).OnDelete(DeleteBehavior.Cascade);
            // Deleting a custom Role clears RoleId on its users instead of deleting them.
            modelBuilder.Entity<User>().HasOne(x => x.Role).WithMany().HasForeignKey(x => x.RoleId).OnDelete(DeleteBehavior.SetNull);
            modelBuilder.Entity<User>().HasMany(x => x.policeTemplates).WithOne().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<User>().HasMany(x => x.CoverTempates).WithOne().HasForeignKey(x => x.UserId);
            modelBuilder.Entity<User>().HasMany(x => x.MarketingLibraries).WithOne().HasForeignKey(x => x.UserId);
            // Many-to-many with DashboardReport.Firms, which EF Core stores in a join table it
            // creates.
            modelBuilder.Entity<User>().HasMany(x => x.DashboardReports).WithMany(x => x.Firms);
            // Removing the creating user leaves the template in place with CreatedById set to
            // null.
            modelBuilder.Entity<PoliceTemplate>().HasOne(x => x.CreatedBy).WithMany().HasForeignKey(x => x.CreatedById).OnDelete(DeleteBehavior.SetNull);

            // Keys come from SystemRoleIds, so the seed rows and the code that checks UserRoleId
            // agree.
            modelBuilder.Entity<SystemRole>().HasData(
                new SystemRole { Id = SystemRoleIds.Admin, Name = "admin" },
                new SystemRole { Id = SystemRoleIds.AdminStaff, Name = "adminstaff" },
                new SystemRole { Id = SystemRoleIds.Organization, Name = "organization" },
                new SystemRole { Id = SystemRoleIds.Staff, Name = "staff" });

            // AccessMiddleware turns each name into a path segment: "Police Templates" becomes
            // "/police-templates".
            string[] appServices =
            {
                "Police Templates", "Placeholders", "Cover Templates", "Marketing Library", "Report",
                "File", "Searchcase", "Finalized Documents", "Downloads", "Dashboard", "Staff", "Role",
                "Billing", "Printer Preferences", "Case Types", "Admin/Subscriber", "Admin/Membership",
                "Admin/Payments", "Admin/Stripe", "Admin/Staff", "Admin/Role", "Admin/Dashboard"
            };
            // Keys are built from each name's position. Index 0 gives
            // a0000000-0000-0000-0000-000000000001, and the last entry, at index 21, gives
            // ...000000000022. Reordering the array or inserting into its middle changes the keys
            // of later entries, and Permission.AppServiceId rows point at those keys, so new names
            // belong at the end.
            modelBuilder.Entity<AppService>().HasData(appServices.Select((name, i) => new AppService
            {
                Id = new Guid($"a0000000-0000-0000-0000-{i + 1:D12}"),
                Name = name
            }));

            // Names matter here: UpdateSubscriberPackage finds a package by Name without regard to
            // case.
            modelBuilder.Entity<Package>().HasData(
                new Package { Id = new Guid("b0000000-0000-0000-0000-000000000001"), Name = "Monthly", Price = 49m, Days = 30, Description = "One month" },
                new Package { Id = new Guid("b0000000-0000-0000-0000-000000000002"), Name = "Quarterly", Price = 139m, Days = 90, Description = "Three months" },
                new Package { Id = new Guid("b0000000-0000-0000-0000-000000000003"), Name = "Yearly", Price = 499m, Days = 365, Description = "One year" });

            string[] caseTypes = { "Auto Accident", "Motorcycle Accident", "Pedestrian Accident", "Truck Accident" };
            // Same position-based keys as the app services: "Truck Accident" at index 3 gets
            // c0000000-0000-0000-0000-000000000004.
            modelBuilder.Entity<CaseType>().HasData(caseTypes.Select((name, i) => new CaseType
            {
                Id = new Guid($"c0000000-0000-0000-0000-{i + 1:D12}"),
                Name = name
            }));
        }
    }
}
