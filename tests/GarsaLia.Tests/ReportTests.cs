/*
 * Covers report upload and the case-review routes. NewReport gives a fresh firm token, a four-page
 * report split into two cases, and the police template it was read with. Each test then works
 * through the API on that report. The tests cover splitting, review changes to one case, listing
 * and search filters, manual cases stored by a background job, PDF stamping, and removing cases or
 * cancelling the report. CaseId finds a case by part of its case number, and polling loops wait on
 * the case's isProcessing flag. Printer preferences are checked on a new firm alone.
 */
using System.Net;
using Newtonsoft.Json.Linq;

namespace GarsaLia.Tests;

[Collection("app")]
public class ReportTests
{
    private readonly AppFixture _app;

    public ReportTests(AppFixture app)
    {
        _app = app;
    }

    [Fact]
    public async Task Upload_splits_report_into_cases_with_values_read_at_template_coordinates()
    {
        var (token, reportId, templateId) = await _app.NewReport();
        // pageSize=10 makes both cases come back in one page.
        var (status, body) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}&pageSize=10", token);
        Assert.Equal(HttpStatusCode.OK, status);
        var cases = body["data"]["cases"].ToList();
        Assert.Equal(2, cases.Count);
        // Each case is two pages: John Smith's case covers pages 1-2 and Jane Doe's covers pages
        // 3-4.
        Assert.Contains(cases, c => ((string)c["clientName"]).Contains("John Smith") && ((string)c["caseNo"]).Contains("C-100") && (string)c["pages"] == "1-2");
        Assert.Contains(cases, c => ((string)c["clientName"]).Contains("Jane Doe") && (string)c["pages"] == "3-4");

        // A case whose pages run past the end of the report is not stored as a partial case.
        var truncated = AppFixture.Pdf(new[] { (400f, 20f, "PAGE 1 OF 3"), (100f, 80f, "MARY ROE") }, new[] { (400f, 20f, "PAGE 2 OF 3") });
        var (refused, _) = await _app.Send(HttpMethod.Post, "/api/report", token, content: AppFixture.Form("Report", "short.pdf", truncated, ("PoliceTemplateId", templateId.ToString())));
        // This upload is refused with 500.
        Assert.Equal(HttpStatusCode.InternalServerError, refused);
    }

    [Fact]
    public async Task A_second_upload_in_the_same_running_program_is_split_too()
    {
        var (token, _, templateId) = await _app.NewReport();
        var (status, body) = await _app.Send(HttpMethod.Post, "/api/report", token, content: AppFixture.Form("Report", "second.pdf", AppFixture.CasePdf(("MARY ROE", "C-300")), ("PoliceTemplateId", templateId.ToString())));
        // If the check fails, the body is shown as the assertion message.
        Assert.True(status == HttpStatusCode.OK, body.ToString());
        Assert.Equal(1, (int)body["data"]["totalCases"]);
        // The name is read as "MARY ROE" from the page and answered as "Mary Roe".
        Assert.Contains("Mary Roe", (string)body["data"]["cases"][0]["clientName"]);
    }

    /// <summary>
    /// Takes the first case of the report whose number contains caseNo, from the default first page
    /// of results.
    /// </summary>
    private async Task<Guid> CaseId(string token, Guid reportId, string caseNo)
    {
        var (_, body) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        return (Guid)body["data"]["cases"].First(c => ((string)c["caseNo"]).Contains(caseNo))["id"];
    }

    [Fact]
    public async Task A_non_pdf_report_is_refused_with_409()
    {
        var (token, _, templateId) = await _app.NewReport();
        // Two bytes named .txt are refused with 409 Conflict.
        var (status, _) = await _app.Send(HttpMethod.Post, "/api/report", token, content: AppFixture.Form("Report", "notes.txt", new byte[] { 1, 2 }, ("PoliceTemplateId", templateId.ToString())));
        Assert.Equal(HttpStatusCode.Conflict, status);
    }

    [Fact]
    public async Task Review_routes_change_the_case()
    {
        var (token, reportId, _) = await _app.NewReport();
        Guid caseId = await CaseId(token, reportId, "C-100");

        var (_, caseTypes) = await _app.Get("/api/case-types", token);
        Guid caseTypeId = (Guid)caseTypes["data"][0]["id"];
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/update-case-type/{caseId}", token, new { caseTypeId })).status);
        // A case type id that does not exist gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Put($"/api/file/update-case-type/{caseId}", token, new { caseTypeId = Guid.NewGuid() })).status);
        // Name replaces the client name. City ends up inside the extractedData JSON, as checked
        // below.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/update-case-details/{caseId}", token, new { Name = "John Q Smith", City = "Austin" })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/verify-case/{caseId}", token)).status);
        // The case is set to StandBy with the message "waiting" first, then to Qualified. The case
        // log keeps the earlier message.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/qualify-case/{caseId}?status=StandBy&message=waiting", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/update-qualification/{caseId}", token, new { status = "Qualified", message = "signed" })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/convert-case/{caseId}", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/file/add-new-passengers", token, new { caseId, passenger = new { Name = "Pat" } })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/file/add-new-passengers", token, new { caseId, passenger = new { Name = "Sam" } })).status);
        // Passengers are addressed by index into the case's list. After Pat and Sam are added,
        // index 1 is Sam, renamed Samuel. Removing index 0 drops Pat, leaving only Samuel. Index 5
        // is past the end and gives 404.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/update-passengers/{caseId}", token, new { index = 1, passenger = new { Name = "Samuel" } })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/file/remove-passengers/{caseId}", token, new { index = 0 })).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Put($"/api/file/remove-passengers/{caseId}", token, new { index = 5 })).status);

        var (status, body) = await _app.Get($"/api/file/{caseId}", token);
        Assert.Equal(HttpStatusCode.OK, status);
        var reviewed = body["data"]["case"];
        Assert.Equal("John Q Smith", (string)reviewed["clientName"]);
        // extractedData comes back as a JSON string and is parsed here.
        Assert.Equal("Austin", (string)JObject.Parse((string)reviewed["extractedData"])["City"]);
        Assert.Equal(caseTypeId, (Guid)reviewed["caseTypeId"]);
        Assert.Equal(GarsaLia.Configurations.CaseVerificationStatuses.Verified, reviewed["verificationStatus"].ToObject<GarsaLia.Configurations.CaseVerificationStatuses>());
        Assert.Equal(GarsaLia.Configurations.QualificationStatuses.Qualified, reviewed["qualificationStatus"].ToObject<GarsaLia.Configurations.QualificationStatuses>());
        Assert.True((bool)reviewed["isConverted"]);
        // extraData is a JSON array string holding the one remaining passenger.
        Assert.Equal("Samuel", (string)JArray.Parse((string)reviewed["extraData"]).Single()["Name"]);
        Assert.Contains(reviewed["caseLogs"], x => (string)x["message"] == "waiting");
        // The first four bytes of the stored case file are compared with the expected signature.
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46 }, (await AppFixture.Download((string)body["data"]["fileUrl"])).Take(4));
    }

    [Fact]
    public async Task Files_are_listed_with_filters_and_a_report_opens_for_a_new_case()
    {
        var (token, reportId, _) = await _app.NewReport();
        // fileName and accidentDate together, with today's UTC date, match exactly this firm's one
        // report.
        var (status, body) = await _app.Get($"/api/file?fileName=ACCIDENTS&accidentDate={DateTime.UtcNow:yyyy-MM-dd}", token);
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(reportId, (Guid)body["data"]["files"].Single()["id"]);
        // A filter that matches no file answers 404, not an empty list.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get("/api/file?fileName=nothing", token)).status);

        var (_, forNewCase) = await _app.Get($"/api/file/view-report-for-new-case/{reportId}", token);
        // The whole four-page report is offered, along with the placeholders a new case can be
        // filled from.
        Assert.Equal(4, (int)forNewCase["data"]["totalPages"]);
        Assert.Contains("Name", forNewCase["data"]["placeHolders"].Select(x => (string)x));
    }

    [Fact]
    public async Task A_manual_case_is_added_and_its_pages_are_stored_by_the_job()
    {
        var (token, reportId, _) = await _app.NewReport();
        // Pages 3 to 4 of the four-page report.
        var (status, body) = await _app.Post("/api/file/add-mannual-case", token, new { reportId, startPage = 3, endPage = 4, caseData = new { Name = "Walk In", Case_No = "M-1" } });
        Assert.Equal(HttpStatusCode.OK, status);
        Guid caseId = (Guid)body["data"]["id"];
        JToken manual = null;
        // manual starts as null, so the loop runs at least once. It then polls every 200 ms, up to
        // 150 times, until isProcessing turns false.
        for (int i = 0; i < 150 && (manual == null || (bool)manual["isProcessing"]); i++)
        {
            await Task.Delay(200);
            manual = (await _app.Get($"/api/file/{caseId}", token)).body["data"]["case"];
        }
        Assert.False((bool)manual["isProcessing"]);
        Assert.Equal("Walk In", (string)manual["clientName"]);
        var reader = new iTextSharp.text.pdf.PdfReader(await AppFixture.Download((string)(await _app.Get($"/api/file/{caseId}", token)).body["data"]["fileUrl"]));
        // Pages 3 and 4, both ends included, give two pages.
        Assert.Equal(2, reader.NumberOfPages);

        // Pages past the end of the report fail the job: the case is not marked done.
        var (_, beyond) = await _app.Post("/api/file/add-mannual-case", token, new { reportId, startPage = 3, endPage = 9, caseData = new { Name = "Far Out" } });
        var (_, next) = await _app.Post("/api/file/add-mannual-case", token, new { reportId, startPage = 1, endPage = 2, caseData = new { Name = "Near By" } });
        // Waits for a later manual case to finish, then one more second, to give the job for the
        // out-of-range case time to run.
        for (int i = 0; i < 150 && (bool)(await _app.Get($"/api/file/{(Guid)next["data"]["id"]}", token)).body["data"]["case"]["isProcessing"]; i++)
        {
            await Task.Delay(200);
        }
        await Task.Delay(1000);
        Assert.True((bool)(await _app.Get($"/api/file/{(Guid)beyond["data"]["id"]}", token)).body["data"]["case"]["isProcessing"]);
    }

    [Fact]
    public async Task GetPdf_answers_the_report_with_text_stamped_on_it()
    {
        var (token, reportId, _) = await _app.NewReport();
        // A raw client is used because the answer is PDF bytes, not JSON.
        var client = _app.Factory.CreateClient();
        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
        var response = await client.GetAsync($"/api/report/GetPdf/{reportId}");
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
        var bytes = await response.Content.ReadAsByteArrayAsync();
        var reader = new iTextSharp.text.pdf.PdfReader(bytes);
        Assert.Equal(4, reader.NumberOfPages);
        // The stamped text is looked for in page 1's content stream, read as Latin-1.
        Assert.Contains("Testing string", System.Text.Encoding.Latin1.GetString(reader.GetPageContent(1)));
    }

    [Fact]
    public async Task Avoid_leaves_named_cases_out_and_cancel_discards_the_report()
    {
        var (token, reportId, _) = await _app.NewReport();
        Guid caseId = await CaseId(token, reportId, "C-200");
        // Avoid removes the named case from the report, and the other case remains.
        var (status, body) = await _app.Put("/api/report/avoid", token, new { reportId, caseIds = new[] { caseId } });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(1, (int)body["data"]["totalCases"]);
        Assert.Equal(1, (int)(await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token)).body["data"]["totalCount"]);

        // Cancel discards the report. After that, the view answers 404, and a second cancel does
        // too.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/report/Cancel?ReportId={reportId}", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Put($"/api/report/Cancel?ReportId={reportId}", token)).status);
    }

    [Fact]
    public async Task Search_finds_cases_by_each_filter()
    {
        var (token, reportId, templateId) = await _app.NewReport();
        Guid caseId = await CaseId(token, reportId, "C-100");
        await _app.Put($"/api/file/verify-case/{caseId}", token);
        await _app.Put($"/api/file/qualify-case/{caseId}?status=Qualified&message=ok", token);

        // Returns the case ids from the page of results. Any non-200 answer gives an empty list.
        async Task<List<Guid>> Search(string query)
        {
            var (status, body) = await _app.Get("/api/searchcase?" + query, token);
            return status == HttpStatusCode.OK ? body["data"]["results"].Select(x => (Guid)x["caseId"]).ToList() : new List<Guid>();
        }

        // Lower-case "john" finds John Smith's case and nothing else.
        Assert.Equal(new[] { caseId }, await Search("clientName=john"));
        // Both cases carry today's accident date.
        Assert.Equal(2, (await Search($"accidentdDate={DateTime.UtcNow:yyyy-MM-dd}")).Count);
        // Status values match whatever their letter case: "qualified" here and "VERIFIED" below.
        Assert.Equal(new[] { caseId }, await Search("qualificationStatus=qualified"));
        Assert.Equal(new[] { caseId }, await Search("verificationStatus=VERIFIED"));
        Assert.Empty(await Search("clientName=nobody"));

        // Pages of one follow the accident date across pages, the newer report's case first.
        var (_, newer) = await _app.Send(HttpMethod.Post, "/api/report", token, content: AppFixture.Form("Report", "later.pdf", AppFixture.CasePdf(("MARY ROE", "C-300")), ("PoliceTemplateId", templateId.ToString())));
        var paged = new List<Guid>();
        // Page numbers start at 0. Three pages of one result each cover all three of this firm's
        // cases.
        for (int page = 0; page < 3; page++)
        {
            paged.AddRange(await Search($"pageNo={page}&pageSize=1"));
        }
        Assert.Equal((Guid)newer["data"]["cases"][0]["id"], paged[0]);
        // Three different ids show that no case is repeated or skipped across pages.
        Assert.Equal(3, paged.Distinct().Count());
    }

    [Fact]
    public async Task Printer_preferences_are_created_then_updated_and_read_back()
    {
        var (token, _) = await _app.NewFirm();
        // Answers 404 before any preference exists.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get("/api/printer-preferences", token)).status);
        // The same POST creates the record the first time and updates it after, and the title
        // tells the two apart.
        Assert.Equal("Printer_preference created successfully.", (string)(await _app.Post("/api/printer-preferences", token, new { preference1Printer = "HP", preference1Tray = "1" })).body["title"]);
        Assert.Equal("Printer_preference updated successfully.", (string)(await _app.Post("/api/printer-preferences", token, new { preference1Printer = "Canon" })).body["title"]);
        Assert.Equal("Canon", (string)(await _app.Get("/api/printer-preferences", token)).body["data"]["preference1Printer"]);
        // A body with only preference2Printer is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/printer-preferences", token, new { preference2Printer = "HP" })).status);
    }
}
