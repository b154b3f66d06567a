/*
 * Declares admin package listing and a bulk package update that takes a list of changes.
 */
using DataLayer.Dtos.AdminDtos.MembershipDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminMembershipServices
{
    public interface IAdminMembeshipService
    {
        Task<ResponseType> ViewAllPackages();
        Task<ResponseType> Updatepackage(List<UpdatePackageMemeberShipDto> updatePackageMemeberShipDto);
    }
}
