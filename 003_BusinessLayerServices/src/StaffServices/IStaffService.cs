/*
 * Declares staff management for a user: adding, a paged list filtered by name, email or phone,
 * updating, and deleting, which takes a password.
 */
using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.StaffServices
{
    public interface IStaffService
    {
        Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId);
        Task<ResponseType> ViewStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone);
        Task<ResponseType> DeleteStaff(Guid staffId, string password, Guid userId);
        Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto);
    }
}
