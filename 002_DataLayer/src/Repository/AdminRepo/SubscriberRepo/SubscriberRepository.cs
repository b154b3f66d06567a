/*
 * Every lookup goes through Subscribers(), so the id of a user with another system role acts as
 * not found. Searches hand an ordered projection to Paging.PageAsync. Adding a subscriber stores
 * the account before mailing the invitation, and a package grant records a paid Payment. Status
 * and profile edits share UpdateSubscriber, which loads the row, applies the change, saves and
 * echoes the result.
 */
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.EmailConfigurations;
using DataLayer.Repository.StaffRepo;
using DataLayer.Utils;
using GarsaLia.Configurations;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.AdminRepo.SubscriberRepo
{
    /// <summary>
    /// Subscribers are the organization accounts.
    /// </summary>
    public class SubscriberRepository : ISubscriberRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IEmailServices _emailServices;

        public SubscriberRepository(PrmsDbContext context, IEmailServices emailServices)
        {
            _context = context;
            _emailServices = emailServices;
        }

        public async Task<ResponseType> GetAllSubscribers(int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status)
        {
            // Each filter below is added only when its value is given, so with every argument
            // empty the query returns all subscribers.
            var query = Subscribers();
            if (!string.IsNullOrEmpty(firstName))
            {
                // Both sides are lowered, so "ab" matches "Abc" and "xAB".
                query = query.Where(x => x.FirstName.ToLower().Contains(firstName.ToLower()));
            }
            if (!string.IsNullOrEmpty(lastName))
            {
                query = query.Where(x => x.LastName.ToLower().Contains(lastName.ToLower()));
            }
            if (!string.IsNullOrEmpty(phone))
            {
                // Phone is matched as a plain substring with no case folding or format cleanup, so
                // "555" finds "(555) 010" but "555010" does not.
                query = query.Where(x => x.Phone.Contains(phone));
            }
            if (!string.IsNullOrEmpty(email))
            {
                query = query.Where(x => x.Email.ToLower().Contains(email.ToLower()));
            }
            if (status.HasValue)
            {
                query = query.Where(x => x.Status == status.Value);
            }
            // The projection is ordered newest account first before it goes to Paging.PageAsync
            // with the page number and size.
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.CreatedAt).Select(x => new
                {
                    x.Id,
                    x.FirstName,
                    x.LastName,
                    x.FirmName,
                    x.Email,
                    x.Phone,
                    x.Country,
                    Status = x.Status.ToString(),
                    x.CreatedAt,
                    Package = x.payments.Where(p => p.Status == PaymentStatuses.Paid).OrderByDescending(p => p.CreatedAt).Select(p => new { p.Package!.Name, p.EndDate }).FirstOrDefault()
                }),
                pageNo, pageSize, "subscribers", "Subscribers fetched successfully.");
        }

        public async Task<ResponseType> DeleteSubscriber(Guid subscriberId)
        {
            // Going through Subscribers() keeps this method from deleting admin or staff rows by
            // id.
            var subscriber = await Subscribers().FirstOrDefaultAsync(x => x.Id == subscriberId);
            if (subscriber == null)
            {
                return Paging.Result(404, "Subscriber not found.");
            }
            // Accounts whose ParentId is this subscriber go with it, through the cascade set up in
            // PrmsDbContext.
            _context.Users.Remove(subscriber);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Subscriber deleted successfully.");
        }

        public async Task<ResponseType> AddSubscriber(AddSubscriberDto addSubscriberDto)
        {
            // Exact-match check that returns 409 up front. The unique Email index in PrmsDbContext
            // also rejects duplicates at save.
            if (await _context.Users.AnyAsync(x => x.Email == addSubscriberDto.Email))
            {
                return Paging.Result(409, "Email is already in use.");
            }
            var subscriber = StaffRepository.NewInvitedUser(addSubscriberDto.Email, addSubscriberDto.FirstName, addSubscriberDto.LastName, addSubscriberDto.Phone);
            subscriber.FirmName = addSubscriberDto.FirmName;
            subscriber.Country = addSubscriberDto.Country;
            // Assigned after NewInvitedUser, so the new row is an organization account whatever
            // role the helper put there.
            subscriber.UserRoleId = SystemRoleIds.Organization;
            _context.Users.Add(subscriber);
            // Saved before the invitation goes out, so a failed save throws before any mail is
            // sent.
            await _context.SaveChangesAsync();
            await StaffRepository.SendInvitation(_emailServices, subscriber);
            return Paging.Result(200, "Subscriber added successfully.", new { subscriber.Id, subscriber.Email });
        }

        public async Task<ResponseType> UpdateSubscriberStatus(UserStatuses userStatus, Guid userId)
        {
            return await UpdateSubscriber(userId, x => x.Status = userStatus, "Subscriber status updated successfully.");
        }

        /// <summary>
        /// Gives the subscriber the package named by type for that many days, as a paid plan.
        /// </summary>
        public async Task<ResponseType> UpdateSubscriberPackage(string type, int days, Guid userId)
        {
            // Case-insensitive name match, so "monthly" finds the seeded "Monthly" package. If
            // names repeat, the first match is taken.
            var package = await _context.Packages.FirstOrDefaultAsync(x => x.Name.ToLower() == type.ToLower());
            if (package == null)
            {
                return Paging.Result(404, "Package not found.");
            }
            if (!await Subscribers().AnyAsync(x => x.Id == userId))
            {
                return Paging.Result(404, "Subscriber not found.");
            }
            // Recorded as paid without setting Amount or StripePaymentId, so Amount stays 0.
            var payment = new Payment
            {
                UserId = userId,
                PackageId = package.Id,
                Status = PaymentStatuses.Paid,
                StartDate = DateTime.UtcNow,
                EndDate = DateTime.UtcNow.AddDays(days)
            };
            _context.Payments.Add(payment);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Subscriber package updated successfully.", new { payment.Id, Package = package.Name, payment.StartDate, payment.EndDate });
        }

        public async Task<ResponseType> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId)
        {
            // Only the five profile fields change; Email and Status are left alone.
            return await UpdateSubscriber(userId, x =>
            {
                x.FirstName = updateSubscriberDto.FirstName;
                x.LastName = updateSubscriberDto.LastName;
                x.FirmName = updateSubscriberDto.FirmName;
                x.Phone = updateSubscriberDto.Phone;
                x.Country = updateSubscriberDto.Country;
            }, "Subscriber profile updated successfully.");
        }

        private IQueryable<User> Subscribers()
        {
            // The single filter every method builds on. It stays an IQueryable, so the callers'
            // conditions run in the database.
            return _context.Users.Where(x => x.UserRoleId == SystemRoleIds.Organization);
        }

        private async Task<ResponseType> UpdateSubscriber(Guid userId, Action<User> update, string title)
        {
            // The entity is tracked, so changes made by update are picked up by SaveChangesAsync
            // without an explicit Update call.
            var subscriber = await Subscribers().FirstOrDefaultAsync(x => x.Id == userId);
            if (subscriber == null)
            {
                return Paging.Result(404, "Subscriber not found.");
            }
            update(subscriber);
            await _context.SaveChangesAsync();
            // Status goes out as its enum name rather than its number.
            return Paging.Result(200, title, new { subscriber.Id, subscriber.FirstName, subscriber.LastName, subscriber.FirmName, subscriber.Phone, subscriber.Country, Status = subscriber.Status.ToString() });
        }
    }
}
