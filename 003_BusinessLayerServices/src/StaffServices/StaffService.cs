/*
 * Passes staff operations to the injected staff repository; only DeleteStaff adds logic of its
 * own. It loads the acting user by userId and compares the supplied password with
 * PasswordConfigurations.Decrypt of the stored password. A mismatch returns a 403 ResponseType, so
 * the repository's DeleteStaff runs only after a match.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.StaffDto;
using DataLayer.Repository.StaffRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.StaffServices
{
    public class StaffService : IStaffService
    {
        private readonly IStaffRepository _staffRepository;

        public StaffService(IStaffRepository staffRepository)
        {
            _staffRepository = staffRepository;
        }

        public async Task<ResponseType> AddStaff(AddStaffDto addStaffDto, Guid userId)
        {
            return await _staffRepository.AddStaff(addStaffDto, userId);

        }

        public async Task<ResponseType> ViewStaff(int pageNo, int pageSize, Guid userId, string? name, string? email, string? phone)
        {
            return await _staffRepository.ViewStaff(pageNo, pageSize, userId, name, email, phone);

        }

        public async Task<ResponseType> DeleteStaff(Guid staffId, string password, Guid userId)
        {
            var user = await _staffRepository.GetUserAsync(userId);
            // Exact string equality is required, so any difference, including letter case, returns
            // the 403 response below and leaves the staff record untouched.
            if (password != PasswordConfigurations.Decrypt(user.Password))
            {

                var response = new ResponseType()
                {

                    StatusCode = 403,
                    Title = "Provided password is invalid",
                };


                return response;
            }
            return await _staffRepository.DeleteStaff(staffId);
        }

        public async Task<ResponseType> UpdateStaff(UpdateStaffDto updateStaffDto)
        {
            return await _staffRepository.UpdateStaff(updateStaffDto);
        }
    }
}
