using DataLayer.Models.Stripe;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Stripe;

namespace DataLayer.Contracts
{
    /// <summary>
    /// Talks to the Stripe API at Stripe:ApiBase with the secret key of the admin's Stripe settings.
    /// </summary>
    public class StripeAppService : IStripeAppService
    {
        private readonly PrmsDbContext _context;
        private readonly IConfiguration _configuration;

        public StripeAppService(PrmsDbContext context, IConfiguration configuration)
        {
            _context = context;
            _configuration = configuration;
        }

        public async Task<StripeCustomer> AddStripeCustomerAsync(AddStripeCustomer customer, CancellationToken ct)
        {
            var created = await new CustomerService(await GetClient()).CreateAsync(new CustomerCreateOptions
            {
                Email = customer.Email,
                Name = customer.Name
            }, null, ct);
            return new StripeCustomer(created.Name, created.Email, created.Id);
        }

        public async Task<StripePayment> AddStripePaymentAsync(AddStripePayment payment, CancellationToken ct)
        {
            var charge = await new ChargeService(await GetClient()).CreateAsync(new ChargeCreateOptions
            {
                Customer = payment.CustomerId,
                ReceiptEmail = payment.ReceiptEmail,
                Description = payment.Description,
                Currency = payment.Currency,
                Amount = payment.Amount
            }, null, ct);
            return new StripePayment(charge.CustomerId, charge.ReceiptEmail, charge.Description, charge.Currency, charge.Amount, charge.Id, charge.Paid);
        }

        private async Task<StripeClient> GetClient()
        {
            var settings = await _context.StripeSettings.OrderByDescending(x => x.UpdatedAt).FirstOrDefaultAsync();
            if (settings == null)
            {
                throw new InvalidOperationException("Stripe settings are not set.");
            }
            return new StripeClient(apiKey: settings.SecretKey, apiBase: _configuration["Stripe:ApiBase"]);
        }
    }
}
