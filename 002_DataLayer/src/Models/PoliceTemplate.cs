/*
 * An uploaded police report layout owned by UserId, with the reports made from it. Its creator is
 * optional, and deleting that user sets CreatedById to null.
 */
namespace GarsaLia.Models
{
    public class PoliceTemplate
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string Name { get; set; } = "";
        public string FileName { get; set; } = "";
        public string FilePath { get; set; } = "";
        public string LogoPath { get; set; } = "";
        public Guid? CreatedById { get; set; }
        public User? CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public ICollection<Report> Reports { get; set; } = new List<Report>();
    }
}
