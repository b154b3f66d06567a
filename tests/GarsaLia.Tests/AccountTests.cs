/*
 * Integration tests that drive the running program over HTTP through the shared AppFixture. They
 * cover firm registration, account verification, login and logout, password reset, profile edits,
 * two-factor codes by email and by phone, and the admin auth and profile routes. Mailed tokens and
 * codes are read back from the SMTP log with LastMailTo and LastOtpTo. Where a code is not mailed
 * or must be aged, a test opens PrmsDbContext on the app's database. All tests share one database,
 * so each works on a fresh address, and tests that change the admin password set it back.
 */
using System.Net;
using GarsaLia.Models.PrmsPrmsDbContext;
using Microsoft.Extensions.DependencyInjection;

namespace GarsaLia.Tests;

/// <summary>
/// Joins the xUnit collection that AppCollection defines, so every test here gets the same
/// AppFixture instance and none runs in parallel with another test of that collection.
/// </summary>
[Collection("app")]
public class AccountTests
{
    private readonly AppFixture _app;

    public AccountTests(AppFixture app)
    {
        _app = app;
    }

    [Fact]
    public async Task Register_verify_login_me_logout_round_trip()
    {
        string email = AppFixture.NewEmail("round");
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/register-user", null, new { email, password = "secret1", firstName = "Ann" })).status);
        // Registering the same address again is refused with Conflict, and an empty email is
        // refused with BadRequest.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Post("/api/auth/register-user", null, new { email, password = "secret1", firstName = "Ann" })).status);
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/auth/register-user", null, new { email = "", password = "secret1", firstName = "Ann" })).status);
        // An unverified account is refused with Forbidden; further down, a verified account with a
        // wrong password gets Unauthorized, so the two cases answer differently.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Post("/api/auth/login", null, new { email, password = "secret1" })).status);

        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/resend-email", null, new { email })).status);
        // Takes the text of the first paragraph beginning "eyJ", the start of a base64url-encoded
        // JWT header, from the last mail to this address.
        string verifyToken = System.Text.RegularExpressions.Regex.Match(await AppFixture.LastMailTo(email), @"<p>(eyJ[^<]+)</p>").Groups[1].Value;
        // The token is the second argument, so Post sends it as the Bearer header with no body.
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/VerifyAccount", verifyToken)).status);
        // Once the account is verified, asking for the verification mail again gives Conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Post("/api/auth/resend-email", null, new { email })).status);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Post("/api/auth/login", null, new { email, password = "wrong1" })).status);

        string token = await _app.Login("/api/auth/login", email, "secret1");
        var (status, me) = await _app.Get("/api/auth/me", token);
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal(email, (string)me["data"]["email"]);
        Assert.Equal("organization", (string)me["data"]["systemRole"]);
        // JObject answers C# null only for an absent property, so this passes only when the
        // response leaves password out entirely, not when it sends it as JSON null.
        Assert.Null(me["data"]["password"]);

        // ReadJwtToken reads the claims without checking the signature; ValidTo is in UTC, so the
        // token must expire within 30 minutes of now.
        Assert.True(new System.IdentityModel.Tokens.Jwt.JwtSecurityTokenHandler().ReadJwtToken(token).ValidTo <= DateTime.UtcNow.AddMinutes(30));
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/logout", token)).status);
        // After logout the same token is refused even though it has not expired.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Get("/api/auth/me", token)).status);
        // Login, logout, login within the same second: the second token is a new one and works.
        await _app.Post("/api/auth/logout", await _app.Login("/api/auth/login", email, "secret1"));
        Assert.Equal(HttpStatusCode.OK, (await _app.Get("/api/auth/me", await _app.Login("/api/auth/login", email, "secret1"))).status);
    }

    [Fact]
    public async Task Password_reset_takes_the_mailed_code_and_refuses_a_wrong_one()
    {
        var (_, email) = await _app.NewFirm();
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/send-otp-email", null, new { email })).status);
        int otp = await AppFixture.LastOtpTo(email);
        // The wrong code is made by adding one, with 999999 wrapped to 100000 so it stays six
        // digits; for example, 123456 becomes 123457.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/auth/verify-and-reset-password", null, new { email, otp = otp == 999999 ? 100000 : otp + 1, newPassword = "newpass1" })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/auth/verify-and-reset-password", null, new { email, otp, newPassword = "newpass1" })).status);
        // A code that has already been used for a reset is refused the second time.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/auth/verify-and-reset-password", null, new { email, otp, newPassword = "again11" })).status);
        // Login asserts status OK, so this proves the new password took effect.
        await _app.Login("/api/auth/login", email, "newpass1");
        Assert.Equal(HttpStatusCode.NotFound, (await _app.Post("/api/auth/send-otp-email", null, new { email = AppFixture.NewEmail("nobody") })).status);
    }

    [Fact]
    public async Task An_expired_reset_code_is_refused()
    {
        var (_, email) = await _app.NewFirm();
        await _app.Post("/api/auth/send-otp-email", null, new { email });
        int otp = await AppFixture.LastOtpTo(email);
        // A scope from the app's service provider gives a PrmsDbContext on the same test database
        // the app uses, so the expiry written here is what the next request reads; disposing the
        // scope releases the context.
        using (var scope = _app.Factory.Services.CreateScope())
        {
            var context = scope.ServiceProvider.GetRequiredService<PrmsDbContext>();
            // Moves the expiry one minute into the past so that an otherwise correct code is
            // refused.
            context.Users.Single(x => x.Email == email).OtpExpiry = DateTime.UtcNow.AddMinutes(-1);
            context.SaveChanges();
        }
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/auth/verify-and-reset-password", null, new { email, otp, newPassword = "newpass1" })).status);
    }

    [Fact]
    public async Task Profile_is_read_updated_and_its_password_changed()
    {
        var (token, email) = await _app.NewFirm();
        Assert.Equal("Ann", (string)(await _app.Get("/api/profile", token)).body["data"]["firstName"]);
        var (status, updated) = await _app.Put("/api/profile", token, new { firstName = "Anna", lastName = "Long", firmName = "Long Law", phone = "555", country = "CA" });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("Long Law", (string)updated["data"]["firmName"]);
        // A wrong old password is refused with Forbidden.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Put("/api/profile/change-password", token, new { oldPassword = "wrong1", newPassword = "changed1" })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put("/api/profile/change-password", token, new { oldPassword = "secret1", newPassword = "changed1" })).status);
        await _app.Login("/api/auth/login", email, "changed1");
        // The token issued before the password change is still accepted here.
        Assert.False((bool)(await _app.Get("/api/profile/set-new-profile", token)).body["data"]["isNewProfile"]);
        // Setting up a new profile on an account that is not new is refused with Conflict.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Put("/api/profile/set-new-profile", token, new { firstName = "X", password = "whatever1" })).status);
    }

    [Fact]
    public async Task Email_two_factor_is_turned_on_asked_at_login_and_turned_off()
    {
        var (token, email) = await _app.NewFirm();
        // Before any code has been generated, verifying one is refused.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/profile/verify-two-factoe-email-otp?otp=0", token)).status);
        await _app.Post("/api/profile/generate-two-factor-email-otp", token);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post($"/api/profile/verify-two-factoe-email-otp?otp={await AppFixture.LastOtpTo(email)}", token)).status);

        var (_, first) = await _app.Post("/api/auth/login", null, new { email, password = "secret1" });
        // With email two-factor on, a password-only login answers twoFactor true with no token and
        // mails a fresh code.
        Assert.True((bool)first["data"]["twoFactor"]);
        Assert.Null(first["data"]["token"]);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Post("/api/auth/login", null, new { email, password = "secret1", otp = 1 })).status);
        // LastOtpTo takes the newest mail, which is the code sent by the password-only login
        // above.
        var (_, second) = await _app.Post("/api/auth/login", null, new { email, password = "secret1", otp = await AppFixture.LastOtpTo(email) });
        Assert.NotNull((string)second["data"]["token"]);

        await _app.Post("/api/profile/disable-two-factor-email-otp", token);
        // Disabling mails a code, and the confirm call takes that latest one.
        Assert.Equal(HttpStatusCode.OK, (await _app.Post($"/api/profile/confirm-disable-two-factor-email-otp?otp={await AppFixture.LastOtpTo(email)}", token)).status);
        await _app.Login("/api/auth/login", email, "secret1");
    }

    [Fact]
    public async Task Phone_two_factor_code_is_logged_and_turns_it_on()
    {
        var (token, email) = await _app.NewFirm();
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/profile/generate-two-factor-phone-otp", token)).status);
        int otp;
        // The phone code is not mailed, so it is read from the user's Otp column; Otp.Value throws
        // if no code is stored.
        using (var scope = _app.Factory.Services.CreateScope())
        {
            otp = scope.ServiceProvider.GetRequiredService<PrmsDbContext>().Users.Single(x => x.Email == email).Otp.Value;
        }
        Assert.Equal(HttpStatusCode.OK, (await _app.Post($"/api/profile/verify-two-factor-phone-otp?otp={otp}", token)).status);
        Assert.True((bool)(await _app.Get("/api/profile", token)).body["data"]["twoFactorPhone"]);

        var (_, first) = await _app.Post("/api/auth/login", null, new { email, password = "secret1" });
        Assert.True((bool)first["data"]["twoFactor"]);
        Assert.Null(first["data"]["token"]);
        // The password-only login stored a new code, so the column is read again.
        using (var scope = _app.Factory.Services.CreateScope())
        {
            otp = scope.ServiceProvider.GetRequiredService<PrmsDbContext>().Users.Single(x => x.Email == email).Otp.Value;
        }
        Assert.NotNull((string)(await _app.Post("/api/auth/login", null, new { email, password = "secret1", otp })).body["data"]["token"]);
    }

    [Fact]
    public async Task Admin_logs_in_reads_me_resets_its_password_and_logs_out()
    {
        string token = await _app.AdminToken();
        var (status, me) = await _app.Get("/api/admin/auth/me", token);
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("User details fetched successfully", (string)me["title"]);
        Assert.Equal("admin", (string)me["data"]["systemRole"]);

        // The reset sets the admin password back to AdminPassword, so later logins with the
        // fixture constant keep working on the shared database.
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/auth/send-otp-email", null, new { email = AppFixture.AdminEmail })).status);
        int otp = await AppFixture.LastOtpTo(AppFixture.AdminEmail);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/auth/verify-and-reset-password", null, new { email = AppFixture.AdminEmail, otp, newPassword = AppFixture.AdminPassword })).status);

        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/auth/logout", token)).status);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Get("/api/admin/auth/me", token)).status);
    }

    [Fact]
    public async Task An_organization_account_is_refused_at_the_admin_login_and_routes()
    {
        var (token, email) = await _app.NewFirm();
        // An organization account is refused at the admin login with Unauthorized and on an admin
        // route with Forbidden; the admin credentials are likewise refused at the organization
        // login.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Post("/api/admin/auth/login", null, new { email, password = "secret1" })).status);
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Get("/api/admin/profile", token)).status);
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Post("/api/auth/login", null, new { email = AppFixture.AdminEmail, password = AppFixture.AdminPassword })).status);
    }

    [Fact]
    public async Task Admin_profile_is_updated_and_its_password_changed_and_changed_back()
    {
        string token = await _app.AdminToken();
        var (status, updated) = await _app.Put("/api/admin/profile", token, new { firstName = "Head", lastName = "Admin" });
        Assert.Equal(HttpStatusCode.OK, status);
        Assert.Equal("Head", (string)(await _app.Get("/api/admin/profile", token)).body["data"]["firstName"]);
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Put("/api/admin/profile/change-password", token, new { oldPassword = "nope12", newPassword = "Other@123" })).status);
        // The password is changed and then changed back, so AdminToken still works for other tests
        // on the shared database.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put("/api/admin/profile/change-password", token, new { oldPassword = AppFixture.AdminPassword, newPassword = "Other@123" })).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put("/api/admin/profile/change-password", token, new { oldPassword = "Other@123", newPassword = AppFixture.AdminPassword })).status);
        Assert.False((bool)(await _app.Get("/api/admin/profile/set-new-profile", token)).body["data"]["isNewProfile"]);
    }
}
