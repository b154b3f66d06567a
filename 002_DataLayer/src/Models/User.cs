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
        public int? Otp { get; set; }
        public DateTime? OtpExpiry { get; set; }
        public Guid UserRoleId { get; set; }
        public SystemRole userRole { get; set; }
        public Guid? RoleId { get; set; }
        public Role? Role { get; set; }
        public ICollection<User> Children { get; set; } = new List<User>();
        public ICollection<Payment> payments { get; set; } = new List<Payment>();
        public ICollection<PoliceTemplate> policeTemplates { get; set; } = new List<PoliceTemplate>();
        public ICollection<CoverTemplate> CoverTempates { get; set; } = new List<CoverTemplate>();
        public ICollection<MarketingLibrary> MarketingLibraries { get; set; } = new List<MarketingLibrary>();
        public ICollection<DashboardReport> DashboardReports { get; set; } = new List<DashboardReport>();
    }

    /// <summary>
    /// The account kind the token carries as its role: admin, adminstaff, organization or staff.
    /// </summary>
    public class SystemRole
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }

    /// <summary>
    /// A role an account makes for its staff; its permissions name the app services they reach.
    /// </summary>
    public class Role
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public Guid UserId { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Permission> Permissions { get; set; } = new List<Permission>();
    }

    public class Permission
    {
        public Guid Id { get; set; }
        public Guid RoleId { get; set; }
        public Guid AppServiceId { get; set; }
        public AppService AppService { get; set; }
    }

    public class AppService
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
    }

    public class Package
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public decimal Price { get; set; }
        public int Days { get; set; }
        public string Description { get; set; } = "";
    }

    public class Payment
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public User User { get; set; }
        public Guid? PackageId { get; set; }
        public Package? Package { get; set; }
        public decimal Amount { get; set; }
        public PaymentStatuses Status { get; set; }
        public string? StripePaymentId { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class StripeSetting
    {
        public Guid Id { get; set; }
        public string PublishableKey { get; set; } = "";
        public string SecretKey { get; set; } = "";
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
