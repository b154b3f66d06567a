using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;
using GarsaLia.Models;

namespace DataLayer.Repository.StaffRepo
{
    public interface IStaffRepository
    {
        /// <summary>
        /// systemRole is "staff" for a firm's staff and "adminstaff" for an admin's.
        /// </summary>
        Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId, string systemRole = "staff");
        Task<ResponseType> ViewStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone);
        Task<ResponseType> DeleteStaff(Guid staffId);
        Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto);
        Task<User> GetUserAsync(Guid userId);
        Task<ResponseType> ResendEmail(Guid userId);
    }
}
