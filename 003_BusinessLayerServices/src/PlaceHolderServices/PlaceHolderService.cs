/*
 * Placeholder management over the placeholder repository. Create, update, single lookup and paged
 * listing pass their arguments on unchanged. A delete first loads the acting user through the
 * police-template repository and checks their password with PasswordCheck, and only reaches the
 * placeholder repository when the check passes.
 */
using BusinessLayer.Services.AuthServices;
using DataLayer.Dtos.PlaceHolderDto;
using DataLayer.Repository.PlaceHolderRepo;
using DataLayer.Repository.PoliceTemplateRepo;
using DataLayer.Utils;

namespace BusinessLayer.Services.PlaceHolderServices
{
    public class PlaceHolderService : IPlaceHolderService
    {
        /// <summary>
        /// Owns placeholder records, the target of every operation here.
        /// </summary>
        private readonly IPlaceHolderRepository _placeHolderRepository;
        /// <summary>
        /// Used only to load the caller for the delete's password check.
        /// </summary>
        private readonly IPoliceTemplateRepository _policeTemplateRepository;

        public PlaceHolderService(IPlaceHolderRepository placeHolderRepository, IPoliceTemplateRepository policeTemplateRepository)
        {
            _placeHolderRepository = placeHolderRepository;
            _policeTemplateRepository = policeTemplateRepository;
        }

        public async Task<ResponseType> CreatePlaceHolder(CreatePlaceHolderDto createPlaceHolderDto, Guid userId)
        {
            return await _placeHolderRepository.CreatePlaceHolder(createPlaceHolderDto, userId);
        }

        public async Task<ResponseType> DeletePlaceHolderById(Guid placeholderId, string password, Guid userId)
        {
            // The user is loaded and the password compared first. A mismatch returns Refuse's 403
            // and ?? skips the delete; a match returns null and the delete runs with the same
            // userId.
            return PasswordCheck.Refuse(await _policeTemplateRepository.GetUserAsync(userId), password)
                ?? await _placeHolderRepository.DeletePlaceHolderById(placeholderId, userId);
        }

        /// <summary>
        /// Takes no user id; the DTO alone says which placeholder to update.
        /// </summary>
        public async Task<ResponseType> UpdatePlaceHolderById(UpdatePlaceHolderDto updatePlaceHolderDto)
        {
            return await _placeHolderRepository.UpdatePlaceHolderById(updatePlaceHolderDto);
        }

        /// <summary>
        /// Note the order: userId comes before placeholderId, and the repository takes them in that
        /// order.
        /// </summary>
        public async Task<ResponseType> GetPlaceHolder(Guid userId, Guid placeholderId)
        {
            return await _placeHolderRepository.GetPlaceHolder(userId, placeholderId);
        }

        public async Task<ResponseType> GetAllPlaceHolders(Guid userId, int pageNo, int pageSize, string? placeholderName)
        {
            return await _placeHolderRepository.GetAllPlaceHolders(userId, pageNo, pageSize, placeholderName);
        }
    }
}
