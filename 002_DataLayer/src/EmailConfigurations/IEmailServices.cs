/*
 * Contract for sending one HTML mail, reporting success as a bool.
 */
namespace DataLayer.EmailConfigurations
{
    public interface IEmailServices
    {
        Task<bool> SendEmailAsync(string to, string subject, string html);
    }
}
