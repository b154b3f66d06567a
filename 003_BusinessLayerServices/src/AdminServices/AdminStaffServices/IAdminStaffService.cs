/*
 * Staff operations for admins: create, delete, update and filtered paged listing, each answered
 * with a ResponseType.
 */
using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminStaffServices
{
    public interface IAdminStaffService
    {
        Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId);
        /// <summary>
        /// The caller's password and id come with the delete so that it can be refused.
        /// </summary>
        Task<ResponseType> DeleteStaff(Guid staffId, string password, Guid userId);
        Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto);
        Task<ResponseType> ViewAllStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone);
    }
}
