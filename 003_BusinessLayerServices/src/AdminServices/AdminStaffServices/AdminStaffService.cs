/*
 * Gives admins the staff operations of StaffService, changing only how a new account is added. The
 * constructor hands one repository to the base class and also keeps it here, so both create
 * through the same store. ViewAllStaff passes its filters straight to the inherited ViewStaff.
 * DeleteStaff and UpdateStaff of IAdminStaffService are met by members inherited from
 * StaffService.
 */
using DataLayer.Dtos.StaffDto;
using DataLayer.Utils;

namespace BusinessLayer.Services.AdminServices.AdminStaffServices
{
    /// <summary>
    /// StaffService's work for admins; only the system role of the new account differs.
    /// </summary>
    public class AdminStaffService : BusinessLayer.Services.StaffServices.StaffService, IAdminStaffService
    {
        private readonly DataLayer.Repository.StaffRepo.IStaffRepository _staffRepository;

        public AdminStaffService(DataLayer.Repository.StaffRepo.IStaffRepository staffRepository) : base(staffRepository)
        {
            _staffRepository = staffRepository;
        }

        /// <summary>
        /// Explicit implementation, so only a call made through IAdminStaffService reaches this
        /// body and passes "adminstaff" as the new account's role. A call on the class type binds
        /// to StaffService's member instead.
        /// </summary>
        async Task<ResponseType> IAdminStaffService.AddStaff(AddStaffDto addStaffDto, Guid userId)
        {
            return await _staffRepository.AddStaff(addStaffDto, userId, "adminstaff");
        }

        public async Task<ResponseType> ViewAllStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone)
        {
            return await ViewStaff(pageNo, pageSize, userId, name, email, phone);
        }
    }
}
