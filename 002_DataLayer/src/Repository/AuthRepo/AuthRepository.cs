/*
 * Handles account sign-up, sign-in, verification, password reset and two-factor settings against
 * the Users table, answering each call with a Paging.Result status code, message and optional
 * data. Registration and resending both go through SendVerification, which emails a token from
 * IJwtToken; in this class the account is marked verified only when VerifyAccount is later called
 * with the user's id. Password reset, login two-factor and two-factor setup all share one code
 * slot on the user row: SendOtp writes a fresh code and expiry, OtpMatches checks them, and each
 * successful check clears the code so it works once. Stored passwords go through
 * PasswordConfigurations.Encrypt and are compared by decrypting.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.AdminDtos.AdminProfileDto;
using DataLayer.Dtos.ProfileDto;
using DataLayer.Dtos.UserDto;
using DataLayer.EmailConfigurations;
using DataLayer.EmailTemplatesHTML;
using DataLayer.Utils;
using DataLayer.Utils.TokenClaims;
using GarsaLia.Configurations;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DataLayer.Repository.AuthRepo
{
    /// <summary>
    /// Accounts of every kind: the user and the admin services pass through to the same methods.
    /// One-time codes live on the user row with their expiry.
    /// </summary>
    public class AuthRepository : IAuthRepository
    {
        /// <summary>
        /// One context serves every method; SendOtp saves through it too, so any change still
        /// pending on it is written at that point.
        /// </summary>
        private readonly PrmsDbContext _context;
        private readonly IEmailServices _emailServices;
        private readonly IJwtToken _jwtToken;
        private readonly ILogger<AuthRepository> _logger;

        public AuthRepository(PrmsDbContext context, IEmailServices emailServices, IJwtToken jwtToken, ILogger<AuthRepository> logger)
        {
            _context = context;
            _emailServices = emailServices;
            _jwtToken = jwtToken;
            _logger = logger;
        }

        public async Task<ResponseType> RegisterUser(User user)
        {
            try
            {
                // An existing email stops registration before the password is touched or any row
                // is added.
                if (await _context.Users.AnyAsync(x => x.Email == user.Email))
                {
                    return Paging.Result(409, "Email is already in use.");
                }
                user.Password = PasswordConfigurations.Encrypt(user.Password);
                // Whatever role came in on the user is overwritten, so sign-up always creates an
                // organization account.
                user.UserRoleId = SystemRoleIds.Organization;
                user.CreatedAt = DateTime.UtcNow;
                _context.Users.Add(user);
                // The row is saved before the email goes out, so a send failure reaches the catch
                // as a 500 with the account already stored; ResendEmail can send the message
                // again.
                await _context.SaveChangesAsync();
                await SendVerification(user);
                return Paging.Result(200, "Registered successfully. Please verify your account from your email.", new { user.Id, user.Email });
            }
            catch (Exception ex)
            {
                return Paging.Result(500, ex.Message);
            }
        }

        /// <summary>
        /// roles lists the role names this entry point accepts, and with none given every login
        /// gets 401. Unknown email, wrong role or wrong password all give the same 401 and are
        /// checked first. Verification and status are looked at only after that, so the 403 answers
        /// reach only someone who knows the password.
        /// </summary>
        public async Task<ResponseType> Login(string email, string password, int? otp, params string[] roles)
        {
            var user = await _context.Users.Include(x => x.userRole).FirstOrDefaultAsync(x => x.Email == email);
            if (user == null || !roles.Contains(user.userRole.Name) || PasswordConfigurations.Decrypt(user.Password) != password)
            {
                return Paging.Result(401, "Invalid email or password.");
            }
            if (!user.IsVerified)
            {
                return Paging.Result(403, "Please verify your account first.");
            }
            if (user.Status == UserStatuses.Blocked || user.Status == UserStatuses.DeActive)
            {
                return Paging.Result(403, "Your account is not active.");
            }
            // Two-factor login takes two calls: the first, without otp, sends a code and returns
            // 200 with twoFactor = true and no token; the client then calls again with the code.
            if (user.TwoFactorEmail || user.TwoFactorPhone)
            {
                if (otp == null)
                {
                    // With both email and phone two-factor on, the code goes by email.
                    string type = user.TwoFactorEmail ? "email" : "phone";
                    await SendOtp(user, type);
                    return Paging.Result(200, $"Two-factor code sent to your {type}.", new { twoFactor = true });
                }
                if (!OtpMatches(user, otp.Value))
                {
                    return Paging.Result(401, "Invalid or expired code.");
                }
                // Clearing the code makes it single-use, and the token below is issued only after
                // this save.
                user.Otp = null;
                await _context.SaveChangesAsync();
            }
            return Paging.Result(200, "Login successfull.", new
            {
                token = _jwtToken.GenerateToken(user.Id, user.userRole.Name),
                role = user.userRole.Name,
                isNewProfile = user.IsNewProfile
            });
        }

        /// <summary>
        /// Only unverified accounts get a new email: 404 for an unknown address, 409 once verified.
        /// </summary>
        public async Task<ResponseType> ResendEmail(string email)
        {
            var user = await _context.Users.FirstOrDefaultAsync(x => x.Email == email);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            if (user.IsVerified)
            {
                return Paging.Result(409, "Account is already verified.");
            }
            await SendVerification(user);
            return Paging.Result(200, "Verification email sent.");
        }

        public async Task<ResponseType> Me(Guid userId)
        {
            // Projected in the query, so only these columns are read. SystemRole is the fixed role
            // from userRole, while Role and Permissions come from the optional assigned role and
            // are null and an empty list when there is none.
            var user = await _context.Users
                .Where(x => x.Id == userId)
                .Select(x => new
                {
                    x.Id,
                    x.ParentId,
                    x.FirstName,
                    x.LastName,
                    x.FirmName,
                    x.Email,
                    x.Phone,
                    x.Country,
                    x.Status,
                    x.IsVerified,
                    x.IsNewProfile,
                    x.TwoFactorEmail,
                    x.TwoFactorPhone,
                    x.CreatedAt,
                    SystemRole = x.userRole.Name,
                    Role = x.Role == null ? null : x.Role.Name,
                    Permissions = x.Role == null ? new List<string>() : x.Role.Permissions.Select(p => p.AppService.Name).ToList()
                })
                .FirstOrDefaultAsync();
            return user == null ? Paging.Result(404, "User not found.") : Paging.Result(200, "User fetched successfully.", user);
        }

        /// <summary>
        /// Always emails the code, whatever two-factor settings the user has; the code replaces any
        /// earlier one from login or two-factor setup.
        /// </summary>
        public async Task<ResponseType> ResetPassword(string email)
        {
            var user = await _context.Users.FirstOrDefaultAsync(x => x.Email == email);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            await SendOtp(user, "email");
            return Paging.Result(200, "OTP sent to your email.");
        }

        public async Task<ResponseType> VerifyResetPasswordOtp(ResetPasswordDto resetPasswordDto)
        {
            var user = await _context.Users.FirstOrDefaultAsync(x => x.Email == resetPasswordDto.Email);
            // Unknown email and wrong or expired code both give the same 400.
            if (user == null || !OtpMatches(user, resetPasswordDto.Otp))
            {
                return Paging.Result(400, "Invalid or expired OTP.");
            }
            user.Password = PasswordConfigurations.Encrypt(resetPasswordDto.NewPassword);
            user.Otp = null;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Password reset successfully.");
        }

        public async Task<ResponseType> VerifyAccount(Guid userId)
        {
            // Setting the flag again on a verified account changes nothing and still returns 200.
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            user.IsVerified = true;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Account verified successfully.");
        }

        public async Task<ResponseType> UpdateProfile(UpdateUserDto updateUserDto, Guid userId)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            // All five fields are overwritten as given, including with null or empty values; the
            // result is Me's fresh read of the row.
            user.FirstName = updateUserDto.FirstName;
            user.LastName = updateUserDto.LastName;
            user.FirmName = updateUserDto.FirmName;
            user.Phone = updateUserDto.Phone;
            user.Country = updateUserDto.Country;
            await _context.SaveChangesAsync();
            return await Me(userId);
        }

        public async Task<ResponseType> ChangePassword(ChangePasswordDto changePasswordDto, Guid userId)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            if (PasswordConfigurations.Decrypt(user.Password) != changePasswordDto.OldPassword)
            {
                return Paging.Result(403, "Old password is invalid.");
            }
            user.Password = PasswordConfigurations.Encrypt(changePasswordDto.NewPassword);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Password changed successfully.");
        }

        /// <summary>
        /// Read-only counterpart of the overload below, returning the fields a first-time profile
        /// form needs.
        /// </summary>
        public async Task<ResponseType> SetNewProfile(Guid userId)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            return Paging.Result(200, "Profile fetched successfully.", new { user.FirstName, user.LastName, user.Email, user.Phone, user.IsNewProfile });
        }

        public async Task<ResponseType> SetNewProfile(SetNewProfileDto setNewProfileDto, Guid userId)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            // The first-time form works once: after IsNewProfile goes false, every later call gets
            // 409.
            if (!user.IsNewProfile)
            {
                return Paging.Result(409, "Profile is already set.");
            }
            user.FirstName = setNewProfileDto.FirstName;
            user.LastName = setNewProfileDto.LastName;
            user.Phone = setNewProfileDto.Phone;
            user.Password = PasswordConfigurations.Encrypt(setNewProfileDto.Password);
            user.IsNewProfile = false;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Profile set successfully.");
        }

        public async Task<ResponseType> GenerateTwoFactorOtp(Guid userId, string type)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null)
            {
                return Paging.Result(404, "User not found.");
            }
            // Only the exact lowercase words email and phone pass. The user lookup runs first, so
            // an unknown user gets 404 even with a bad type.
            if (type != "email" && type != "phone")
            {
                return Paging.Result(400, "Type must be email or phone.");
            }
            await SendOtp(user, type);
            return Paging.Result(200, $"OTP sent to your {type}.");
        }

        /// <summary>
        /// With the right code, turns two-factor of that type on (enable) or off.
        /// </summary>
        public async Task<ResponseType> VerifyTwoFactorOtp(Guid userId, int otp, string type, bool enable = true)
        {
            var user = await _context.Users.FindAsync(userId);
            if (user == null || !OtpMatches(user, otp))
            {
                return Paging.Result(400, "Invalid or expired OTP.");
            }
            // Any type other than phone, including a misspelt one, switches the email setting.
            if (type == "phone")
            {
                user.TwoFactorPhone = enable;
            }
            else
            {
                user.TwoFactorEmail = enable;
            }
            user.Otp = null;
            await _context.SaveChangesAsync();
            return Paging.Result(200, enable ? "Two-factor authentication enabled." : "Two-factor authentication disabled.");
        }

        /// <summary>
        /// Null when no user has the id.
        /// </summary>
        public async Task<User> GetUserAsync(Guid userId)
        {
            return await _context.Users.FindAsync(userId);
        }

        private async Task SendVerification(User user)
        {
            // The token carries the user's id and the fixed role string organization.
            string token = _jwtToken.GenerateToken(user.Id, "organization");
            await _emailServices.SendEmailAsync(user.Email, "Verify your account", AccountTemplates.Verification(user.FirstName, token));
        }

        /// <summary>
        /// No SMS provider is named anywhere, so a phone code goes to the application log.
        /// </summary>
        private async Task SendOtp(User user, string type)
        {
            // Random.Shared.Next excludes its upper bound, so codes run from 100000 to 999999 and
            // always have six digits.
            user.Otp = Random.Shared.Next(100000, 1000000);
            // The code stays valid for ten minutes, and a new one overwrites both fields, so only
            // the latest code works.
            user.OtpExpiry = DateTime.UtcNow.AddMinutes(10);
            // Saved before sending, so the code can be checked even if delivery then fails.
            await _context.SaveChangesAsync();
            if (type == "phone")
            {
                _logger.LogInformation("OTP for phone {Phone}: {Otp}", user.Phone, user.Otp);
                return;
            }
            await _emailServices.SendEmailAsync(user.Email, "Your one-time code", AccountTemplates.Otp(user.Otp.Value));
        }

        private static bool OtpMatches(User user, int otp)
        {
            // A cleared code (null) never equals an int, so a used code always fails; the expiry
            // must also still lie in the future.
            return user.Otp == otp && user.OtpExpiry > DateTime.UtcNow;
        }
    }
}
