/*
 * Creates, lists, edits and deletes staff accounts and mails them their invitations. AddStaff
 * checks that the email is free, builds the account with NewInvitedUser, links it to the top-level
 * account and its firm name, saves it, then sends the invitation through SendInvitation, which
 * reads the stored password back with PasswordConfigurations.Decrypt. Listing is scoped to the
 * owner from Ownership.OwnerId, while editing and deleting only touch users that have a ParentId.
 * The two static helpers take their dependencies as arguments, so they can be called without an
 * instance.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.StaffDto;
using DataLayer.EmailConfigurations;
using DataLayer.EmailTemplatesHTML;
using DataLayer.Utils;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.StaffRepo
{
    /// <summary>
    /// Staff are accounts under the caller's account (ParentId), made with a generated password
    /// that the invitation mail carries; they then set their own profile.
    /// </summary>
    public class StaffRepository : IStaffRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IEmailServices _emailServices;

        public StaffRepository(PrmsDbContext context, IEmailServices emailServices)
        {
            _context = context;
            _emailServices = emailServices;
        }

        public async Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId, string systemRole = "staff")
        {
            try
            {
                // The email check runs before anything is built, so a taken address answers 409
                // and nothing is saved.
                if (await _context.Users.AnyAsync(x => x.Email == addStaffDto.Email))
                {
                    return Paging.Result(409, "Email is already in use.");
                }
                var parent = await _context.Users.FindAsync(userId);
                var staff = NewInvitedUser(addStaffDto.Email, addStaffDto.FirstName, addStaffDto.LastName, addStaffDto.Phone);
                // ParentId ?? Id sends staff made by a staff member to the top account too: if A
                // owns staff B and B adds C, C's ParentId is A, not B.
                staff.ParentId = parent.ParentId ?? parent.Id;
                staff.FirmName = parent.FirmName;
                staff.RoleId = addStaffDto.RoleId;
                // FirstAsync throws when no system role has that name, which lands in the catch as
                // a 500.
                staff.UserRoleId = (await _context.SystemRoles.FirstAsync(x => x.Name == systemRole)).Id;
                _context.Users.Add(staff);
                await _context.SaveChangesAsync();
                // The invitation goes out only after the save succeeds; if sending throws, the
                // account is already stored and the caller still gets a 500.
                await SendInvitation(_emailServices, staff);
                return Paging.Result(200, "Staff added successfully.", new { staff.Id, staff.Email });
            }
            catch (Exception ex)
            {
                return Paging.Result(500, ex.Message);
            }
        }

        public async Task<ResponseType> ResendEmail(Guid userId)
        {
            var staff = await _context.Users.FindAsync(userId);
            if (staff == null)
            {
                return Paging.Result(404, "User not found.");
            }
            // Mails the invitation again with the password already stored; no new password is
            // generated.
            await SendInvitation(_emailServices, staff);
            return Paging.Result(200, "Email sent successfully.");
        }

        public async Task<ResponseType> ViewStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Only direct children of the owning account are listed; the top-level owner, whose
            // ParentId is null, is not among them.
            var query = _context.Users.Where(x => x.ParentId == ownerId);
            if (!string.IsNullOrEmpty(name))
            {
                // The name filter matches against "First Last", so "n sm" finds "John Smith";
                // email matching ignores case, phone matching does not.
                query = query.Where(x => (x.FirstName + " " + x.LastName).ToLower().Contains(name.ToLower()));
            }
            if (!string.IsNullOrEmpty(email))
            {
                query = query.Where(x => x.Email.ToLower().Contains(email.ToLower()));
            }
            if (!string.IsNullOrEmpty(phone))
            {
                query = query.Where(x => x.Phone.Contains(phone));
            }
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.CreatedAt).Select(x => new
                {
                    x.Id,
                    x.FirstName,
                    x.LastName,
                    x.Email,
                    x.Phone,
                    x.Status,
                    x.CreatedAt,
                    x.RoleId,
                    RoleName = x.Role == null ? null : x.Role.Name
                }),
                pageNo, pageSize, "staff", "Staff fetched successfully.");
        }

        public async Task<ResponseType> DeleteStaff(Guid staffId)
        {
            // The ParentId condition keeps top-level accounts out of reach, so their ids answer
            // 404 here.
            var staff = await _context.Users.FirstOrDefaultAsync(x => x.Id == staffId && x.ParentId != null);
            if (staff == null)
            {
                return Paging.Result(404, "Staff not found.");
            }
            _context.Users.Remove(staff);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Staff deleted successfully.");
        }

        public async Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto)
        {
            var staff = await _context.Users.FirstOrDefaultAsync(x => x.Id == updateStaffDto.Id && x.ParentId != null);
            if (staff == null)
            {
                return Paging.Result(404, "Staff not found.");
            }
            staff.FirstName = updateStaffDto.FirstName;
            staff.LastName = updateStaffDto.LastName;
            staff.Phone = updateStaffDto.Phone;
            // A null RoleId keeps the current role, while first name, last name and phone are
            // always overwritten with what the DTO holds.
            staff.RoleId = updateStaffDto.RoleId ?? staff.RoleId;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Staff updated successfully.", new { staff.Id, staff.FirstName, staff.LastName, staff.Phone, staff.RoleId });
        }

        public async Task<User> GetUserAsync(Guid userId)
        {
            return await _context.Users.FindAsync(userId);
        }

        /// <summary>
        /// An account made for someone else: verified, with a generated password, and a profile
        /// its owner sets on first use.
        /// </summary>
        public static User NewInvitedUser(string email, string firstName, string lastName, string phone)
        {
            // The generated password is the first 12 of the 24 base64 characters from a new GUID's
            // 16 bytes, and it is stored only in encrypted form.
            return new User
            {
                Email = email,
                FirstName = firstName,
                LastName = lastName,
                Phone = phone,
                Password = PasswordConfigurations.Encrypt(Convert.ToBase64String(Guid.NewGuid().ToByteArray())[..12]),
                IsVerified = true,
                IsNewProfile = true
            };
        }

        public static async Task SendInvitation(IEmailServices emailServices, User user)
        {
            // Decrypt recovers the generated password so the mail can show it, which works only
            // while the stored value came from Encrypt under the same key.
            await emailServices.SendEmailAsync(user.Email, "Your account invitation", AccountTemplates.Invitation(user.FirstName, user.Email, PasswordConfigurations.Decrypt(user.Password)));
        }
    }
}
