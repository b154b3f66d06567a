/*
 * Admin subscriber operations: filtered paged listing, password-guarded delete, adding, and
 * updates to status, package and profile.
 */
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.Utils;
using GarsaLia.Configurations;

namespace BusinessLayer.Services.AdminServices.AdminSubscriberServices
{
    public interface IAdminSubscriberService
    {
        Task<ResponseType> GetAllSubscribers(Guid userId, int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status);
        /// <summary>
        /// userId is the acting admin whose password is checked, separate from subscriberId.
        /// </summary>
        Task<ResponseType> DeleteSubscriber(Guid subscriberId, string password, Guid userId);
        Task<ResponseType> AddSubscriber(AddSubscriberDto addSubscriberDto);
        Task<ResponseType> UpdateSubscriberStatus(UserStatuses userStatus, Guid userId);
        Task<ResponseType> UpdateSubscriberPackage(string type, int days, Guid userId);
        Task<ResponseType> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId);
    }
}
