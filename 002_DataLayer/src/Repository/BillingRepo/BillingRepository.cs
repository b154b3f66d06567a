/*
 * Manages subscription packages, plan purchases through Stripe, payment history and the single
 * Stripe settings row. A user's calls are resolved to an owner account with Ownership.OwnerId, and
 * payments are stored and looked up under that owner id. ActivePayment decides which plan is
 * running: the newest paid payment whose end date is still ahead. Both the package list and
 * ActiveBilling use it. View shapes every payment the same way for all the read methods.
 */
using DataLayer.Contracts;
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using DataLayer.Dtos.AdminDtos.MembershipDto;
using DataLayer.Dtos.BillingDtos;
using DataLayer.EmailConfigurations;
using DataLayer.EmailTemplatesHTML;
using DataLayer.Models.Stripe;
using DataLayer.Utils;
using DataLayer.Utils.TokenClaims;
using GarsaLia.Configurations;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.BillingRepo
{
    /// <summary>
    /// Packages, payments and Stripe settings. A firm's payments belong to its account.
    /// </summary>
    public class BillingRepository : IBillingRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IStripeAppService _stripeAppService;
        private readonly IEmailServices _emailServices;
        private readonly IJwtToken _jwtToken;

        public BillingRepository(PrmsDbContext context, IStripeAppService stripeAppService, IEmailServices emailServices, IJwtToken jwtToken)
        {
            _context = context;
            _stripeAppService = stripeAppService;
            _emailServices = emailServices;
            _jwtToken = jwtToken;
        }

        /// <summary>
        /// With a user, the package of its running paid plan is marked current.
        /// </summary>
        public async Task<ResponseType> ViewAllPackages(Guid? userId)
        {
            Guid? currentPackageId = null;
            if (userId.HasValue)
            {
                // The user id goes through Ownership.OwnerId before the lookup, because payments
                // are stored under the owner id.
                currentPackageId = (await ActivePayment(await Ownership.OwnerId(_context, userId.Value)))?.PackageId;
            }
            // Shortest plan first. IsCurrent is true on at most one package, and on none without a
            // user or a running plan.
            var packages = await _context.Packages.OrderBy(x => x.Days).ToListAsync();
            return Paging.Result(200, "Packages fetched successfully.", packages.Select(x => new { x.Id, x.Name, x.Price, x.Days, x.Description, IsCurrent = x.Id == currentPackageId }));
        }

        public async Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDtos)
        {
            // Updates are applied one by one. An unknown id returns 404 before SaveChangesAsync,
            // so this call saves none of the list, not even the entries before it.
            foreach (var dto in updatePackageMemeberShipDtos)
            {
                var package = await _context.Packages.FindAsync(dto.Id);
                if (package == null)
                {
                    return Paging.Result(404, $"Package {dto.Id} not found.");
                }
                package.Name = dto.Name;
                package.Price = dto.Price;
                package.Days = dto.Days;
                package.Description = dto.Description;
            }
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Packages updated successfully.");
        }

        /// <summary>
        /// Charges the package through Stripe; only a payment that comes back paid starts the plan.
        /// </summary>
        public async Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token)
        {
            try
            {
                var package = await _context.Packages.FindAsync(subscribePlanDto.PackageId);
                if (package == null)
                {
                    return Paging.Result(404, "Package not found.");
                }
                // The payer is the owner account, so its email and name are what go to Stripe.
                var user = await _context.Users.FindAsync(await Ownership.OwnerId(_context, userId));
                // A Stripe customer is requested on every purchase.
                var customer = await _stripeAppService.AddStripeCustomerAsync(new AddStripeCustomer(user.Email, user.FirstName + " " + user.LastName), token);
                // Stripe takes the amount in the smallest currency unit: a price of 25 in usd
                // becomes 2500 cents.
                var charge = await _stripeAppService.AddStripePaymentAsync(new AddStripePayment(customer.CustomerId, user.Email, package.Name, "usd", (long)(package.Price * 100)), token);
                // The payment is stored whether or not Stripe reports it paid. An unpaid one ends
                // when it starts, so ActivePayment, which wants Paid and a future end, never picks
                // it. A paid 30-day package runs from now to now plus 30 days.
                var payment = new Payment
                {
                    UserId = user.Id,
                    PackageId = package.Id,
                    Amount = package.Price,
                    Status = charge.Paid ? PaymentStatuses.Paid : PaymentStatuses.UnPaid,
                    StripePaymentId = charge.PaymentId,
                    StartDate = DateTime.UtcNow,
                    EndDate = charge.Paid ? DateTime.UtcNow.AddDays(package.Days) : DateTime.UtcNow
                };
                _context.Payments.Add(payment);
                await _context.SaveChangesAsync();
                if (!charge.Paid)
                {
                    return Paging.Result(402, "Payment is not completed.", View(payment));
                }
                // The success email is sent only after the payment row is saved.
                await _emailServices.SendEmailAsync(user.Email, "Payment successful", PaymentSuccessTemplate.GetTemplate());
                return Paging.Result(200, "Plan activated successfully.", View(payment));
            }
            catch (Exception ex)
            {
                // Any exception, Stripe's included, comes back as 500 with its message.
                return Paging.Result(500, ex.Message);
            }
        }

        public async Task<ResponseType> BillingHistory(int pageNo, int pageSize)
        {
            // The caller is taken from the token via ExtractUserId rather than from a parameter,
            // then resolved to its owner.
            var ownerId = await Ownership.OwnerId(_context, _jwtToken.ExtractUserId());
            return await Paging.PageAsync(
                _context.Payments.Include(x => x.Package).Where(x => x.UserId == ownerId).OrderByDescending(x => x.CreatedAt),
                pageNo, pageSize, "payments", "Billing history fetched successfully.", x => Task.FromResult(View(x)));
        }

        public async Task<ResponseType> ActiveBilling()
        {
            var payment = await ActivePayment(await Ownership.OwnerId(_context, _jwtToken.ExtractUserId()));
            // 404 when no paid plan is running at this moment.
            return payment == null ? Paging.Result(404, "No active billing found.") : Paging.Result(200, "Active billing fetched successfully.", View(payment));
        }

        /// <summary>
        /// Covers every account's payments with no owner filter; each filter is applied only when
        /// it is given.
        /// </summary>
        public async Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate)
        {
            var query = _context.Payments.Include(x => x.User).Include(x => x.Package).AsQueryable();
            if (!string.IsNullOrEmpty(name))
            {
                // The name is searched in first, last and firm names joined by single spaces,
                // ignoring case, so a first and last name typed with one space between them match
                // across both fields.
                query = query.Where(x => (x.User.FirstName + " " + x.User.LastName + " " + x.User.FirmName).ToLower().Contains(name.ToLower()));
            }
            if (!string.IsNullOrEmpty(email))
            {
                query = query.Where(x => x.User.Email.ToLower().Contains(email.ToLower()));
            }
            if (!string.IsNullOrEmpty(package))
            {
                // The package name must match whole, ignoring case.
                query = query.Where(x => x.Package != null && x.Package.Name.ToLower() == package.ToLower());
            }
            if (startDate.HasValue)
            {
                query = query.Where(x => x.CreatedAt >= startDate.Value);
            }
            if (endDate.HasValue)
            {
                // Both bounds are inclusive and compared with the full timestamp, so an endDate at
                // midnight leaves out that day's later payments.
                query = query.Where(x => x.CreatedAt <= endDate.Value);
            }
            return await Paging.PageAsync(query.OrderByDescending(x => x.CreatedAt), pageNo, pageSize, "payments", "Payments fetched successfully.",
                x => Task.FromResult<object>(new { Payment = View(x), x.User.FirstName, x.User.LastName, x.User.FirmName, x.User.Email }));
        }

        public async Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto)
        {
            // Only the first row is used: the first save creates it and later saves overwrite its
            // keys.
            var settings = await _context.StripeSettings.FirstOrDefaultAsync();
            if (settings == null)
            {
                settings = new StripeSetting();
                _context.StripeSettings.Add(settings);
            }
            settings.PublishableKey = stripeSettingsDto.PublishableKey;
            settings.SecretKey = stripeSettingsDto.SecretKey;
            settings.UpdatedAt = DateTime.UtcNow;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Stripe settings saved successfully.", settings);
        }

        public async Task<ResponseType> GetSettings()
        {
            var settings = await _context.StripeSettings.FirstOrDefaultAsync();
            return settings == null ? Paging.Result(404, "Stripe settings not found.") : Paging.Result(200, "Stripe settings fetched successfully.", settings);
        }

        private async Task<Payment?> ActivePayment(Guid ownerId)
        {
            // If paid plans overlap, the one created last wins.
            return await _context.Payments.Include(x => x.Package)
                .Where(x => x.UserId == ownerId && x.Status == PaymentStatuses.Paid && x.EndDate > DateTime.UtcNow)
                .OrderByDescending(x => x.CreatedAt)
                .FirstOrDefaultAsync();
        }

        private static object View(Payment payment)
        {
            // Package is null when it was not loaded or is missing; the status goes out as its
            // enum name.
            return new
            {
                payment.Id,
                payment.PackageId,
                Package = payment.Package?.Name,
                payment.Amount,
                Status = payment.Status.ToString(),
                payment.StripePaymentId,
                payment.CreatedAt,
                payment.StartDate,
                payment.EndDate
            };
        }
    }
}
