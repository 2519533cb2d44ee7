using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using Couchbase.Query;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>Users, sign-in, replication and mail through the program's services against stubs/Servers.</summary>
[Collection(ServersFixture.Collection)]
public sealed class ServerTests
{
    readonly ServersFixture _servers;
    public ServerTests(ServersFixture servers) => _servers = servers;

    /// <summary>
    /// A new user name on each run keeps users on the shared servers from colliding.
    /// </summary>
    static string NewName() => $"u{Guid.NewGuid():N}@test.example";

    [Fact]
    public async Task CreateUser_then_GetAndAuthenticateUser_accepts_only_the_right_password()
    {
        // Each test builds its own provider over the shared servers.
        using var provider = _servers.ConfigureComponentLayer();
        var users = provider.CreateScope().ServiceProvider.GetRequiredService<IUserService>();
        var name = NewName();

        var created = await users.CreateUser("_default", name, "Right#123");

        Assert.NotNull(created);
        Assert.Equal(created.Id, (await users.GetAndAuthenticateUser("_default", name, "Right#123"))?.Id);
        Assert.Null(await users.GetAndAuthenticateUser("_default", name, "Wrong#123"));
    }

    [Fact]
    public async Task GetCustomUserData_returns_the_profile_joined_with_its_employee()
    {
        using var provider = _servers.ConfigureComponentLayer();
        var users = provider.CreateScope().ServiceProvider.GetRequiredService<IUserService>();

        var profile = await users.GetCustomUserData("_default", ServersFixture.AdminId);

        Assert.Equal(ServersFixture.AdminUserName, profile.Username);
        Assert.Equal(ServersFixture.AdminEmployeeNo, profile.EmployeeNo);
        Assert.Equal("233200000001", profile.Employee?.Phone);
        Assert.Contains("Admin", profile.Roles);
        Assert.Null(profile.Customer);
    }

    [Fact]
    public async Task UpdateCustomUsersData_changes_the_roles()
    {
        using var provider = _servers.ConfigureComponentLayer();
        var users = provider.CreateScope().ServiceProvider.GetRequiredService<IUserService>();
        var user = new CBUser { Id = Guid.NewGuid().ToString("N"), UserName = NewName() };
        Assert.True(await users.CreateCustomUserData("_default", user,
            new EmployeeDoc { EmployeeNo = ServersFixture.AdminEmployeeNo, FirstName = "First", LastName = "Administrator" }));
        var profile = await users.GetCustomUserData("_default", user.Id);
        // Custom user data starts with the roles User and Employee.
        Assert.Equal(new[] { "User", "Employee" }, profile.Roles);

        profile.Roles = new List<string> { "User", "Employee", "Manager" };
        Assert.True(await users.UpdateCustomUsersData(profile));

        Assert.Equal(new[] { "User", "Employee", "Manager" }, (await users.GetCustomUserData("_default", user.Id)).Roles);
    }

    [Fact]
    public async Task The_seeded_administrator_signs_in_and_LoginAsync_refuses_a_wrong_password()
    {
        using var provider = _servers.ConfigureComponentLayer();
        var scope = provider.CreateScope().ServiceProvider;
        var users = scope.GetRequiredService<IUserService>();
        var couchbase = (CouchbaseService)scope.GetRequiredService<IDatabaseService>();
        // The refused sign-in uses a database service from another scope, apart from the one that
        // signs in below.
        var refused = (CouchbaseService)provider.CreateScope().ServiceProvider.GetRequiredService<IDatabaseService>();

        // The sync user's password is the stored hash, the password every sign-in path hands on.
        var user = await users.GetAndAuthenticateUser("_default", ServersFixture.AdminUserName, ServersFixture.AdminPassword);
        Assert.NotNull(user);
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() =>
            refused.LoginAsync(new CBUser { UserName = ServersFixture.AdminUserName, Password = "Wrong#123" }));
        var signedIn = await couchbase.LoginAsync(user);

        Assert.Equal(ServersFixture.AdminUserName, signedIn?.Username);
        SignOut(couchbase);
    }

    [Fact]
    public async Task A_document_saved_after_InitDatabase_reaches_the_server_through_replication()
    {
        using var provider = _servers.ConfigureComponentLayer();
        var scope = provider.CreateScope().ServiceProvider;
        var couchbase = (CouchbaseService)scope.GetRequiredService<IDatabaseService>();
        var name = NewName();
        Assert.True(await couchbase.UpdateAppUser(name, "Sync#123", new CustomUserData
        {
            id = Guid.NewGuid().ToString("N"), Roles = new List<string> { "User", "Employee" },
            EmployeeNo = ServersFixture.AdminEmployeeNo, AppPermissions = new List<string> { "Permission.Employees.Read" }
        }));
        await couchbase.LoginAsync(new CBUser { UserName = name, Password = "Sync#123" }); // runs InitDatabase
        // The random number lets the server query match only this run's document.
        var employeeNo = "E" + Guid.NewGuid().ToString("N")[..8];

        couchbase.SaveDocument(await couchbase.GetCollection("employee"), new Employee { EmployeeNo = employeeNo, FirstName = "Replicated" });

        var server = scope.GetRequiredService<ICouchbaseServerService>();
        // The bucket can be queried only after InitDB.
        await server.InitDB();
        EmployeeDoc? found = null;
        // Replication is polled every 200 ms, up to 100 times (about 20 seconds).
        for (var i = 0; i < 100 && found == null; i++)
        {
            var result = await server.Bucket.Scope("_default").QueryAsync<EmployeeDoc>(
                "SELECT e.firstName FROM employee e WHERE e.id = $id", new QueryOptions().Parameter("id", employeeNo));
            found = (await result.Rows.ToListAsync()).FirstOrDefault();
            if (found == null) await Task.Delay(200);
        }
        // Signing out before the assertion removes the local database even when the assertion
        // fails.
        SignOut(couchbase);
        Assert.Equal("Replicated", found?.FirstName);
    }

    [Fact]
    public async Task SendSupportMailAsync_leaves_one_message_with_the_SMTP_server()
    {
        using var provider = _servers.ConfigureComponentLayer(); // sets EmailSettings
        // The mail folder is shared, so the new message is whatever was not there before.
        var before = Directory.Exists(_servers.MailFolder) ? Directory.GetFiles(_servers.MailFolder) : Array.Empty<string>();

        var sent = await new EmailService().SendSupportMailAsync(
            new ContactSupport { FullName = "Ama Mensah", EmailorPhone = "233200000009", Message = "The printer is jammed" }, "support@company.example");

        Assert.True(sent);
        var message = Assert.Single(Directory.GetFiles(_servers.MailFolder).Except(before));
        var text = File.ReadAllText(message);
        Assert.Contains("Subject: Support Request", text);
        Assert.Contains("support@company.example", text);
    }

    // Stops replication and removes the local database the sign-in opened.
    static void SignOut(CouchbaseService couchbase)
    {
        // The path is taken before Logout so the file can still be deleted afterwards.
        var path = couchbase._database?.Path;
        couchbase.Logout();
        if (path != null) File.Delete(path);
    }
}
