/*
 * Request to charge a Stripe customer. Amount is nullable so that [Required] can flag a missing
 * value.
 */
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.Stripe
{
    public record AddStripePayment(
        [Required] string CustomerId,
        string? ReceiptEmail,
        string? Description,
        [Required] string Currency,
        [Required] long? Amount);
}
