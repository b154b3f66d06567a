using System.Net;
using System.Net.Http.Headers;
using System.Text;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;

namespace GarsaLia.Tests;

/// <summary>
/// xUnit reads only the attribute and the interface: tests marked Collection("app") share one
/// AppFixture, created before the first of them and disposed after the last.
/// </summary>
[CollectionDefinition("app")]
public class AppCollection : ICollectionFixture<AppFixture>
{
}

/// <summary>
/// The real program on a database of its own, with the local stand-ins that scripts/services.sh
/// starts (s3rver, aiosmtpd, the Stripe stand-in).
/// </summary>
public class AppFixture : IDisposable
{
    /// <summary>
    /// The credentials AdminToken logs in with; tests that change the admin password set it back to
    /// AdminPassword.
    /// </summary>
    public const string AdminEmail = "admin@garsalia.local";
    public const string AdminPassword = "Admin@12345";
    private const string MailLog = "/tmp/garsalia/smtp.log";

    public WebApplicationFactory<Program> Factory { get; }

    public AppFixture()
    {
        // Npgsql reads this switch once, and the fixture uses Npgsql before Program sets it.
        AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);
        const string server = "Host=127.0.0.1;Port=5432;Username=garsalia;Password=garsalia";
        // Connects to the postgres maintenance database, since PostgreSQL will not drop the
        // database a session is connected to; WITH (FORCE) first ends any other sessions on
        // garsalia_test.
        using (var connection = new NpgsqlConnection(server + ";Database=postgres"))
        {
            connection.Open();
            new NpgsqlCommand("DROP DATABASE IF EXISTS garsalia_test WITH (FORCE)", connection).ExecuteNonQuery();
        }
        // A double underscore in an environment variable maps to
        // ConnectionStrings:DefaultConnection in ASP.NET Core configuration; it is set before the
        // factory so the app picks up the test database.
        Environment.SetEnvironmentVariable("ConnectionStrings__DefaultConnection", server + ";Database=garsalia_test");
        Factory = new WebApplicationFactory<Program>();
        // Creating a client starts the host, so the app's startup runs here once instead of inside
        // the first test.
        Factory.CreateClient();
    }

    public void Dispose()
    {
        Factory.Dispose();
    }

    public async Task<(HttpStatusCode status, JObject body)> Send(HttpMethod method, string url, string? token = null, object? json = null, HttpContent? content = null)
    {
        // A new client for each request, all served by the same in-process server, so no headers
        // carry over between calls.
        var client = Factory.CreateClient();
        var request = new HttpRequestMessage(method, url);
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }
        if (json != null)
        {
            request.Content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
        }
        // When both json and content are given, content replaces the JSON body.
        if (content != null)
        {
            request.Content = content;
        }
        var response = await client.SendAsync(request);
        string text = await response.Content.ReadAsStringAsync();
        // Only a body starting with "{" is parsed; anything else, such as an empty body or a JSON
        // array, is wrapped as {"text": ...}.
        return (response.StatusCode, text.StartsWith("{") ? JObject.Parse(text) : new JObject { ["text"] = text });
    }

    public Task<(HttpStatusCode status, JObject body)> Get(string url, string? token = null) => Send(HttpMethod.Get, url, token);

    /// <summary>
    /// The second argument is the Bearer token, so tests pass null there before a JSON body.
    /// </summary>
    public Task<(HttpStatusCode status, JObject body)> Post(string url, string? token = null, object? json = null) => Send(HttpMethod.Post, url, token, json);

    public Task<(HttpStatusCode status, JObject body)> Put(string url, string? token = null, object? json = null) => Send(HttpMethod.Put, url, token, json);

    public Task<(HttpStatusCode status, JObject body)> Delete(string url, string? token = null) => Send(HttpMethod.Delete, url, token);

    /// <summary>
    /// The body of the last mail the SMTP stand-in printed for this address.
    /// </summary>
    public static async Task<string> LastMailTo(string email)
    {
        for (int i = 0; i < 50; i++)
        {
            var mails = File.Exists(MailLog) ? File.ReadAllText(MailLog).Split("---------- MESSAGE FOLLOWS ----------") : Array.Empty<string>();
            var mail = mails.LastOrDefault(x => x.Contains("To: " + email + "\n"));
            if (mail != null)
            {
                // Cuts the message at its end marker and undoes quoted-printable soft line breaks
                // and the =3D escape, so a token split across lines reads whole.
                return mail.Split("------------ END MESSAGE ------------")[0].Replace("=\n", "").Replace("=3D", "=");
            }
            await Task.Delay(100);
        }
        throw new InvalidOperationException("No mail to " + email);
    }

    public static async Task<int> LastOtpTo(string email)
    {
        var body = await LastMailTo(email);
        // Takes the digits after "code is: "; int.Parse throws if the mail has none.
        return int.Parse(System.Text.RegularExpressions.Regex.Match(body, @"code is: (\d+)").Groups[1].Value);
    }

    /// <summary>
    /// The N format gives 32 hex digits with no dashes, so every address is new and tests on the
    /// shared database do not collide.
    /// </summary>
    public static string NewEmail(string prefix) => $"{prefix}-{Guid.NewGuid():N}@example.com";

    /// <summary>
    /// Registers a firm, verifies it with the mailed token and logs it in.
    /// </summary>
    public async Task<(string token, string email)> NewFirm(string password = "secret1")
    {
        string email = NewEmail("firm");
        // The tests rely on these values, chiefly the password secret1 and the first name Ann.
        var (status, _) = await Post("/api/auth/register-user", null, new { email, password, firstName = "Ann", lastName = "Lee", firmName = "Lee Law", country = "US" });
        Assert.Equal(HttpStatusCode.OK, status);
        string verifyToken = System.Text.RegularExpressions.Regex.Match(await LastMailTo(email), @"<p>(eyJ[^<]+)</p>").Groups[1].Value;
        // The mailed token is sent as the Bearer header, as in the round-trip test.
        Assert.Equal(HttpStatusCode.OK, (await Post("/api/auth/VerifyAccount", verifyToken)).status);
        return (await Login("/api/auth/login", email, password), email);
    }

    public async Task<string> Login(string url, string email, string password)
    {
        var (status, body) = await Post(url, null, new { email, password });
        Assert.Equal(HttpStatusCode.OK, status);
        // Answers null when the response has no token, as for a login that asks for a two-factor
        // code.
        return (string)body["data"]["token"];
    }

    public Task<string> AdminToken() => Login("/api/admin/auth/login", AdminEmail, AdminPassword);

    public static MultipartFormDataContent Form(string fileField, string fileName, byte[] bytes, params (string name, string value)[] fields)
    {
        var form = new MultipartFormDataContent();
        var file = new ByteArrayContent(bytes);
        // The content type follows the file name: a name ending in ".pdf" (case-sensitive) is sent
        // as application/pdf, and anything else as text/plain.
        file.Headers.ContentType = new MediaTypeHeaderValue(fileName.EndsWith(".pdf") ? "application/pdf" : "text/plain");
        form.Add(file, fileField, fileName);
        foreach (var (name, value) in fields)
        {
            form.Add(new StringContent(value), name);
        }
        return form;
    }

    /// <summary>
    /// A letter-size PDF with each page's texts at (x, y) points, y measured from the top.
    /// </summary>
    public static byte[] Pdf(params (float x, float y, string text)[][] pages) => Pdf(PageSize.Letter, pages);

    public static byte[] Pdf(Rectangle size, params (float x, float y, string text)[][] pages)
    {
        using var stream = new MemoryStream();
        var document = new Document(size);
        var writer = PdfWriter.GetInstance(document, stream);
        document.Open();
        var font = BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.CP1252, false);
        foreach (var page in pages)
        {
            document.NewPage();
            var content = writer.DirectContent;
            content.BeginText();
            content.SetFontAndSize(font, 12);
            foreach (var (x, y, text) in page)
            {
                // Converts the top-based y to PDF's bottom-left origin, less the 12-point font
                // size: on Letter, 792 points high, y = 80 puts the baseline at 700.
                content.ShowTextAligned(Element.ALIGN_LEFT, text, x, size.Height - y - 12, 0);
            }
            content.EndText();
        }
        document.Close();
        // ToArray still answers the bytes after the stream has been closed.
        return stream.ToArray();
    }

    /// <summary>
    /// A police template with the placeholders "Name" and "Case No" boxed where CasePdf writes
    /// them; answers the template and placeholder ids.
    /// </summary>
    public async Task<(Guid templateId, Guid nameId, Guid caseNoId)> NewPoliceTemplate(string token)
    {
        // Uploads a one-page PDF as the PoliceTemplate form field, with the name Form A.
        var (status, body) = await Send(HttpMethod.Post, "/api/police-templates", token, content: Form("PoliceTemplate", "form.pdf", Pdf(new[] { (50f, 50f, "Police form") }), ("Name", "Form A")));
        Assert.Equal(HttpStatusCode.OK, status);
        Guid templateId = (Guid)body["data"]["id"];
        var ids = new List<Guid>();
        foreach (var name in new[] { "Name", "Case No" })
        {
            var placeHolder = await Post("/api/placeholders", token, new { name });
            // If creating the placeholder answers anything but OK, the existing one with that name
            // is looked up instead, so the helper can run many times on the shared database.
            ids.Add(placeHolder.status == HttpStatusCode.OK ? (Guid)placeHolder.body["data"]["id"] : await PlaceHolderId(token, name));
        }
        // The Name box spans y 60 to 110 and the Case No box spans 130 to 180. They hold CasePdf's
        // name at y 80 and case number at y 150, each 12 points tall.
        var update = await Put($"/api/police-templates/{templateId}", token, new
        {
            policeTemplateId = templateId,
            updateCoordinatesDtos = new[]
            {
                Box(ids[0], 60, 110),
                Box(ids[1], 130, 180)
            }
        });
        Assert.Equal(HttpStatusCode.OK, update.status);
        return (templateId, ids[0], ids[1]);
    }

    private async Task<Guid> PlaceHolderId(string token, string name)
    {
        var (_, body) = await Get("/api/placeholders?pageSize=50", token);
        // Looks only in the first 50 placeholders; First throws if the name is not among them.
        return (Guid)body["data"]["placeHolders"].First(x => (string)x["name"] == name)["id"];
    }

    /// <summary>
    /// The canvas is 612 by 792, the size of a Letter page in points, so the box coordinates are
    /// page points; x 90 to 400 covers text drawn at x 100.
    /// </summary>
    public static object Box(Guid placeHolderId, float top, float bottom) => new
    {
        id = Guid.NewGuid(),
        placeHolderId,
        x1 = 90,
        y1 = top,
        x2 = 400,
        y2 = bottom,
        canvasWidth = 612,
        canvasHeight = 792,
        boxWidth = 200,
        boxHeight = 40,
        pageNo = 1
    };

    /// <summary>
    /// A report of two-page cases, one a client: "PAGE 1 OF 2" on each first page, the client's
    /// name and case number inside the template's boxes.
    /// </summary>
    public static byte[] CasePdf(params (string name, string caseNo)[] clients)
    {
        var pages = new List<(float, float, string)[]>();
        foreach (var (name, caseNo) in clients)
        {
            // Two pages per client, so two clients give four pages; the page markers at y 20 lie
            // outside both boxes.
            pages.Add(new[] { (400f, 20f, "PAGE 1 OF 2"), (100f, 80f, name), (100f, 150f, caseNo) });
            pages.Add(new[] { (400f, 20f, "PAGE 2 OF 2"), (100f, 300f, "Narrative") });
        }
        return Pdf(pages.ToArray());
    }

    /// <summary>
    /// A firm with a template and an uploaded report of two cases; answers the firm's token, the
    /// report id and the template id.
    /// </summary>
    public async Task<(string token, Guid reportId, Guid templateId)> NewReport()
    {
        var (token, _) = await NewFirm();
        var (templateId, _, _) = await NewPoliceTemplate(token);
        var (status, body) = await Send(HttpMethod.Post, "/api/report", token, content: Form("Report", "accidents.pdf", CasePdf(("JOHN SMITH", "C-100"), ("JANE DOE", "C-200")), ("PoliceTemplateId", templateId.ToString())));
        // Passes the response body as the failure message, so a refused upload shows the server's
        // answer.
        Assert.True(status == HttpStatusCode.OK, body.ToString());
        return (token, (Guid)body["data"]["id"], templateId);
    }

    public static async Task<byte[]> Download(string url)
    {
        // A plain HttpClient rather than one from Factory, so the URL must be reachable outside
        // the in-process server.
        using var client = new HttpClient();
        return await client.GetByteArrayAsync(url);
    }
}
