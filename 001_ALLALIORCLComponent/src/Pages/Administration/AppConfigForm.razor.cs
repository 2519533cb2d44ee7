/*
 * Loads, edits and saves the application's single configuration record, kept in the "appConfig"
 * collection of a Couchbase Lite database. On initialization it fetches the database and
 * collection, starts replication for that collection, and reads the first document into the form's
 * view model, or creates a blank model with a new id if none exists. The render tree is built by
 * hand: BuildRenderTree wraps an EditForm, BuildFormContent adds the validator and six inputs, and
 * BuildField binds each input to one model property. On a valid submit the model is copied into an
 * AppConfig, serialized and saved under the model's id, so initialization must finish before a
 * save can work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ALLALIO.RCLComponent.Pages.Administration;

/// <summary>
/// Only authenticated users in the Admin role can reach this page, which renders inside
/// SettingsLayout.
/// </summary>
[Authorize]
[Authorize(Roles = "Admin")]
[Layout(typeof(SettingsLayout))]
[Route("/settings/appconfig")]
public class AppConfigForm: PageBase, IDisposable
{
    /// <summary>
    /// Backing object for the EditForm; initialization replaces it entirely, and BuildRenderTree
    /// passes the current instance to the form.
    /// </summary>
    private AppConfigVM model = new();
    /// <summary>
    /// Used both to open the collection and as the argument to ToCObject when mapping the query
    /// result.
    /// </summary>
    private string collectionName = "appConfig";
    /// <summary>
    /// Stays null until OnInitializedAsync assigns it; OnValidSubmit dereferences it with the
    /// null-forgiving operator.
    /// </summary>
    private Collection? AppConfigCollection { get; set; }

    protected override async Task OnInitializedAsync()
    {
        Database = await Task.Run(() => CouchbaseService.GetDatabase());
        AppConfigCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
        
        // Replication is started for a list holding only the config collection.
        await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> {AppConfigCollection}));

        // Selects every document in the collection; unlike the calls above, this query runs
        // synchronously on the calling thread.
        List<Result>? results = ( QueryBuilder.Select(SelectResult.All())
                                            .From(DataSource.Collection(AppConfigCollection)) ).Execute()
                                          .AllResults();
        // Only the first result is used; an empty or null result set leaves existing null.
        AppConfig? existing = results?.FirstOrDefault()?.ToCObject<AppConfig>(collectionName);
        
        if(existing is null)
        {
            // Format "N" gives 32 hex digits with no hyphens; this id becomes the document id on
            // the first save.
            model = new()
            {
                Id  = Guid.NewGuid().ToString("N")
            };
            return;
        }
        
        // Each stored field is copied into the view model, with the id turned into a string.
        model = new()
        {
            Id  = existing.Id.ToString(),
            AppUrl = existing.AppUrl,
            MapApi = existing.MapApi,
            SMSClientId = existing.SMSClientId,
            SMSClientSecret = existing.SMSClientSecret,
            SMSSender = existing.SMSSender,
            SupportEmail = existing.SupportEmail
        };
    }
    
    private async Task OnValidSubmit()
    {
        try
        {
            AppConfig sch = new AppConfig()
            {
                Id              = model.Id, 
                AppUrl          = model.AppUrl, 
                MapApi          = model.MapApi, 
                SMSClientId     = model.SMSClientId, 
                SMSClientSecret = model.SMSClientSecret, 
                SMSSender       = model.SMSSender, 
                SupportEmail    = model.SupportEmail
            };
            string formJson = sch.ToJson();
            
            // The document id equals the model id, so saving replaces the stored document with
            // that id rather than adding a second one, and repeated saves in one session reuse the
            // same id.
            MutableDocument newTask = new MutableDocument(sch.Id, formJson);
            AppConfigCollection!.Save(newTask);
            
            await ShowToast(ToastLevel.Success, "Success", "Record Updates");
        }
        catch(Exception)
        {
            await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
        }
    }

    /// <summary>
    /// Requests a re-render whenever it is invoked as an event handler.
    /// </summary>
    private async void RealmChanged(object? sender, EventArgs eventArgs)
    {
        StateHasChanged();
    }

    public void Dispose()
    { }

    /// <summary>
    /// Sequence numbers are fixed literals so the renderer can match frames between renders; the
    /// form body comes from BuildFormContent.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mb-5 mb-xl-10");
        builder.AddAttribute(2, "id", "kt_profile_details_view");
        builder.AddMarkupContent(3, "<div class=\"card-header cursor-pointer\"><div class=\"card-title m-0\"><h3 class=\"fw-bold m-0\">Configuration</h3></div></div>");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "id", "kt_account_settings_profile_details");
        builder.AddAttribute(6, "class", "collapse show e-bigger");
        builder.OpenComponent<EditForm>(7);
        builder.AddComponentParameter(8, "Model", model);
        // Passing this as receiver makes the component re-render after the submit handler
        // completes.
        builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
        builder.AddComponentParameter(10, "id", "kt_app_config_form");
        builder.AddComponentParameter(11, "class", "form");
        // The cast turns the method group into the RenderFragment<EditContext> that EditForm
        // expects as ChildContent.
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment<EditContext>)BuildFormContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Sequence numbers start again at 0 because this fragment is a separate render tree; the six
    /// fields take 3 to 8 and the footer takes 9.
    /// </summary>
    private RenderFragment BuildFormContent(EditContext context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card-body border-top p-9");
        // Enables data-annotation validation on the model, so OnValidSubmit runs only when all
        // rules pass.
        builder.OpenComponent<DataAnnotationsValidator>(2);
        builder.CloseComponent();

        BuildField(builder, 3,
            "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">App Url</label>",
            "url", "App Url", model.AppUrl, value => model.AppUrl = value, () => model.AppUrl);
        BuildField(builder, 4,
            "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\"><span class=\"required\">Map Api</span></label>",
            "text", "Map Api Key", model.MapApi, value => model.MapApi = value, () => model.MapApi);
        BuildField(builder, 5,
            "<label class=\"required col-lg-4 col-form-label fw-semibold fs-6\">SMS Client ID</label>",
            "text", "SMS Client Id", model.SMSClientId, value => model.SMSClientId = value, () => model.SMSClientId);
        BuildField(builder, 6,
            "<label class=\"col-lg-4 col-form-label fw-semibold fs-6 required\">SMS Client Secret</label>",
            "text", "SMS Client Secret", model.SMSClientSecret, value => model.SMSClientSecret = value, () => model.SMSClientSecret);
        BuildField(builder, 7,
            "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">SMS Sender Name</label>",
            "text", "SMS Sender ID", model.SMSSender, value => model.SMSSender = value, () => model.SMSSender);
        BuildField(builder, 8,
            "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">Support Email </label>",
            "email", "Support email", model.SupportEmail, value => model.SupportEmail = value, () => model.SupportEmail);

        builder.CloseElement();
        // The submit button triggers EditForm validation; the reset button is plain HTML.
        builder.AddMarkupContent(9, "<div class=\"card-footer d-flex justify-content-end py-6 px-9\"><button type=\"reset\" class=\"btn btn-light btn-active-light-primary me-2\">Discard</button>\r\n\t\t\t\t<button type=\"submit\" class=\"btn btn-primary\" id=\"kt_account_profile_details_submit\">Save Changes</button></div>");
    };

    /// <summary>
    /// Emits one labelled input with its validation message. Wrapping it in a region scopes the
    /// inner sequence numbers 0 to 12, so all six fields can reuse them.
    /// </summary>
    private void BuildField(RenderTreeBuilder builder, int sequence, string labelMarkup, string inputType, string placeholder,
        string? value, Action<string?> setValue, Expression<Func<string>> validationFor)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row mb-6");
        builder.AddMarkupContent(2, labelMarkup);
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-lg-8 fv-row");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "type", inputType);
        builder.AddAttribute(7, "class", "form-control form-control-lg form-control-solid");
        builder.AddAttribute(8, "placeholder", placeholder);
        // The value is rendered as a string, and the onchange binder writes it back through
        // setValue when the input changes, not on each keystroke.
        builder.AddAttribute(9, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
        // Tells the renderer that the binder updates the value attribute, so the DOM value and the
        // bound value stay in step.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        // Shows validation messages for the property named by the validationFor expression.
        builder.OpenComponent<ValidationMessage<string>>(11);
        builder.AddComponentParameter(12, "For", validationFor);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
