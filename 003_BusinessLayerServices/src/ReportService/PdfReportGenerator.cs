/*
 * Builds a PDF dashboard report with iText for a list of per-firm reports, uploads it to object
 * storage and returns the stored file's URL, or an empty string on any failure.
 * GenerateAndUploadPdfReport looks up the caller's name through the user ID taken from the JWT and
 * writes a greeting and a summary row. It then adds one section per report, whose chart images
 * come from the three injected chart services depending on the requested report types. The PDF is
 * written to a uniquely named temp file, read back into memory, wrapped as an IFormFile for the
 * storage service, and the temp file is deleted whether or not the upload succeeds.
 */
using BusinessLayer.Services.ReportServices;
using DataLayer.Dtos.AdminDtos.DashboardDto;
using DataLayer.Enums;
using DataLayer.Utils.ObjectStorage;
using DataLayer.Utils.TokenClaims;
using GarsaLia.Models.PrmsPrmsDbContext;
using iText.IO.Image;
using iText.Kernel.Colors;
using iText.Kernel.Geom;
using iText.Kernel.Pdf;
using iText.Layout;
using iText.Layout.Element;
using iText.Layout.Properties;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;

namespace BusinessLayer.Services.ReportService
{
    /// <summary>
    /// Holds the chart services, storage client, token reader and database context that one report
    /// generation needs; instances carry no per-report state between calls.
    /// </summary>
    public class PdfReportGenerator
    {

        /// <summary>
        /// Each chart service turns one stats list into image bytes, which are handed straight to
        /// ImageDataFactory.Create, so they must return an image format iText can decode.
        /// </summary>
        private readonly FirmStatsService firmStatsService;
        private readonly FirmUsersService firmUsersService;
        private readonly RevenueChartService revenueChartService;
        private readonly IObjectStorageService _objectStorageService;
        /// <summary>
        /// Supplies the user ID whose first and last name fill the greeting line.
        /// </summary>
        private readonly IJwtToken _jwtToken;
        /// <summary>
        /// Used only to fetch the requesting user's name from Users.
        /// </summary>
        private readonly PrmsDbContext _context;

        public PdfReportGenerator(FirmStatsService firmStatsService, FirmUsersService firmUsersService, RevenueChartService revenueChartService, IObjectStorageService objectStorageService, IJwtToken jwtToken, PrmsDbContext context)
        {
            this.firmStatsService = firmStatsService;
            this.firmUsersService = firmUsersService;
            this.revenueChartService = revenueChartService;
            this._objectStorageService = objectStorageService;
            this._jwtToken = jwtToken;
           this._context = context;

        }

        /// <summary>
        /// One firm section of the PDF; ViewDashboardStats supplies both the numeric counts and the
        /// chart series, and the first report's stats also fill the top summary row.
        /// </summary>
        public class FirmReport
        {
            public string FirmName { get; set; }
            public string ReportType { get; set; }
            public string Title { get; set; }
            public DateTime GeneratedAt { get; set; }
            public ViewDashboardStats ViewDashboardStats { get; set; }
        }

        /// <summary>
        /// Returns the uploaded file's URL; reportTypes selects which optional sections appear for
        /// every firm, cloudStoragePath and fileName go to the storage service, and fileName also
        /// becomes the form file name. Any exception, including a null stats object or list, yields
        /// "" rather than propagating.
        /// </summary>
        public async Task<string> GenerateAndUploadPdfReport(List<FirmReport> reports, string cloudStoragePath, List<ReportTypes> reportTypes, string fileName)
        {
            try
            {
                var userId = _jwtToken.ExtractUserId(); // This extracts the user ID from the token

                // No matching user leaves user null rather than throwing, so the report still
                // renders.
                var user = await _context.Users
                    .Where(u => u.Id == userId) // Filter the users by the extracted user ID
                    .FirstOrDefaultAsync();

                // Concatenating null strings gives empty strings, so a missing user produces " "
                // and the greeting reads "Good Morning,  ".
                var userFullName = user?.FirstName + " " + user?.LastName;
                var filePath = System.IO.Path.GetTempPath();
                // A GUID-based name keeps concurrent calls that share the system temp directory
                // from overwriting each other's files.
                string tempFilePath = System.IO.Path.Combine(filePath, $"Report_{Guid.NewGuid()}.pdf");
                // Stays "" when the storage result carries no Url entry, which is then returned as
                // the failure value.
                string formDataUrl = "";

                // The inner try/finally guarantees the temp file is removed even when generation
                // or upload throws.
                try
                {
                    // Generate the PDF using iText and save to the temp file path
                    using (var writer = new PdfWriter(tempFilePath))
                    {
                        // The Document, PdfDocument and PdfWriter must all be disposed before the
                        // file is reopened below; until they close, the PDF is incomplete on disk.
                        using (var pdf = new PdfDocument(writer))
                        {
                            using var doc = new Document(pdf);
                            doc.SetMargins(40, 40, 40, 40);

                            doc.Add(new Paragraph($"Good Morning, {userFullName}")
                             .SetFontSize(20)
                             .SimulateBold()
                             .SetMarginBottom(25)
                             .SetTextAlignment(TextAlignment.LEFT));

                            // Four equal relative column widths stretched to the full content
                            // width, so the four status cells sit side by side.
                            var table = new Table(new float[] { 1, 1, 1, 1 })
                                .SetWidth(UnitValue.CreatePercentValue(100))
                                .SetMarginBottom(30);

                            // The summary row reads only the first report's stats; an empty list
                            // or null stats turns each value into "" through the null-conditional
                            // chain.
                            table.AddCell(CreateStatusCell("Active Firms", reports.FirstOrDefault()?.ViewDashboardStats?.ActiveSubscribers.ToString() ?? "", ColorConstants.GRAY, 28, 8));
                            table.AddCell(CreateStatusCell("Blocked Firms", reports.FirstOrDefault()?.ViewDashboardStats?.BlockedSubscribers.ToString() ?? "", ColorConstants.GRAY, 28, 8));
                            table.AddCell(CreateStatusCell("Expired Firms", reports.FirstOrDefault()?.ViewDashboardStats?.ExpiredSubscribers.ToString() ?? "", ColorConstants.GRAY, 28, 8));
                            table.AddCell(CreateStatusCell("Renewed Firms", reports.FirstOrDefault()?.ViewDashboardStats?.RenewedSubscribers.ToString() ?? "", ColorConstants.GRAY, 28, 8));
                            doc.Add(table);

                            // Sections follow the order of reports; within each, optional blocks
                            // always appear in the order Firm, Subscriber, User, Revenue,
                            // regardless of the order of reportTypes.
                            foreach (var report in reports)
                            {
                                // Firm Name heading
                                doc.Add(new Paragraph($"Firm Name: {report.FirmName}")
                                    .SetFontSize(14)
                                    .SimulateBold()
                                    .SetMarginBottom(5)
                                    .SetTextAlignment(TextAlignment.LEFT));

                                var resultTable = new Table(new float[] { 1, 1, 1, 1 })
                                   .SetWidth(UnitValue.CreatePercentValue(100))
                                   .SetMarginBottom(30);

                                resultTable.AddCell(CreateStatusCell("Title", report.Title ?? "", ColorConstants.GRAY, 12, 8));
                                resultTable.AddCell(CreateStatusCell("Generated At", report.GeneratedAt.ToShortDateString(), ColorConstants.GRAY, 12, 8));

                                doc.Add(new Paragraph($"Title: {report.Title}")
                                       .SetFontSize(14)
                                       .SimulateBold()
                                       .SetMarginBottom(5)
                                       .SetTextAlignment(TextAlignment.LEFT));

                                doc.Add(new Paragraph($"Generated At: {report.GeneratedAt.ToShortDateString()}")
                                       .SetFontSize(14)
                                       .SimulateBold()
                                       .SetMarginBottom(25)
                                       .SetTextAlignment(TextAlignment.LEFT));

                                // The analysis block appears only when ReportTypes.Firm was
                                // requested.
                                if (reportTypes.Contains(ReportTypes.Firm))
                                {
                                    doc.Add(new Paragraph("Firm Report Analysis")
                                        .SetFontSize(16)
                                        .SimulateBold()
                                        .SetMarginBottom(25)
                                        .SetTextAlignment(TextAlignment.LEFT));

                                    // Six columns with twelve pairs added below fill exactly two
                                    // rows of six cells.
                                    var analysisTable = new Table(new float[] { 1, 1, 1, 1, 1, 1 })
                                        .SetWidth(UnitValue.CreatePercentValue(100))
                                        .SetMarginBottom(30);

                                    // "N0" formats with group separators and no decimals in the
                                    // current culture, for example 12345 becomes "12,345" under
                                    // en-US. A null ViewDashboardStats or DashboardDataCounts
                                    // throws here, and the outer handlers turn it into "".
                                    AddAnalysisPair(analysisTable, "Uploaded Files", report.ViewDashboardStats.DashboardDataCounts.UploadedFiles.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Total Pages", report.ViewDashboardStats.DashboardDataCounts.TotalPages.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Extracted Automatically", report.ViewDashboardStats.DashboardDataCounts.ExtractedAutomatically.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Extracted Manually", report.ViewDashboardStats.DashboardDataCounts.ExtractedManually.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Extracted Cases", report.ViewDashboardStats.DashboardDataCounts.UploadedCasesCount.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Verified Cases", report.ViewDashboardStats.DashboardDataCounts.VerifiedCases.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "UnVerified Cases", report.ViewDashboardStats.DashboardDataCounts.UnVerifiedCases.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Qualified Cases", report.ViewDashboardStats.DashboardDataCounts.Qualified.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Unqualified Cases", report.ViewDashboardStats.DashboardDataCounts.UnQualified.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Standby Cases", report.ViewDashboardStats.DashboardDataCounts.StandBy.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Finalized Cases", report.ViewDashboardStats.DashboardDataCounts.FinalizedDocumentCount.ToString("N0") ?? "");
                                    AddAnalysisPair(analysisTable, "Converted Cases", report.ViewDashboardStats.DashboardDataCounts.Converted.ToString("N0") ?? "");

                                    doc.Add(analysisTable);
                                }

                                // The chart is drawn only when the type is requested and the list
                                // has entries; a null subscriberStats throws on Count and ends in
                                // "".
                                if (reportTypes.Contains(ReportTypes.Subscriber) && report.ViewDashboardStats.subscriberStats.Count > 0)
                                {
                                    Image firmStatsChartImage = new Image(ImageDataFactory.Create(firmStatsService.GenerateFirmStatsChart(report.ViewDashboardStats.subscriberStats)));
                                    // Half the default page width; with iText's default A4 size of
                                    // 595 points this is about 297.5 points.
                                    float widthFirmStats = pdf.GetDefaultPageSize().GetWidth() / 2;
                                    firmStatsChartImage.SetAutoScaleWidth(true);
                                    firmStatsChartImage.SetWidth(widthFirmStats);

                                    doc.Add(new Paragraph("Firm Stats")
                                        .SetFontSize(16)
                                        .SimulateBold()
                                        .SetMarginBottom(25)
                                        .SetTextAlignment(TextAlignment.LEFT));

                                    doc.Add(firmStatsChartImage);
                                }

                                // Same gating as the subscriber chart, driven by ReportTypes.User
                                // and countryStats.
                                if (reportTypes.Contains(ReportTypes.User) && report.ViewDashboardStats.countryStats.Count > 0)
                                {
                                    Image firmUsersChartImage = new Image(ImageDataFactory.Create(firmUsersService.GenerateFirmUsersChart(report.ViewDashboardStats.countryStats)));
                                    float widthFirmUsers = pdf.GetDefaultPageSize().GetWidth() / 2;
                                    firmUsersChartImage.SetAutoScaleWidth(true);
                                    firmUsersChartImage.SetWidth(widthFirmUsers);

                                    doc.Add(new Paragraph("Firm Users")
                                        .SetFontSize(16)
                                        .SimulateBold()
                                        .SetMarginBottom(25)
                                        .SetTextAlignment(TextAlignment.LEFT));

                                    doc.Add(firmUsersChartImage);
                                }

                                // Same gating again, driven by ReportTypes.Revenue and
                                // revenueStats.
                                if (reportTypes.Contains(ReportTypes.Revenue) && report.ViewDashboardStats.revenueStats.Count > 0)
                                {
                                    Image revenueChartImage = new Image(ImageDataFactory.Create(revenueChartService.GenerateRevenueChart(report.ViewDashboardStats.revenueStats)));
                                    float widthRevenue = pdf.GetDefaultPageSize().GetWidth() / 2;
                                    revenueChartImage.SetAutoScaleWidth(true);
                                    revenueChartImage.SetWidth(widthRevenue);

                                    doc.Add(new Paragraph("Revenue")
                                        .SetFontSize(16)
                                        .SimulateBold()
                                        .SetMarginBottom(25)
                                        .SetTextAlignment(TextAlignment.LEFT));

                                    doc.Add(revenueChartImage);
                                }
                            }
                        }
                    }

                    // Read the PDF into a byte array and convert it to IFormFile
                    byte[] pdfBytes;
                    // Runs after the using blocks above have closed the writer, so the file holds
                    // the finished PDF.
                    using (var fileStream = new FileStream(tempFilePath, FileMode.Open))
                    {
                        // The buffer is sized from the file length; the int cast limits this path
                        // to files under 2 GB.
                        pdfBytes = new byte[fileStream.Length];
                        await fileStream.ReadAsync(pdfBytes, 0, (int)fileStream.Length);
                    }

                    // The stream stays open until the method returns, which covers the awaited
                    // upload that reads from it.
                    using var memoryStream = new MemoryStream(pdfBytes);
                    // Wraps the bytes as a multipart-style upload with field name "file" and the
                    // caller's fileName, so the storage service can take it like a posted file.
                    var formFile = new FormFile(memoryStream, 0, memoryStream.Length, "file", fileName)
                    {
                        Headers = new HeaderDictionary(),
                        ContentType = "application/pdf"
                    };

                    // Call the CreateObject method to upload the file
                    var result = await _objectStorageService.CreateObject(cloudStoragePath, formFile, fileName, true);

                    // The storage service returns a dictionary; only a string under "Url" is used,
                    // and any other value type becomes "".
                    if (result.ContainsKey("Url"))
                    {
                        formDataUrl = result["Url"] as string ?? "";
                    }
                }
                catch (Exception)
                {
                    // Any failure while writing, reading or uploading returns ""; the finally
                    // block below still runs first and deletes the temp file.
                    return "";
                }
                finally
                {
                    // Delete the temp file after upload
                    if (System.IO.File.Exists(tempFilePath))
                        System.IO.File.Delete(tempFilePath);
                }

                return formDataUrl;
            }
            catch (Exception)
            {
                // Catches failures before the temp file exists, such as token extraction or the
                // user query.
                return "";
            }
        }

        /// <summary>
        /// Draws subscriber stats as a table-based bar chart: one header row naming each
        /// subscriber, then one row per category whose cells are coloured blocks with heights
        /// proportional to the counts. A null subscriberStats becomes an empty list, giving a
        /// one-column table with only category labels.
        /// </summary>
        public void AddFirmStatsGraph(Document doc, FirmReport report)
        {
            doc.Add(new Paragraph("Firm Stats")
                .SetFontSize(18)
                .SimulateBold()
                .SetMarginBottom(15));

            var subscriberStats = report.ViewDashboardStats.subscriberStats?.ToList() ?? new List<ViewSubscriberStats>();

            // One label column plus one column per subscriber; three subscribers give four
            // columns.
            var graphTable = new Table(subscriberStats.Count + 1)
                .SetWidth(UnitValue.CreatePercentValue(100))
                .SetHorizontalAlignment(HorizontalAlignment.CENTER);

            // categories and colors are parallel arrays indexed by the same i, and i also selects
            // the count field in the switch below, so all three must stay in the same order.
            var categories = new[] { "Police Report", "Cover Template", "Mkt Library", "Finalized Cases" };
            var colors = new[] { ColorConstants.BLUE, ColorConstants.GREEN, ColorConstants.ORANGE, ColorConstants.RED };

            graphTable.AddHeaderCell(new Cell().Add(new Paragraph("Categories"))
                .SetBackgroundColor(ColorConstants.LIGHT_GRAY)
                .SetFontSize(12)
                .SimulateBold());

            foreach (var subscriberStat in subscriberStats)
            {
                graphTable.AddHeaderCell(new Cell().Add(new Paragraph(subscriberStat.FirstName + " " + subscriberStat.LastName))
                    .SetBackgroundColor(ColorConstants.LIGHT_GRAY)
                    .SetFontSize(12)
                    .SimulateBold());
            }

            for (int i = 0; i < categories.Length; i++)
            {
                // Each category is one row of the graph table, its bars in the subscribers'
                // columns, so every bar lines up under its subscriber.
                graphTable.AddCell(new Cell().Add(new Paragraph(categories[i]))
                    .SetBackgroundColor(ColorConstants.BLUE)
                    .SetFontSize(10)
                    .SimulateBold());

                foreach (var subscriberStat in subscriberStats)
                {
                    // Maps row index to the count field: row 0 Police Report, 1 Cover Template, 2
                    // Mkt Library, 3 Finalized Cases.
                    var value = i switch
                    {
                        0 => (float)subscriberStat.PoliceTemplateCount,
                        1 => (float)subscriberStat.CoverTemplateCount,
                        2 => (float)subscriberStat.MarketingLibraryCount,
                        3 => (float)subscriberStat.FinalizedDocumentsCount,
                        _ => 0
                    };

                    // Each count unit becomes 10 points of height, so a count of 5 gives a
                    // 50-point bar and a count of 0 gives a zero-height cell.
                    var barCell = new Cell()
                        .SetBackgroundColor(colors[i])
                        .SetHeight(10 * value)
                        .SetBorder(iText.Layout.Borders.Border.NO_BORDER);
                    graphTable.AddCell(barCell);
                }
            }

            doc.Add(graphTable);
            doc.Add(new Paragraph("Firm stats chart created successfully.")
                    .SetMarginBottom(30));
        }

        /// <summary>
        /// Builds a rounded coloured tile with the value in large bold white text above a small
        /// white title; the defaults 28 and 8 match the top summary row.
        /// </summary>
        private Cell CreateStatusCell(string title, string value, Color color, int topFontSize = 28, int bottomFontSize = 8)
        {
            return new Cell()
                .SetBackgroundColor(color)
                .SetPadding(15)
                .SetMargin(5)
                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                .SetBorderRadius(new BorderRadius(10))
                .SetTextAlignment(TextAlignment.CENTER)
                .SetVerticalAlignment(VerticalAlignment.MIDDLE)
                .Add(new Paragraph(value).SetFontColor(ColorConstants.WHITE).SetFontSize(topFontSize).SimulateBold())
                .Add(new Paragraph(title).SetFontColor(ColorConstants.WHITE).SetFontSize(bottomFontSize));
        }

        /// <summary>
        /// Adds a single cell per call, so the caller's column count decides where the pairs wrap
        /// into new rows.
        /// </summary>
        private void AddAnalysisPair(Table table, string label, string value)
        {
            table.AddCell(new Cell()
                .SetBorder(iText.Layout.Borders.Border.NO_BORDER)
                .SetBorderRadius(new BorderRadius(10))
                .SetBackgroundColor(ColorConstants.GRAY)
                .SetPadding(8)
                .SetMargin(5)
                .SetTextAlignment(TextAlignment.CENTER)
                .SetVerticalAlignment(VerticalAlignment.MIDDLE)
                .Add(new Paragraph(value).SetFontColor(ColorConstants.WHITE).SetFontSize(20).SimulateBold())
                .Add(new Paragraph(label).SetFontColor(ColorConstants.WHITE).SetFontSize(8)));
        }
    }
}
