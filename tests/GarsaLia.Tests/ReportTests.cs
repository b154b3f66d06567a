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
        var (token, reportId, _) = await _app.NewReport();
        var (status, body) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}&pageSize=10", token);
        Assert.Equal(HttpStatusCode.OK, status);
        var cases = body["data"]["cases"].ToList();
        Assert.Equal(2, cases.Count);
        Assert.Contains(cases, c => ((string)c["clientName"]).Contains("John Smith") && ((string)c["caseNo"]).Contains("C-100") && (string)c["pages"] == "1-2");
        Assert.Contains(cases, c => ((string)c["clientName"]).Contains("Jane Doe") && (string)c["pages"] == "3-4");
    }

    [Fact]
    public async Task A_second_upload_in_the_same_running_program_is_split_too()
    {
        var (token, _, templateId) = await _app.NewReport();
        var (status, body) = await _app.Send(HttpMethod.Post, "/api/report", token, content: AppFixture.Form("Report", "second.pdf", AppFixture.CasePdf(("MARY ROE", "C-300")), ("PoliceTemplateId", templateId.ToString())));
        Assert.True(status == HttpStatusCode.OK, body.ToString());
        Assert.Equal(1, (int)body["data"]["totalCases"]);
        Assert.Contains("Mary Roe", (string)body["data"]["cases"][0]["clientName"]);
    }
}
