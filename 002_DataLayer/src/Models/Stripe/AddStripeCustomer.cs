/*
 * Request to create a Stripe customer; validation requires both Email and Name.
 */
using System.ComponentModel.DataAnnotations;

namespace DataLayer.Models.Stripe
{
    public record AddStripeCustomer([Required] string Email, [Required] string Name);
}
