/*
 * Reads and writes the admin Stripe settings through ResponseType results.
 */
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminStripeServices
{
    public interface IAdminStripeService
    {
        Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto);
        Task<ResponseType> GetSettings();
    }
}
