using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using Bunit.TestDoubles;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>
/// Pages with the program's own registrations (the app MauiProgram builds) over a local database of their own:
/// a signed-in user, the database opened as the sign-in opens it, replication pointed nowhere.
/// </summary>
[Collection("AccessTokenInfo")]
public abstract class LocalAppTest : IAsyncLifetime
{
    readonly string _data = Directory.CreateTempSubdirectory("allalio-local-").FullName;
    readonly string? _xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    protected StartApp _start = null!;
    protected BunitContext _ctx = null!;
    protected IDatabaseService _db = null!;

    /// <summary>The signed-in user's roles (the profile CurrentUserProfile returns).</summary>
    protected virtual string[] Roles => new[] { "Admin" };

    /// <summary>
    /// Signs in and opens the database; <paramref name="auth"/> gives the user more roles or claims, <paramref name="services"/>
    /// adds services before the first is resolved.
    /// </summary>
    protected void SignIn(Action<BunitAuthorizationContext>? auth = null, Action<IServiceCollection>? services = null)
    {
        // CouchbaseService keeps its databases under the local application data folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _data);
        CouchbaseAppConfig.EndpointUrl = "ws://127.0.0.1:9/salesdb";
        AccessTokenInfo.User = new CBUser { UserName = "admin@example.com", Password = "secret" };
        AccessTokenInfo.CustomData = new CustomUserData { id = "U1", Name = "Ama Mensah", EmployeeNo = "E1", Roles = new List<string>(Roles) };
        _start = new StartApp();
        _ctx = new BunitContext();
        _ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        _ctx.Services.AddFallbackServiceProvider(_start.App.Services);
        var authorization = _ctx.AddAuthorization().SetAuthorized("Ama Mensah");
        auth?.Invoke(authorization);
        services?.Invoke(_ctx.Services);
        _db = _ctx.Services.GetRequiredService<IDatabaseService>();
        _db.InitDatabase();
    }

    public virtual Task InitializeAsync()
    {
        SignIn();
        return Task.CompletedTask;
    }

    protected async Task Save(string collection, string id, string json) =>
        (await _db.GetCollection(collection)).Save(new MutableDocument(id, json));

    // Chooses a preset of the page's date-range picker.
    protected static void ChoosePreset<T>(IRenderedComponent<T> page, string label) where T : Microsoft.AspNetCore.Components.IComponent
    {
        var presets = page.Find("select.sf-presets");
        presets.Change(presets.QuerySelectorAll("option").Single(o => o.TextContent == label).GetAttribute("value"));
    }

    /// <summary>The documents of a collection as stored.</summary>
    protected async Task<List<JsonObject>> Docs(string collection) =>
        (await _db.GetCollection(collection)).CreateQuery($"select * from _.`{collection}`").Execute().AllResults()
            .Select(r => JsonNode.Parse(r.ToJSON())!.AsObject().First().Value!.AsObject()).ToList();

    public async Task DisposeAsync()
    {
        await _ctx.DisposeAsync();
        try { _db.Logout(); } catch (Exception) { }
        await _start.DisposeAsync();
        AccessTokenInfo.User = null;
        AccessTokenInfo.CustomData = null;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _xdg);
        try { Directory.Delete(_data, true); } catch (IOException) { }
    }
}
