/*
 * Holds the Stripe publishable and secret keys, with the time they last changed.
 */
namespace GarsaLia.Models
{
    public class StripeSetting
    {
        public Guid Id { get; set; }
        public string PublishableKey { get; set; } = "";
        public string SecretKey { get; set; } = "";
        public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
    }
}
