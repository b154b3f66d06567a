using GarsaLia.Models.PrmsPrmsDbContext;

namespace DataLayer.Utils
{
    public static class Ownership
    {
        /// <summary>
        /// An account's data belongs to ParentId ?? Id, so staff see their parent's.
        /// </summary>
        public static async Task<Guid> OwnerId(PrmsDbContext context, Guid userId)
        {
            var user = await context.Users.FindAsync(userId);
            return user.ParentId ?? user.Id;
        }
    }
}
