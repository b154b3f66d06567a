/*
 * Admin management of subscribers, passed to the subscriber repository. Only deletion does work of
 * its own: it loads the caller through the auth repository and checks their password before the
 * repository is asked. Listing, adding and updates pass their arguments on unchanged and return
 * the repository's ResponseType as is.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.Repository.AdminRepo.SubscriberRepo;
using DataLayer.Repository.AuthRepo;
using DataLayer.Utils;
using GarsaLia.Configurations;

namespace BusinessLayer.Services.AdminServices.AdminSubscriberServices
{
    public class AdminSubscriberService : IAdminSubscriberService
    {
        private readonly ISubscriberRepository _subscriberRepository;
        private readonly IAuthRepository _authRepository;

        public AdminSubscriberService(ISubscriberRepository subscriberRepository, IAuthRepository authRepository)
        {
            _subscriberRepository = subscriberRepository;
            _authRepository = authRepository;
        }

        /// <summary>
        /// userId is accepted but is not passed on. Paging and the name, phone, email and status
        /// filters go to the repository in the order it takes them.
        /// </summary>
        public async Task<ResponseType> GetAllSubscribers(Guid userId, int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status)
        {
            return await _subscriberRepository.GetAllSubscribers(pageNo, pageSize, firstName, lastName, phone, email, status);
        }

        public async Task<ResponseType> DeleteSubscriber(Guid subscriberId, string password, Guid userId)
        {
            // The caller (userId), not the subscriber, is loaded. When Refuse returns its 403, ??
            // stops there and nothing is deleted. Only a matching password, which gives null, lets
            // DeleteSubscriber run. Refuse reads user.Password, so a null user would throw before
            // any delete.
            return PasswordCheck.Refuse(await _authRepository.GetUserAsync(userId), password)
                ?? await _subscriberRepository.DeleteSubscriber(subscriberId);
        }

        public async Task<ResponseType> AddSubscriber(AddSubscriberDto addSubscriberDto)
        {
            return await _subscriberRepository.AddSubscriber(addSubscriberDto);
        }

        public async Task<ResponseType> UpdateSubscriberStatus(UserStatuses userStatus, Guid userId)
        {
            return await _subscriberRepository.UpdateSubscriberStatus(userStatus, userId);
        }

        /// <summary>
        /// The type string and day count go to the repository unchecked, so a zero or negative day
        /// count reaches it as given.
        /// </summary>
        public async Task<ResponseType> UpdateSubscriberPackage(string type, int days, Guid userId)
        {
            return await _subscriberRepository.UpdateSubscriberPackage(type, days, userId);
        }

        public async Task<ResponseType> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId)
        {
            return await _subscriberRepository.UpdateSubscriberProfile(updateSubscriberDto, userId);
        }
    }
}
