/*
 * Lets the admin side list membership packages and update them in bulk by forwarding both calls to
 * the billing repository.
 */
using DataLayer.Dtos.AdminDtos.MembershipDto;
using DataLayer.Repository.BillingRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminMembershipServices
{
    public class AdminMembeshipService : IAdminMembeshipService
    {
        private readonly IBillingRepository _billingRepository;

        public AdminMembeshipService(IBillingRepository billingRepository)
        {
            _billingRepository = billingRepository;
        }

        public async Task<ResponseType> ViewAllPackages()
        {
            // The repository's ViewAllPackages is called with null, since this admin view supplies
            // no value for that argument.
            return await _billingRepository.ViewAllPackages(null);
        }

        public async Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDto)
        {
            // The whole list goes to the repository in one call, with no checks in this layer.
            return await _billingRepository.Updatepackage(updatePackageMemeberShipDto);
        }
    }
}
