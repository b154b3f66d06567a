/*
 * Drives the finalize jobs end to end. A case or a whole report is merged with a cover template
 * and a marketing insert in the order of their sequence numbers. The test then polls the download
 * routes until the background job has listed its links, and checks the page counts and sizes of
 * the produced PDFs. Setup builds the inputs over the HTTP API, WaitForLinks does the polling, and
 * PageHeights reads the results with iTextSharp. The last test swaps in a download service that
 * throws, to check how failures reach the client.
 */
using System.Net;
using System.Net.Http.Headers;
using BusinessLayer.Services.DownloadServices;
using DataLayer.Dtos.DownloadDtos;
using DataLayer.Utils;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace GarsaLia.Tests;

[Collection("app")]
public class FinalizeTests
{
    private readonly AppFixture _app;

    public FinalizeTests(AppFixture app)
    {
        _app = app;
    }

    /// <summary>
    /// A report of two cases, the first with two passengers, an A4 cover template with a "Name"
    /// box and a legal-size marketing insert.
    /// </summary>
    private async Task<(string token, Guid reportId, Guid caseId, Guid coverId, Guid marketingId)> Setup()
    {
        var (token, reportId, _) = await _app.NewReport();
        var (_, cases) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        // The case is picked by case number, so the test does not rely on the order of cases in
        // the answer.
        Guid caseId = (Guid)cases["data"]["cases"].First(c => ((string)c["caseNo"]).Contains("C-100"))["id"];
        foreach (var name in new[] { "Pat One", "Sam Two" })
        {
            // Both passengers go on this one case. The finalize test expects one extra copy of the
            // merged document for each of them.
            Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/file/add-new-passengers", token, new { caseId, passenger = new { Name = name } })).status);
        }
        var cover = await _app.Send(HttpMethod.Post, "/api/cover-templates", token, content: AppFixture.Form("CoverTemplate", "cover.pdf", AppFixture.Pdf(PageSize.A4, new[] { (50f, 40f, "Cover letter") }), ("Name", "Cover")));
        Guid coverId = (Guid)cover.body["data"]["id"];
        var (_, placeHolders) = await _app.Get("/api/placeholders", token);
        // The Name placeholder's id is needed to place a box for it on the cover template.
        Guid nameId = (Guid)placeHolders["data"]["placeHolders"].First(x => (string)x["name"] == "Name")["id"];
        // Puts a Name box on the cover template at the coordinates given to AppFixture.Box.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/cover-templates/{coverId}", token, new { coverTemplateId = coverId, updateCoordinatesDtos = new[] { AppFixture.Box(nameId, 200, 240) } })).status);
        var marketing = await _app.Send(HttpMethod.Post, "/api/marketing-library", token, content: AppFixture.Form("MarketingLibraryTemplate", "insert.pdf", AppFixture.Pdf(PageSize.Legal, new[] { (50f, 40f, "Insert") }), ("Name", "Insert")));
        return (token, reportId, caseId, coverId, (Guid)marketing.body["data"]["id"]);
    }

    /// <summary>
    /// Polls up to 150 times with 200 ms between tries, about 30 seconds in all. It stops when the
    /// route answers 200 with at least count entries, so extra entries also pass. If that never
    /// happens, it throws TimeoutException naming the route.
    /// </summary>
    private async Task<JArray> WaitForLinks(string url, string token, int count)
    {
        for (int i = 0; i < 150; i++)
        {
            var (status, body) = await _app.Get(url, token);
            if (status == HttpStatusCode.OK && body["data"].Count() >= count)
            {
                return (JArray)body["data"];
            }
            await Task.Delay(200);
        }
        throw new TimeoutException("The finalize job did not finish: " + url);
    }

    private static async Task<float[]> PageHeights(string url)
    {
        // PdfReader numbers pages from 1, so the range from 1 to NumberOfPages covers every page.
        var reader = new PdfReader(await AppFixture.Download(url));
        return Enumerable.Range(1, reader.NumberOfPages).Select(i => reader.GetPageSize(i).Height).ToArray();
    }

    [Fact]
    public async Task Finalize_case_merges_in_the_given_order_and_makes_a_copy_per_passenger()
    {
        var (token, reportId, caseId, coverId, marketingId) = await Setup();
        // Sequence numbers set the merge order: the case's own pages first, then the cover, then
        // the insert.
        var (status, _) = await _app.Post("/api/file/finalize-case", token, new object[]
        {
            new { type = "case", id = caseId, sequence = 0 },
            new { type = "covertemplate", id = coverId, sequence = 1 },
            new { type = "marketinglibrary", id = marketingId, sequence = 2 }
        });
        Assert.Equal(HttpStatusCode.OK, status);

        // Four links are expected: the merged case, one copy per passenger, and the cover letter.
        var links = await WaitForLinks($"/api/finalized-documents/download/{caseId}", token, 4);
        // Expected page heights in order: the case's two pages at 792, then the A4 cover, then the
        // Legal insert. A wrong merge order changes this array.
        float[] expected = { 792, 792, PageSize.A4.Height, PageSize.Legal.Height };
        Assert.Equal(expected, await PageHeights((string)links.First(x => (string)x["type"] == "case")["url"]));
        var passengers = links.Where(x => (string)x["type"] == "passengers").ToList();
        // The names are sorted before comparing because the links come in no fixed order.
        Assert.Equal(new[] { "Pat One", "Sam Two" }, passengers.Select(x => (string)x["name"]).OrderBy(x => x));
        // A passenger copy has the same pages, in the same order, as the case document.
        Assert.Equal(expected, await PageHeights((string)passengers[0]["url"]));
        Assert.Contains(links, x => (string)x["type"] == "coverletter");
        var (_, coverLetters) = await _app.Post("/api/downloads/cover-letters", token, new { caseIds = new[] { caseId } });
        // The cover letter on its own is a single A4 page.
        Assert.Equal(new[] { PageSize.A4.Height }, await PageHeights((string)coverLetters["data"].Single()["url"]));

        // After this one finalize, the firm's individual-documents list totals two. The list
        // filtered by template name "form" gives this case first.
        var (_, individual) = await _app.Get("/api/finalized-documents/individual-documents", token);
        Assert.Equal(2, (int)individual["data"]["totalCount"]);
        var (_, finalized) = await _app.Get("/api/finalized-documents?templateName=form", token);
        Assert.Equal(caseId, (Guid)finalized["data"]["finalizedDocuments"][0]["caseId"]);

        // Without a cover template the job stores the cover path "false": no cover letter is listed.
        var (_, cases) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        // This is the report's other case, which has no passengers.
        Guid uncovered = (Guid)cases["data"]["cases"].First(c => (Guid)c["id"] != caseId)["id"];
        // Only the case entry is sent, with no cover template or insert.
        await _app.Post("/api/file/finalize-case", token, new object[] { new { type = "case", id = uncovered, sequence = 0 } });
        Assert.DoesNotContain(await WaitForLinks($"/api/finalized-documents/download/{uncovered}", token, 1), x => (string)x["type"] == "coverletter");
        // With no cover letter stored, the cover-letter download for this case answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Post("/api/downloads/cover-letters", token, new { caseIds = new[] { uncovered } })).status);
    }

    [Fact]
    public async Task Finalize_of_an_unknown_case_answers_an_error()
    {
        // The token from NewFirm owns no case, and a random id matches none.
        var (token, _) = await _app.NewFirm();
        var (status, _) = await _app.Post("/api/file/finalize-case", token, new object[] { new { type = "case", id = Guid.NewGuid(), sequence = 0 } });
        // An unknown case id is answered with 500.
        Assert.Equal(HttpStatusCode.InternalServerError, status);
    }

    /// <summary>
    /// The report's pages first or the cover letter first; the second case has a passenger with
    /// no name.
    /// </summary>
    [Theory]
    [InlineData(0, 1)]
    [InlineData(1, 0)]
    public async Task Bulk_finalize_finalizes_every_case_and_csv_export_lists_them(int reportSequence, int coverSequence)
    {
        var (token, reportId, caseId, coverId, marketingId) = await Setup();
        var (_, cases) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        Guid other = (Guid)cases["data"]["cases"].First(c => (Guid)c["id"] != caseId)["id"];
        // The second case gets a passenger with only an Age. Its passenger copy is therefore
        // listed with an empty name, which sorts first in the name check below.
        await _app.Post("/api/file/add-new-passengers", token, new { caseId = other, passenger = new { Age = "30" } });
        // qualificationType "all" takes every case of the report, qualified or not. The insert
        // stays last in both runs while the report and the cover swap places.
        var (status, _) = await _app.Post("/api/file/finalize-bulk-cases", token, new object[]
        {
            new { type = "report", id = reportId, qualificationType = "all", sequence = reportSequence },
            new { type = "covertemplate", id = coverId, sequence = coverSequence },
            new { type = "marketinglibrary", id = marketingId, sequence = 2 }
        });
        Assert.Equal(HttpStatusCode.OK, status);
        // Exactly one merged document per case, so two.
        var links = await WaitForLinks($"/api/finalized-documents/download-bulk/{reportId}?type=case", token, 2);
        Assert.Equal(2, links.Count);
        // Three passenger copies: two for the C-100 case and one for the other case.
        var passengers = await WaitForLinks($"/api/finalized-documents/download-bulk/{reportId}?type=passengers", token, 3);
        Assert.Equal(new[] { "", "Pat One", "Sam Two" }, passengers.Select(x => (string)x["name"]).OrderBy(x => x));

        // A filter that matches no case answers 404 and leaves the finalized report downloadable.
        for (int i = 0; i < 50 && !(bool)(await _app.Get("/api/file", token)).body["data"]["files"].Single()["isDownloadable"]; i++)
        {
            await Task.Delay(200);
        }
        // No case in this test was qualified, so the "qualified" filter selects none.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Post("/api/file/finalize-bulk-cases", token, new object[] { new { type = "report", id = reportId, qualificationType = "qualified", sequence = 0 } })).status);
        Assert.True((bool)(await _app.Get("/api/file", token)).body["data"]["files"].Single()["isDownloadable"]);

        // Without a token the export is refused with 401.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Get($"/api/finalized-documents/export-excell-data/{reportId}")).status);
        var (csvStatus, csv) = await _app.Get($"/api/finalized-documents/export-excell-data/{reportId}", token);
        Assert.Equal(HttpStatusCode.OK, csvStatus);
        // The export comes back as text, read from the text property, and it names both case
        // numbers.
        Assert.Contains("C-100", (string)csv["text"]);
        Assert.Contains("C-200", (string)csv["text"]);
    }

    [Fact]
    public async Task Police_report_downloads_answer_links_to_the_stored_reports()
    {
        var (token, reportId, _) = await _app.NewReport();
        var (status, body) = await _app.Post("/api/downloads/police-reports", token, new { reportIds = new[] { reportId } });
        Assert.Equal(HttpStatusCode.OK, status);
        // The linked file has the four pages of the uploaded report.
        Assert.Equal(4, (await PageHeights((string)body["data"].Single()["url"])).Length);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Post("/api/downloads/police-reports", token, new { reportIds = new[] { Guid.NewGuid() } })).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Post("/api/downloads/cover-letters", token, new { caseIds = new[] { Guid.NewGuid() } })).status);

        // A download that fails answers 500, not 200 with the error only in the body.
        using var failing = _app.Factory.WithWebHostBuilder(builder => builder.ConfigureTestServices(services => services.AddScoped<IDownloadService, FailingDownloadService>()));
        var client = failing.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        foreach (var url in new[] { "/api/downloads/police-reports", "/api/downloads/cover-letters" })
        {
            // An empty JSON object is enough because the replaced service throws before reading
            // the request.
            var response = await client.PostAsync(url, new StringContent("{}", System.Text.Encoding.UTF8, "application/json"));
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            // The exception's message comes through in the body of the 500 answer.
            Assert.Contains("Storage failed.", await response.Content.ReadAsStringAsync());
        }
    }

    /// <summary>
    /// Both methods throw as soon as they are called, instead of returning a task, with the message
    /// the test looks for.
    /// </summary>
    private class FailingDownloadService : IDownloadService
    {
        public Task<ResponseType> DownloadPoliceReport(DownloadPoliceReportDto downloadPoliceReportDto) => throw new InvalidOperationException("Storage failed.");

        public Task<ResponseType> DownloadCoverLetter(DownloadCoverLetterDto downloadCoverLetterDto) => throw new InvalidOperationException("Storage failed.");
    }
}
