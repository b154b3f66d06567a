using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.Stripe
{
    public record AddStripeCustomer([Required] string Email, [Required] string Name);

    public record StripeCustomer(string Name, string Email, string CustomerId);

    public record AddStripePayment(
        [Required] string CustomerId,
        string? ReceiptEmail,
        string? Description,
        [Required] string Currency,
        [Required] long? Amount);

    public record StripePayment(
        string CustomerId,
        string? ReceiptEmail,
        string? Description,
        string Currency,
        long Amount,
        string PaymentId,
        bool Paid);
}
