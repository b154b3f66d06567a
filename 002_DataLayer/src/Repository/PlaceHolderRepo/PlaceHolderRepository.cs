/*
 * Stores placeholder names per owner account, resolving the owner from the caller through
 * Ownership.OwnerId before each create, delete, fetch or list. Create refuses, with 409, a name
 * the owner already has. Delete, fetch and list only see rows with that owner, while update finds
 * the row by id alone. Every answer goes through Paging.Result or Paging.PageAsync, with 404 when
 * the row is missing.
 */
using DataLayer.Dtos.PlaceHolderDto;
using DataLayer.Utils;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.PlaceHolderRepo
{
    /// <summary>
    /// A placeholder belongs to the account (ParentId ?? Id), as PoliceTemplateRepository reads it.
    /// </summary>
    public class PlaceHolderRepository : IPlaceHolderRepository
    {
        private readonly PrmsDbContext _context;

        public PlaceHolderRepository(PrmsDbContext context)
        {
            _context = context;
        }

        public async Task<ResponseType> CreatePlaceHolder(CreatePlaceHolderDto createPlaceHolderDto, Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Duplicates are checked only within the same owner, so other accounts may use the
            // same name.
            if (await _context.PlaceHolders.AnyAsync(x => x.UserId == ownerId && x.Name == createPlaceHolderDto.Name))
            {
                return Paging.Result(409, "Placeholder already exists.");
            }
            var placeHolder = new PlaceHolder { Name = createPlaceHolderDto.Name, UserId = ownerId };
            _context.PlaceHolders.Add(placeHolder);
            await _context.SaveChangesAsync();
            // Id is read after SaveChangesAsync, so it is the saved row's id.
            return Paging.Result(200, "Placeholder created successfully.", new { placeHolder.Id, placeHolder.Name });
        }

        public async Task<ResponseType> DeletePlaceHolderById(Guid placeholderId, Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Matching on owner as well as id makes another account's placeholder look missing.
            var placeHolder = await _context.PlaceHolders.FirstOrDefaultAsync(x => x.Id == placeholderId && x.UserId == ownerId);
            if (placeHolder == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            _context.PlaceHolders.Remove(placeHolder);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Deleted successfully.");
        }

        public async Task<ResponseType> UpdatePlaceHolderById(UpdatePlaceHolderDto updatePlaceHolderDto)
        {
            // FindAsync uses the primary key only, and the new name is stored without the
            // duplicate check that create makes.
            var placeHolder = await _context.PlaceHolders.FindAsync(updatePlaceHolderDto.Id);
            if (placeHolder == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            placeHolder.Name = updatePlaceHolderDto.Name;
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Placeholder updated successfully.", new { placeHolder.Id, placeHolder.Name });
        }

        public async Task<ResponseType> GetPlaceHolder(Guid userId, Guid placeholderId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Projected in the query, so only id, name and creation time are read.
            var placeHolder = await _context.PlaceHolders
                .Where(x => x.Id == placeholderId && x.UserId == ownerId)
                .Select(x => new { x.Id, x.Name, x.CreatedAt })
                .FirstOrDefaultAsync();
            return placeHolder == null ? Paging.Result(404, "Data not found.") : Paging.Result(200, "Placeholder fetched successfully.", placeHolder);
        }

        public async Task<ResponseType> GetAllPlaceHolders(Guid userId, int pageNo, int pageSize, string? placeholderName)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.PlaceHolders.Where(x => x.UserId == ownerId);
            if (!string.IsNullOrEmpty(placeholderName))
            {
                query = query.Where(x => x.Name.ToLower().Contains(placeholderName.ToLower()));
            }
            // Sorted by name ascending, unlike the newest-first lists elsewhere; the name filter
            // is case-insensitive because both sides are lowered.
            return await Paging.PageAsync(query.OrderBy(x => x.Name).Select(x => new { x.Id, x.Name, x.CreatedAt }), pageNo, pageSize, "placeHolders", "Placeholders fetched successfully.");
        }
    }
}
