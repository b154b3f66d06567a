/*
 * Keeps marketing library entries in the database, each holding a name and the storage key of an
 * uploaded file, scoped to the account that Ownership.OwnerId resolves from the caller. View turns
 * an entry into a response object whose FilePath is a link from the object storage service.
 * Upload, single fetch and the paged list return View output, while the unpaged list returns no
 * links.
 */
using DataLayer.Dtos.MarketingLibraryDto;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;

namespace DataLayer.Repository.MarketingLibraryRepo
{
    public class MarketingLibraryRepository : IMarketingLibraryRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IObjectStorageService _objectStorageService;

        public MarketingLibraryRepository(PrmsDbContext context, IObjectStorageService objectStorageService)
        {
            _context = context;
            _objectStorageService = objectStorageService;
        }

        public async Task<ResponseType> UploadMarketingLibraryTemplate(CreateMarketingLibraryDto createMarketingLibraryDto, string filePath, string fileName, Guid userId)
        {
            // Only the record is written here: filePath is a storage key the caller already holds,
            // and UserId is the owner id, so the entry is shared across the account.
            var marketingLibrary = new MarketingLibrary
            {
                Name = createMarketingLibraryDto.Name,
                FileName = fileName,
                FilePath = filePath,
                UserId = await Ownership.OwnerId(_context, userId)
            };
            _context.MarketingLibraries.Add(marketingLibrary);
            await _context.SaveChangesAsync();
            // View runs after saving, so the returned Id is the saved row's.
            return Paging.Result(200, "Template uploaded successfully.", await View(marketingLibrary));
        }

        public async Task<ResponseType> DeleteMarketingLibraryById(Guid marketingLibraryId, Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // The owner is part of the filter, so an id from another account gives 404 instead of
            // deleting anything.
            var marketingLibrary = await _context.MarketingLibraries.FirstOrDefaultAsync(x => x.Id == marketingLibraryId && x.UserId == ownerId);
            if (marketingLibrary == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            _context.MarketingLibraries.Remove(marketingLibrary);
            await _context.SaveChangesAsync();
            // Only the row is removed; the file stays in storage, and its key is returned.
            return Paging.Result(200, "Deleted successfully.", new { marketingLibrary.FilePath });
        }

        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.MarketingLibraries.Where(x => x.UserId == ownerId);
            if (!string.IsNullOrEmpty(templateName))
            {
                query = query.Where(x => x.Name.ToLower().Contains(templateName.ToLower()));
            }
            if (date.HasValue)
            {
                query = query.Where(x => x.CreatedAt.Date == date.Value.Date);
            }
            // View is the per-row mapper, so each entry on the page costs one storage call.
            return await Paging.PageAsync(query.OrderByDescending(x => x.CreatedAt), pageNo, pageSize, "marketingLibraries", "Marketing library retrieved successfully.", View);
        }

        /// <summary>
        /// Sorted by name and projected in the query, with no link calls.
        /// </summary>
        public async Task<ResponseType> GetAllMarketingLibrary(Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var list = await _context.MarketingLibraries
                .Where(x => x.UserId == ownerId)
                .OrderBy(x => x.Name)
                .Select(x => new { x.Id, x.Name, x.FileName, x.CreatedAt })
                .ToListAsync();
            return Paging.Result(200, "Marketing library retrieved successfully.", list);
        }

        public async Task<ResponseType> GetMarketingLibraryById(Guid marketingLibraryId)
        {
            // FindAsync looks up by primary key alone, with no owner filter.
            var marketingLibrary = await _context.MarketingLibraries.FindAsync(marketingLibraryId);
            return marketingLibrary == null ? Paging.Result(404, "Data not found.") : Paging.Result(200, "Marketing library fetched successfully.", await View(marketingLibrary));
        }

        /// <summary>
        /// Unlike FinalizedDocumentsRepository.Link, this passes the key to GetObject without
        /// checking that it is stored.
        /// </summary>
        private async Task<object> View(MarketingLibrary marketingLibrary)
        {
            return new
            {
                marketingLibrary.Id,
                marketingLibrary.Name,
                marketingLibrary.FileName,
                FilePath = await _objectStorageService.GetObject(marketingLibrary.FilePath, 30),
                marketingLibrary.CreatedAt
            };
        }
    }
}
