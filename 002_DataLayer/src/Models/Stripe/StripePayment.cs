/*
 * A Stripe charge result, with its payment id and whether it was paid.
 */
namespace DataLayer.Models.Stripe
{
    public record StripePayment(
        string CustomerId,
        string? ReceiptEmail,
        string? Description,
        string Currency,
        long Amount,
        string PaymentId,
        bool Paid);
}
