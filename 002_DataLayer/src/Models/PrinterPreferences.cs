/*
 * Up to three printer and tray choices saved for a user, with the time of the last change. Each
 * value is nullable, so unused slots stay empty.
 */
namespace DataLayer.Models
{
    public class PrinterPreferences
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public string? Preference1Printer { get; set; }
        public string? Preference1Tray { get; set; }
        public string? Preference2Printer { get; set; }
        public string? Preference2Tray { get; set; }
        public string? Preference3Printer { get; set; }
        public string? Preference3Tray { get; set; }
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
