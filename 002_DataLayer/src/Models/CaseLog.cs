/*
 * One entry in a case's history: the acting user, a status text and a message, stamped in UTC.
 */
namespace GarsaLia.Models
{
    public class CaseLog
    {
        public Guid Id { get; set; }
        public Guid CaseId { get; set; }
        public Guid UserId { get; set; }
        public string Status { get; set; } = "";
        public string Message { get; set; } = "";
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
    }
}
