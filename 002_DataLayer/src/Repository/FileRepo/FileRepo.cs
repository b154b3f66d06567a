/*
 * Reads and edits the reports and cases drawn from an owner's police templates, and records the
 * last step when a case is finalized. Single-field case edits run through UpdateCase, which loads
 * the case, applies a change, saves and returns it. Passenger edits run through UpdatePassengers,
 * which treats the case's ExtraData as a JSON array. Verification and qualification also write a
 * CaseLog row in the same save. Both finalizing forms go through MarkFinalized, which sets the
 * status and replaces the case's CaseMarketing rows with the inserts given, leaving the save to
 * its caller.
 */
using DataLayer.Dtos.FileDto;
using DataLayer.Dtos.FileDto.FinalizeBulkDtos;
using DataLayer.Dtos.FileDto.FinalizeCaseDtos;
using DataLayer.Utils;
using DataLayer.Utils.ObjectStorage;
using GarsaLia.Configurations;
using GarsaLia.Models;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json.Linq;

namespace DataLayer.Repository.FileRepo
{
    public class FileRepo : IFileRepo
    {
        private readonly PrmsDbContext _context;
        private readonly IObjectStorageService _objectStorageService;

        public FileRepo(PrmsDbContext context, IObjectStorageService objectStorageService)
        {
            _context = context;
            _objectStorageService = objectStorageService;
        }

        public async Task<ResponseType> GetAllFiles(Guid userId, int pageNo, int pageSize, string? fileName, DateTime? accidentDate)
        {
            var ownerId = await Ownership.OwnerId(_context, userId);
            // Reports reach an owner only through their police template, so the owner filter goes
            // through it.
            var query = _context.Reports.Where(x => x.PoliceTemplate.UserId == ownerId);
            if (!string.IsNullOrEmpty(fileName))
            {
                query = query.Where(x => x.Name.ToLower().Contains(fileName.ToLower()));
            }
            if (accidentDate.HasValue)
            {
                // Matches on the calendar day of ReportDate.
                query = query.Where(x => x.ReportDate.Date == accidentDate.Value.Date);
            }
            // Projected in the query, newest first, so only these columns and the template name
            // are read.
            return await Paging.PageAsync(
                query.OrderByDescending(x => x.CreatedAt).Select(x => new
                {
                    x.Id,
                    x.Name,
                    x.ReportDate,
                    x.TotalCases,
                    x.TotalPages,
                    x.ExtractedManually,
                    x.IsDownloadable,
                    x.PoliceTemplateId,
                    TemplateName = x.PoliceTemplate.Name
                }),
                pageNo, pageSize, "files", "Files fetched successfully.");
        }

        public async Task<ResponseType> ViewReportById(Guid reportId, int pageNo, int pageSize)
        {
            // Oldest case first, with ties broken by case name; no owner check is made here.
            return await Paging.PageAsync(
                _context.Cases.Where(x => x.ReportId == reportId).OrderBy(x => x.CreatedAt).ThenBy(x => x.CaseName),
                pageNo, pageSize, "cases", "Cases fetched successfully.");
        }

        public async Task<ResponseType> ViewCaseById(Guid caseId)
        {
            // Type, logs and passenger rows load with the case, so the whole case goes back as one
            // object.
            var foundCase = await _context.Cases
                .Include(x => x.CaseType)
                .Include(x => x.CaseLogs)
                .Include(x => x.Passengers)
                .FirstOrDefaultAsync(x => x.Id == caseId);
            if (foundCase == null)
            {
                return Paging.Result(404, "Case not found.");
            }
            // Without a stored file path, FileUrl is null and no storage call is made.
            string fileUrl = foundCase.FilePath == null ? null : await _objectStorageService.GetObject(foundCase.FilePath, 30);
            return Paging.Result(200, "Case fetched successfully.", new { Case = foundCase, FileUrl = fileUrl });
        }

        public async Task<ResponseType> ViewReportForNewCaseById(Guid reportId)
        {
            var report = await _context.Reports.FindAsync(reportId);
            if (report == null)
            {
                return Paging.Result(404, "Report not found.");
            }
            // Names of the placeholders positioned on the report's police template; a placeholder
            // with several coordinates there appears once for each.
            var placeHolders = await _context.Coordinates
                .Where(x => x.PoliceTemplateId == report.PoliceTemplateId)
                .Select(x => x.PlaceHolder.Name)
                .ToListAsync();
            return Paging.Result(200, "Report fetched successfully.", new
            {
                report.Id,
                report.Name,
                report.TotalPages,
                FileUrl = await _objectStorageService.GetObject(report.FilePath, 30),
                PlaceHolders = placeHolders
            });
        }

        public async Task<ResponseType> VerifyCase(Guid caseId, Guid userId)
        {
            // The status change and its log row are saved together by UpdateCase.
            return await UpdateCase(caseId, c =>
            {
                c.VerificationStatus = CaseVerificationStatuses.Verified;
                AddLog(c, userId, CaseVerificationStatuses.Verified.ToString(), "Case verified.");
            }, "Case verified successfully.");
        }

        public async Task<ResponseType> ConvertCase(Guid caseId)
        {
            // Only the flag changes; no log is written.
            return await UpdateCase(caseId, c => c.IsConverted = true, "Case converted successfully.");
        }

        public async Task<ResponseType> QualifyCase(Guid caseId, QualificationStatuses status, Guid userId, string message)
        {
            return await UpdateCase(caseId, c =>
            {
                c.QualificationStatus = status;
                // The enum name becomes the log status, and AddLog stores a null message as an
                // empty string.
                AddLog(c, userId, status.ToString(), message);
            }, "Case qualified successfully.");
        }

        public async Task<ResponseType> UpdateQualification(Guid caseId, UpdateQualificationDto updateQualificationDto, Guid userId)
        {
            // Same path as QualifyCase, with the status and message taken from the dto.
            return await QualifyCase(caseId, updateQualificationDto.Status, userId, updateQualificationDto.Message);
        }

        public async Task<ResponseType> UpdateCaseType(Guid caseId, UpdateCaseTypeDto updateCaseTypeDto)
        {
            // The type is checked first, so an unknown type returns 404 without loading the case.
            if (!await _context.CaseTypes.AnyAsync(x => x.Id == updateCaseTypeDto.CaseTypeId))
            {
                return Paging.Result(404, "Case type not found.");
            }
            return await UpdateCase(caseId, c => c.CaseTypeId = updateCaseTypeDto.CaseTypeId, "Case type updated successfully.");
        }

        /// <summary>
        /// The values are the case's extracted data; "Name" and "Case No" also set the client name
        /// and case number, as a manual case reads them.
        /// </summary>
        public async Task<ResponseType> UpdateCaseDetails(Guid caseId, JObject caseData)
        {
            return await UpdateCase(caseId, c =>
            {
                // The stored data is replaced whole by caseData, not merged, so keys missing from
                // it are gone afterwards.
                c.ExtractedData = caseData.ToString();
                foreach (var prop in caseData.Properties())
                {
                    // Matching ignores case: {"name":"X","Case No":"17"} sets ClientName to X and
                    // CaseNo to 17. Without such keys, both keep their old values.
                    if (prop.Name.ToLower() == "name")
                    {
                        c.ClientName = prop.Value.ToString();
                    }
                    if (prop.Name.ToLower() == "case no")
                    {
                        c.CaseNo = prop.Value.ToString();
                    }
                }
            }, "Case details updated successfully.");
        }

        public async Task<ResponseType> AddNewPassenger(AddNewPassengerDto addNewPassengerDto)
        {
            return await UpdatePassengers(addNewPassengerDto.CaseId, passengers =>
            {
                // Appends at the end and never fails, so the only 404 left is a missing case.
                passengers.Add(addNewPassengerDto.Passenger);
                return true;
            }, "Passenger added successfully.");
        }

        public async Task<ResponseType> UpdatePassenger(Guid caseId, UpdatePassengerDto updatePassengerDto)
        {
            return await UpdatePassengers(caseId, passengers =>
            {
                // Index is zero-based: with three passengers, 0 to 2 are valid and 3 gives 404
                // Passenger not found.
                if (updatePassengerDto.Index < 0 || updatePassengerDto.Index >= passengers.Count)
                {
                    return false;
                }
                passengers[updatePassengerDto.Index] = updatePassengerDto.Passenger;
                return true;
            }, "Passenger updated successfully.");
        }

        public async Task<ResponseType> RemovePassenger(Guid caseId, RemovePassengerDto removePassengerDto)
        {
            return await UpdatePassengers(caseId, passengers =>
            {
                if (removePassengerDto.Index < 0 || removePassengerDto.Index >= passengers.Count)
                {
                    return false;
                }
                // Later passengers shift down by one, so their indexes change after a removal.
                passengers.RemoveAt(removePassengerDto.Index);
                return true;
            }, "Passenger removed successfully.");
        }

        public async Task<ResponseType> GetCoordinatesForCoverTemplate(Guid coverTemplateId)
        {
            var coordinates = await _context.Coordinates.Include(x => x.PlaceHolder).Where(x => x.CoverTemplateId == coverTemplateId).ToListAsync();
            // An empty result is reported as 404, not as an empty list.
            return coordinates.Count == 0 ? Paging.Result(404, "Coordinates not found.") : Paging.Result(200, "Coordinates found.", coordinates);
        }

        /// <summary>
        /// The report's cases of that qualification; any other text (such as "all") takes every case.
        /// </summary>
        public async Task<List<Case>> GetCasePathsAsync(Guid reportId, string qualificationType)
        {
            var query = _context.Cases.Include(x => x.Report).Where(x => x.ReportId == reportId);
            // Parsing ignores case; Enum.TryParse also accepts a numeric string and filters by
            // that underlying value.
            if (Enum.TryParse<QualificationStatuses>(qualificationType, true, out var status))
            {
                query = query.Where(x => x.QualificationStatus == status);
            }
            // Each case comes with its report loaded, oldest case first.
            return await query.OrderBy(x => x.CreatedAt).ToListAsync();
        }

        public async Task<Case> GetCaseAsync(Guid caseId)
        {
            // Null when no case has the id; the report is loaded with it.
            return await _context.Cases.Include(x => x.Report).FirstOrDefaultAsync(x => x.Id == caseId);
        }

        public async Task<CoverTemplate> GetCoverTemplateAsync(Guid coverTemplateId)
        {
            return await _context.CoverTemplates.FindAsync(coverTemplateId);
        }

        public async Task<MarketingLibrary> GetMarketingLibraryAsync(Guid marketingLibraryId)
        {
            return await _context.MarketingLibraries.FindAsync(marketingLibraryId);
        }

        /// <summary>
        /// Adds a CasePassenger row, separate from the passenger JSON in ExtraData, and saves at
        /// once.
        /// </summary>
        public async Task AddPassenger(Case finalizedCase, string pdfPath, string name, string coverPath)
        {
            _context.CasePassengers.Add(new CasePassenger
            {
                CaseId = finalizedCase.Id,
                Name = name,
                FilePath = pdfPath,
                CoverTemplatePath = coverPath
            });
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Bulk finalizing: the job has stored the merged case; this marks it finalized.
        /// </summary>
        public async Task FinalizeCase(List<FinalizeBulkDto2> flist, Case finalizedCase, string coverUrl)
        {
            // The cover link and download flag are written in the same save as the finalize marks.
            finalizedCase.CoverTempaltePath = coverUrl;
            finalizedCase.IsDownloadable = true;
            // Entries of type report are left out; every other entry becomes a marketing row with
            // its type, id and sequence.
            MarkFinalized(finalizedCase, flist.Where(x => x.type != "report").Select(x => (x.type, x.Id, x.sequence)));
            await _context.SaveChangesAsync();
        }

        /// <summary>
        /// Finalizing one case: the case is marked finalized with the inserts it takes, while the
        /// queued job merges and stores its documents.
        /// </summary>
        public async Task FinalizeCase(List<FinalizeCaseDto2> finalizeCaseDtos)
        {
            // The entry of type case names the case; First throws if there is none.
            var finalizedCase = await _context.Cases.FindAsync(finalizeCaseDtos.First(x => x.type == "case").Id);
            // Every other entry is recorded as an insert.
            MarkFinalized(finalizedCase, finalizeCaseDtos.Where(x => x.type != "case").Select(x => (x.type, x.Id, x.sequence)));
            await _context.SaveChangesAsync();
        }

        private void MarkFinalized(Case finalizedCase, IEnumerable<(string type, Guid id, int sequence)> items)
        {
            finalizedCase.Status = CaseStatuses.Finalized;
            finalizedCase.FinalizedAt = DateTime.UtcNow;
            // Earlier insert rows are removed first, so finalizing again replaces them rather than
            // adding to them. Nothing is saved here: the caller's save writes the status, removals
            // and additions together.
            _context.CaseMarketings.RemoveRange(_context.CaseMarketings.Where(x => x.CaseId == finalizedCase.Id));
            foreach (var item in items)
            {
                // Sequence is stored as given, with no check for gaps or repeats.
                _context.CaseMarketings.Add(new CaseMarketing { CaseId = finalizedCase.Id, Type = item.type, ItemId = item.id, Sequence = item.sequence });
            }
        }

        private void AddLog(Case foundCase, Guid userId, string status, string message)
        {
            // Added to the context only, so it is saved with the caller's case change.
            _context.CaseLogs.Add(new CaseLog { CaseId = foundCase.Id, UserId = userId, Status = status, Message = message ?? "" });
        }

        private async Task<ResponseType> UpdateCase(Guid caseId, Action<Case> update, string title)
        {
            var foundCase = await _context.Cases.FindAsync(caseId);
            if (foundCase == null)
            {
                return Paging.Result(404, "Case not found.");
            }
            // update runs on the tracked entity, so whatever it sets or adds to the context is
            // written by the single save below.
            update(foundCase);
            await _context.SaveChangesAsync();
            // The saved entity itself is returned as the data.
            return Paging.Result(200, title, foundCase);
        }

        private async Task<ResponseType> UpdatePassengers(Guid caseId, Func<JArray, bool> update, string title)
        {
            var foundCase = await _context.Cases.FindAsync(caseId);
            if (foundCase == null)
            {
                return Paging.Result(404, "Case not found.");
            }
            // ExtraData must hold JSON array text; JArray.Parse throws on anything else.
            var passengers = JArray.Parse(foundCase.ExtraData);
            // A false from update means a bad index and ends with 404 before anything is saved.
            if (!update(passengers))
            {
                return Paging.Result(404, "Passenger not found.");
            }
            // The edited array is written back whole.
            foundCase.ExtraData = passengers.ToString();
            await _context.SaveChangesAsync();
            return Paging.Result(200, title, passengers);
        }
    }
}
