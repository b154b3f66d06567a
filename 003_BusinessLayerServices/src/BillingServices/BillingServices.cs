using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.AdminDtos.AdminStripeDto;
using DataLayer.Dtos.AdminDtos.MembershipDto;
using DataLayer.Dtos.AdminDtos.SubscriberDto;
using DataLayer.Dtos.BillingDtos;
using DataLayer.Repository.AdminRepo.SubscriberRepo;
using DataLayer.Repository.AuthRepo;
using DataLayer.Repository.BillingRepo;
using DataLayer.Utils;
using GarsaLia.Configurations;

namespace BusinessLayer.Services.BillingServices
{
    public interface IBillingService
    {
        Task<ResponseType> ViewAllPackages(Guid userId);
        Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token);
        Task<ResponseType> BillingHistory(int pageNo, int pageSize);
        Task<ResponseType> ActiveBilling();
    }

    public class BillingService : IBillingService
    {
        private readonly IBillingRepository _billingRepository;

        public BillingService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPackages(Guid userId)
        {
            return await _billingRepository.ViewAllPackages(userId);
        }

        public async Task<ResponseType> ChoosePlan(SubscribePlanDto subscribePlanDto, Guid userId, CancellationToken token)
        {
            return await _billingRepository.ChoosePlan(subscribePlanDto, userId, token);
        }

        public async Task<ResponseType> BillingHistory(int pageNo, int pageSize)
        {
            return await _billingRepository.BillingHistory(pageNo, pageSize);
        }

        public async Task<ResponseType> ActiveBilling()
        {
            return await _billingRepository.ActiveBilling();
        }
    }
}

namespace BusinessLayer.Services.AdminServices.AdminMembershipServices
{
    public interface IAdminMembeshipService
    {
        Task<ResponseType> ViewAllPackages();
        Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDto);
    }

    public class AdminMembeshipService : IAdminMembeshipService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminMembeshipService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPackages()
        {
            return await _billingRepository.ViewAllPackages(null);
        }

        public async Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDto)
        {
            return await _billingRepository.Updatepackage(updatePackageMemeberShipDto);
        }
    }
}

namespace BusinessLayer.Services.AdminServices.AdminPaymentsServices
{
    public interface IAdminPaymentsService
    {
        Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate);
    }

    public class AdminPaymentsService : IAdminPaymentsService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminPaymentsService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPayments(int pageNo, int pageSize, string? name, string? email, string? package, DateTime? startDate, DateTime? endDate)
        {
            return await _billingRepository.ViewAllPayments(pageNo, pageSize, name, email, package, startDate, endDate);
        }
    }
}

namespace BusinessLayer.Services.AdminServices.AdminStripeServices
{
    public interface IAdminStripeService
    {
        Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto);
        Task<ResponseType> GetSettings();
    }

    public class AdminStripeService : IAdminStripeService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminStripeService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> CreateOrUpdateSettings(StripeSettingsDto stripeSettingsDto)
        {
            return await _billingRepository.CreateOrUpdateSettings(stripeSettingsDto);
        }

        public async Task<ResponseType> GetSettings()
        {
            return await _billingRepository.GetSettings();
        }
    }
}

namespace BusinessLayer.Services.AdminServices.AdminSubscriberServices
{
    public interface IAdminSubscriberService
    {
        Task<ResponseType> GetAllSubscribers(Guid userId, int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status);
        Task<ResponseType> DeleteSubscriber(Guid subscriberId, string password, Guid userId);
        Task<ResponseType> AddSubscriber(AddSubscriberDto addSubscriberDto);
        Task<ResponseType> UpdateSubscriberStatus(UserStatuses userStatus, Guid userId);
        Task<ResponseType> UpdateSubscriberPackage(string type, int days, Guid userId);
        Task<ResponseType> UpdateSubscriberProfile(UpdateSubscriberDto updateSubscriberDto, Guid userId);
    }

    public class AdminSubscriberService : IAdminSubscriberService
    {
        private readonly ISubscriberRepository _subscriberRepository;
        private readonly IAuthRepository _authRepository;

        public AdminSubscriberService(ISubscriberRepository subscriberRepository, IAuthRepository authRepository)
        {
            _subscriberRepository = subscriberRepository;
            _authRepository = authRepository;
        }

        public async Task<ResponseType> GetAllSubscribers(Guid userId, int pageNo, int pageSize, string? firstName, string? lastName, string? phone, string? email, UserStatuses? status)
        {
            return await _subscriberRepository.GetAllSubscribers(pageNo, pageSize, firstName, lastName, phone, email, status);
        }

        public async Task<ResponseType> DeleteSubscriber(Guid subscriberId, string password, Guid userId)
        {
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
