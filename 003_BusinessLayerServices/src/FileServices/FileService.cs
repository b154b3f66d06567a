/*
 * Builds the finished PDF packets for the cases of a report, and passes plain reads and updates on
 * to the file repository. Finalizing one case, or every case of a report at once, is split in two
 * parts. The request method sets the report's IsDownloadable to false and queues a Hangfire job.
 * The job fetches the case PDF, cover templates and marketing library files in the caller's
 * sequence order, fills the cover templates from case and passenger JSON, merges one PDF for the
 * case and one per passenger, uploads them, and as its last step sets the flag back to true.
 * WriteTextOnPdf, MergePDFs and SaveFinalizedCaseToServer hand local temp file paths to each other
 * and report failure as the string "false", which later steps filter out. AddManualCase saves a
 * new case row at once and queues SaveCase, which cuts the chosen page range out of the report PDF
 * and uploads it.
 */
using DataLayer.Utils.TokenClaims;
using Hangfire;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BusinessLayer.Services.FileServices
{
    public class FileService : IFileService
    {
        private readonly DataLayer.Repository.FileRepo.IFileRepo _fileRepo;
        private readonly DataLayer.Utils.ObjectStorage.IObjectStorageService _objectStorageService;
        private readonly Microsoft.Extensions.Configuration.IConfiguration _config;
        /// <summary>
        /// Injected context used by the request methods and by the bulk job. In the single-case job
        /// it also loads the police template coordinates.
        /// </summary>
        private readonly GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext _context;
        /// <summary>
        /// Options used to build a fresh PrmsDbContext inside the background jobs, in
        /// ProcessFinalizeTaskJob's final update and in SaveCase. Each such context is disposed
        /// when its using block ends.
        /// </summary>
        private readonly Microsoft.EntityFrameworkCore.DbContextOptions<GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext> _dbOptions;
        private readonly DataLayer.Utils.TokenClaims.IJwtToken _jwtToken;
        private readonly Microsoft.Extensions.Logging.ILogger<FileService> _logger;


        public FileService(DataLayer.Repository.FileRepo.IFileRepo fileRepo, DataLayer.Utils.ObjectStorage.IObjectStorageService objectStorageService, Microsoft.Extensions.Configuration.IConfiguration config, GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext context, Microsoft.EntityFrameworkCore.DbContextOptions<GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext> dbContextOptions, Microsoft.Extensions.Logging.ILogger<FileService> logger, DataLayer.Utils.TokenClaims.IJwtToken jwtToken)
        {
            _fileRepo = fileRepo;
            _objectStorageService = objectStorageService;
            _config = config;
            _context = context;
            _dbOptions = dbContextOptions;
            _logger = logger;
            _jwtToken = jwtToken;
        }

        /// <summary>
        /// All filtering and paging are left to the file repository; this layer adds nothing to the
        /// call.
        /// </summary>
        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> GetAllFiles(System.Guid userId, int pageNo, int pageSize, string? fileName, System.DateTime? accidentDate)
        {
            return await _fileRepo.GetAllFiles(userId, pageNo, pageSize, fileName, accidentDate);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> UpdateQualification(System.Guid caseId, DataLayer.Dtos.FileDto.UpdateQualificationDto updateQualificationDto, System.Guid userId)
        {
            return await _fileRepo.UpdateQualification(caseId, updateQualificationDto, userId);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> ViewReportById(System.Guid reportId, int pageNo, int pageSize)
        {
            return await _fileRepo.ViewReportById(reportId, pageNo, pageSize);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> VerifyCase(System.Guid caseId, System.Guid userId)
        {
            return await _fileRepo.VerifyCase(caseId, userId);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> ConvertCase(System.Guid caseId)
        {
            return await _fileRepo.ConvertCase(caseId);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> QualifyCase(System.Guid caseId, GarsaLia.Configurations.QualificationStatuses status, System.Guid userId, string message)
        {
            return await _fileRepo.QualifyCase(caseId, status, userId, message);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> AddNewPassenger(DataLayer.Dtos.FileDto.AddNewPassengerDto addNewPassengerDto)
        {
            return await _fileRepo.AddNewPassenger(addNewPassengerDto);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> UpdatePassenger(System.Guid caseId, DataLayer.Dtos.FileDto.UpdatePassengerDto updatePassengerDto)
        {
            return await _fileRepo.UpdatePassenger(caseId, updatePassengerDto);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> RemovePassenger(System.Guid caseId, DataLayer.Dtos.FileDto.RemovePassengerDto removePassengerDto)
        {
            return await _fileRepo.RemovePassenger(caseId, removePassengerDto);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> UpdateCaseType(System.Guid caseId, DataLayer.Dtos.FileDto.UpdateCaseTypeDto updateCaseTypeDto)
        {
            return await _fileRepo.UpdateCaseType(caseId, updateCaseTypeDto);
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> ViewCaseById(System.Guid caseId)
        {
            return await _fileRepo.ViewCaseById(caseId);
        }

        /// <summary>
        /// Validates the request and queues the work, then returns without doing any merging. A 200
        /// here means only that ProcessJobOnBulkFinalizing was queued. Any exception, including the
        /// one thrown when no item has type "report", is turned into a 409.
        /// </summary>
        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> FinalizeBulkCases(System.Collections.Generic.List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> flist)
        {
            string qualificationType;
            GarsaLia.Models.Report report;

            try
            {
                _logger.LogInformation("FinalizeBulkCases() Called");

                // Fetch cases based on report ID and qualification type
                var reportId = flist.Where(x => x.type == "report").FirstOrDefault().Id;
                // Both values come from the first item of type "report". If there are several such
                // items, the others are used only by their sequence position in the job.
                qualificationType = flist.Where(x => x.type == "report").FirstOrDefault().qualificationType;
                // Here the case list is used only to reject an empty report. The job queries the
                // cases again when it runs.
                var getCases = await _fileRepo.GetCasePathsAsync(reportId, qualificationType);

                // Check if any cases are found
                if (getCases.Count == 0)
                {
                    return new DataLayer.Utils.ResponseType
                    {
                        StatusCode = 404,
                        Title = "Cases not found."
                    };
                }

                // If no report has this Id, report is null and setting the flag throws, which ends
                // in the 409 response.
                report = await _context.Reports.Where(r => r.Id == reportId).FirstOrDefaultAsync();
                // The report counts as busy from now on. Only the last step of
                // ProcessJobOnBulkFinalizing sets IsDownloadable back to true.
                report.IsDownloadable = false;
                _context.Reports.Update(report);
                await _context.SaveChangesAsync();
                _logger.LogInformation("1 - Report set to be processing");

                // Hangfire stores the method call with its arguments serialized, and runs it later
                // on an instance it creates itself. The job therefore works on its own copy of
                // flist, not on this list.
                _ = BackgroundJob.Enqueue(() => ProcessJobOnBulkFinalizing(flist));
                return new DataLayer.Utils.ResponseType
                {
                    StatusCode = 200,
                    Title = "Cases finalized successfully."
                };
            }
            catch (System.Exception)
            {
                return new DataLayer.Utils.ResponseType
                {
                    StatusCode = 409,
                    Title = "Error while finalizing the case."
                };
            }
        }

        /// <summary>
        /// Public so that Hangfire can call it. For each case of the report it builds one list of
        /// PDF paths for the whole case and one list per passenger, filling them in sequence order.
        /// It then merges and uploads each passenger packet, and after those the case packet.
        /// </summary>
        public async Task ProcessJobOnBulkFinalizing(System.Collections.Generic.List<DataLayer.Dtos.FileDto.FinalizeBulkDtos.FinalizeBulkDto2> flist)
        {
            {
                _logger.LogInformation("ProcessJobOnBulkFinalizing() Called");
                _logger.LogInformation("2 - Processing Start");

                var reportId = flist.Where(x => x.type == "report").FirstOrDefault().Id;
                var qualificationType = flist.Where(x => x.type == "report").FirstOrDefault().qualificationType;
                var getCases = await _fileRepo.GetCasePathsAsync(reportId, qualificationType);

                _logger.LogInformation("3 - Cases found" + getCases.Count().ToString());
                _logger.LogInformation("4 - Processing Cases");

                foreach (var c in getCases)
                {
                    // ExtractedData must parse as a JSON object and ExtraData as a JSON array, one
                    // element per passenger. A parse failure throws out of the job and stops the
                    // remaining cases.
                    var extractedData = Newtonsoft.Json.Linq.JObject.Parse(c.ExtractedData);
                    var passengersData = Newtonsoft.Json.Linq.JArray.Parse(c.ExtraData);
                    // Placeholder boxes of the police template tied to this case's report. They
                    // are loaded once per case and used only to resize matching cover template
                    // placeholders.
                    var policeTemplateCoordinate = await _context.Coordinates.Include(x => x.PlaceHolder).Where(x => x.PoliceTemplateId == c.Report.PoliceTemplateId).ToListAsync();
                    List<string> Pdfpaths = new List<string>();
                    List<List<string>> PassengersPdfPathsList = new List<List<string>>();
                    List<string> PassengersCoverLetters = new List<string>();
                    string caseCoverLetterPath = string.Empty;
                    // One empty list per passenger is created up front, so list j always belongs
                    // to passengersData[j]. With two passengers this gives two empty lists, and
                    // every item type can then append to them.
                    for (int j = 0; j < passengersData.Count(); j++)
                    {
                        PassengersPdfPathsList.Add(new List<string>());
                    }

                    // Items are visited by their sequence field from 0 to Count-1, so sequences
                    // must be unique and gap-free; a missing number makes FirstOrDefault return
                    // null and item.type throws.
                    for (int i = 0; i < flist.Count(); i++)
                    {
                        var item = flist.Where(x => x.sequence == i).FirstOrDefault();

                        // Items whose type matches none of the three checks add nothing to any
                        // list.
                        if (item.type == "report")
                        {
                            // The case's own PDF goes into the case packet and into every
                            // passenger packet at this sequence position.
                            var tCasePath = await _objectStorageService.GetObject(c.FilePath, 30);
                            Pdfpaths.Add(tCasePath);
                            // Each passenger's list exists before the items are visited, so the
                            // case pages take their place in it whatever the sequence.
                            PassengersPdfPathsList.ForEach(x => x.Add(tCasePath));

                        }

                        if (item.type == "covertemplate")
                        {
                            string tCoverTemplateServerPath = await _objectStorageService.GetObject(_fileRepo.GetCoverTemplateAsync(item.Id).Result.FilePath, 30);

                            // Only when the template's coordinates load with status 200 is the
                            // template filled in. Otherwise the blank template goes into the case
                            // packet only, and passengers get no copy of it.
                            var res = await _fileRepo.GetCoordinatesForCoverTemplate(item.Id);
                            if (res.StatusCode == 200)
                            {
                                // The repository's Data must be a List<Coordinate> here, or the
                                // cast throws.
                                List<GarsaLia.Models.Coordinate> tcoordinates = (List<GarsaLia.Models.Coordinate>)res.Data;
                                foreach (var placeHolder in tcoordinates)
                                {
                                    // Each cover placeholder whose name matches a police template
                                    // placeholder, ignoring case, takes BoxHeight and BoxWidth
                                    // from the first such match. Its page and X/Y stay as they
                                    // are. For example, a cover "Name" box takes its size from a
                                    // police "name" box.
                                    if (policeTemplateCoordinate.Any(x => x.PlaceHolder.Name.ToLower() == placeHolder.PlaceHolder.Name.ToLower()))
                                    {
                                        var pc = policeTemplateCoordinate.Where(x => x.PlaceHolder.Name.ToLower() == placeHolder.PlaceHolder.Name.ToLower()).FirstOrDefault();
                                        placeHolder.BoxHeight = pc.BoxHeight;
                                        placeHolder.BoxWidth = pc.BoxWidth;
                                    }
                                }
                                if (passengersData.Count > 0)
                                {
                                    // Each passenger gets a copy filled from their own JSON
                                    // object. If filling fails, the string "false" is added to
                                    // that passenger's list, and the merge loop below skips that
                                    // passenger entirely.
                                    for (int j = 0; j < passengersData.Count; j++)
                                    {
                                        var passengerData = (Newtonsoft.Json.Linq.JObject)passengersData[j];
                                        string tempcoverTemplatePath = await WriteTextOnPdf(tCoverTemplateServerPath, tcoordinates, passengerData);
                                        PassengersPdfPathsList[j].Add(tempcoverTemplatePath);
                                        PassengersCoverLetters.Add(tempcoverTemplatePath);
                                    }
                                }

                                // The case copy is filled from the case's extracted data after the
                                // passenger copies, because the variable is then overwritten with
                                // the local temp path. With several cover template items, only the
                                // last filled case copy is kept in caseCoverLetterPath.
                                tCoverTemplateServerPath = await WriteTextOnPdf(tCoverTemplateServerPath, tcoordinates, extractedData);
                                caseCoverLetterPath = tCoverTemplateServerPath;
                                Pdfpaths.Add(caseCoverLetterPath);
                            }
                            else
                            {
                                Pdfpaths.Add(tCoverTemplateServerPath);
                            }
                        }

                        // Marketing library files go into the case packet and into every passenger
                        // packet at this position.
                        if (item.type == "marketinglibrary")
                        {
                            string marketingLibraryPath = await _objectStorageService.GetObject(_fileRepo.GetMarketingLibraryAsync(item.Id).Result.FilePath, 30);
                            Pdfpaths.Add(marketingLibraryPath);

                            PassengersPdfPathsList.ForEach(x => x.Add(marketingLibraryPath));
                        }
                    }

                    // Configured storage folders. Finalized packets and the case cover letter go
                    // under FinalizedCases, and passenger cover letters go under CoverTemplates.
                    string finalizedPath = _config["FilePaths:FinalizedCases"];
                    string finalizedcoverPath = _config["FilePaths:CoverTemplates"];

                    // A list containing "false" had a cover letter that failed to fill, so that
                    // passenger gets no packet or passenger record.
                    foreach (var PassengersPdfPaths in PassengersPdfPathsList.Where(x => !x.Contains("false")))
                    {
                        // The list's position is its passenger's, whatever was skipped before it.
                        int count = PassengersPdfPathsList.IndexOf(PassengersPdfPaths);
                        // The file name is "Passenger-", a random number and the case name. The
                        // random part makes collisions between passengers of one case unlikely,
                        // but does not rule them out.
                        string PassengermergedCasePath = await MergePDFs(PassengersPdfPaths, "Passenger-" + GenerateRandomNumber().ToString() + c.CaseName!);
                        // A failed merge returns "false". Opening a file of that name then fails,
                        // so "false" comes back here and the passenger is skipped.
                        string tPassengerPath = await SaveFinalizedCaseToServer(PassengermergedCasePath, finalizedPath, c.CaseName);
                        if (tPassengerPath != "false")
                        {
                            // PassengersCoverLetters is indexed by passenger only while a single
                            // cover template item is present. With two passengers and two
                            // templates it holds p0t1, p1t1, p0t2, p1t2, so index 1 picks p1t1.
                            string path = count < PassengersCoverLetters.Count ? PassengersCoverLetters[count] : string.Empty;
                            string tCoverTemplatepath = string.Empty;
                            if (!string.IsNullOrEmpty(path))
                            {
                                // Uploading deletes the local cover letter, which is why this runs
                                // only after the passenger merge has already read it.
                                tCoverTemplatepath = await SaveFinalizedCaseToServer(path, finalizedcoverPath, c.CaseName);
                            }
                            var passData = (Newtonsoft.Json.Linq.JObject)passengersData[count];

                            // A passenger with no "Name" is stored with an empty name.
                            await _fileRepo.AddPassenger(c, tPassengerPath, passData["Name"]?.Value<string>() ?? string.Empty, tCoverTemplatepath);
                        }
                    }

                    // The case packet holds the report pages, the case-filled cover letter and the
                    // marketing files, without the passenger cover letters.
                    var mergePath = await MergePDFs(Pdfpaths, "Case-" + GenerateRandomNumber().ToString() + c!.CaseName!);
                    if (mergePath != "false")
                    {

                        //finalization of the case 
                        string tCasePath = await SaveFinalizedCaseToServer(mergePath, finalizedPath, c.CaseName);
                        // Uploading deletes the local file, so this comes after the merge above
                        // has read it. With no cover template the path is empty, the file open
                        // fails, and "false" is passed to the repository as the cover path.
                        string tCoverTemplateUrlPath = await SaveFinalizedCaseToServer(caseCoverLetterPath, finalizedPath, c.CaseName);

                        if (tCasePath != "false")
                        {
                            // Set on the case object before it and the whole item list are handed
                            // to the repository's FinalizeCase.
                            c.FinalizedDocumentPath = tCasePath;

                            await _fileRepo.FinalizeCase(flist, c, tCoverTemplateUrlPath);
                        }
                    }

                    // Clean up temporary data for this iteration
                    Pdfpaths.Clear();
                    PassengersPdfPathsList.Clear();
                    // The upload above already deletes this file. This check removes it when the
                    // case merge failed and that upload never ran.
                    if (File.Exists(caseCoverLetterPath))
                    {
                        File.Delete(caseCoverLetterPath);
                    }
                    caseCoverLetterPath = string.Empty;
                }
                // Runs once, after every case has been processed. It uses the reportId taken from
                // the job's item list.
                var getReportById = await _context.Reports.Where(r => r.Id == reportId).FirstOrDefaultAsync();
                getReportById.IsDownloadable = true;
                _context.Reports.Update(getReportById);
                await _context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Sets the report's IsDownloadable to false, queues ProcessFinalizeTaskJob, and then calls
        /// the repository's FinalizeCase within the request. The queued job and that repository
        /// call run independently of each other. Any exception, such as a missing "case" item
        /// making the lookup throw, is returned as a 500 carrying the exception message.
        /// </summary>
        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> FinalizeCase(System.Collections.Generic.List<DataLayer.Dtos.FileDto.FinalizeCaseDtos.FinalizeCaseDto2> finalizeCaseDto)
        {
            try
            {
                // The first item of type "case" names the case. myCase.Report must be loaded,
                // because its Id is read next.
                var myCase = await _fileRepo.GetCaseAsync(finalizeCaseDto.Where(x => x.type == "case").FirstOrDefault().Id);
                var report = await _context.Reports.Where(r => r.Id == myCase.Report.Id).FirstOrDefaultAsync();
                report.IsDownloadable = false;
                _context.Reports.Update(report);
                _context.Cases.Update(myCase);
                await _context.SaveChangesAsync();

                // The job is queued before the repository call below, so it may start before that
                // call finishes.
                _ = BackgroundJob.Enqueue(() => ProcessFinalizeTaskJob(finalizeCaseDto));

                await _fileRepo.FinalizeCase(finalizeCaseDto);

                return new DataLayer.Utils.ResponseType
                {
                    StatusCode = 200,
                    Title = "Case finalized successfully."
                };
            }
            catch (System.Exception ex)
            {
                return new DataLayer.Utils.ResponseType
                {
                    StatusCode = 500,
                    Title = ex.Message
                };
            }
        }
        /// <summary>
        /// Each item type here can create the per-passenger lists if none exist yet, so, as in
        /// the bulk job, the "case" item need not come first in the sequence.
        /// </summary>
        public async Task ProcessFinalizeTaskJob(System.Collections.Generic.List<DataLayer.Dtos.FileDto.FinalizeCaseDtos.FinalizeCaseDto2> finalizeCaseDto)
        {
            {
                // Same flow as the bulk job, but for one case. The passenger lists are created by
                // whichever item comes first instead of up front.
                List<string> Pdfpaths = new List<string>();
                List<List<string>> PassengersPdfPathsList = new List<List<string>>();
                List<string> PassengersCoverLetters = new List<string>();
                // The case must come with its Report loaded, since PoliceTemplateId is read from
                // it.
                var myCase = await _fileRepo.GetCaseAsync(finalizeCaseDto.Where(x => x.type == "case").FirstOrDefault().Id);
                var policeTemplateCoordinate = await _context.Coordinates.Include(x => x.PlaceHolder).Where(x => x.PoliceTemplateId == myCase.Report.PoliceTemplateId).ToListAsync();
                var extractedData = Newtonsoft.Json.Linq.JObject.Parse(myCase.ExtractedData);

                var passengersData = Newtonsoft.Json.Linq.JArray.Parse(myCase.ExtraData);

                string caseCoverLetterPath = string.Empty;
                for (int i = 0; i < finalizeCaseDto.Count(); i++)
                {
                    var item = finalizeCaseDto.Where(x => x.sequence == i).FirstOrDefault();
                    if (item.type == "case")
                    {
                        string casePath = await _objectStorageService.GetObject(myCase.FilePath, 30);
                        Pdfpaths.Add(casePath);
                        // The first list-creating item adds one list per passenger. For example, a
                        // cover at sequence 0 and the case at sequence 1 with two passengers first
                        // gives [[c0],[c1]], and the case path is then appended to both.
                        if (!PassengersPdfPathsList.Any())
                        {
                            for (int j = 0; j < passengersData.Count(); j++)
                            {
                                PassengersPdfPathsList.Add(new List<string> { casePath });
                            }
                        }
                        else
                        {
                            PassengersPdfPathsList.ForEach(x => x.Add(casePath));
                        }
                    }

                    if (item.type == "covertemplate")
                    {
                        string tCoverTemplateServerPath = await _objectStorageService.GetObject(_fileRepo.GetCoverTemplateAsync(item.Id).Result.FilePath, 30);

                        var res = await _fileRepo.GetCoordinatesForCoverTemplate(item.Id);
                        if (res.StatusCode == 200)
                        {
                            List<GarsaLia.Models.Coordinate> tcoordinates = (List<GarsaLia.Models.Coordinate>)res.Data;
                            foreach (var placeHolder in tcoordinates)
                            {
                                if (policeTemplateCoordinate.Any(x => x.PlaceHolder.Name.ToLower() == placeHolder.PlaceHolder.Name.ToLower()))
                                {
                                    var pc = policeTemplateCoordinate.Where(x => x.PlaceHolder.Name.ToLower() == placeHolder.PlaceHolder.Name.ToLower()).FirstOrDefault();
                                    placeHolder.BoxHeight = pc.BoxHeight;
                                    placeHolder.BoxWidth = pc.BoxWidth;
                                }
                            }
                            if (passengersData.Count > 0)
                            {

                                var coverLettersList = new List<string>();
                                for (int j = 0; j < passengersData.Count; j++)
                                {
                                    var passengerData = (Newtonsoft.Json.Linq.JObject)passengersData[j];
                                    string tempcoverTemplatePath = await WriteTextOnPdf(tCoverTemplateServerPath, tcoordinates, passengerData);
                                    coverLettersList.Add(tempcoverTemplatePath);
                                }
                                if (coverLettersList.Any())
                                {
                                    // coverLettersList has one entry per passenger, and any
                                    // existing lists were made with the same count, so position
                                    // index matches passenger index.
                                    if (PassengersPdfPathsList.Any())
                                    {
                                        int index = 0;
                                        foreach (var PassengerCoverLetter in coverLettersList)
                                        {
                                            PassengersPdfPathsList[index].Add(PassengerCoverLetter);
                                            PassengersCoverLetters.Add(PassengerCoverLetter);
                                            index++;
                                        }
                                    }
                                    else
                                    {
                                        // No item has created the lists yet, so each passenger's
                                        // list starts with their own cover letter.
                                        foreach (var PassengerCoverLetter in coverLettersList)
                                        {
                                            PassengersPdfPathsList.Add(new List<string> { PassengerCoverLetter });
                                            PassengersCoverLetters.Add(PassengerCoverLetter);
                                        }
                                    }
                                }
                            }

                            tCoverTemplateServerPath = await WriteTextOnPdf(tCoverTemplateServerPath, tcoordinates, extractedData);
                            caseCoverLetterPath = tCoverTemplateServerPath;
                            Pdfpaths.Add(caseCoverLetterPath);
                        }
                        else
                        {
                            // When the coordinates fail to load, the blank template also goes into
                            // every existing passenger list. If no lists exist yet, none are
                            // created here, and later items create them without this template.
                            Pdfpaths.Add(tCoverTemplateServerPath);
                            PassengersPdfPathsList.ForEach(x => x.Add(tCoverTemplateServerPath));
                        }
                    }

                    if (item.type == "marketinglibrary")

                    {
                        string marketingLibraryPath = await _objectStorageService.GetObject(_fileRepo.GetMarketingLibraryAsync(item.Id).Result.FilePath, 30);
                        Pdfpaths.Add(marketingLibraryPath);
                        if (PassengersPdfPathsList.Any())
                        {
                            PassengersPdfPathsList.ForEach(x => x.Add(marketingLibraryPath));
                        }
                        else
                        {
                            // With an empty passenger array no lists are made, and the passenger
                            // loop below does nothing.
                            for (int j = 0; j < passengersData.Count(); j++)
                            {
                                PassengersPdfPathsList.Add(new List<string> { marketingLibraryPath });
                            }
                        }

                    }
                }

                string finalizedPath = _config["FilePaths:FinalizedCases"];
                string finalizedcoverPath = _config["FilePaths:CoverTemplates"];

                foreach (var PassengersPdfPaths in PassengersPdfPathsList.Where(x => !x.Contains("false")))
                {
                    // The list's position is its passenger's, whatever was skipped before it.
                    int count = PassengersPdfPathsList.IndexOf(PassengersPdfPaths);
                    string PassengermergedCasePath = await MergePDFs(PassengersPdfPaths, "Passenger-" + GenerateRandomNumber().ToString() + myCase!.CaseName!);
                    string tPassengerPath = await SaveFinalizedCaseToServer(PassengermergedCasePath, finalizedPath, myCase.CaseName);
                    // An upload that failed, including one given "false" by a failed merge, leaves
                    // this passenger without a record.
                    if (tPassengerPath == "false")
                    {
                        continue;
                    }
                    string tCoverTemplatepath = count < PassengersCoverLetters.Count ? PassengersCoverLetters[count] : string.Empty;
                    string savedCoverTemplate = string.Empty;
                    if (!string.IsNullOrEmpty(tCoverTemplatepath))
                    {
                        savedCoverTemplate = await SaveFinalizedCaseToServer(tCoverTemplatepath, finalizedcoverPath, myCase.CaseName);
                    }

                    var passData = (Newtonsoft.Json.Linq.JObject)passengersData[count];
                    string pname = string.Empty;
                    // A missing "Name" key makes the indexer return null, and the exception caught
                    // below leaves the name empty.
                    try
                    {
                        pname = passData["Name"].Value<string>();

                    }
                    catch (Exception ex)
                    {
                        pname = string.Empty;
                    }
                    await _fileRepo.AddPassenger(myCase, tPassengerPath, pname, savedCoverTemplate);

                }
                // The random prefix gives the case packet a temp file name separate from the
                // passenger packets of the same case.
                var mergePath = await MergePDFs(Pdfpaths, "Case-" + GenerateRandomNumber().ToString() + myCase!.CaseName!);
                if (mergePath != "false")
                {

                    string serverMergedPath = await SaveFinalizedCaseToServer(mergePath, finalizedPath, myCase.CaseName);
                    // Saved to the FinalizedCases folder like the packet itself. With no filled
                    // cover letter the path is empty and "false" is stored.
                    string serverCoverTemplatePath = await SaveFinalizedCaseToServer(caseCoverLetterPath, finalizedPath, myCase.CaseName);

                    if (serverMergedPath != "false")
                    {
                        // A fresh context is used for the final update. The case is read again
                        // with its Report so the report flag can be cleared in the same save.
                        using (var dbContext = new GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext(_dbOptions))
                        {
                            // Attach and update case details
                            var caseDetail = await dbContext.Cases
                                .Include(c => c.Report)
                                .FirstOrDefaultAsync(c => c.Id == myCase.Id);

                            caseDetail.FinalizedDocumentPath = serverMergedPath;
                            caseDetail.CoverTempaltePath = serverCoverTemplatePath;
                            // The case and its report become downloadable only when the merged
                            // packet was uploaded. On any earlier failure the report's flag stays
                            // false.
                            caseDetail.IsDownloadable = true;
                            dbContext.Cases.Update(caseDetail);
                            var report = await dbContext.Reports.Where(r => r.Id == caseDetail.Report.Id).FirstOrDefaultAsync();
                            report.IsDownloadable = true;
                            dbContext.Reports.Update(report);
                            // Save changes
                            await dbContext.SaveChangesAsync();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new Random on each call. The result n satisfies 9999 ≤ n &lt; 1,000,000,000,
        /// so it has four to nine digits.
        /// </summary>
        private int GenerateRandomNumber()
        {
            // Create a new instance of the Random class
            Random random = new Random();

            // Generate a random number between 9999 (inclusive) and 1000000000 (exclusive)
            int randomNumber = random.Next(9999, 1000000000);
            return randomNumber;
        }

        /// <summary>
        /// Downloads the template over HTTP, stamps each coordinate's value onto its page, and
        /// writes the result to a new temp PDF. It returns that path, which the caller must delete,
        /// or "false" on any failure.
        /// </summary>
        public async System.Threading.Tasks.Task<string> WriteTextOnPdf(string coverTemplateUrl, List<GarsaLia.Models.Coordinate> coordinates, Newtonsoft.Json.Linq.JObject extractedData)
        {
            string tempPath = System.IO.Path.GetTempPath();
            string tempFileName = System.IO.Path.GetRandomFileName();
            // A random name plus ".pdf" keeps the many filled copies of one template apart in the
            // temp folder.
            string outputPdfPath = System.IO.Path.Combine(tempPath, tempFileName + ".pdf");

            try
            {
                using (var httpClient = new HttpClient())
                {
                    var pdfBytes = await httpClient.GetByteArrayAsync(coverTemplateUrl);

                    // Create a MemoryStream for the input PDF file
                    using (var inputPdfStream = new MemoryStream(pdfBytes))
                    {
                        // Create a FileStream for the output PDF file
                        using (var outputPdfStream = new FileStream(outputPdfPath, FileMode.Create, FileAccess.Write))
                        {
                            // Create a PdfReader to read the input PDF file
                            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(inputPdfStream);

                            // Create a PdfStamper to manipulate the input PDF file
                            PdfStamper stamper = new PdfStamper(reader, outputPdfStream);

                            List<string> textNames = new List<string>();

                            foreach (var coordinate in coordinates)
                            {
                                // Check if the page number is within the range of the PDF
                                if (coordinate.PageNo >= 1 && coordinate.PageNo <= reader.NumberOfPages)
                                {
                                    // Text is drawn on the layer above the page's existing
                                    // content.
                                    var cb = stamper.GetOverContent(coordinate.PageNo);

                                    float extraYCoordinate = -100;
                                    float x = (float)coordinate.X1;
                                    // Y1 is measured from the top, while PDF space starts at the
                                    // bottom left, so it is flipped against the page height. With
                                    // the -100 and +106 below, y = height − Y1 + 6. For a 792-high
                                    // page with Y1 = 200, y is 598.
                                    float y = reader.GetPageSize(coordinate.PageNo).Height - (float)coordinate.Y1+extraYCoordinate;
                                    float padding = 106;
                                    y=y+padding;
                                    float width = (float)coordinate.BoxWidth;
                                    float height = (float)coordinate.BoxHeight;
                                    var column = new ColumnText(cb);
                                    // The fourth argument is the column's other y edge, so
                                    // BoxHeight acts as a y coordinate here rather than a size.
                                    // The width gets 300 extra points. With y = 598 and BoxHeight
                                    // = 20, the column spans 20 to 598, and text starts from the
                                    // upper edge.
                                    column.SetSimpleColumn(x, y, x + width+300, height);
                                    Font font = new Font();

                                    // Assign the value from JObject to the text
                                    switch (coordinate.PlaceHolder.Name.ToLower())
                                    {
                                        case "name":
                                        case "city":
                                        case "address":
                                        case "zipcode":
                                        case "state":
                                        case "zip code":
                                        case "city, state, zipcode":
                                        case "city,state,zipcode":
                                            if (!textNames.Contains(coordinate.PlaceHolder.Name.ToLower()))
                                            {
                                                textNames.Add(coordinate.PlaceHolder.Name.ToLower());
                                                // Standard Type 1 font with Cp1252 encoding and no
                                                // embedding, so characters outside that code page
                                                // cannot be drawn.
                                                font = new Font(BaseFont.CreateFont("Times-Bold", "Cp1252", false), 14.5f);

                                            }
                                            else
                                            {
                                                font = new Font(BaseFont.CreateFont("Times-Roman", "Cp1252", false), 8.5f);

                                                if (coordinate.PlaceHolder.Name.ToLower() == "name")
                                                {
                                                    // Later "name" instances get a trailing comma and
                                                    // skip the shared code below, so the value is
                                                    // written only once per box; a missing value
                                                    // leaves the box blank.
                                                    try
                                                    {
                                                        var val = extractedData[coordinate.PlaceHolder.Name].Value<string>().Trim();
                                                        val = val + ",";
                                                        column.AddText(new Phrase(val, font));
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        column.AddText(new Phrase("", font));
                                                    }
                                                    column.Go();
                                                    continue;

                                                }
                                            }

                                            // The first box of an address-style name, and any
                                            // later box other than "name", falls through to the
                                            // shared code below, which writes the plain value.
                                            break;
                                        default:
                                            // Set default font
                                            font = new Font(BaseFont.CreateFont("Times-Roman", "Cp1252", false), 8.5f);
                                            break;
                                    }

                                    // The JSON key must match the placeholder name exactly,
                                    // including case. A missing key or a null value throws, and an
                                    // empty phrase is added instead.
                                    try
                                    {
                                        column.AddText(new Phrase(extractedData[coordinate.PlaceHolder.Name].Value<string>().Trim(), font));

                                    }
                                    catch (Exception ex)
                                    {
                                        column.AddText(new Phrase("", font));

                                    }
                                    column.Go();
                                }
                            }

                            // Close the PdfStamper and PdfReader
                            stamper.Close();
                            reader.Close();
                        }
                    }
                }
                // The path is returned only after every stream has been disposed, so the file is
                // complete when callers merge or upload it.
                return outputPdfPath;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"An exception occurred: {ex.Message}");
                // Callers treat "false" as a failed step. MergePDFs skips it, and a passenger list
                // that contains it is skipped.
                return "false";
            }
        }

        /// <summary>
        /// Uploads a local temp file under finalizedPath + "/" + its file name and returns that
        /// storage path, or "false". For example, folder "finalized" and temp file
        /// "Case-123456x.pdf" give "finalized/Case-123456x.pdf". The caseName is used only as the
        /// form file's name.
        /// </summary>
        public async System.Threading.Tasks.Task<string> SaveFinalizedCaseToServer(string tempFilePath, string finalizedPath, string caseName)
        {
            try
            {
                using (var fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    var formFile = new FormFile(fileStream, 0, fileStream.Length, caseName, Path.GetFileName(tempFilePath))
                    {
                        Headers = new HeaderDictionary(),
                        ContentType = "application/pdf"
                    };
                    string fileName = formFile.FileName ?? "";


                    string path = finalizedPath + "/" + fileName;
                    await _objectStorageService.CreateObject(path, formFile);

                    return path;
                }
            }
            catch (System.Exception ex)
            {
                Console.WriteLine(ex.Message);
                return "false";
            }
            finally
            {
                // The temp file is deleted whether or not the upload worked, so callers must
                // finish reading it before calling this.
                if (System.IO.File.Exists(tempFilePath))
                    System.IO.File.Delete(tempFilePath);
            }
        }

        /// <summary>
        /// Copies every page of each input, in list order, into one temp file named after caseName,
        /// skipping any path that contains "false". For example, ["a.pdf", "false", "b.pdf"] gives
        /// a's pages followed by b's. On failure the partial file is deleted and "false" is
        /// returned.
        /// </summary>
        public async System.Threading.Tasks.Task<string> MergePDFs(List<string> inputPdfPaths, string caseName)
        {
            string tempFileName = string.Empty;
            try
            {
                string tempPath = System.IO.Path.GetTempPath();
                // GetFileName drops any directory part of caseName, so the output always lands
                // directly in the temp folder.
                tempFileName = System.IO.Path.Combine(tempPath, System.IO.Path.GetFileName(caseName ?? ""));
                Console.WriteLine(tempPath);
                Console.WriteLine(tempFileName);
                using System.IO.FileStream outputStream = new System.IO.FileStream(tempFileName, FileMode.Create);
                var doc = new iTextSharp.text.Document();
                var writer = new PdfCopy(doc, outputStream);

                doc.Open();

                foreach (string path in inputPdfPaths.Where(x => !x.Contains("false")))
                {
                    using PdfReader reader = new PdfReader(path);

                    for (int pageNumber = 1; pageNumber <= reader.NumberOfPages; pageNumber++)
                    {
                        PdfImportedPage importedPage = writer.GetImportedPage(reader, pageNumber);
                        writer.AddPage(importedPage);
                    }
                    reader.Close();
                }
                doc.Close();
                return tempFileName;
            }
            catch (Exception ex)
            {
                Console.WriteLine("exception in Merged Pdf " + ex.Message);
                if (System.IO.File.Exists(tempFileName))
                    System.IO.File.Delete(tempFileName);
                return "false";
            }
        }

        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> UpdateCaseDetails(System.Guid caseId, Newtonsoft.Json.Linq.JObject caseData)
        {
            return await _fileRepo.UpdateCaseDetails(caseId, caseData);
        }

        /// <summary>
        /// Saves the new case row and updates the report counters right away, then queues SaveCase
        /// to build the case's PDF in the background. The 200 response carries the case before its
        /// file exists in storage. A missing report gives 404, and any exception gives 500 with its
        /// message.
        /// </summary>
        public async System.Threading.Tasks.Task<DataLayer.Utils.ResponseType> AddManualCase(DataLayer.Dtos.CaseDtos.AddMannualCaseDto dto)
        {
            try
            {
                Guid userId = _jwtToken.ExtractUserId();
                var user = await _context.Users
                    .Where(u => u.Id == userId)
                    .Include(u => u.Role)
                        .ThenInclude(r => r.Permissions)
                            .ThenInclude(p => p.AppService)
                    .FirstOrDefaultAsync();


                var report = await _context.Reports
                .Include(r => r.Cases)
                .FirstOrDefaultAsync(r => r.Id == dto.reportId);

                if (report == null)
                {
                    return new DataLayer.Utils.ResponseType { StatusCode = 404, Title = "Report not found." };
                }

                var newCase = new GarsaLia.Models.Case
                {
                    Pages = $"{dto.StartPage}-{dto.EndPage}",
                    ExtractedData = dto.caseData.ToString(),
                    ReportId = dto.reportId,
                    CaseExtractionMethod = DataLayer.Configurations.CaseExtractionMethod.Manual
                };
                // Property names are compared ignoring case. If the JSON has both "Name" and
                // "name", the later one sets ClientName.
                foreach (var prop in dto.caseData.Properties())
                {
                    if (prop.Name.ToLower() == "name")
                    {
                        newCase.ClientName = prop.Value.ToString();
                    }
                    if (prop.Name.ToLower() == "case no")
                    {
                        newCase.CaseNo = prop.Value.ToString();
                    }
                }

                string outputCasePath = _config["FilePaths:Cases"];

                // The case number is based on the cases already loaded, before this one is added.
                // A report "report.pdf" with four cases gives
                // "report_<yyyyMMddHHmmss>_Case-5.pdf", using the local time.
                int caseCount = report.Cases.Count();
                var coordinates = await _context.Coordinates.Where(c => c.PoliceTemplateId == report.PoliceTemplateId).ToListAsync();

                string caseName = $"{Path.GetFileNameWithoutExtension(report.Name)}_{DateTime.Now:yyyyMMddHHmmss}_Case-{caseCount + 1}{Path.GetExtension(report.Name)}";
                newCase.CaseName = caseName;
                // SaveCase uploads to the same configured folder using this caseName.
                newCase.FilePath = outputCasePath + "/" + caseName;
                _context.Cases.Add(newCase);
                report.TotalCases += 1;
                report.ExtractedManually += 1;
                _context.Reports.Update(report);
                // The case row and the counter changes are written in one save. newCase.Id is read
                // only after this save, by which point the key is set.
                await _context.SaveChangesAsync();

                // The address of the report's stored PDF is resolved now and passed to the job,
                // which opens it with PdfReader.
                var fileToSave = await _objectStorageService.GetObject(report.FilePath, 30);

                // Hangfire serializes every argument, including the coordinates list, and runs
                // SaveCase later on an instance it creates.
                var jobId = BackgroundJob.Enqueue(() => SaveCase(fileToSave, dto.StartPage, dto.EndPage, report.Name, caseName, coordinates, caseCount + 1, newCase.Id));
                Console.WriteLine("JOB ID ********************** " + jobId);

                return new DataLayer.Utils.ResponseType { StatusCode = 200, Title = "Case added successfully.", Data = newCase };
            }
            catch (Exception ex)
            {
                return new DataLayer.Utils.ResponseType { StatusCode = 500, Title = ex.Message };
            }
        }

        /// <summary>
        /// On any failure the job fails, so Hangfire logs and retries it, and the case stays in
        /// processing; only a successful upload clears IsProcessing.
        /// </summary>
        public async Task SaveCase(string filePath, int startPage, int endPage, string reportName, string caseName, List<GarsaLia.Models.Coordinate> coordinates, int caseCounter, System.Guid caseId)
        {
            string path = _config["FilePaths:Cases"];
            string tempPath = System.IO.Path.GetTempPath();
            // The temp file is named after caseName, without any directory part, and is deleted in
            // the finally block below.
            string tempFilePath = System.IO.Path.Combine(tempPath, System.IO.Path.GetFileName(caseName ?? ""));
            try
            {

                using (var pdfStream = ExtractPdfPages(filePath, startPage, endPage))
                {
                    // MemoryStream.ToArray returns all written bytes whatever the stream's
                    // position, even after the stream has been closed.
                    var pdfBytes = pdfStream.ToArray();

                    File.WriteAllBytes(tempFilePath, pdfBytes);
                }
                using (var fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite))
                {
                    var formFile = new FormFile(fileStream, 0, fileStream.Length, caseName, Path.GetFileName(tempFilePath))
                    {
                        Headers = new HeaderDictionary(),
                        ContentType = "application/pdf"
                    };
                    // Unlike SaveFinalizedCaseToServer, this passes the folder and caseName
                    // separately to CreateObject.
                    await _objectStorageService.CreateObject(path, formFile, caseName);
                }
                System.Console.WriteLine("File added on the server....");
                // A fresh context is used because the job runs outside the request that created
                // the case.
                using (var dbContext = new GarsaLia.Models.PrmsPrmsDbContext.PrmsDbContext(_dbOptions))
                {
                    var processedCase = await dbContext.Cases.Where(c => c.Id == caseId).FirstOrDefaultAsync();

                    // If the case no longer exists, processedCase is null, and the exception that
                    // follows fails the job.
                    processedCase.IsProcessing = false;
                    dbContext.Cases.Update(processedCase);
                    await dbContext.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally
            {
                // Clean up the temporary file
                try
                {
                    // Cleanup errors are suppressed so they cannot replace the exception being
                    // rethrown.
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }
                catch (Exception ex)
                {
                    // suppress
                }
            }
        }
        /// <summary>
        /// StartPage and EndPage are 1-based and inclusive; an error, such as an out-of-range
        /// page, is thrown to the caller rather than returning a partial or empty stream.
        /// </summary>
        private MemoryStream ExtractPdfPages(string filePath, int startPage, int endPage)
        {
            // The returned stream belongs to the caller. The reader, document and copy are all
            // disposed before it is returned.
            var outputStream = new MemoryStream();
            try
            {
                using (var reader = new PdfReader(filePath))
                {
                    using (var document = new Document())
                    {
                        using (var copy = new PdfCopy(document, outputStream))
                        {
                            document.Open();

                            // The page range is inclusive. For example, startPage 3 and endPage 5
                            // copy pages 3, 4 and 5.
                            for (int pageNumber = startPage; pageNumber <= endPage; pageNumber++)
                            {
                                PdfImportedPage page = copy.GetImportedPage(reader, pageNumber);
                                copy.AddPage(page);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            return outputStream;
        }

        /// <summary>
        /// Passed straight to the repository, with nothing added here.
        /// </summary>
        public async Task<DataLayer.Utils.ResponseType> ViewReportForNewCaseById(System.Guid reportId)
        {
            return await _fileRepo.ViewReportForNewCaseById(reportId);
        }
    }
}
