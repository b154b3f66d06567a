/*
 * Checks the dashboard counts that a firm and an admin get after a known set of actions.
 * FirmWithData uploads one report through the shared fixture, then verifies and qualifies one of
 * its two cases. It returns the firm's token and user id. AssertCounts holds the numbers that this
 * state must produce, and both tests check each period filter against it. Custom builds the query
 * for a custom date range relative to the current UTC time.
 */
using System.Globalization;
using System.Net;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;

namespace GarsaLia.Tests;

/// <summary>
/// The app collection gives every test class with this attribute one shared AppFixture, and so one
/// running host and database. xUnit does not run these classes in parallel with each other.
/// </summary>
[Collection("app")]
public class DashboardTests
{
    private readonly AppFixture _app;

    public DashboardTests(AppFixture app)
    {
        _app = app;
    }

    /// <summary>
    /// A firm with one uploaded report of two cases, one of them verified and qualified.
    /// </summary>
    private async Task<(string token, Guid firmId)> FirmWithData()
    {
        // The counts in AssertCounts hold only if this token's firm has no other files, and the
        // test relies on NewReport to give such a firm.
        var (token, reportId, _) = await _app.NewReport();
        var (_, cases) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        Guid caseId = (Guid)cases["data"]["cases"][0]["id"];
        await _app.Put($"/api/file/verify-case/{caseId}", token);
        await _app.Put($"/api/file/qualify-case/{caseId}?status=Qualified&message=ok", token);
        // The firm id is the caller's user id from /api/auth/me. The admin test uses it as the
        // organization filter and as the payment user.
        return (token, (Guid)(await _app.Get("/api/auth/me", token)).body["data"]["id"]);
    }

    /// <summary>
    /// Every figure follows from FirmWithData. There is one file of four pages, split automatically
    /// into two cases with none added by hand. One case is verified and qualified and the other is
    /// not.
    /// </summary>
    private static void AssertCounts(JToken counts)
    {
        Assert.Equal(1, (int)counts["uploadedFiles"]);
        Assert.Equal(4, (int)counts["totalPages"]);
        Assert.Equal(2, (int)counts["uploadedCasesCount"]);
        Assert.Equal(2, (int)counts["extractedAutomatically"]);
        Assert.Equal(0, (int)counts["extractedManually"]);
        Assert.Equal(1, (int)counts["verifiedCases"]);
        Assert.Equal(1, (int)counts["unVerifiedCases"]);
        Assert.Equal(1, (int)counts["qualified"]);
        Assert.Equal(1, (int)counts["policeReportsCount"]);
    }

    /// <summary>
    /// With the "O" format the times go out in round-trip form. Custom(-1, 1) spans from a day ago
    /// to a day ahead, so it covers an upload made moments before. Custom(-10, -5) ends five days
    /// ago and covers none of it.
    /// </summary>
    private static string Custom(int fromDays, int toDays) => $"type=custom&from={DateTime.UtcNow.AddDays(fromDays):O}&to={DateTime.UtcNow.AddDays(toDays):O}";

    [Fact]
    public async Task Firm_dashboard_counts_the_callers_own_files_for_each_period()
    {
        var (token, _) = await FirmWithData();
        // An empty query, the monthly period and a range around now must all give the same counts
        // for the caller's own files.
        foreach (var query in new[] { "", "type=monthly", Custom(-1, 1) })
        {
            var (status, body) = await _app.Get("/api/dashboard?" + query, token);
            Assert.Equal(HttpStatusCode.OK, status);
            AssertCounts(body["data"]);
        }
        Assert.Equal(0, (int)(await _app.Get("/api/dashboard?" + Custom(-10, -5), token)).body["data"]["uploadedFiles"]);
        // An unknown period type is still answered with 200.
        Assert.Equal(HttpStatusCode.OK, (await _app.Get("/api/dashboard?type=sometime", token)).status);
    }

    [Fact]
    public async Task Admin_dashboard_answers_every_section_with_no_type_and_counts_one_organization()
    {
        var (_, firmId) = await FirmWithData();
        string admin = await _app.AdminToken();
        // Two package updates for the same firm. The block below reads back two payments for it.
        await _app.Put($"/api/admin/subscriber/update-subscriber-package?type=Monthly&days=30&userId={firmId}", admin);
        await _app.Put($"/api/admin/subscriber/update-subscriber-package?type=Monthly&days=30&userId={firmId}", admin);
        // The two payments dated in March and April of a year no other test pays in.
        using (var scope = _app.Factory.Services.CreateScope())
        {
            var db = scope.ServiceProvider.GetRequiredService<PrmsDbContext>();
            // Ordering by creation time makes the earlier payment get March and the later one
            // April.
            var payments = db.Payments.Where(x => x.UserId == firmId).OrderBy(x => x.CreatedAt).ToList();
            payments[0].CreatedAt = new DateTime(2025, 3, 10);
            payments[1].CreatedAt = new DateTime(2025, 4, 10);
            // The changes are saved and the scope is disposed before the request, so the API's own
            // context reads the new dates.
            db.SaveChanges();
        }
        var (status, body) = await _app.Get($"/api/admin/dashboard?organization={firmId}", admin);
        Assert.Equal(HttpStatusCode.OK, status);
        var data = body["data"];
        var months = CultureInfo.CurrentCulture.DateTimeFormat;
        // Month names come from the current culture because the answer gives months by name. The
        // 2025 entries must be exactly March, then April.
        Assert.Equal(new[] { months.GetMonthName(3), months.GetMonthName(4) }, data["revenueStats"].Where(x => (int)x["year"] == 2025).Select(x => (string)x["month"]));
        // The check is at least one, not exactly one, because other tests in the shared fixture
        // may add subscribers.
        Assert.True((int)data["activeSubscribers"] >= 1);
        Assert.Contains(data["organizations"], x => (Guid)x["id"] == firmId);
        Assert.NotNull(data["revenueStats"].ToObject<object>());
        AssertCounts(data["dashboardDataCounts"]);

        foreach (var query in new[] { "type=monthly", Custom(-1, 1) })
        {
            var (_, period) = await _app.Get($"/api/admin/dashboard?organization={firmId}&" + query, admin);
            AssertCounts(period["data"]["dashboardDataCounts"]);
            // The police template that the uploaded report was read with counts in each period's
            // subscriber stats.
            Assert.Contains(period["data"]["subscriberStats"], x => (int)x["policeTemplateCount"] >= 1);
        }
        var (unknown, unknownBody) = await _app.Get("/api/admin/dashboard?type=sometime", admin);
        Assert.Equal(HttpStatusCode.OK, unknown);
        // The firm with two package updates shows as "Renewed" in both answers: the one filtered
        // to it without a type, and the unfiltered one with an unknown type.
        foreach (var organizations in new[] { data["organizations"], unknownBody["data"]["organizations"] })
        {
            Assert.Equal("Renewed", (string)organizations.Single(x => (Guid)x["id"] == firmId)["status"]);
        }
    }
}
