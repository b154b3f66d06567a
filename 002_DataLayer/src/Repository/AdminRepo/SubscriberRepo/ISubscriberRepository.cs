/*
 * Admin operations on subscriber accounts: a paged search by name, phone, email and status, plus
 * add, delete, status change, package grant and profile edit. Each returns a ResponseType, and
 * each names the subscriber by userId or subscriberId.
 */
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.Utils;
using GarsaLia.Configurations;

namespace DataLayer.Repository.AdminRepo.SubscriberRepo
{
    public interface ISubscriberRepository
    {
        Task<ResponseType> GetAllSubscribers(int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status);
        Task<ResponseType> DeleteSubscriber(Guid subscriberId);
        Task<ResponseType> AddSubscriber(AddSubscriberDto addSubscriberDto);
        Task<ResponseType> UpdateSubscriberStatus(UserStatuses userStatus, Guid userId);
        Task<ResponseType> UpdateSubscriberPackage(string type, int days, Guid userId);
        Task<ResponseType> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId);
    }
}
