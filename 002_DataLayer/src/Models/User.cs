/*
 * One account row for every kind of user. UserRoleId names its system role, and RoleId names an
 * optional custom role. Staff point at their owning account through ParentId. New rows start
 * Active and unverified. The index in PrmsDbContext keeps Email unique across all users.
 */
using DataLayer.Models;
using GarsaLia.Configurations;

namespace GarsaLia.Models
{
    public class User
    {
        public Guid Id { get; set; }
        public Guid? ParentId { get; set; }
        public string FirstName { get; set; } = "";
        public string LastName { get; set; } = "";
        public string FirmName { get; set; } = "";
        public string Email { get; set; } = "";
        public string Phone { get; set; } = "";
        public string Country { get; set; } = "";
        public string Password { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public UserStatuses Status { get; set; } = UserStatuses.Active;
        public bool IsVerified { get; set; }
        public bool IsNewProfile { get; set; }
        public bool TwoFactorEmail { get; set; }
        public bool TwoFactorPhone { get; set; }
        /// <summary>
        /// One-time code and its expiry. Both are nullable, so a user with no pending code holds
        /// neither.
        /// </summary>
        public int? Otp { get; set; }
        public DateTime? OtpExpiry { get; set; }
        public Guid UserRoleId { get; set; }
        public SystemRole userRole { get; set; }
        public Guid? RoleId { get; set; }
        public Role? Role { get; set; }
        /// <summary>
        /// Accounts whose ParentId is this user; PrmsDbContext makes deleting this user delete them
        /// too.
        /// </summary>
        public ICollection<User> Children { get; set; } = new List<User>();
        /// <summary>
        /// GetAllSubscribers reads the newest paid entry here to show a subscriber's current plan.
        /// </summary>
        public ICollection<Payment> payments { get; set; } = new List<Payment>();
        public ICollection<PoliceTemplate> policeTemplates { get; set; } = new List<PoliceTemplate>();
        public ICollection<CoverTemplate> CoverTempates { get; set; } = new List<CoverTemplate>();
        public ICollection<MarketingLibrary> MarketingLibraries { get; set; } = new List<MarketingLibrary>();
        public ICollection<DashboardReport> DashboardReports { get; set; } = new List<DashboardReport>();
    }
}
