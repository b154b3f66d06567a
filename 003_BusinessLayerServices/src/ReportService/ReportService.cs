/*
 * Splits an uploaded PDF report into one PDF per case, reads template-defined fields from each
 * case, and records the result. UploadReport loads the template's field coordinates and hands them
 * to ProcessReport. ProcessReport stores the original file, copies it to a temp file and scans
 * each page through the Python PyMuPDF module (fitz) for a "Page N of M" marker. Each page marked
 * 1 starts a case, which SaveCase cuts out with iTextSharp, reads fields from with
 * ExtractTextFromPDF and uploads. The Python engine is set up once per process under a static flag
 * and lock, and CasesCounter numbers the cases within one report.
 */
using DataLayer.Dtos.ReportDto;
using DataLayer.Repositories.ReportRepository;
using DataLayer.Utils;
using System.Text.RegularExpressions;
using DataLayer.Utils.ObjectStorage;
using Python.Runtime;
using GarsaLia.Models;
using Microsoft.Extensions.Configuration;
using System;
using Microsoft.Extensions.Hosting;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using iTextSharp.text.pdf;
using iTextSharp.text;

namespace BusinessLayer.Services.ReportService
{
    public class ReportService : IReportService
    {
        /// <summary>
        /// Static, so the DLL path is set once per process and not once per service instance; it is
        /// only read and written inside the _pythonLock block.
        /// </summary>
        private static bool _isPythonInitialized = false;
        private static readonly object _pythonLock = new object();
        private readonly IReportRepository _reportRepository;
        private readonly IConfiguration _configuration;
        private readonly IObjectStorageService _objectStorageService;
        private readonly IWebHostEnvironment _environment;
        private readonly ILogger<ReportService> _logger;
        /// <summary>
        /// Numbers the cases of the report being processed (Case-1, Case-2, ...) for their file
        /// names; SaveCase increments it and ProcessReport resets it to 0 after the last page.
        /// </summary>
        private int CasesCounter = 0;

        public ReportService(IReportRepository reportRepository, IConfiguration configuration, IObjectStorageService objectStorageService, IWebHostEnvironment environment, ILogger<ReportService> logger)
        {
            _environment = environment;
            _logger = logger;
            _reportRepository = reportRepository;
            _configuration = configuration;
            _objectStorageService = objectStorageService;
        }

        /// <summary>
        /// Runs in three steps and stops at the first non-200 response, returning it unchanged. The
        /// report is written to the repository only after the file and all its cases have been
        /// stored, so a failed split leaves no database record.
        /// </summary>
        public async Task<ResponseType> UploadReport(UploadReportDto uploadReportDto, string reportPath, Guid userId)
        {
            var coordinatesResponse = await _reportRepository.GetCoordinatesForTemplate(uploadReportDto.PoliceTemplateId);
            if (coordinatesResponse.StatusCode != 200)
            {
                return coordinatesResponse;
            }

            // The repository returns the coordinate list untyped in Data, so the cast assumes a
            // 200 response always carries a List<Coordinate>.
            var coordinates = (List<Coordinate>)coordinatesResponse.Data;
            var processResponse = await ProcessReport(uploadReportDto, reportPath, coordinates);
            
            if (processResponse.StatusCode != 200)
            {
                return processResponse;
            }

            return await _reportRepository.UploadReport(uploadReportDto, userId);
        }

        /// <summary>
        /// Only points Python.NET at the interpreter DLL chosen by environment; the engine itself
        /// is started by the caller after this returns. A failure is written to the console and the
        /// flag stays false, so the next upload tries again.
        /// </summary>
        private void InitializePythonRunTime()
        {
            if (_isPythonInitialized)
            {
                return;
            }

            try
            {
                Runtime.PythonDLL = _environment.IsProduction()
                                        ? _configuration["PythonDll:DllPathProd"]
                                        : _configuration["PythonDll:DllPathDev"];                
                _isPythonInitialized = true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error initializing Python: " + ex.Message);
            }
        }

        /// <summary>
        /// Missing files are ignored, so this can be called with a path that was never created;
        /// delete errors reach the caller.
        /// </summary>
        private void RemoveFileFromServer(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns 200 with the filled DTO in Data, or 500 with the error text in Title. The temp
        /// copy is needed because fitz and iTextSharp both open the report by file path, not by
        /// stream.
        /// </summary>
        private async Task<ResponseType> ProcessReport(UploadReportDto uploadReportDto, string reportPath, List<Coordinate> coordinates)
        {

            // Appends a second-precision timestamp, so "report.pdf" becomes
            // "report_yyyyMMddHHmmss.pdf"; two uploads of the same name in the same second get the
            // same name.
            string fileName = $"{Path.GetFileNameWithoutExtension(uploadReportDto.Report.FileName)}_{DateTime.Now:yyyyMMddHHmmss}{Path.GetExtension(uploadReportDto.Report.FileName)}";
            uploadReportDto.FilePath = reportPath + '/' + fileName;
            dynamic res = await _objectStorageService.CreateObject(reportPath, uploadReportDto.Report, fileName);
            
            // Only an explicit 500 from storage stops processing; any other status goes on to the
            // split.
            if (res.StatusCode == 500)
            {
                return new ResponseType { StatusCode = 500, Title = res.Message };
            }

            uploadReportDto.ReportName = fileName;
            uploadReportDto.uploadCaseDtos = new List<UploadReportDto.UploadCaseDto>();

            // Initialize Python Runtime
            // The engine starts once for the program, under a lock so that two first uploads don't
            // both start it: it cannot start again after a shutdown, and each upload then takes
            // the interpreter lock on its own thread.
            lock (_pythonLock)
            {
                InitializePythonRunTime();
                if (!PythonEngine.IsInitialized)
                {
                    PythonEngine.Initialize();
                    PythonEngine.BeginAllowThreads();
                }
            }
            // Declared outside the try so the catch block can delete whatever temp copy was made
            // before the failure.
            string tempFilePath = string.Empty;
            try
            {
                using (Py.GIL())
                {
                    // Importing Required Module
                    dynamic fitz = Py.Import("fitz");

                    // Copy the Report into Server for Processing
                    tempFilePath = Path.GetTempFileName();
                    // GetTempFileName already creates an empty file; FileMode.Create overwrites it
                    // with the uploaded bytes.
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Create))
                    {
                        uploadReportDto.Report.CopyTo(fileStream);
                    }

                    using (dynamic pdfDocument = fitz.open(tempFilePath))
                    {
                        int totalCases = 0;
                        int totalPages = pdfDocument.page_count;

                        int casePageOffset = 0;
                        // Matches markers such as "PAGE 2 OF 5" or "Page:3 of 7" in any case;
                        // group 1 is the page's number within its case and group 2 is the case
                        // length.
                        Regex pageNumberRegex = new Regex(@"PAGE\s?:?\s?(\d+)\s?OF\s?(\d+)", RegexOptions.IgnoreCase);
                        for (int pageNumber = 0; pageNumber < totalPages; pageNumber++)
                        {
                            casePageOffset++;
                            using (dynamic page = pdfDocument[pageNumber])
                            {
                                // Get Text of Page
                                string pageText = page.get_text();

                                Match match = pageNumberRegex.Match(pageText);
                                if (match.Success && match.Groups.Count >= 3)
                                {
                                    int pageNo = int.Parse(match.Groups[1].Value);
                                    int totalDocumentPages = int.Parse(match.Groups[2].Value);
                                    // Only the first page of each case starts a case, so pages
                                    // without a marker or with a number above 1 add nothing.
                                    // Example: a marker "Page 1 of 3" on zero-based page 4 gives
                                    // the range 5-7.
                                    if (pageNo == 1)
                                    {
                                        UploadReportDto.UploadCaseDto singleCaseObj = new UploadReportDto.UploadCaseDto();
                                        var start = pageNumber + 1;
                                        // Start and end are one-based and inclusive, matching what
                                        // ExtractPdfPages expects.
                                        var end = pageNumber + totalDocumentPages;
                                        singleCaseObj.Pages = $"{start}-{end}";
                                        // Waited for here, not awaited: the interpreter lock
                                        // belongs to this thread.
                                        SaveCase(tempFilePath, start, end, fileName, singleCaseObj, coordinates).GetAwaiter().GetResult();
                                        uploadReportDto.uploadCaseDtos.Add(singleCaseObj);
                                        totalCases++;
                                        casePageOffset = 0; // Reset the offset
                                    }
                                }
                            }
                        }

                        if (pdfDocument != null)
                        {
                            pdfDocument.close();
                            pdfDocument.Dispose();
                        }
                        uploadReportDto.TotalCases = totalCases;
                        uploadReportDto.TotalPages = totalPages;
                        uploadReportDto.ReportDate = DateTime.UtcNow;
                        // Resets numbering so the next report handled by this instance starts
                        // again at Case-1.
                        CasesCounter = 0;
                    }

                    // Deleted only after the fitz document is closed and all cases have been cut
                    // from it.
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }

                    return new ResponseType
                    {
                        StatusCode = 200,
                        Title = "File uploaded successfully.",
                        Data = uploadReportDto
                    };
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Removes the temp copy on failure; case files already uploaded to storage stay
                // there.
                RemoveFileFromServer(tempFilePath);
                return new ResponseType { StatusCode = 500, Title = ex.Message };
            }
        }

        /// <summary>
        /// Splits on single spaces, lower-cases each piece and capitalises its first letter.
        /// Example: the extracted "JOHN  SMITH " becomes "John  Smith ", since empty pieces between
        /// doubled or trailing spaces are kept.
        /// </summary>
        private static string CapitalizeEachWord(string input)
        {
            string[] words = input.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = words[i].Trim().ToLower();
                words[i] = CapitalizeWord(words[i]);
            }

            return string.Join(" ", words);
        }

        /// <summary>
        /// Empty and null words are returned as they are, so the index 0 access below never runs on
        /// an empty array.
        /// </summary>
        private static string CapitalizeWord(string word)
        {
            if (string.IsNullOrEmpty(word))
                return word;

            char[] chars = word.ToCharArray();
            chars[0] = char.ToUpper(chars[0]);
            return new string(chars);
        }

        /// <summary>
        /// Fills caseObj with the case's name, storage path and extracted fields, and throws if the
        /// page copy or the upload fails. It uses Python objects, so it must run while the caller
        /// holds the interpreter lock.
        /// </summary>
        private async Task SaveCase(string filePath, int startPage, int endPage, string reportName, UploadReportDto.UploadCaseDto caseObj, List<Coordinate> coordinates)
        {
            // Assign Case No
            CasesCounter++;

            // Extracting the pages
            string saveLocationPath = _configuration["FilePaths:Cases"];
            // The report name already carries its upload timestamp, so a case looks like
            // "report_<upload time>_<case time>_Case-2.pdf".
            string casename = $"{Path.GetFileNameWithoutExtension(reportName)}_{DateTime.Now:yyyyMMddHHmmss}_Case-{CasesCounter}{Path.GetExtension(reportName)}";
            string FilePath = saveLocationPath + '/' + casename;

            caseObj.CaseName = casename;
            caseObj.FilePath = FilePath;

            string systemTempDir = Path.GetTempPath();
            // The case is written under its own name in the system temp folder; it is read by fitz
            // for field extraction and then reopened for the upload.
            string tempFilePath = Path.Combine(systemTempDir, casename);

            try
            {
                using (MemoryStream tempMemoryStream = this.ExtractPdfPages(filePath, startPage, endPage))
                {
                    byte[] data = tempMemoryStream.ToArray();
                    File.WriteAllBytes(tempFilePath, data);
                }

                // Coordinates are read from the extracted case file, so each PageNo counts from
                // the case's first page and not from the report's.
                foreach (Coordinate c in coordinates)
                {
                    string textByCoordinate;
                    // The case number keeps its raw extracted text, trailing space included; every
                    // other field, the client name among them, is title-cased.
                    if (c.PlaceHolder.Name == "Case No")
                    {
                        textByCoordinate = ExtractTextFromPDF((float)c.X1, (float)c.Y1, (float)c.X2, (float)c.Y2, (float)c.CanvasWidth, (float)c.CanvasHeight, tempFilePath, c.PageNo);
                        caseObj.extracteddata[c.PlaceHolder.Name] = textByCoordinate;
                        caseObj.CaseNo = textByCoordinate;
                    }
                    else if (c.PlaceHolder.Name == "Name")
                    {
                        textByCoordinate = CapitalizeEachWord(ExtractTextFromPDF((float)c.X1, (float)c.Y1, (float)c.X2, (float)c.Y2, (float)c.CanvasWidth, (float)c.CanvasHeight, tempFilePath, c.PageNo));
                        caseObj.extracteddata[c.PlaceHolder.Name] = textByCoordinate;
                        caseObj.ClientName = textByCoordinate;
                    }
                    else
                    {
                        textByCoordinate = CapitalizeEachWord(ExtractTextFromPDF((float)c.X1, (float)c.Y1, (float)c.X2, (float)c.Y2, (float)c.CanvasWidth, (float)c.CanvasHeight, tempFilePath, c.PageNo));
                        caseObj.extracteddata[c.PlaceHolder.Name] = textByCoordinate;
                    }
                }
                
                // Wraps the temp file as an IFormFile so the same storage call that stores reports
                // can store the case.
                using (FileStream fileStream = new FileStream(tempFilePath, FileMode.Open, FileAccess.ReadWrite)) 
                {
                    IFormFile caseFile = new FormFile(fileStream, 0, fileStream.Length, casename, Path.GetFileName(tempFilePath))
                    {
                        Headers = new HeaderDictionary(),
                        ContentType = "application/pdf"
                    };

                    dynamic res = await _objectStorageService.CreateObject(saveLocationPath, caseFile, casename);
                    if (res.StatusCode == 500)
                    {
                        throw new Exception(res.Message);
                    }
                } 

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Check if the file exists and delete it if it does
                try
                {
                    // Delete errors are swallowed here so they never replace an exception raised
                    // in the try block.
                    if (File.Exists(tempFilePath))
                    {
                        File.Delete(tempFilePath);
                    }
                }
                catch (Exception)
                {
                }
            }
        }


        /// <summary>
        /// Copies pages startPage to endPage, one-based and inclusive, into a new PDF held in
        /// memory; the caller owns and disposes the returned stream.
        /// </summary>
        private MemoryStream ExtractPdfPages(string filePath, int startPage, int endPage)
        {
            MemoryStream outputPdfStream = new MemoryStream();
            try
            {
                using (PdfReader reader = new PdfReader(filePath))
                {
                    using (iTextSharp.text.Document document = new iTextSharp.text.Document())
                    {
                        using (PdfCopy writer = new PdfCopy(document, outputPdfStream))
                        {
                            document.Open();
                            for (int i = startPage; i <= endPage; i++)
                            {
                                PdfImportedPage page = writer.GetImportedPage(reader, i);
                                writer.AddPage(page);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
            return outputPdfStream;
        }

        private static string ExtractTextFromPDF(float x1, float y1, float x2, float y2, float canvas_width, float canvas_height, string filePath, int pageNo)
        {
            dynamic fitz = Py.Import("fitz");

            // Turns a one-based PageNo into fitz's zero-based index; a PageNo of 0 is treated as
            // the first page as well, so 0 and 1 both give index 0.
            int pageIndex = pageNo == 0 ? pageNo : pageNo - 1;
            string extractedText = "";

            dynamic pdfDocument = fitz.fitz.open(filePath);
            try
            {
                dynamic pageObj = pdfDocument[pageIndex];
                // Indexes 2 and 3 of the mediabox are its right and lower edges, taken here as the
                // page's width and height.
                float pageWidth = pageObj.mediabox[2];
                float pageHeight = pageObj.mediabox[3];

                // Scales the template rectangle from the canvas it was drawn on to PDF points.
                // Example: x1 = 100 on a 600-wide canvas over a 612-point page gives 102.
                float x1_Dash = (x1 / canvas_width) * pageWidth;
                float y1_Dash = (y1 / canvas_height) * pageHeight;
                float x2_Dash = (x2 / canvas_width) * pageWidth;
                float y2_Dash = (y2 / canvas_height) * pageHeight;

                // Each "words" entry is a tuple whose indexes 0 and 1 are the word's left and
                // upper coordinates and index 4 is its text.
                foreach (dynamic word in pageObj.get_text("words"))
                {
                    float x0 = word[0];
                    float bottom = word[1];

                    // A word is kept when its starting corner lies inside the rectangle, even if
                    // the rest of it extends past the edge.
                    if (x1_Dash <= x0 && x0 <= x2_Dash && y1_Dash <= bottom && bottom <= y2_Dash)
                    {
                        // Words are joined in the order fitz returns them, each followed by a
                        // space, so the result ends with a space or is empty when nothing matches.
                        extractedText += word[4] + ' ';
                    }
                }
            }
            finally
            {
                if (pdfDocument != null)
                {
                    pdfDocument.close();
                    pdfDocument.Dispose();
                }
            }

            return extractedText;
        }


        private void VerifyOrCreateDirectory(string dir)
        {
            if(!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// Writes the file under a timestamped name in reportPath, creating the folder if needed,
        /// and returns the full path in Data. A null file still returns 200, with an empty path.
        /// </summary>
        private ResponseType SaveReport(IFormFile file, string reportPath)
        {
            try
            {
                this.VerifyOrCreateDirectory(reportPath);

                string tempFilePath = string.Empty; // Initialize variable for temporary file path
                if (file != null)
                {
                    // Generate a unique filename including timestamp
                    string fileName = $"{Path.GetFileNameWithoutExtension(file.FileName)}_{DateTime.Now:yyyyMMddHHmmss}{Path.GetExtension(file.FileName)}";
                    tempFilePath = Path.Combine(reportPath, fileName);

                    // Save the file to the file system
                    using (var stream = new FileStream(tempFilePath, FileMode.Create))
                    {
                        file.CopyTo(stream);
                    }
                }
                return new ResponseType
                {
                    StatusCode = 200,
                    Title = "File Saved",
                    Data = tempFilePath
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
        /// Checks only the file name's extension, ignoring case, and not the file's content.
        /// </summary>
        public bool IsPdfFile(IFormFile file)
        {
            return file != null && string.Equals(Path.GetExtension(file.FileName), ".pdf", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Passes straight to the repository; no stored files are touched here.
        /// </summary>
        public async Task<ResponseType> Cancel(Guid ReportId)
        {
            return await _reportRepository.Cancel(ReportId);
        }

        public async Task<ResponseType> Avoid(AvoidReportDto dto, Guid userId)
        {
            return await _reportRepository.Avoid(dto, userId);
        }
    }
}
