/*
 * An uploaded cover file owned by one user through UserId, which PrmsDbContext maps to
 * User.CoverTempates.
 */
namespace GarsaLia.Models
{
    public class CoverTemplate
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }
}
