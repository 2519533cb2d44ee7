/*
 * Renders the sign-in, registration, sign-out, support, password reset and user list pages with
 * the program's own services from StartApp, talking to the servers that ServersFixture provides.
 * Each test builds its own StartApp and bUnit context through NewContext, so no state carries
 * between tests. Server writes seed documents straight into server collections before a page is
 * used, and State reads the program's authentication state after the page acts. Act finds and acts
 * on an element in one step on the renderer's thread. Most tests sign out through
 * IAuthenticationService at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages;
using ALLALIO.RCLComponent.Pages.Account;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;

namespace ALLALIO.Tests;

/// <summary>The sign-in and account pages, rendered with the program's own services against stubs/Servers.</summary>
[Collection(ServersFixture.Collection)]
public sealed class SignInTests
{
    /// <summary>
    /// Upper bound for every WaitForAssertion in these tests.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
    /// <summary>
    /// xUnit injects the collection's fixture; it supplies the mail folder the support test counts
    /// files in.
    /// </summary>
    readonly ServersFixture _servers;
    public SignInTests(ServersFixture servers) => _servers = servers;

    static BunitContext NewContext(StartApp start)
    {
        var ctx = new BunitContext();
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        // Removing bUnit's registration makes AuthenticationStateProvider resolve from the
        // fallback, the program's own provider, so sign-ins change the state these tests read.
        ctx.Services.RemoveAll<AuthenticationStateProvider>();
        ctx.Services.AddFallbackServiceProvider(start.App.Services);
        return ctx;
    }

    // Finds and acts in one go on the renderer's thread, so a render in between can't stale the element.
    static Task Act<T>(IRenderedComponent<T> page, string selector, Action<AngleSharp.Dom.IElement> act) where T : IComponent =>
        page.InvokeAsync(() => act(page.Find(selector)));

    /// <summary>
    /// Reads the authentication state from the same provider the pages use.
    /// </summary>
    static Task<AuthenticationState> State(BunitContext ctx) =>
        ctx.Services.GetRequiredService<AuthenticationStateProvider>().GetAuthenticationStateAsync();

    /// <summary>
    /// Resolves the server service from the app's services, not the bUnit context, and passes it to
    /// the action.
    /// </summary>
    static async Task<T> Server<T>(StartApp start, Func<ICouchbaseServerService, Task<T>> action) =>
        await action(start.App.Services.GetRequiredService<ICouchbaseServerService>());

    [Fact]
    public async Task Password_sign_in_lets_the_seeded_administrator_in()
    {
        await using var start = new StartApp();
        await using var ctx = NewContext(start);
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        var page = ctx.Render<Login2>();

        // Login2 holds several forms; the first is the email and password form.
        await Act(page, "input[name=email]", e => e.Change(ServersFixture.AdminUserName));
        await Act(page, "input[name=password]", e => e.Change(ServersFixture.AdminPassword));
        await page.InvokeAsync(() => page.FindAll("form")[0].Submit());

        // A successful sign-in navigates to a URI carrying returnUrl.
        page.WaitForAssertion(() => Assert.Contains("returnUrl", nav.Uri), Wait);
        var state = await State(ctx);
        Assert.True(state.User.Identity!.IsAuthenticated);
        Assert.True(state.User.IsInRole("Admin"));
        // Signs out so the second page starts from a signed-out state.
        await ctx.Services.GetRequiredService<IAuthenticationService>().Logout();

        // The other sign-in page sends the administrator, whose profile has a name, home.
        var login = ctx.Render<Login>();
        await Act(login, "input[name=email]", e => e.Change(ServersFixture.AdminUserName));
        await Act(login, "input[name=password]", e => e.Change(ServersFixture.AdminPassword));
        await login.InvokeAsync(() => login.Find("form").Submit());
        // Navigating to the base URI means the Login page sent the user home.
        login.WaitForAssertion(() => Assert.Equal(nav.BaseUri, nav.Uri), Wait);
        await ctx.Services.GetRequiredService<IAuthenticationService>().Logout();
    }

    [Fact]
    public async Task Password_sign_in_refuses_a_wrong_password_and_an_empty_field()
    {
        await using var start = new StartApp();
        await using var ctx = NewContext(start);
        var page = ctx.Render<Login2>();

        await Act(page, "input[name=email]", e => e.Change(ServersFixture.AdminUserName));
        await Act(page, "input[name=password]", e => e.Change("not-the-password"));
        await page.InvokeAsync(() => page.FindAll("form")[0].Submit());
        page.WaitForAssertion(() => Assert.Contains("Invalid login attempt.", page.Markup), Wait);

        // An empty password fails form validation before any sign-in attempt.
        await Act(page, "input[name=password]", e => e.Change(""));
        await page.InvokeAsync(() => page.FindAll("form")[0].Submit());
        page.WaitForAssertion(() => Assert.Contains("validation-message", page.Markup), Wait);
        // A null identity counts as not authenticated.
        Assert.False((await State(ctx)).User.Identity?.IsAuthenticated ?? false);
    }

    [Fact]
    public async Task A_customer_signs_in_with_the_code_sent_to_the_phone()
    {
        await using var start = new StartApp();
        // A random customer number keeps this record apart from other runs on the shared server.
        var customerNo = "C" + Guid.NewGuid().ToString("N")[..8];
        // 233 followed by nine random digits; Next excludes its upper bound.
        var phone = "233" + Random.Shared.Next(200000000, 299999999);
        await Server(start, async s => (await s.TenantCollection("_default", "customer"))
            .UpsertAsync(customerNo, new { id = customerNo, customerName = "Ama Mensah", phone, type = "customer" }));
        await using var ctx = NewContext(start);
        var console = new StringWriter();
        var stdout = Console.Out;
        // The one-time code is only logged to the console, so output is captured; the synchronized
        // writer keeps writes from other threads from interleaving with reads.
        Console.SetOut(TextWriter.Synchronized(console));
        try
        {
            var page = ctx.Render<Login2>();
            // The country list (and the guess of the caller's country, which resets the form) load after the first render.
            page.WaitForState(() => page.RenderCount > 1, Wait);
            // #container0 is the phone step; its first drop-down is the country list.
            await Act(page, "#container0 .sf-dd-value", e => e.Click());
            page.WaitForAssertion(() => Assert.Contains(page.FindAll("#container0 li.sf-item"), li => li.TextContent.Contains("Ghana")), Wait);
            await page.InvokeAsync(() => page.FindAll("#container0 li.sf-item").First(li => li.TextContent.Contains("Ghana")).MouseDown());
            // Drops the leading 233 so only the nine local digits are typed after choosing the
            // country.
            await Act(page, "#container0 input[inputmode=decimal]", e => e.Change(phone[3..]));
            // The second form sends the code to the phone.
            await page.InvokeAsync(() => page.FindAll("form")[1].Submit());

            // Matches the logged send to this phone, with or without a plus sign; group 1 captures
            // the digits after the final hyphen.
            var sent = new Regex($@"\[Hubtel\] OTP .* to \+?{phone}.*: \w+-(\d+)");
            page.WaitForAssertion(() => Assert.Matches(sent, console.ToString()), Wait);
            // The step-active class on #container1 shows the code step is showing.
            page.WaitForAssertion(() => Assert.Contains("step-active", page.Find("#container1").ClassName), Wait);
            // Types the code read from the captured log line.
            await Act(page, "#container1 input", e => e.Change(sent.Match(console.ToString()).Groups[1].Value));
            await page.InvokeAsync(() => page.FindAll("form")[2].Submit());
            // The code was accepted once #container2 becomes the active step.
            page.WaitForAssertion(() => Assert.Contains("step-active", page.Find("#container2").ClassName), Wait);
            await Act(page, "#kt_login", e => e.Click());

            var nav = ctx.Services.GetRequiredService<NavigationManager>();
            page.WaitForAssertion(() => Assert.Contains("returnUrl", nav.Uri), Wait);
            var state = await State(ctx);
            // The phone sign-in gives the Customer role.
            Assert.True(state.User.IsInRole("Customer"));
            await ctx.Services.GetRequiredService<IAuthenticationService>().Logout();
        }
        finally
        {
            // Restores the console even when an assertion fails.
            Console.SetOut(stdout);
        }
    }

    [Fact]
    public async Task Register_creates_an_account_for_an_employee_on_the_server_that_can_then_sign_in()
    {
        await using var start = new StartApp();
        var email = $"e{Guid.NewGuid():N}@test.example";
        // A fresh employee number and email make the seeded employee unique to this run.
        var employeeNo = "E" + Guid.NewGuid().ToString("N")[..6];
        await Server(start, async s => (await s.TenantCollection("_default", "employee"))
            .UpsertAsync(employeeNo, new { id = employeeNo, firstName = "Kofi", lastName = "Boateng", email, type = "employee" }));
        await using var ctx = NewContext(start);
        var nav = ctx.Services.GetRequiredService<NavigationManager>();

        var page = ctx.Render<Register>();
        // An email with no employee record behind it is refused with Employee profile not found.
        await Act(page, "input[name=email]", e => e.Change("nobody@test.example"));
        await Act(page, "input[name=password]", e => e.Change("Secret#2026"));
        await Act(page, "input[name=confirm-password]", e => e.Change("Secret#2026"));
        await Act(page, "input[name=toc]", e => e.Change(true));
        await Act(page, "form", e => e.Submit());
        page.WaitForAssertion(() => Assert.Contains("Employee profile not found", page.Markup), Wait);

        // Only the email changes; the password, confirmation and terms box keep their values for
        // the second submit.
        await Act(page, "input[name=email]", e => e.Change(email));
        await Act(page, "form", e => e.Submit());
        // A successful registration navigates to /registerconfirm.
        page.WaitForAssertion(() => Assert.EndsWith("/registerconfirm", nav.Uri), Wait);

        var auth = ctx.Services.GetRequiredService<IAuthenticationService>();
        // Signs in through the service directly with the password chosen at registration.
        var signedIn = await auth.Login(new CBUser { UserName = email, Password = "Secret#2026" });
        Assert.True(signedIn.IsAuthSuccessful, signedIn.ErrorMessage);
        Assert.True((await State(ctx)).User.IsInRole("Employee"));
        // The account's profile carries the employee number of the record found by email.
        Assert.Equal(employeeNo, AccessTokenInfo.CustomData.EmployeeNo);
        await auth.Logout();
    }

    [Fact]
    public async Task Sign_out_clears_the_authentication_state()
    {
        await using var start = new StartApp();
        await using var ctx = NewContext(start);
        var signedIn = await ctx.Services.GetRequiredService<IAuthenticationService>()
            .Login(new CBUser { UserName = ServersFixture.AdminUserName, Password = ServersFixture.AdminPassword });
        Assert.True(signedIn.IsAuthSuccessful, signedIn.ErrorMessage);
        Assert.True((await State(ctx)).User.Identity!.IsAuthenticated);

        // Rendering Logout alone signs out and navigates to /login2.
        var page = ctx.Render<Logout>();

        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        page.WaitForAssertion(() => Assert.EndsWith("/login2", nav.Uri), Wait);
        Assert.False((await State(ctx)).User.Identity?.IsAuthenticated ?? false);
    }

    [Fact]
    public async Task Support_request_is_mailed_once_the_captcha_is_ticked()
    {
        await using var start = new StartApp();
        await using var ctx = NewContext(start);
        // Counted before rendering, so only the mail this test sends adds to it.
        var before = Directory.GetFiles(_servers.MailFolder, "*.eml").Length;
        var page = ctx.Render<Support>();

        await page.InvokeAsync(() => page.FindAll("form input[type=text]")[0].Change("Ama Mensah"));
        await page.InvokeAsync(() => page.FindAll("form input[type=text]")[1].Change("ama@test.example"));
        await Act(page, "form textarea", e => e.Change("The catalogue does not load."));
        // Ticking the captcha box allows the form to send.
        await Act(page, "input[type=checkbox]", e => e.Change(true));
        await Act(page, "form", e => e.Submit());

        page.WaitForAssertion(() => Assert.Equal(before + 1, Directory.GetFiles(_servers.MailFolder, "*.eml").Length), Wait);
        // The newest file by write time is taken as this test's mail.
        Assert.Contains("The catalogue does not load.", File.ReadAllText(Directory.GetFiles(_servers.MailFolder, "*.eml").OrderBy(File.GetLastWriteTimeUtc).Last()));
    }

    [Fact]
    public async Task A_forced_password_change_sends_the_user_from_sign_in_to_set_a_new_password_that_then_signs_in()
    {
        await using var start = new StartApp();
        await using var ctx = NewContext(start);
        var nav = ctx.Services.GetRequiredService<NavigationManager>();
        var users = ctx.Services.GetRequiredService<IUserService>();
        var email = $"e{Guid.NewGuid():N}@test.example";
        // The user and its profile are created through the user service, not through the pages.
        var user = await users.CreateUser("_default", email, "First#2026");
        Assert.True(await users.CreateCustomUserData("_default", user, new EmployeeDoc { EmployeeNo = "E1", FirstName = "Kofi", LastName = "Boateng" }));
        // What the Users tab's Update Password does with "Force User Password Change" ticked.
        Assert.True(await users.UpdateUser("_default", new CBUser { Id = user.Id, UserName = email, Password = "Temp#2026", ResetPassword = true }));

        var login = ctx.Render<Login2>();
        await Act(login, "input[name=email]", e => e.Change(email));
        await Act(login, "input[name=password]", e => e.Change("Temp#2026"));
        await login.InvokeAsync(() => login.FindAll("form")[0].Submit());
        // A forced change makes sign-in navigate to the reset page with the user's id and email in
        // the path.
        login.WaitForAssertion(() => Assert.EndsWith($"/resetpassword/{user.Id}/{email}", nav.Uri), Wait);

        // Renders the reset page with the same Id and Username the route carries.
        var reset = ctx.Render<ResetPassword>(ps => ps.Add(p => p.Id, user.Id).Add(p => p.Username, email));
        await Act(reset, "#password", e => e.Change("Second#2026"));
        await Act(reset, "#confirmPassword", e => e.Change("Second#2026"));
        await Act(reset, "form", e => e.Submit());
        // After the new password is saved the page navigates back to /login2.
        reset.WaitForAssertion(() => Assert.EndsWith("/login2", nav.Uri), Wait);

        var auth = ctx.Services.GetRequiredService<IAuthenticationService>();
        // The second password now signs in; the temporary one was replaced.
        var signedIn = await auth.Login(new CBUser { UserName = email, Password = "Second#2026" });
        Assert.True(signedIn.IsAuthSuccessful, signedIn.ErrorMessage);
        await auth.Logout();
    }

    [Fact]
    public async Task The_user_list_saves_the_roles_given_to_an_account_that_is_neither_employee_nor_customer()
    {
        await using var start = new StartApp();
        var id = Guid.NewGuid().ToString("N");
        // This profile has only the User role and no employee or customer number.
        await Server(start, async s => (await s.TenantCollection("_default", "customUserData"))
            .UpsertAsync(id, new { id, Name = "Efua Boateng", Username = $"{id}@test.example", Roles = new[] { "User" }, IsActivated = true, type = "customUserData" }));
        await using var ctx = NewContext(start);
        var auth = ctx.Services.GetRequiredService<IAuthenticationService>();
        // The user list is opened as the seeded administrator.
        Assert.True((await auth.Login(new CBUser { UserName = ServersFixture.AdminUserName, Password = ServersFixture.AdminPassword })).IsAuthSuccessful);
        var page = ctx.Render<UserList>();

        page.WaitForAssertion(() => Assert.Contains(page.FindAll("tr.e-row"), r => r.TextContent.Contains("Efua Boateng")), Wait);
        // The selector only schedules the work; the button is found inside the callback on the
        // renderer's thread.
        await Act(page, "tr.e-row", _ => page.FindAll("tr.e-row").Single(r => r.TextContent.Contains("Efua Boateng")).QuerySelector("button[title=Permissions]")!.Click());
        await Act(page, "#kt_modal_update_role .sf-multiselect .sf-dd-value", e => e.Click());
        // Manager is chosen in the multiselect of the update-role modal.
        await Act(page, "#kt_modal_update_role", _ => page.FindAll("#kt_modal_update_role li.sf-item").Single(li => li.TextContent.Trim() == "Manager").MouseDown());
        await Act(page, "#kt_modal_update_role_form", e => e.Submit());

        // The page calls closeModal once the roles form has been handled, which marks the save as
        // done.
        page.WaitForAssertion(() => Assert.Contains(ctx.JSInterop.Invocations, i => i.Identifier == "pageBase.closeModal"), Wait);
        // Manager is added after the existing User role; the order is part of the check.
        Assert.Equal(new[] { "User", "Manager" }, (await ctx.Services.GetRequiredService<IUserService>().GetCustomUserData("_default", id)).Roles);
        await auth.Logout();
    }
}
