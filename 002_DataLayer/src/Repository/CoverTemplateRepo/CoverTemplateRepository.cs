/*
 * Stores cover templates for an owner account, lists and fetches them, and places the owner's
 * placeholders on them through Coordinate rows. Reads and deletes are limited to the owner that
 * Ownership.OwnerId gives for the caller; the case-details view and the coordinate update go by id
 * alone. Templates leave through View or ViewWithPlaceHolders, and both replace the stored file
 * path with what the object storage service's GetObject returns. ViewWithPlaceHolders also pairs
 * each placeholder with its position on this template and, when case data is given, with its
 * value.
 */
using AutoMapper;
using DataLayer.Dtos.CoverTemplateDto;
using DataLayer.Dtos.CoverTemplateDto.UpdateCoverTemplateDtos;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;

namespace DataLayer.Repository.CoverTemplateRepo
{
    /// <summary>
    /// Keeps to PoliceTemplateRepository's shapes and messages; a cover template's coordinates
    /// live in the same Coordinate rows, under CoverTemplateId.
    /// </summary>
    public class CoverTemplateRepository : ICoverTemplateRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IObjectStorageService _objectStorageService;
        private readonly IMapper _mapper;

        public CoverTemplateRepository(PrmsDbContext context, IObjectStorageService objectStorageService, IMapper mapper)
        {
            _context = context;
            _objectStorageService = objectStorageService;
            _mapper = mapper;
        }

        /// <summary>
        /// The caller has already stored the file; only its name and path are recorded here, under
        /// the owner id.
        /// </summary>
        public async Task<ResponseType> UploadCoverTemplate(CreateCoverTemplateDto createCoverTemplateDto, string filePath, string fileName, Guid userId)
        {
            var coverTemplate = new CoverTemplate
            {
                Name = createCoverTemplateDto.Name,
                FileName = fileName,
                FilePath = filePath,
                UserId = await Ownership.OwnerId(_context, userId)
            };
            _context.CoverTemplates.Add(coverTemplate);
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Template uploaded successfully.", await View(coverTemplate));
        }

        public async Task<ResponseType> DeleteCoverTemplateById(Guid coverTemplateId, Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Another owner's template gives the same 404 as a missing one.
            var coverTemplate = await _context.CoverTemplates.FirstOrDefaultAsync(x => x.Id == coverTemplateId && x.UserId == ownerId);
            if (coverTemplate == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            // The template's coordinates are removed in the same save as the template itself.
            _context.Coordinates.RemoveRange(_context.Coordinates.Where(x => x.CoverTemplateId == coverTemplateId));
            _context.CoverTemplates.Remove(coverTemplate);
            await _context.SaveChangesAsync();
            // Returns the stored path rather than a GetObject result.
            return Paging.Result(200, "Deleted successfully.", new { coverTemplate.FilePath });
        }

        public async Task<ResponseType> GetAllCoverTemplates(Guid userId, int pageNo, int pageSize, string? templateName, DateTime? date)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var query = _context.CoverTemplates.Where(x => x.UserId == ownerId);
            if (!string.IsNullOrEmpty(templateName))
            {
                // The name search is a case-insensitive substring match.
                query = query.Where(x => x.Name.ToLower().Contains(templateName.ToLower()));
            }
            if (date.HasValue)
            {
                // Matches on the calendar day, ignoring the time of creation.
                query = query.Where(x => x.CreatedAt.Date == date.Value.Date);
            }
            // Newest first; View is async, so each row's link is fetched as the row is shaped.
            return await Paging.PageAsync(query.OrderByDescending(x => x.CreatedAt), pageNo, pageSize, "coverTemplates", "Cover templates retrieved successfully.", View);
        }

        public async Task<ResponseType> GetCoverTemplateById(Guid coverTemplateId, Guid userId)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            var coverTemplate = await _context.CoverTemplates.FirstOrDefaultAsync(x => x.Id == coverTemplateId && x.UserId == ownerId);
            if (coverTemplate == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            // No case data is passed here, so every placeholder's Value is null.
            return Paging.Result(200, "Cover template fetched successfully.", await ViewWithPlaceHolders(coverTemplate, null));
        }

        public async Task<ResponseType> UpdateCoverTemplate(UpdateCoverTemplateDto updateCoverTemplateDto)
        {
            // An empty list is refused with 403 before anything changes.
            if (updateCoverTemplateDto.updateCoordinatesDtos.Count == 0)
            {
                return Paging.Result(403, "No coordinates found! please provide proper coordinates.");
            }
            foreach (var dto in updateCoverTemplateDto.updateCoordinatesDtos)
            {
                // A coordinate is looked up by id alone. A hit is updated in place by AutoMapper;
                // a miss becomes a new row tied to the template.
                var coordinate = await _context.Coordinates.FirstOrDefaultAsync(c => c.Id == dto.Id);
                if (coordinate != null)
                {
                    _mapper.Map(dto, coordinate);
                }
                else
                {
                    var newCoordinate = _mapper.Map<Coordinate>(dto);
                    newCoordinate.CoverTemplateId = updateCoverTemplateDto.CoverTemplateId;
                    _context.Coordinates.Add(newCoordinate);
                }
            }
            // All edits and additions go in one save.
            await _context.SaveChangesAsync();
            return Paging.Result(200, "Cover template updated successfully.");
        }

        /// <summary>
        /// The template with the case's extracted value set against each placeholder by name.
        /// </summary>
        public async Task<ResponseType> GetCoverTemplateByIdWithCaseDetails(CoverLetterViewDto coverLetterViewDto)
        {
            var coverTemplate = await _context.CoverTemplates.FindAsync(coverLetterViewDto.CoverTemplateId);
            var foundCase = await _context.Cases.FindAsync(coverLetterViewDto.CaseId);
            if (coverTemplate == null || foundCase == null)
            {
                return Paging.Result(404, "Data not found.");
            }
            // ExtractedData must hold JSON object text; JObject.Parse throws otherwise, and
            // nothing here catches it.
            return Paging.Result(200, "Cover template fetched successfully.", await ViewWithPlaceHolders(coverTemplate, JObject.Parse(foundCase.ExtractedData)));
        }

        private async Task<object> View(CoverTemplate coverTemplate)
        {
            return new
            {
                coverTemplate.Id,
                coverTemplate.Name,
                coverTemplate.FileName,
                FilePath = await _objectStorageService.GetObject(coverTemplate.FilePath, 30),
                coverTemplate.CreatedAt
            };
        }

        private async Task<object> ViewWithPlaceHolders(CoverTemplate coverTemplate, JObject? caseData)
        {
            // The placeholders are the template owner's, sorted by name, each with its coordinates
            // loaded for the pick below.
            var placeHolders = await _context.PlaceHolders
                .Where(x => x.UserId == coverTemplate.UserId)
                .Include(x => x.Coordinates)
                .OrderBy(x => x.Name)
                .ToListAsync();
            // Value uses JObject's exact-key lookup, so a placeholder named Name takes the case
            // value under key Name and gets null if the key is missing or differs in case.
            // Coordinates is the placeholder's first position on this template, or null when it
            // has not been placed here.
            return new
            {
                coverTemplate.Id,
                coverTemplate.Name,
                coverTemplate.FileName,
                FilePath = await _objectStorageService.GetObject(coverTemplate.FilePath, 30),
                PlaceHolders = placeHolders.Select(p => new
                {
                    p.Id,
                    p.Name,
                    Value = caseData?[p.Name]?.ToString(),
                    Coordinates = p.Coordinates.FirstOrDefault(c => c.CoverTemplateId == coverTemplate.Id)
                })
            };
        }
    }
}
