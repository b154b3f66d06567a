/*
 * Builds the HTML bodies for the account mails as interpolated strings. Each method takes the
 * values to show and returns one complete document ready to pass to IEmailServices.SendEmailAsync.
 */
using System.Net;

namespace DataLayer.EmailTemplatesHTML
{
    /// <summary>
    /// Plain bodies for the account mails: verification, invitation, one-time codes.
    /// </summary>
    public static class AccountTemplates
    {
        public static string Verification(string name, string token)
        {
            // WebUtility.HtmlEncode makes characters such as < or & in the name show as text
            // instead of being read as markup.
            return $"<html><body><p>Hello {WebUtility.HtmlEncode(name)},</p><p>Verify your account with this token:</p><p>{token}</p></body></html>";
        }

        public static string Invitation(string name, string email, string password)
        {
            return $"<html><body><p>Hello {WebUtility.HtmlEncode(name)},</p><p>An account has been made for you. Log in as {WebUtility.HtmlEncode(email)} with the password: {WebUtility.HtmlEncode(password)}</p></body></html>";
        }

        public static string Otp(int otp)
        {
            // The code is an int, so it prints in plain digits with no padding; 4821 appears as
            // 4821.
            return $"<html><body><p>Your one-time code is: {otp}</p><p>It is valid for 10 minutes.</p></body></html>";
        }
    }
}
