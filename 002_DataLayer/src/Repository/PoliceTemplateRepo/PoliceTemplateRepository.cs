/*
 * Stores, reads, lists and deletes police document templates for an account group, and edits the
 * placeholder coordinates placed on them. Templates belong to the top account: the user's ParentId
 * when set, otherwise the user's own Id, so a parent and its children see the same templates.
 * Stored file paths are passed to IObjectStorageService.GetObject before a template is returned,
 * and the result replaces FilePath on the loaded entity. Apart from GetUserAsync, each method
 * catches exceptions and returns a ResponseType with status 500 and the exception message, while
 * success maps to 200 and missing data mostly to 404.
 */
using AutoMapper;
using DataLayer.Dtos.PoliceTemplateDto;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using Google.Cloud.Storage.V1;
using Microsoft.EntityFrameworkCore;
using ViewPoliceTemplateDto = DataLayer.Dtos.PoliceTemplateDto.ViewPoliceTemplateDto;
using UpdatePoliceTemplateDto = DataLayer.Dtos.PoliceTemplateDto.UpdatePoliceTemplateDto;

namespace DataLayer.Repository.PoliceTemplateRepo
{
    public class PoliceTemplateRepository : IPoliceTemplateRepository
    {
        private readonly PrmsDbContext _context;
        private readonly IMapper _mapper;
        private readonly IObjectStorageService _objectStorageService;

        public PoliceTemplateRepository(PrmsDbContext context, IMapper mapper, IObjectStorageService objectStorageService)
        {
            _context = context;
            _mapper = mapper;
            _objectStorageService = objectStorageService;
        }


        /// <summary>
        /// Inserts one template for the caller's account group inside a database transaction;
        /// fileName is stored as given and LogoPath starts empty, and the returned entity carries
        /// the GetObject result in FilePath instead of the stored path.
        /// </summary>
        public async Task<ResponseType> UploadPoliceTemplate(CreatePoliceTemplateDto createPoliceTemplateDto, Guid userId, string fileName)
        {
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var user = await _context.Users.FindAsync(userId);
                    // Ownership goes to the top account, so a child user with ParentId P creates a
                    // row with UserId P and CreatedById set to the child; if the user does not
                    // exist, reading ParentId throws and the catch rolls back and returns 500.
                    Guid parentId = user.ParentId == null ? user.Id : user.ParentId.Value;
                    var policeTemplate = new PoliceTemplate();
                    _mapper.Map<CreatePoliceTemplateDto, PoliceTemplate>(createPoliceTemplateDto, policeTemplate);
                    policeTemplate.UserId = parentId;
                    policeTemplate.FileName = fileName;
                    policeTemplate.CreatedById = userId;
                    policeTemplate.LogoPath = "";
                    _context.PoliceTemplates.Add(policeTemplate);
                    // The row is written first so it can be re-read by its Id below.
                    await _context.SaveChangesAsync();
                    var NewPoliceTemplate = await _context.PoliceTemplates.Where(x => x.Id == policeTemplate.Id).FirstOrDefaultAsync();
                    // FilePath is overwritten with the GetObject result for the stored path
                    // (argument 30); no SaveChangesAsync follows in this method, so only the
                    // returned object carries this value.
                    NewPoliceTemplate.FilePath = await _objectStorageService.GetObject(NewPoliceTemplate.FilePath, 30);
                    NewPoliceTemplate.LogoPath = "";
                    // Committed once the link is signed, so a failure above rolls the template back.
                    transaction.Commit();

                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Template uploaded successfully.",
                        Data = NewPoliceTemplate
                    };
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    return new ResponseType
                    {
                        StatusCode = 500,
                        Title = ex.Message
                    };
                }
            }
        }



        /// <summary>
        /// Returns one template with the placeholders of the caller's account group, each paired
        /// with its coordinate on this template; a template Id from another group yields 404.
        /// </summary>
        public async Task<ResponseType> GetTemplateById(Guid templateId , Guid userId)
        {
            try
            {
                var getCurrentUser = await _context.Users.FindAsync(userId);
                // When the user is not found, ownerId is null and the template filter compares
                // against null instead of throwing here.
                Guid? ownerId = getCurrentUser == null ? null : (getCurrentUser.ParentId ?? getCurrentUser.Id);

                var getPoliceTemplate = await _context.PoliceTemplates
                    .Where(x => x.Id == templateId && x.UserId == ownerId)
                    .FirstOrDefaultAsync();

                if (getPoliceTemplate != null)
                {
                    // Same FilePath replacement through GetObject as in UploadPoliceTemplate.
                    getPoliceTemplate.FilePath = await _objectStorageService.GetObject( getPoliceTemplate.FilePath , 30);

                    // Stays empty for an unknown user, which makes the placeholder query below
                    // return nothing.
                    var parentAndChildrens = new List<Guid>();
                    if(getCurrentUser != null)
                    {
                        // A child user's group is the parent plus every user sharing that parent,
                        // the caller included; a top-level user's group is the caller plus its
                        // direct children. Example: child C with parent P and sibling S gives {P,
                        // C, S}.
                        if (getCurrentUser.ParentId.HasValue)
                        {
                             parentAndChildrens = await _context.Users
                                .Where(x => x.Id == getCurrentUser.ParentId || x.ParentId == getCurrentUser.ParentId)
                                .Include(u => u.Children)
                                .Select(x => x.Id)
                                .ToListAsync();
                        }
                        else
                        {
                            parentAndChildrens = await _context.Users
                                .Where(x => x.Id == userId || x.ParentId == userId)
                                .Include(u => u.Children)
                                .Select(x => x.Id)
                                .ToListAsync();
                        } 
                    }

                    // Placeholders created by anyone in the group are listed, whether or not they
                    // are placed on this template.
                    var placeHolders = await _context.PlaceHolders
                    .Where(x => parentAndChildrens.Contains(x.UserId))
                    .Include(x => x.Coordinates)
                    .ToListAsync();

                    var viewPoliceTemplateDto = new ViewPoliceTemplateDto.ViewPoliceTemplateDto();
                    _mapper.Map<PoliceTemplate, ViewPoliceTemplateDto.ViewPoliceTemplateDto>(getPoliceTemplate, viewPoliceTemplateDto);

                    viewPoliceTemplateDto.PlaceHolders = new List<ViewPoliceTemplateDto.ViewPlaceHoldersForTemplateDto>();
                    foreach (var p in placeHolders)
                    {
                        var viewPlaceHolders = new ViewPoliceTemplateDto.ViewPlaceHoldersForTemplateDto();
                        viewPlaceHolders.Id = p.Id;
                        viewPlaceHolders.Name = p.Name;

                        // A placeholder can hold coordinates for several templates; only the first
                        // one tied to this template is mapped, and a placeholder with none keeps
                        // the DTO's default Coordinates value.
                        var coordinate = p.Coordinates.FirstOrDefault(x => x.PoliceTemplateId == getPoliceTemplate.Id);
                        if (coordinate != null)
                        {
                            viewPlaceHolders.Coordinates = new ViewPoliceTemplateDto.ViewCoordinatesForPoliceTemplateDto();
                            _mapper.Map<Coordinate, ViewPoliceTemplateDto.ViewCoordinatesForPoliceTemplateDto>(coordinate, viewPlaceHolders.Coordinates);

                        }

                        viewPoliceTemplateDto.PlaceHolders.Add(viewPlaceHolders);
                    }

                    return new ResponseType
                    {
                        StatusCode = 200,
                        Data = viewPoliceTemplateDto
                    };
                }
                return new ResponseType
                {
                    StatusCode = 404,
                    Title = "Data not found.",
                };
            }
            catch (Exception ex)
            {
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message,
                };
            }
        }



        /// <summary>
        /// Lists the owner account's templates newest first, optionally filtered by name, and
        /// returns one page with paging metadata; pageNo is zero-based.
        /// </summary>
        public async Task<ResponseType> GetAllTemplates(Guid userId, int pageNo, int pageSize, string query)
        {
            try
            {
                var user = await _context.Users.FindAsync(userId);
                // As in UploadPoliceTemplate, an unknown user makes this line throw and the method
                // return 500.
                Guid parentId = user.ParentId == null ? user.Id : user.ParentId.Value;
                // All of the owner's rows are loaded into memory; the name filter and paging below
                // run on this list, not in the database.
                var getPoliceTemplates = await _context.PoliceTemplates
                    .Include(x => x.CreatedBy)
                    .OrderByDescending(x => x.CreatedAt)
                    .Where(x => x.UserId == parentId)
                    .ToListAsync();

                // The search is a case-insensitive substring match on lower-cased Name; a null or
                // empty query keeps the full list.
                if(getPoliceTemplates.Any() && !string.IsNullOrEmpty(query))
                {
                    getPoliceTemplates = getPoliceTemplates
                        .Where(x => x.Name.ToLower().Contains(query.ToLower()))
                        .ToList();
                }

                // Example: pageNo 1, pageSize 10 and 25 templates give skipCount 10, hasNext true
                // since 25 > 20, hasPrevious true and totalPages 3. pageSize is expected to be
                // positive.
                int skipCount = pageNo * pageSize;

                int totalCount = getPoliceTemplates.Count();
                bool hasNext = totalCount > skipCount + pageSize;
                bool hasPrevious = pageNo > 0;
                int totalPages = (int)Math.Ceiling((double)totalCount / pageSize);

                var listViewPoliceTemplateDtos = new List<ViewAllPoliceTemplatesDto>();

                // GetObject runs for every matching template before paging, so the number of calls
                // grows with totalCount, not with pageSize.
                foreach (var policeTemplate in getPoliceTemplates)
                {
                    var viewPoliceTemplateDtoObj = new ViewAllPoliceTemplatesDto();

                    policeTemplate.FilePath = await _objectStorageService.GetObject(policeTemplate.FilePath , 30);

                    _mapper.Map<PoliceTemplate, ViewAllPoliceTemplatesDto>(policeTemplate, viewPoliceTemplateDtoObj);
                    // If CreatedBy is null, both parts become empty strings and the name is a
                    // single space.
                    viewPoliceTemplateDtoObj.CreatedBy = policeTemplate.CreatedBy?.FirstName + " " + policeTemplate.CreatedBy?.LastName;
                    // Formatted as day, abbreviated month, year and a 12-hour time with AM/PM
                    // designator, using the current culture's names.
                    viewPoliceTemplateDtoObj.CreatedAt = policeTemplate.CreatedAt.ToString("dd MMM, yyyy hh:mm tt");

                    listViewPoliceTemplateDtos.Add(viewPoliceTemplateDtoObj);
                }

                listViewPoliceTemplateDtos = listViewPoliceTemplateDtos
                                        .Skip(skipCount)
                                        .Take(pageSize)
                                        .ToList();

                // A page past the end returns 404 even when templates exist, e.g. pageNo 3 with
                // pageSize 10 and 25 templates.
                if (listViewPoliceTemplateDtos.Count > 0)
                {
                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Police tempalates retrieved successfully.",
                        Data = new
                        {
                            hasNext,
                            hasPrevious,
                            currentPageNo = pageNo,
                            totalCount,
                            totalPages,
                            policeTemplates = listViewPoliceTemplateDtos,
                        }
                    };
                }
                return new ResponseType
                {
                    StatusCode = 404,
                    Title = "Data not found."
                };
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message
                };
            }
        }



        /// <summary>
        /// Returns the user with the given key, or null when none exists; exceptions are not caught
        /// here.
        /// </summary>
        public async Task<User> GetUserAsync(Guid userId)
        {
            return await _context.Users.FindAsync(userId);
        }



        /// <summary>
        /// Deletes one template of the caller's account group together with its coordinates and
        /// reports in one transaction; Data holds the template's stored FilePath and LogoPath, not
        /// GetObject results.
        /// </summary>
        public async Task<ResponseType> DeleteTemplateById(Guid templateId, String password, Guid userId) 
        {
            using (var transaction = _context.Database.BeginTransaction())
            {
                try
                {
                    var deleteTemplateObj = new DeletePoliceTemplateDto();

                    var currentUser = await _context.Users.FindAsync(userId);
                    // Same owner rule as GetTemplateById: a template outside the caller's group is
                    // treated as missing and returns 404.
                    Guid? ownerId = currentUser == null ? null : (currentUser.ParentId ?? currentUser.Id);

                    var getPoliceTemplate = await _context.PoliceTemplates
                        .Where(x => x.Id == templateId && x.UserId == ownerId)
                        .FirstOrDefaultAsync();

                    if (getPoliceTemplate != null)
                    {
                        // Captured before the entity is removed below.
                        deleteTemplateObj.FilePath = getPoliceTemplate.FilePath;
                        deleteTemplateObj.LogoPath = getPoliceTemplate.LogoPath;

                        bool coordinatesExist = await _context.Coordinates
                                .AnyAsync(x => x.PoliceTemplateId == templateId);

                        bool reportsExist = await _context.Reports
                            .AnyAsync(rep => rep.PoliceTemplateId == templateId);

                        // Delete only if coordinates or reports exist
                        if (coordinatesExist || reportsExist)
                        {
                            // Delete coordinates
                            if (coordinatesExist)
                            {
                                var coordinates = await _context.Coordinates
                                    .Where(x => x.PoliceTemplateId == templateId)
                                    .ToListAsync();

                                _context.Coordinates.RemoveRange(coordinates);
                            }

                            // Delete reports
                            if (reportsExist)
                            {
                                // Cases with their case logs and marketing entries are loaded with
                                // the reports, so they are tracked by the context when the reports
                                // are removed.
                                var reports = await _context.Reports
                                    .Where(rep => rep.PoliceTemplateId == templateId)
                                    .Include(rep => rep.Cases)
                                        .ThenInclude(c => c.CaseLogs)
                                    .Include(rep => rep.Cases)
                                        .ThenInclude(c => c.CaseMarketings)
                                    .ToListAsync();

                                _context.Reports.RemoveRange(reports);
                            }

                        }

                        // Remove the police template
                        _context.Remove(getPoliceTemplate);
                        // One SaveChangesAsync applies the coordinate, report and template
                        // removals together; the commit follows only if it succeeds, and any
                        // exception rolls everything back.
                        await _context.SaveChangesAsync();
                        transaction.Commit();

                        return new ResponseType
                        {
                            StatusCode = 200,
                            Title = "Deleted successfully.",
                            Data = deleteTemplateObj
                        };
                    }

                    return new ResponseType
                    {
                        StatusCode = 404,
                        Title = "Data not found."
                    };
                }
                catch (Exception ex)
                {
                    transaction.Rollback();
                    return new ResponseType
                    {
                        StatusCode = 500,
                        Title = ex.Message
                    };
                }
            }
        }


        /// <summary>
        /// Upserts the coordinates in the DTO: an entry whose Id matches an existing coordinate is
        /// mapped onto it, any other entry is added as a new coordinate, and one SaveChangesAsync
        /// after the loop saves them all.
        /// </summary>
        public async Task<ResponseType> UpdatePoliceTemplate(UpdatePoliceTemplateDto.UpdatePoliceTemplateDto updatePoliceTemplateDto) 
        {
            try
            {
                // An empty list returns 403 without touching the database; a null list throws and
                // returns 500.
                if (updatePoliceTemplateDto.updateCoordinatesDtos.Count > 0)
                {
                    foreach (var coordinate in updatePoliceTemplateDto.updateCoordinatesDtos)
                    {
                        // One query per entry, matching on Id alone.
                        var findCoordinate = await _context.Coordinates
                            .FirstOrDefaultAsync(c => c.Id == coordinate.Id);

                        if (findCoordinate != null)
                        {
                            _mapper.Map<UpdatePoliceTemplateDto.UpdateCoordinatesDto, Coordinate>(coordinate, findCoordinate);
                        }
                        else
                        {
                            var newCoordinate = new Coordinate();
                            _mapper.Map<UpdatePoliceTemplateDto.UpdateCoordinatesDto, Coordinate>(coordinate, newCoordinate);
                            // Only new coordinates are given the template Id here; existing ones
                            // keep whatever the mapping leaves them.
                            newCoordinate.PoliceTemplateId= updatePoliceTemplateDto.PoliceTemplateId;
                            _context.Coordinates.Add(newCoordinate);
                        }
                    }

                    await _context.SaveChangesAsync();

                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Police template updated successfully.",
                    };
                }

                return new ResponseType
                {
                    StatusCode = 403,
                    Title = "No coordinates found! please provide proper coordinates.",
                };
            }
            catch (Exception ex)
            {
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message
                };
            }
        }



        /// <summary>
        /// Removes a single coordinate by primary key, or returns 404 when no coordinate has that
        /// key.
        /// </summary>
        public async Task<ResponseType> DeleteCoordinatesForPlaceHolder(Guid coordinateid) 
        {
            try
            {
                var getCoordinates = await _context.Coordinates.FindAsync(coordinateid);

                if(getCoordinates  != null)
                {
                    _context.Coordinates.Remove(getCoordinates);
                    await _context.SaveChangesAsync();
                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "Coordianates removed successfully.",
                    };
                }

                return new ResponseType
                {
                    StatusCode = 404,
                    Title = "Coordianates not found.",
                };
            }
            catch (Exception ex)
            {
                return new ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message,
                };
            }
        }

    }
}
