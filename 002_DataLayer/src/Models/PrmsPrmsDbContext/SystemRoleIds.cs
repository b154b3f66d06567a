/*
 * Fixed ids of the four system roles. PrmsDbContext seeds rows with them, and code compares
 * User.UserRoleId against them, as Subscribers() does with Organization.
 */
namespace GarsaLia.Models.PrmsPrmsDbContext
{
    public static class SystemRoleIds
    {
        public static readonly Guid Admin = new("d0000000-0000-0000-0000-000000000001");
        public static readonly Guid AdminStaff = new("d0000000-0000-0000-0000-000000000002");
        public static readonly Guid Organization = new("d0000000-0000-0000-0000-000000000003");
        public static readonly Guid Staff = new("d0000000-0000-0000-0000-000000000004");
    }
}
