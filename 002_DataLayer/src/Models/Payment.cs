/*
 * One payment or granted plan for a user, with its package, amount, status and the span from
 * StartDate to EndDate that it covers. PackageId is optional, and a plan granted through
 * UpdateSubscriberPackage has no StripePaymentId.
 */
using GarsaLia.Configurations;

namespace GarsaLia.Models
{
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
}
