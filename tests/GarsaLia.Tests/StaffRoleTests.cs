/*
 * Exercises roles and staff for both firm and admin accounts. The same routes serve both,
 * differing only by the prefix "" or "admin/". Roles are granted app services by id, which
 * AppServiceId looks up by name. Staff get an invitation mail whose password InvitedPassword reads
 * through the fixture's mail capture, and the tests then log in with it. Deleting a role or a
 * staff member needs the owner's password, so each theory carries the password of the account it
 * acts as.
 */
using System.Net;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace GarsaLia.Tests;

[Collection("app")]
public class StaffRoleTests
{
    private readonly AppFixture _app;

    public StaffRoleTests(AppFixture app)
    {
        _app = app;
    }

    private async Task<Guid> AppServiceId(string token, string prefix, string name)
    {
        // Looks up the app service id by name under the given prefix. First throws if no service
        // has that name.
        var (_, body) = await _app.Get($"/api/{prefix}role/get-app-services", token);
        return (Guid)body["data"].First(x => (string)x["name"] == name)["id"];
    }

    private static async Task<string> InvitedPassword(string email)
    {
        // Takes the text after "password: ", up to the first '<' or whitespace, from the last mail
        // to the address.
        return Regex.Match(await AppFixture.LastMailTo(email), @"password: ([^<\s]+)").Groups[1].Value;
    }

    /// <summary>
    /// Roles for firms (prefix "") and admins (prefix "admin/"): create, list, filter, update,
    /// permissions, drop-down, and delete behind the password check.
    /// </summary>
    [Theory]
    [InlineData("", false)]
    [InlineData("admin/", true)]
    public async Task Roles_are_created_listed_updated_and_deleted_behind_the_password(string prefix, bool admin)
    {
        // The firm from NewFirm is taken to have the password "secret1", and the admin uses
        // AppFixture.AdminPassword. The delete at the end needs these.
        var (token, password) = admin ? (await _app.AdminToken(), AppFixture.AdminPassword) : ((await _app.NewFirm()).token, "secret1");
        Guid templates = await AppServiceId(token, prefix, "Police Templates");
        Guid files = await AppServiceId(token, prefix, "File");
        // A six-character random suffix keeps this role's name apart from roles that other tests
        // leave in the shared database.
        string name = "Reviewer " + Guid.NewGuid().ToString("N")[..6];
        var (status, created) = await _app.Post($"/api/{prefix}role", token, new { name, appServiceIds = new[] { templates } });
        Assert.Equal(HttpStatusCode.OK, status);
        Guid roleId = (Guid)created["data"]["id"];
        // A second role whose name also contains the prefix, so the filter below matches more than
        // one role.
        await _app.Post($"/api/{prefix}role", token, new { name = "Other " + name, appServiceIds = new Guid[0] });

        // name[..8] is "Reviewer", which every role from this test matches. pageSize=50 and
        // Contains allow for the other matches.
        var (_, listed) = await _app.Get($"/api/{prefix}role?roleName={name[..8]}&pageSize=50", token);
        Assert.Contains(listed["data"]["roles"], x => (Guid)x["id"] == roleId);
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/{prefix}role", token, new { id = roleId, name = name + " 2" })).status);
        // Allows File and withdraws Police Templates in one request.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/{prefix}role/update-permissions", token, new[]
        {
            new { roleId, appServiceId = files, isAllowed = true },
            new { roleId, appServiceId = templates, isAllowed = false }
        })).status);
        var role = (await _app.Get($"/api/{prefix}role?roleName={name} 2", token)).body["data"]["roles"].Single();
        // Only the allowed service is listed as a permission.
        Assert.Equal(new[] { "File" }, role["permissions"].Select(x => (string)x["name"]));
        Assert.Contains((await _app.Get($"/api/{prefix}role/get-roles-for-ddl", token)).body["data"], x => (Guid)x["id"] == roleId);

        // The admin route takes the password in the body, the firm route in the query.
        Func<string, Task<(HttpStatusCode, JObject)>> delete = given => admin
            ? _app.Send(HttpMethod.Delete, $"/api/admin/role?roleId={roleId}", token, given)
            : _app.Delete($"/api/role/{roleId}?password={Uri.EscapeDataString(given)}", token);
        // A wrong password is refused with 403 and the title below. Only the right password
        // deletes the role.
        var (refused, refusedBody) = await delete("wrong1");
        Assert.Equal(HttpStatusCode.Forbidden, refused);
        Assert.Equal("Provided password is invalid", (string)refusedBody["title"]);
        Assert.Equal(HttpStatusCode.OK, (await delete(password)).Item1);
    }

    /// <summary>
    /// Staff for firms and admins: add with an invitation, resend it, list and filter, update,
    /// first log-in with set-new-profile, and delete behind the password check.
    /// </summary>
    [Theory]
    [InlineData("", false)]
    [InlineData("admin/", true)]
    public async Task Staff_are_invited_listed_updated_and_deleted(string prefix, bool admin)
    {
        var (token, password) = admin ? (await _app.AdminToken(), AppFixture.AdminPassword) : ((await _app.NewFirm()).token, "secret1");
        var roles = new List<Guid>();
        foreach (var name in new[] { "One", "Two" })
        {
            // Two roles with no app services, one for each staff member.
            roles.Add((Guid)(await _app.Post($"/api/{prefix}role", token, new { name, appServiceIds = new Guid[0] })).body["data"]["id"]);
        }
        // NewEmail gives fresh addresses so that each invitation mail can be read on its own.
        var emails = new[] { AppFixture.NewEmail("staff"), AppFixture.NewEmail("staff") };
        var ids = new List<Guid>();
        for (int i = 0; i < 2; i++)
        {
            var (status, body) = await _app.Post($"/api/{prefix}staff", token, new { email = emails[i], firstName = "Stan" + i, lastName = "Staff", phone = "700" + i, roleId = roles[i] });
            Assert.Equal(HttpStatusCode.OK, status);
            ids.Add((Guid)body["data"]["id"]);
        }
        // An email already used for staff is refused with 409.
        Assert.Equal(HttpStatusCode.Conflict, (await _app.Post($"/api/{prefix}staff", token, new { email = emails[0], firstName = "Again", roleId = roles[0] })).status);
        string invited = await InvitedPassword(emails[0]);
        if (!admin)
        {
            // Only the firm route resends the invitation, and the new mail carries the same
            // password as the first.
            Assert.Equal(HttpStatusCode.OK, (await _app.Post($"/api/staff/resend-email?userId={ids[0]}", token)).status);
            Assert.Equal(invited, await InvitedPassword(emails[0]));
        }

        var (_, all) = await _app.Get($"/api/{prefix}staff", token);
        // The check is at least two because admin staff from other tests share the list.
        Assert.True((int)all["data"]["totalCount"] >= 2);
        // All three filters together pick out only the second staff member. The name filter
        // "stan1" matches "Stan1" despite the lower case.
        Assert.Equal(ids[1], (Guid)(await _app.Get($"/api/{prefix}staff?phone=7001&email={emails[1]}&name=stan1", token)).body["data"]["staff"].Single()["id"]);
        // The second staff member moves to role One with a new name and phone.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put($"/api/{prefix}staff", token, new { id = ids[1], firstName = "Stella", lastName = "Staff", phone = "999", roleId = roles[0] })).status);
        Assert.Equal("Stella", (string)(await _app.Get($"/api/{prefix}staff?phone=999", token)).body["data"]["staff"].Single()["firstName"]);

        string authPrefix = admin ? "/api/admin/auth" : "/api/auth";
        string profilePrefix = admin ? "/api/admin/profile" : "/api/profile";
        string staffToken = await _app.Login(authPrefix + "/login", emails[0], invited);
        // The first log-in with the invited password is flagged as a new profile.
        Assert.True((bool)(await _app.Get(profilePrefix + "/set-new-profile", staffToken)).body["data"]["isNewProfile"]);
        // Setting the profile also replaces the invited password with mine123, which the next
        // log-in uses.
        Assert.Equal(HttpStatusCode.OK, (await _app.Put(profilePrefix + "/set-new-profile", staffToken, new { firstName = "Stan", lastName = "New", phone = "1", password = "mine123" })).status);
        await _app.Login(authPrefix + "/login", emails[0], "mine123");

        string delete = admin ? $"/api/admin/staff?staffId={ids[0]}&password=" : $"/api/staff/{ids[0]}?password=";
        // Deleting needs the owner's password: 403 with a wrong one and 200 with the right one.
        Assert.Equal(HttpStatusCode.Forbidden, (await _app.Delete(delete + "wrong1", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Delete(delete + Uri.EscapeDataString(password), token)).status);
        // The deleted staff member can no longer log in with their own password.
        Assert.Equal(HttpStatusCode.Unauthorized, (await _app.Post(authPrefix + "/login", null, new { email = emails[0], password = "mine123" })).status);
    }

    [Fact]
    public async Task Firm_staff_share_the_firms_roles_and_templates()
    {
        var (token, _) = await _app.NewFirm();
        var (templateId, _, _) = await _app.NewPoliceTemplate(token);
        Guid roleId = (Guid)(await _app.Post("/api/role", token, new { name = "Clerk", appServiceIds = new Guid[0] })).body["data"]["id"];
        string email = AppFixture.NewEmail("clerk");
        await _app.Post("/api/staff", token, new { email, firstName = "Cleo", roleId });
        string staffToken = await _app.Login("/api/auth/login", email, await InvitedPassword(email));
        // Staff can read the firm's police template.
        Assert.Equal(HttpStatusCode.OK, (await _app.Get($"/api/police-templates/{templateId}", staffToken)).status);
        // The firm has only the Clerk role, and its staff see that role.
        Assert.Equal(roleId, (Guid)(await _app.Get("/api/role/get-roles-for-ddl", staffToken)).body["data"].Single()["id"]);
        // Staff log in with the system role "staff".
        Assert.Equal("staff", (string)(await _app.Get("/api/auth/me", staffToken)).body["data"]["systemRole"]);
    }

    [Fact]
    public async Task Admin_staff_turn_on_two_factor_from_the_admin_profile()
    {
        string admin = await _app.AdminToken();
        Guid roleId = (Guid)(await _app.Post("/api/admin/role", admin, new { name = "Support", appServiceIds = new Guid[0] })).body["data"]["id"];
        string email = AppFixture.NewEmail("support");
        await _app.Post("/api/admin/staff", admin, new { email, firstName = "Sue", roleId });
        string password = await InvitedPassword(email);
        string token = await _app.Login("/api/admin/auth/login", email, password);

        // An unknown OTP type is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await _app.Post("/api/admin/profile/generate-two-factor-otp?type=fax", token)).status);
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/profile/generate-two-factor-otp?type=email", token)).status);
        // Verifying the mailed code turns two-factor on.
        Assert.Equal(HttpStatusCode.OK, (await _app.Post($"/api/admin/profile/verify-two-factor-otp?otpCode={await AppFixture.LastOtpTo(email)}&type=email", token)).status);
        // Once two-factor is on, a log-in with only the password answers twoFactor instead of
        // completing.
        Assert.True((bool)(await _app.Post("/api/admin/auth/login", null, new { email, password })).body["data"]["twoFactor"]);
        // The latest code mailed to the address completes the log-in.
        Assert.Equal(HttpStatusCode.OK, (await _app.Post("/api/admin/auth/login", null, new { email, password, otp = await AppFixture.LastOtpTo(email) })).status);
    }
}
