/*
 * A Stripe customer as handed back to callers: name, email and id.
 */
namespace DataLayer.Models.Stripe
{
    public record StripeCustomer(string Name, string Email, string CustomerId);
}
