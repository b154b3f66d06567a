/*
 * Integration tests for a firm's document templates: police templates, placeholders, cover
 * templates and marketing-library items. Each upload test posts a one-page PDF built by
 * AppFixture.Pdf as a multipart form and shows that a non-PDF file is refused with 409. It then
 * lists and filters the items and downloads the stored file to check its leading bytes. Deletion
 * is guarded by the account password: a wrong one answers 403, a correct one succeeds, and a later
 * read of the item answers 404.
 */
using System.Net;

namespace GarsaLia.Tests;

[Collection("app")]
public class TemplateTests
{
    private readonly AppFixture _app;

    public TemplateTests(AppFixture app)
    {
        _app = app;
    }

    /// <summary>
    /// Builds a PDF with a single text item placed at (50, 50), which is enough for an upload to be
    /// accepted as a PDF.
    /// </summary>
    private static byte[] OnePage(string text) => AppFixture.Pdf(new[] { (50f, 50f, text) });

    [Fact]
    public async Task Police_templates_are_uploaded_listed_read_with_coordinates_and_deleted()
    {
        var (token, _) = await _app.NewFirm();
        // NewPoliceTemplate returns the template id plus the ids of two placeholders that already
        // have coordinates on it.
        var (templateId, nameId, caseNoId) = await _app.NewPoliceTemplate(token);
        var second = await _app.Send(HttpMethod.Post, "/api/police-templates", token, content: AppFixture.Form("PoliceTemplate", "b.pdf", OnePage("B"), ("Name", "Highway form")));
        Assert.Equal(HttpStatusCode.OK, second.status);
        // A .txt file is refused with 409 even though it is sent under the same form field.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Send(HttpMethod.Post, "/api/police-templates", token, content: AppFixture.Form("PoliceTemplate", "b.txt", new byte[] { 1 }, ("Name", "Text")))).status);

        // The count of 2 is the fixture's template plus "Highway form". Each firm is new, so no
        // other templates are counted.
        Assert.Equal(2, (int)(await _app.Get("/api/police-templates", token)).body["data"]["totalCount"]);
        // The lower-case query "highway" matches the name "Highway form", so the search ignores
        // case and matches part of the name.
        var (_, found) = await _app.Get("/api/police-templates?query=highway", token);
        Assert.Equal("Highway form", (string)found["data"]["policeTemplates"].Single()["name"]);

        var (status, template) = await _app.Get($"/api/police-templates/{templateId}", token);
        Assert.Equal(HttpStatusCode.OK, status);
        // Only the first four bytes of the download are compared with the fixed header bytes. That
        // shows the stored file is the uploaded PDF, not an error page.
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46 }, (await AppFixture.Download((string)template["data"]["filePath"])).Take(4));
        var name = template["data"]["placeHolders"].Single(x => (Guid)x["id"] == nameId);
        // 60 is the y1 value that NewPoliceTemplate gave the Name placeholder.
        Assert.Equal(60, (double)name["coordinates"]["y1"]);

        Guid coordinateId = (Guid)name["coordinates"]["id"];
        var moved = AppFixture.Box(nameId, 70, 120);
        // Sending the existing coordinate id updates that coordinate in place, moving y1 from 60
        // to 70, which the next read checks.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/police-templates/{templateId}", token, new { policeTemplateId = templateId, updateCoordinatesDtos = new[] { new { id = coordinateId, placeHolderId = nameId, x1 = 1, y1 = 70, x2 = 2, y2 = 120, canvasWidth = 612, canvasHeight = 792, boxWidth = 1, boxHeight = 1, pageNo = 1 } } })).status);
        var reread = (await _app.Get($"/api/police-templates/{templateId}", token)).body["data"]["placeHolders"];
        Assert.Equal(70, (double)reread.Single(x => (Guid)x["id"] == nameId)["coordinates"]["y1"]);

        Guid caseNoCoordinate = (Guid)reread.Single(x => (Guid)x["id"] == caseNoId)["coordinates"]["id"];
        // Coordinates are removed by coordinate id, not by placeholder id. The placeholder stays
        // listed on the template with null coordinates.
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/police-templates/remove-coordinates/{caseNoCoordinate}", token)).status);
        Assert.Null((await _app.Get($"/api/police-templates/{templateId}", token)).body["data"]["placeHolders"].Single(x => (Guid)x["id"] == caseNoId)["coordinates"].ToObject<object>());

        // The first delete is sent with a wrong password and must be refused with 403. The second
        // uses a password the account accepts.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete($"/api/police-templates/{templateId}?password=wrong1", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/police-templates/{templateId}?password=secret1", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/police-templates/{templateId}", token)).status);
    }

    [Fact]
    public async Task Placeholders_are_created_listed_updated_and_deleted_for_the_account()
    {
        var (token, _) = await _app.NewFirm();
        var (status, created) = await _app.Post("/api/placeholders", token, new { name = "City" });
        Assert.Equal(HttpStatusCode.OK, status);
        Guid id = (Guid)created["data"]["id"];
        // Placeholder names are unique per account, so a second "City" answers 409. An empty name
        // answers 400.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Post("/api/placeholders", token, new { name = "City" })).status);
        await _app.Post("/api/placeholders", token, new { name = "State" });
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/placeholders", token, new { name = "" })).status);

        // "cit" matches "City" but not "State", so the search is a partial, case-insensitive name
        // match.
        Assert.Equal(id, (Guid)(await _app.Get("/api/placeholders?placeholderName=cit", token)).body["data"]["placeHolders"].Single()["id"]);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/placeholders/{id}", token, new { id, name = "Town" })).status);
        Assert.Equal("Town", (string)(await _app.Get($"/api/placeholders/{id}", token)).body["data"]["name"]);

        // A second firm asking for the first firm's placeholder gets 404, so placeholders are
        // scoped to the account that made them.
        var (other, _) = await _app.NewFirm();
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/placeholders/{id}", other)).status);
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete($"/api/placeholders/{id}?password=wrong1", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/placeholders/{id}?password=secret1", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/placeholders/{id}", token)).status);
    }

    [Fact]
    public async Task Cover_templates_are_uploaded_filtered_given_coordinates_filled_from_a_case_and_deleted()
    {
        // NewReport gives a firm that already has a report. Its cases supply the values used later
        // to fill the template.
        var (token, reportId, _) = await _app.NewReport();
        var ids = new List<Guid>();
        foreach (var name in new[] { "Welcome letter", "Reminder letter" })
        {
            var (status, body) = await _app.Send(HttpMethod.Post, "/api/cover-templates", token, content: AppFixture.Form("CoverTemplate", "c.pdf", OnePage(name), ("Name", name)));
            Assert.Equal(HttpStatusCode.OK, status);
            ids.Add((Guid)body["data"]["id"]);
        }
        // A .doc upload is refused with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Send(HttpMethod.Post, "/api/cover-templates", token, content: AppFixture.Form("CoverTemplate", "c.doc", new byte[] { 1 }, ("Name", "Doc")))).status);
        // The name filter "welcome" is combined with today's date in yyyy-MM-dd form, and only the
        // first upload matches. A date with no uploads answers 404.
        Assert.Equal(ids[0], (Guid)(await _app.Get($"/api/cover-templates?templateName=welcome&date={DateTime.UtcNow:yyyy-MM-dd}", token)).body["data"]["coverTemplates"].Single()["id"]);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get("/api/cover-templates?date=2000-01-01", token)).status);

        var (_, placeHolders) = await _app.Get("/api/placeholders", token);
        // A new account already lists a placeholder called "Name", so it can be placed on the
        // cover without creating it first.
        Guid nameId = (Guid)placeHolders["data"]["placeHolders"].First(x => (string)x["name"] == "Name")["id"];
        // AppFixture.Box builds one coordinate entry for the placeholder, spanning y 10 to 40. The
        // read-back checks y1 equals 10.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/cover-templates/{ids[0]}", token, new { coverTemplateId = ids[0], updateCoordinatesDtos = new[] { AppFixture.Box(nameId, 10, 40) } })).status);
        var (_, cover) = await _app.Get($"/api/cover-templates/{ids[0]}", token);
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46 }, (await AppFixture.Download((string)cover["data"]["filePath"])).Take(4));
        var coordinate = cover["data"]["placeHolders"].Single(x => (Guid)x["id"] == nameId)["coordinates"];
        Assert.Equal(10, (double)coordinate["y1"]);

        var (_, cases) = await _app.Get($"/api/file/view-report-by-id?reportId={reportId}", token);
        // Picks the report's case whose number contains "C-100", then asks for the cover template
        // filled from that case.
        Guid caseId = (Guid)cases["data"]["cases"].First(c => ((string)c["caseNo"]).Contains("C-100"))["id"];
        var (_, filled) = await _app.Post("/api/cover-templates/cover-template-with-case-details", token, new { coverTemplateId = ids[0], caseId });
        // The Name placeholder's value is taken from the case, so it contains the client name held
        // by the report.
        Assert.Contains("John Smith", (string)filled["data"]["placeHolders"].Single(x => (Guid)x["id"] == nameId)["value"]);

        // Removing the coordinate and deleting the second template are independent. The first
        // template keeps existing while the second is deleted.
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/cover-templates/remove-coordinates/{(Guid)coordinate["id"]}", token)).status);
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete($"/api/cover-templates/{ids[1]}?password=wrong1", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/cover-templates/{ids[1]}?password=secret1", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/cover-templates/{ids[1]}", token)).status);
    }

    [Fact]
    public async Task Marketing_library_is_uploaded_listed_read_and_deleted()
    {
        var (token, _) = await _app.NewFirm();
        var (status, body) = await _app.Send(HttpMethod.Post, "/api/marketing-library", token, content: AppFixture.Form("MarketingLibraryTemplate", "m.pdf", OnePage("Insert"), ("Name", "Spring flyer")));
        Assert.Equal(HttpStatusCode.OK, status);
        Guid id = (Guid)body["data"]["id"];
        // A .png upload is refused with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Send(HttpMethod.Post, "/api/marketing-library", token, content: AppFixture.Form("MarketingLibraryTemplate", "m.png", new byte[] { 1 }, ("Name", "Image")))).status);

        // The filtered listing wraps results in marketingLibraries, while the list endpoint below
        // returns a plain array. Both must contain only this item.
        Assert.Equal(id, (Guid)(await _app.Get("/api/marketing-library?templateName=spring", token)).body["data"]["marketingLibraries"].Single()["id"]);
        Assert.Equal(id, (Guid)(await _app.Get("/api/marketing-library/marketing-libraries-list", token)).body["data"].Single()["id"]);
        var (_, one) = await _app.Get($"/api/marketing-library/get-marketing-library-by-id/{id}", token);
        Assert.Equal(new byte[] { 0x25, 0x50, 0x44, 0x46 }, (await AppFixture.Download((string)one["data"]["filePath"])).Take(4));

        // Same password-checked delete as the other templates: 403 for a wrong password, then 200,
        // then the by-id read answers 404.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete($"/api/marketing-library/{id}?password=wrong1", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/marketing-library/{id}?password=secret1", token)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/marketing-library/get-marketing-library-by-id/{id}", token)).status);
    }
}
