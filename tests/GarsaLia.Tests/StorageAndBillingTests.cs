/*
 * Integration tests that drive the app's HTTP API through the shared AppFixture. They cover file
 * storage round trips, Stripe customers and payments, the payment-success mail, admin Stripe and
 * membership settings, a firm buying a plan, and admin subscriber management. Classes in the "app"
 * collection share one fixture and xUnit runs them one after another, so settings saved by one
 * test stay visible to later ones. That is why every test that charges calls SetStripeKeys itself.
 * Most tests start from a fresh firm via NewFirm so their rows do not collide.
 */
using System.Net;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace GarsaLia.Tests;

[Collection("app")]
public class StorageAndBillingTests
{
    private readonly AppFixture _app;

    public StorageAndBillingTests(AppFixture app)
    {
        _app = app;
    }

    /// <summary>
    /// Saves a test key pair through the admin endpoint and asserts 200, so a failed save shows up
    /// here rather than as a confusing error in a later Stripe call.
    /// </summary>
    private async Task SetStripeKeys()
    {
        var (status, _) = await _app.Post("/api/admin/stripe", await _app.AdminToken(), new { publishableKey = "pk_test_local", secretKey = "sk_test_local" });
        Assert.Equal(HttpStatusCode.OK, status);
    }

    /// <summary>
    /// The test's own call to the Stripe stand-in: the next charge comes back paid.
    /// </summary>
    private async Task PayNextCharge()
    {
        // Reads Stripe:ApiBase from the running app's own configuration, so the test talks to the
        // same Stripe base URL the app uses.
        string apiBase = _app.Factory.Services.GetRequiredService<IConfiguration>()["Stripe:ApiBase"];
        // A separate client with no bearer token, because this call goes to the Stripe base URL
        // rather than through the fixture's helpers.
        using var client = new HttpClient();
        (await client.PostAsync(apiBase + "/test/pay-next", null)).EnsureSuccessStatusCode();
    }

    [Fact]
    public async Task Test_files_are_stored_and_download_back_byte_for_byte()
    {
        var (token, _) = await _app.NewFirm();
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes("first file");
        // Uploads the bytes as the multipart part "File", with a separate FileName field carrying
        // a path-like name. The response's Url is then downloaded.
        var (status, body) = await _app.Send(HttpMethod.Post, "/test-files", token, content: AppFixture.Form("File", "upload.bin", bytes, ("FileName", "notes/a.txt")));
        Assert.Equal(HttpStatusCode.OK, status);
        // Exact byte equality shows that the storage round trip neither alters nor truncates the
        // content.
        Assert.Equal(bytes, await AppFixture.Download((string)body["Url"]));
    }

    [Fact]
    public async Task Stripe_customer_and_payment_go_through_the_stand_in_and_come_back_unpaid()
    {
        await SetStripeKeys();
        var (token, email) = await _app.NewFirm();
        var (status, customer) = await _app.Post("/api/create-customer", token, new { email, name = "Ann Lee" });
        Assert.Equal(HttpStatusCode.OK, status);
        string customerId = (string)customer["customerId"];
        // The returned customer id must carry Stripe's "cus_" prefix, which shows the id came back
        // from the Stripe API call.
        Assert.StartsWith("cus_", customerId);

        // The amount is sent as the integer 4900 and is expected back unchanged. No PayNextCharge
        // precedes this call, so the charge is expected to come back unpaid.
        var (paymentStatus, payment) = await _app.Post("/api/payment/add", token, new { customerId, currency = "usd", amount = 4900, description = "Monthly" });
        Assert.Equal(HttpStatusCode.OK, paymentStatus);
        Assert.False((bool)payment["paid"]);
        Assert.Equal(4900, (long)payment["amount"]);
        // Omitting amount and description from the same request is rejected with 400 instead of
        // creating a charge.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/payment/add", token, new { customerId, currency = "usd" })).status);
    }

    [Fact]
    public async Task SendEmail_mails_the_payment_success_template()
    {
        // Sent with no token. The only check is that a mail containing the payment-success text
        // reaches the fixed recipient below.
        var (status, body) = await _app.Get("/api/sendEmail");
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Contains("Payment successful", await AppFixture.LastMailTo("test.recipient@mail.example"));
    }

    [Fact]
    public async Task Admin_stripe_settings_and_membership_packages_are_saved_and_read_back()
    {
        string admin = await _app.AdminToken();
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/stripe", admin, new { publishableKey = "pk_2", secretKey = "sk_test_local" })).status);
        Assert.Equal("pk_2", (string)(await _app.Get("/api/admin/stripe", admin)).body["data"]["publishableKey"]);
        // Leaving out secretKey is rejected with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/admin/stripe", admin, new { publishableKey = "pk_3" })).status);

        // The package list already holds Monthly and Quarterly before any admin edit, so these
        // packages exist from the start.
        var packages = (await _app.Get("/api/admin/membership", admin)).body["data"];
        Assert.Contains(packages, x => (string)x["name"] == "Monthly");
        var quarterly = packages.First(x => (string)x["name"] == "Quarterly");
        // The PUT body is an array of packages, each matched by id. Here Quarterly's days change
        // to 91, which the next GET must return.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put("/api/admin/membership", admin, new[] { new { id = (Guid)quarterly["id"], name = "Quarterly", price = 129m, days = 91, description = "Three months" } })).status);
        Assert.Equal(91, (int)(await _app.Get("/api/admin/membership", admin)).body["data"].First(x => (string)x["name"] == "Quarterly")["days"]);
        // A package id the store does not hold makes the whole PUT answer 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Put("/api/admin/membership", admin, new[] { new { id = Guid.NewGuid(), name = "Ghost", price = 1m, days = 1, description = "" } })).status);
    }

    [Fact]
    public async Task A_firm_chooses_a_plan_that_starts_only_when_the_payment_comes_back_paid()
    {
        await SetStripeKeys();
        var (token, email) = await _app.NewFirm();
        var packages = (await _app.Get("/api/billing", token)).body["data"];
        Guid monthly = (Guid)packages.First(x => (string)x["name"] == "Monthly")["id"];
        // A new firm starts with no package marked isCurrent.
        Assert.DoesNotContain(packages, x => (bool)x["isCurrent"]);

        // With no PayNextCharge armed, the charge comes back unpaid. The endpoint answers 402 with
        // status "UnPaid", and the next two checks show that no plan starts and that exactly one
        // payment is recorded.
        var (unpaid, unpaidBody) = await _app.Post("/api/billing/choose-plan", token, new { packageId = monthly });
        Assert.Equal(HttpStatusCode.PaymentRequired, unpaid);
        Assert.Equal("UnPaid", (string)unpaidBody["data"]["status"]);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get("/api/billing/active", token)).status);
        Assert.Equal("UnPaid", (string)(await _app.Get("/api/billing/histories", token)).body["data"]["payments"].Single()["status"]);

        // Arms the Stripe side so only the next charge is paid, which makes the following
        // choose-plan succeed.
        await PayNextCharge();
        var (paid, paidBody) = await _app.Post("/api/billing/choose-plan", token, new { packageId = monthly });
        Assert.Equal(HttpStatusCode.OK, paid);
        Assert.Contains("Payment successful", await AppFixture.LastMailTo(email));
        var (_, active) = await _app.Get("/api/billing/active", token);
        Assert.Equal("Monthly", (string)active["data"]["package"]);
        // The plan end date must be more than 29 days away, so a Monthly plan runs roughly a month
        // from purchase.
        Assert.True((DateTime)active["data"]["endDate"] > DateTime.UtcNow.AddDays(29));
        Assert.True((bool)(await _app.Get("/api/billing", token)).body["data"].First(x => (Guid)x["id"] == monthly)["isCurrent"]);
        // totalCount is 2 because the earlier unpaid attempt stays in the history next to the paid
        // one.
        Assert.Equal(2, (int)(await _app.Get("/api/billing/histories", token)).body["data"]["totalCount"]);

        string admin = await _app.AdminToken();
        // All filters are combined: email, partial name, package name in lower case, and a window
        // from one day back to one day ahead. Both payments from this test fall inside it.
        var (_, payments) = await _app.Get($"/api/admin/payments?email={email}&name=ann&package=monthly&startDate={DateTime.UtcNow.AddDays(-1):O}&endDate={DateTime.UtcNow.AddDays(1):O}", admin);
        Assert.Equal(2, (int)payments["data"]["totalCount"]);
        // A filter that matches nothing answers 404 rather than an empty page. The same holds for
        // an end date before the payments.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/admin/payments?email={email}&package=yearly", admin)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/admin/payments?email={email}&endDate=2000-01-01", admin)).status);
    }

    [Fact]
    public async Task Admin_adds_filters_packages_deactivates_and_deletes_subscribers()
    {
        string admin = await _app.AdminToken();
        // Two separate addresses are generated so each subscriber is a distinct account.
        var emails = new[] { AppFixture.NewEmail("sub"), AppFixture.NewEmail("sub") };
        var ids = new List<Guid>();
        foreach (var email in emails)
        {
            var (status, body) = await _app.Post("/api/admin/subscriber", admin, new { email, firstName = "Sid", lastName = "Subscriber", firmName = "Sid Law", phone = "4242" });
            Assert.Equal(HttpStatusCode.OK, status);
            ids.Add((Guid)body["data"]["id"]);
        }
        // An empty email is rejected with 400 before any account is created.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/admin/subscriber", admin, new { email = "", firstName = "No" })).status);
        // The generated password is pulled out of the welcome mail with a regex: the text after
        // "password: " up to whitespace or "<". Logging in with it proves the mail carries a
        // working credential.
        string password = System.Text.RegularExpressions.Regex.Match(await AppFixture.LastMailTo(emails[1]), @"password: ([^<\s]+)").Groups[1].Value;
        await _app.Login("/api/auth/login", emails[1], password);

        // Combines name, phone, email and status filters; only the first subscriber should match.
        Assert.Equal(ids[0], (Guid)(await _app.Get($"/api/admin/subscriber?firstName=sid&lastName=subscriber&phone=4242&email={emails[0]}&status=Active", admin)).body["data"]["subscribers"].Single()["id"]);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/admin/subscriber?userId={ids[0]}", admin, new { firstName = "Sidney", lastName = "S", firmName = "Sidney Law", phone = "1", country = "US" })).status);
        // The package is set by type name plus a day count. An unknown type such as Weekly answers
        // 404.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/admin/subscriber/update-subscriber-package?type=Yearly&days=10&userId={ids[0]}", admin)).status);
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Put($"/api/admin/subscriber/update-subscriber-package?type=Weekly&days=10&userId={ids[0]}", admin)).status);
        var sidney = (await _app.Get($"/api/admin/subscriber?email={emails[0]}", admin)).body["data"]["subscribers"].Single();
        Assert.Equal("Sidney Law", (string)sidney["firmName"]);
        Assert.Equal("Yearly", (string)sidney["package"]["name"]);

        // Blocked is refused with 409 Conflict, while DeActive is accepted and then makes login
        // answer 403.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Put($"/api/admin/subscriber/update-subscriber-status?userStatus=Blocked&userId={ids[1]}", admin)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/admin/subscriber/update-subscriber-status?userStatus=DeActive&userId={ids[1]}", admin)).status);
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Post("/api/auth/login", null, new { email = emails[1], password })).status);

        // Deletion needs the admin's own password. A wrong one gives 403, and the real one is
        // URL-escaped because it may hold characters reserved in a query string.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete($"/api/admin/subscriber?subscriberId={ids[1]}&password=wrong1", admin)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete($"/api/admin/subscriber?subscriberId={ids[1]}&password={Uri.EscapeDataString(AppFixture.AdminPassword)}", admin)).status);
        // After deletion, a search for the removed subscriber's email answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Get($"/api/admin/subscriber?email={emails[1]}", admin)).status);
    }
}
