using DataLayer.Utils;
using GarsaLia.Models;

namespace BusinessLayer.Services.AuthServices
{
    public static class PasswordCheck
    {
        /// <summary>
        /// The 403 a delete answers when the caller's password does not match, as StaffService and
        /// RoleService answer it; null when it matches.
        /// </summary>
        public static ResponseType? Refuse(User user, string? password)
        {
            if (password != PasswordConfigurations.Decrypt(user.Password))
            {
                return new ResponseType
                {
                    StatusCode = 403,
                    Title = "Provided password is invalid",
                };
            }
            return null;
        }
    }
}
