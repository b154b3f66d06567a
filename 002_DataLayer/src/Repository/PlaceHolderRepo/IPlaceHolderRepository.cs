/*
 * Contract implemented by PlaceHolderRepository for creating, renaming, deleting, fetching and
 * paging placeholder names, each answered with the ResponseType envelope; update takes no user id,
 * while the other members are given one.
 */
using DataLayer.Dtos.PlaceHolderDto;
using DataLayer.Utils;

namespace DataLayer.Repository.PlaceHolderRepo
{
    public interface IPlaceHolderRepository
    {
        Task<ResponseType> CreatePlaceHolder(CreatePlaceHolderDto createPlaceHolderDto, Guid userId);
        Task<ResponseType> DeletePlaceHolderById(Guid placeholderId, Guid userId);
        Task<ResponseType> UpdatePlaceHolderById(UpdatePlaceHolderDto updatePlaceHolderDto);
        Task<ResponseType> GetPlaceHolder(Guid userId, Guid placeholderId);
        Task<ResponseType> GetAllPlaceHolders(Guid userId, int pageNo, int pageSize, string? placeholderName);
    }
}
