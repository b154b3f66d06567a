/*
 * Builds a comma-separated report from a list of firm reports, writes it into an in-memory stream
 * and uploads it through the injected object storage service, returning the URL read from the
 * upload result. The upload method writes up to four sections in a fixed order: firm summary,
 * per-user stats, users by country and revenue. Each section appears only when its report type is
 * in the requested list, and the first three end with blank records. The finished stream is
 * rewound, wrapped as a form file and handed to the storage service. A second method writes any
 * typed list to a timestamped CSV file on local disk and does not touch storage.
 */
using CsvHelper.Configuration;
using CsvHelper;
using DataLayer.Dtos.AdminDtos;
using DataLayer.Enums;
using DataLayer.Utils.ObjectStorage;
using Microsoft.AspNetCore.Http;
using System.Globalization;
using System.Text;
using System.Text.Json;

namespace BusinessLayer.Services.ReportService
{
    public class CsvReportGenerator
    {
        /// <summary>
        /// Storage client used only by the upload method; the local-file method never reads it.
        /// </summary>
        private readonly IObjectStorageService _objectStorageService;
        public CsvReportGenerator(IObjectStorageService objectStorageService)
        {
            _objectStorageService = objectStorageService;
        }
        /// <summary>
        /// Returns an empty string when the upload result carries no usable Url. An empty
        /// reportTypes list still uploads a file, which holds only the UTF-8 preamble. Each nested
        /// collection is enumerated directly, so a firm with empty lists adds no rows to the
        /// sections built from them.
        /// </summary>
        public async Task<string> GenerateAndUploadCsvReport(List<PdfReportGenerator.FirmReport> reports, string cloudStoragePath, List<ReportTypes> reportTypes, string fileName)
        {
            using (var memoryStream = new MemoryStream())
            {
                try
                {
                    // Invariant culture keeps numeric output, such as revenue values, independent
                    // of the server's locale.
                    var config = new CsvConfiguration(CultureInfo.InvariantCulture)
                    {
                        HasHeaderRecord = true,
                        Delimiter = ",",
                        Encoding = Encoding.UTF8,
                        IgnoreReferences = true,
                        MissingFieldFound = null
                    };

                    // leaveOpen: true keeps memoryStream usable after the writers are disposed,
                    // which the upload below depends on. Encoding.UTF8 makes the stream begin with
                    // a byte order mark.
                    using (var writer = new StreamWriter(memoryStream, encoding: Encoding.UTF8, bufferSize: -1, leaveOpen: true))
                    using (var csv = new CsvWriter(writer, config))
                    {
                        // Only this summary table is tied to All. The Stats, Users and Revenue
                        // sections still need their own entries in reportTypes to be written.
                        if (reportTypes.Contains(ReportTypes.All))
                        {
                            // The section title is a one-field record of its own, followed by the
                            // hand-written header record.
                            csv.WriteField("Firm Report Analysis");
                            csv.NextRecord();
                            // Header row
                            csv.WriteField("FirmName");
                            // WriteField does no name matching, so this heading order must stay
                            // aligned with the order in which each report's values are written
                            // below.
                            csv.WriteField("Title");
                            csv.WriteField("GeneratedAt");
                            csv.WriteField("Uploaded Files");
                            csv.WriteField("TotalPages");
                            csv.WriteField("Extracted Automatically");
                            csv.WriteField("Extracted Manually");
                            csv.WriteField("Extracted Cases");
                            csv.WriteField("Verified Cases");
                            csv.WriteField("Unverified Cases");
                            csv.WriteField("Qualified Cases");
                            csv.WriteField("Unqualified Cases");
                            csv.WriteField("Standby Cases");
                            csv.WriteField("Finalized Cases");
                            csv.WriteField("Converted Cases");
                            csv.WriteField("Police Reports");
                            csv.WriteField("Cover Templates");
                            csv.WriteField("Marketing Library Docs");
                            csv.NextRecord();

                            // Write each FirmReport as a row
                            foreach (var report in reports)
                            {
                                // Basic fields
                                csv.WriteField(report.FirmName);
                                csv.WriteField(report.Title);
                                // The explicit format fixes a 24-hour, year-first layout, so the
                                // column sorts as text.
                                csv.WriteField(report.GeneratedAt.ToString("yyyy-MM-dd HH:mm:ss"));

                                // ViewDashboardStats Data info
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.UploadedFiles.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.TotalPages.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.ExtractedAutomatically.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.ExtractedManually.ToString());
                                // The "Extracted Cases" heading is filled from UploadedCasesCount.
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.UploadedCasesCount.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.VerifiedCases.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.UnVerifiedCases.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.Qualified.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.UnQualified.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.StandBy.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.FinalizedDocumentCount.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.Converted.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.PoliceReportsCount.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.CoverTemplateCount.ToString());
                                csv.WriteField(report.ViewDashboardStats.DashboardDataCounts.MarketingLibraryCount.ToString());

                                // Move to next row
                                csv.NextRecord();
                            }

                            // End of firm report data
                            csv.NextRecord();
                            // Three empty records, together with the one above, leave blank lines
                            // between this table and the next section.
                            csv.NextRecord();
                            csv.NextRecord();
                        }
                        if (reportTypes.Contains(ReportTypes.Stats))
                        {
                            // Write custom section header
                            csv.WriteRecord(new { SectionHeader = "Firm Stats" });
                            // WriteRecord on an anonymous object emits its property values in
                            // declaration order, so the section name becomes a single-field
                            // record.
                            csv.NextRecord();

                            // Write column headers
                            csv.WriteRecord(new
                            {
                                Column1 = "Firm Name",
                                Column2 = "User Name",
                                Column3 = "Police Template Count",
                                Column4 = "Cover Template Count",
                                Column5 = "Marketing Library Count",
                                Column6 = "Finalized Documents Count"
                            });
                            // These headings are plain values in a record; the Column1 to Column6
                            // property names themselves are not written.
                            csv.NextRecord();

                            // Write each subscriberStats record
                            foreach (var report in reports)
                            {
                                // Produces one row per subscriber, with the firm name repeated on
                                // each, so a firm with three subscribers yields three rows.
                                foreach (var stat in report.ViewDashboardStats.subscriberStats)
                                {
                                    // String concatenation turns a null name part into empty text.
                                    // For example, a first name "Ann" with a null last name gives
                                    // "Ann ".
                                    csv.WriteRecord(new
                                    {
                                        Column1 = report.FirmName,
                                        Column2 = stat.FirstName + " " + stat.LastName,
                                        Column3 = stat.PoliceTemplateCount,
                                        Column4 = stat.CoverTemplateCount,
                                        Column5 = stat.MarketingLibraryCount,
                                        Column6 = stat.FinalizedDocumentsCount
                                    });
                                    csv.NextRecord();
                                }
                            }
                            // These blank records separate this section from whichever section
                            // follows.
                            csv.NextRecord();
                            csv.NextRecord();
                            csv.NextRecord();
                        }
                        if (reportTypes.Contains(ReportTypes.Users))
                        {
                            // Write custom section header
                            csv.WriteRecord(new { SectionHeader = "Firm Users" });
                            csv.NextRecord();

                            // Write column headers
                            csv.WriteRecord(new
                            {
                                Column1 = "Firm Name",
                                Column2 = "Country",
                                Column3 = "User Count"
                            });
                            csv.NextRecord();

                            // Write each countryStats record
                            foreach (var report in reports)
                            {
                                // Produces one row per country entry, so the same firm can appear
                                // once for each country it has users in.
                                foreach (var stat in report.ViewDashboardStats.countryStats)
                                {
                                    csv.WriteRecord(new
                                    {
                                        Column1 = report.FirmName,
                                        Column2 = stat.Country,
                                        Column3 = stat.UserCount
                                    });
                                    csv.NextRecord();
                                }
                            }
                            csv.NextRecord();
                            csv.NextRecord();
                            csv.NextRecord();
                        }
                        // Revenue is the last section, so no blank records are written after it.
                        if (reportTypes.Contains(ReportTypes.Revenue))
                        {
                            // Write custom section header
                            csv.WriteRecord(new { SectionHeader = "Revenue" });
                            csv.NextRecord();

                            // Write column headers
                            csv.WriteRecord(new
                            {
                                Column1 = "Firm Name",
                                Column2 = "Month",
                                Column3 = "Year",
                                Column4 = "Expected Revenue",
                                Column5 = "Actual Revenue"
                            });
                            csv.NextRecord();

                            // Write each revenueStats record
                            foreach (var report in reports)
                            {
                                // Each row pairs a month and year with both the expected and the
                                // actual amount for that firm.
                                foreach (var stat in report.ViewDashboardStats.revenueStats)
                                {
                                    csv.WriteRecord(new
                                    {
                                        Column1 = report.FirmName,
                                        Column2 = stat.Month,
                                        Column3 = stat.Year,
                                        Column4 = stat.ExpectedRevenue,
                                        Column5 = stat.ActualRevenue
                                    });
                                    csv.NextRecord();
                                }
                            }
                        }
                        // Pushes the StreamWriter's buffer into memoryStream. Disposing csv and
                        // writer at the end of this block flushes whatever remains, and leaveOpen
                        // keeps the stream open afterwards.
                        writer.Flush();
                    }

                    // The writers left the position at the end, so it is reset; otherwise the form
                    // file would expose no content from its start.
                    memoryStream.Position = 0;
                    // The whole stream, preamble included, becomes the file body, with "file" as
                    // the form field name and fileName as the uploaded name.
                    var formFile = new FormFile(memoryStream, 0, memoryStream.Length, "file", fileName)
                    {
                        Headers = new HeaderDictionary(),
                        ContentType = "text/csv"
                    };


                    // Upload the CSV file to cloud storage and return the URL
                    var uploadCSV = await _objectStorageService.CreateObject(cloudStoragePath, formFile, fileName, true);
                    // This empty string is what callers receive when the storage response has no
                    // Url entry.
                    var cloudStorageUrl = "";


                    // Viewing the result as a string-keyed dictionary lets the key be tested, so a
                    // missing Url is handled rather than read.
                    IDictionary<string, object> obj = uploadCSV;
                    if (obj.ContainsKey("Url"))
                    {
                        // A Url entry that is null or not a string also yields an empty string.
                        cloudStorageUrl = obj["Url"] as string ?? "";
                    }
                    return cloudStorageUrl;
                }
                finally
                {
                    // Runs after the awaited upload has completed. The enclosing using disposes
                    // the stream again, which MemoryStream permits.
                    memoryStream?.Dispose();
                }
            }
        }
        /// <summary>
        /// Writes a header from T's public members, then one row per item, into a new local file.
        /// The file path is not returned, so callers must list the folder to find it.
        /// </summary>
        public void GenerateSectionCsv<T>(List<T> data, string baseDirectory, string sectionName)
        {
            var csvPath = Path.Combine(baseDirectory, "DashboardReports", "Sections");
            // Creates missing intermediate folders and does nothing when the folder already
            // exists.
            Directory.CreateDirectory(csvPath);

            // The timestamp uses local time to the second. For a section named "Revenue" the file
            // is "Revenue_" plus that timestamp plus ".csv", so two calls for one section within
            // the same second target the same file.
            var filePath = Path.Combine(csvPath, $"{sectionName}_{DateTime.Now:yyyyMMdd_HHmmss}.csv");
            // Opening by path replaces any existing file of that name.
            using var writer = new StreamWriter(filePath);
            // Uses CsvHelper's defaults with invariant culture instead of the configuration built
            // for the uploaded report.
            using var csv = new CsvWriter(writer, CultureInfo.InvariantCulture);

            // The writers are disposed when the method returns, which flushes the buffered rows to
            // disk.
            csv.WriteRecords(data);
        }
    }
}
