/*
 * Builds an admin-only settings page that loads, edits and saves a single company profile kept in
 * a Couchbase Lite collection. On initialization it opens the database and the "companyProfile"
 * collection, starts replication for that collection, reads the first stored profile into an edit
 * model (or creates a fresh one), and loads a country/state list from an embedded JSON resource.
 * The form is built by hand in BuildRenderTree and its row helpers, and it binds directly to the
 * shared model field. Choosing a country rebuilds StateQuery so the state dropdown lists only that
 * country's states. A valid submit copies the model into a CompanyProfile and saves it as a
 * document keyed by the profile Id.
 */
using ALLALIO.RCLComponent.Data;
using Microsoft.AspNetCore.Components;
using System.Net.NetworkInformation;
using Syncfusion.Blazor.DropDowns;
using Couchbase.Lite;
using System.IO;
using Couchbase.Lite.Sync;
using Syncfusion.Blazor.Data;
using System.Linq.Expressions;
using Couchbase.Lite.Query;
using System.Reflection;
using System.Text.Json;
using static System.Net.Mime.MediaTypeNames;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Constants;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.JSInterop;

namespace ALLALIO.RCLComponent.Pages.Administration
{
    /// <summary>
    /// The first attribute requires an authenticated user and the second requires the Admin role.
    /// The route and settings layout are declared here because the markup is produced in code
    /// rather than in a .razor template.
    /// </summary>
    [Microsoft.AspNetCore.Authorization.Authorize]
    [Microsoft.AspNetCore.Authorization.Authorize(Roles = "Admin")]
    [Layout(typeof(Shared.SettingsLayout))]
    [Route("/settings/index")]



    public class Index : PageBase
    {
        /// <summary>
        /// Data source for the country dropdown, filled by GetCountryStates during initialization.
        /// Each entry's Name serves as both the value and the display text.
        /// </summary>
        private List<CountryStateVM> CountryStates = new List<CountryStateVM>();
        /// <summary>
        /// Every state of every country, flattened into one list that carries its country's name,
        /// so the state dropdown can filter it by Country.
        /// </summary>
        private List<State> States = new List<State>();

        /// <summary>
        /// Filter passed to the state dropdown. It stays null until OnValueChange runs for the
        /// first time.
        /// </summary>
        public Query StateQuery { get; set; }

        private CompanyProfile CompanyProfile { get; set; } = new CompanyProfile();

        /// <summary>
        /// Edit model bound to the EditForm and to every input row. OnInitializedAsync replaces it
        /// before the first data-driven render.
        /// </summary>
        private CompanyProfileVM model = new CompanyProfileVM();

        /// <summary>
        /// Used both to fetch the collection and as the argument to ToCObject when the query row is
        /// converted.
        /// </summary>
        private string collectionName = "companyProfile";
        private Database LoadDatabase() => CouchbaseService.GetDatabase();
        private Task<Collection> LoadCollection() => CouchbaseService.GetCollection(collectionName);
        /// <summary>
        /// Assigned in OnInitializedAsync. OnValidSubmit and StartCollectionReplication both read
        /// it, so it must be set before either runs.
        /// </summary>
        private Collection CompanyProfileCollection { get; set; }
        IReadOnlyList<IBrowserFile>? selectedFiles;

        protected override async Task OnInitializedAsync()
        {

            // Task.Run moves these service calls off the rendering thread. The collection is
            // fetched before replication starts because the replication call is given that
            // collection.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            // GetCollection returns a Task, and awaiting the Task.Run of it yields the Collection
            // itself.
            CompanyProfileCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            // Replicates only the company profile collection. The query below reads whatever the
            // local collection holds at that moment.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>(1)
            {
                CompanyProfileCollection
            }));

            // Selects every document in the collection, and AllResults materializes the rows into
            // a list.
            var result = QueryBuilder
            .Select(SelectResult.All())
            .From(DataSource.Collection(CompanyProfileCollection))
            .Execute().AllResults();

            // Only the first row is used, so the page treats the collection as holding a single
            // profile. The value is null when the collection is empty.
            var cp = result?.FirstOrDefault()?.ToCObject<CompanyProfile>(collectionName);

            // With no stored profile, a new one is started. Its Id uses the "N" GUID format, which
            // is 32 hex digits with no hyphens, and it records the current user and time as
            // creator.
            if (cp == null)
            {
                model = new CompanyProfileVM
                {
                    Id = Guid.NewGuid().ToString("N"),
                    CreatedBy = CurrentUserProfile.id,
                    CreatedDate = DateTimeOffset.Now
                };
            }
            else
            {
                // With an existing profile, the creation fields are kept. UpdatedBy and
                // UpdatedDate are stamped here, at load time, so the saved update time is when the
                // page was opened, not when Save was pressed.
                model = new CompanyProfileVM
                {
                    Id = cp.Id.ToString(),
                    CompanyName = cp.CompanyName,
                    Phone = cp.Phone,
                    Email = cp.Email,
                    Website = cp.Website,
                    AddressLine1 = cp.AddressLine1,
                    AddressLine2 = cp.AddressLine2,
                    Country = cp.Country,
                    Region = cp.Region,
                    City = cp.City,
                    CreatedBy = cp.CreatedBy,
                    CreatedDate = cp.CreatedDate,
                    UpdatedBy = CurrentUserProfile.id,
                    UpdatedDate = DateTimeOffset.Now

                };

            }

            // Loaded after the model so the dropdowns render with both the data and the selected
            // values in place.
            CountryStates = await GetCountryStates();

            // Example: an entry named "Canada" with states "Ontario" and "Quebec" becomes two
            // State rows, each with Country = "Canada".
            States = CountryStates.SelectMany(p => p.States.Select(x => new State() { Name = x.Name, Country = p.Name }))
              .ToList();

        }


        /// <summary>
        /// Runs only when the EditForm's DataAnnotationsValidator finds the model valid. It copies
        /// every model field into a CompanyProfile before the profile is serialized.
        /// </summary>
        private async Task OnValidSubmit()
        {
            try
            {
                var profile = new CompanyProfile
                {
                    Id = model.Id,
                    CompanyName = model.CompanyName,
                    Website = model.Website,
                    Email = model.Email,
                    Phone = model.Phone,
                    AddressLine1 = model.AddressLine1,
                    AddressLine2 = model.AddressLine2,
                    City = model.City,
                    Region = model.Region,
                    Country = model.Country,
                    CreatedBy = model.CreatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedBy = model.UpdatedBy,
                    UpdatedDate = model.UpdatedDate
                };

                var json = profile.ToJson();

                // The document id is the profile Id, so saving a loaded profile overwrites the
                // same document instead of adding a second one.
                var mutabaleProfileDoc = new MutableDocument(profile.Id, json);

                CompanyProfileCollection.Save(mutabaleProfileDoc);

                // A toast is shown only after Save returns without throwing.
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
            }
            catch (Exception)
            {
                // Any exception from serializing or saving ends here. It is reported only as a
                // toast and is not rethrown.
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }

        }

        /// <summary>
        /// Wired to the country dropdown's ValueChange event. Because the EventCallback targets
        /// this component, the page re-renders afterwards and the state dropdown receives the new
        /// Query.
        /// </summary>
        public async Task OnValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM> args)
        {
            var val = args.ItemData;

            // Keeps only State rows whose Country exactly equals the selected country name,
            // compared with case and accents significant. For example, selecting "Canada" leaves
            // just Ontario and Quebec.
            StateQuery = new Query().Where(new WhereFilter() { Field = "Country", Operator = "equal", value = args.Value, IgnoreCase = false, IgnoreAccent = false });
        }

        /// <summary>
        /// Handler for the logo InputFile. It keeps the chosen files and re-renders.
        /// </summary>
        private void OnInputFileChange(InputFileChangeEventArgs e)
        {
            // GetMultipleFiles throws if the user picks more than 10 files.
            selectedFiles = e.GetMultipleFiles(10);
            StateHasChanged();
        }

        /// <summary>
        /// Reads the country/state list from a resource embedded in this assembly. The manifest
        /// name must match the embedded file's namespace-qualified path. It returns null when no
        /// resource has that name.
        /// </summary>
        public static async Task<List<CountryStateVM>> GetCountryStates()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                using (var stream = assembly.GetManifestResourceStream($"ALLALIO.RCLComponent.wwwroot.countries_states.json"))
                {
                    if (stream == null)
                    {
                        return null;
                    }
                    using (var reader = new StreamReader(stream))
                    {
                        var jsonString = await reader.ReadToEndAsync();
                        // Case-insensitive matching lets JSON property names differ in case from
                        // the CountryStateVM properties.
                        var options = new JsonSerializerOptions
                        {
                            PropertyNameCaseInsensitive = true
                        };
                        var model = JsonSerializer.Deserialize<List<CountryStateVM>>(jsonString, options);
                        return model;
                    }
                }

            }
            catch (Exception)
            {

                throw;
            }

        }

        /// <summary>
        /// Starts replication for the profile collection, using the same call that
        /// OnInitializedAsync makes.
        /// </summary>
        private Task StartCollectionReplication()
        {
            return CouchbaseService.StartReplication(new List<Collection>(1) { CompanyProfileCollection });
        }


        /// <summary>
        /// Its signature matches an EventHandler. It only asks the component to re-render.
        /// </summary>
        private async void RealmChanged(Object sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }

        /// <summary>
        /// Replaces template markup with hand-written render instructions. The sequence numbers are
        /// fixed literals because Blazor uses them to diff one render against the next.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mb-5 mb-xl-10");
            builder.AddAttribute(2, "id", "kt_profile_details_view");
            builder.AddMarkupContent(3, "<div class=\"card-header cursor-pointer\"><div class=\"card-title m-0\"><h3 class=\"fw-bold m-0\">Company Profile</h3></div>\r\n\t\t<a href=\"/\" class=\"btn btn-sm btn-primary align-self-center\">Edit Profile</a></div>\r\n\t");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "id", "kt_account_settings_profile_details");
            builder.AddAttribute(6, "class", "collapse show e-bigger");
            // The EditForm is bound to model and calls OnValidSubmit once validation passes.
            builder.OpenComponent<EditForm>(7);
            builder.AddComponentParameter(8, "Model", model);
            builder.AddComponentParameter(9, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(OnValidSubmit)));
            builder.AddComponentParameter(10, "id", "kt_account_profile_details_form");
            builder.AddComponentParameter(11, "class", "form");
            // The form's EditContext argument is ignored, and the child content is always
            // RenderFormContent.
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment<EditContext>)(context => RenderFormContent));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the form body. The validator comes first so the model's data-annotation rules
        /// gate OnValidSubmit. Each row helper receives its own sequence number and opens a region,
        /// so numbering inside each helper can restart at 0 without clashing.
        /// </summary>
        private void RenderFormContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DataAnnotationsValidator>(0);
            builder.CloseComponent();
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card-body border-top p-9");

            RenderLogoRow(builder, 3);

            RenderInputRow(builder, 4,
                "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">Company Name</label>",
                "text", "company", "Company name",
                model.CompanyName, value => model.CompanyName = value, () => model.CompanyName);

            RenderInputRow(builder, 5,
                "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\"><span class=\"required\">Telephone</span>\r\n\t\t\t\t\t\t<span class=\"ms-1\" data-bs-toggle=\"tooltip\" title=\"Phone number must be active\"><i class=\"ki-duotone ki-information-5 text-gray-500 fs-6\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path2\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path3\"></span></i></span></label>",
                "tel", "phone", "Phone number",
                model.Phone, value => model.Phone = value, () => model.Phone);

            RenderInputRow(builder, 6,
                "<label class=\"required col-lg-4 col-form-label fw-semibold fs-6\">Email</label>",
                "email", "email", "Company Email",
                model.Email, value => model.Email = value, () => model.Email);

            RenderInputRow(builder, 7,
                "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\">Website</label>",
                "text", "website", "Company website",
                model.Website, value => model.Website = value, () => model.Website);

            RenderInputRow(builder, 8,
                "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">Address Line 1</label>",
                "text", "address1", "",
                model.AddressLine1, value => model.AddressLine1 = value, () => model.AddressLine1);

            RenderInputRow(builder, 9,
                "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">Address Line 2</label>",
                "text", "address2", "",
                model.AddressLine2, value => model.AddressLine2 = value, () => model.AddressLine2);

            // Country comes before State because the country selection drives the state dropdown's
            // filter.
            RenderCountryRow(builder, 10);

            RenderStateRow(builder, 11);

            RenderInputRow(builder, 12,
                "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\">Town / City</label>",
                "text", "city", "",
                model.City, value => model.City = value, () => model.City);

            // Closes the card-body div opened at sequence 1.
            builder.CloseElement();
            // The submit button triggers EditForm validation and then OnValidSubmit. The reset
            // button is plain HTML and calls no handler.
            builder.AddMarkupContent(13, "<div class=\"card-footer d-flex justify-content-end py-6 px-9\"><button type=\"reset\" class=\"btn btn-light btn-active-light-primary me-2\">Discard</button>\r\n\t\t\t\t<button type=\"submit\" class=\"btn btn-primary\" id=\"kt_account_profile_details_submit\">Save Changes</button></div>");
        }

        /// <summary>
        /// Renders the logo picker. The image shown is a fixed static file, and the InputFile sends
        /// selected files to OnInputFileChange.
        /// </summary>
        private void RenderLogoRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-6");
            builder.AddMarkupContent(2, "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\">Logo</label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-lg-8");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "image-input image-input-outline");
            builder.AddAttribute(7, "data-kt-image-input", "true");
            builder.AddAttribute(8, "style", "background-image: url('_content/ALLALIO.RCLComponent/assets/media/svg/avatars/blank.svg')");
            builder.AddMarkupContent(9, "<div class=\"image-input-wrapper w-200px h-55px\" style=\"background-image: url(_content/ALLALIO.RCLComponent/files/images/ALLALIO-logo.png)\"></div>");
            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "class", "btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow");
            builder.AddAttribute(12, "data-kt-image-input-action", "change");
            builder.AddAttribute(13, "data-bs-toggle", "tooltip");
            builder.AddAttribute(14, "title", "Change avatar");
            builder.AddMarkupContent(15, "<i class=\"ki-duotone ki-pencil fs-7\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i>");
            builder.OpenComponent<InputFile>(16);
            builder.AddComponentParameter(17, "type", "file");
            builder.AddComponentParameter(18, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, new Action<InputFileChangeEventArgs>(OnInputFileChange)));
            builder.AddComponentParameter(19, "name", "avatar");
            // The accept list only narrows the browser's file picker and does not check the chosen
            // files.
            builder.AddComponentParameter(20, "accept", ".png, .jpg, .jpeg");
            builder.CloseComponent();
            builder.AddMarkupContent(21, "<input type=\"hidden\" name=\"avatar_remove\">");
            builder.CloseElement();
            builder.AddMarkupContent(22, "<span class=\"btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow\" data-kt-image-input-action=\"cancel\" data-bs-toggle=\"tooltip\" title=\"Cancel avatar\"><i class=\"ki-duotone ki-cross fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i></span>");
            builder.AddMarkupContent(23, "<span class=\"btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow\" data-kt-image-input-action=\"remove\" data-bs-toggle=\"tooltip\" title=\"Remove avatar\"><i class=\"ki-duotone ki-cross fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i></span>");
            builder.CloseElement();
            builder.AddMarkupContent(24, "<div class=\"form-text\">Allowed file types: png, jpg, jpeg.</div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderInputRow(RenderTreeBuilder builder, int sequence, string labelMarkup, string type, string name, string placeholder,
            string value, Action<string> setValue, Expression<Func<string>> valueExpression)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-6");
            builder.AddMarkupContent(2, labelMarkup);
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-lg-8 fv-row");
            builder.OpenElement(5, "input");
            builder.AddAttribute(6, "type", type);
            builder.AddAttribute(7, "name", name);
            builder.AddAttribute(8, "class", "form-control form-control-lg form-control-solid");
            builder.AddAttribute(9, "placeholder", placeholder);
            // Together with the binder below, this gives two-way binding. The input shows the
            // current value, and a change event writes the new text back.
            builder.AddAttribute(10, "value", BindConverter.FormatValue(value));
            // The binder converts the event's value to a string and calls setValue. This happens
            // on change, so on blur or commit rather than on each keystroke.
            builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setValue, value));
            // Tells the renderer that the onchange handler updates the value attribute, which
            // keeps later diffs of that attribute consistent.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenComponent<ValidationMessage<string>>(12);
            builder.AddComponentParameter(13, "For", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderCountryRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-6");
            builder.AddMarkupContent(2, "<label class=\"col-lg-4 col-form-label fw-semibold fs-6\"><span class=\"required\">Country</span>\r\n\t\t\t\t\t\t<span class=\"ms-1\" data-bs-toggle=\"tooltip\" title=\"Country\"><i class=\"ki-duotone ki-information-5 text-gray-500 fs-6\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path2\"></span>\r\n\t\t\t\t\t\t\t\t<span class=\"path3\"></span></i></span></label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-lg-8 fv-row");
            builder.OpenComponent<SfDropDownList<string, CountryStateVM>>(5);
            builder.AddComponentParameter(6, "Placeholder", "Select Country");
            builder.AddComponentParameter(7, "DataSource", CountryStates);
            builder.AddComponentParameter(8, "AllowFiltering", true);
            builder.AddComponentParameter(9, "Value", model.Country);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { model.Country = value; }));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => model.Country));
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(0);
                // Because Name is both the value and the text, model.Country stores the country
                // name. That name is what the State rows' Country field is filtered against.
                content.AddComponentParameter(1, "Value", "Name");
                content.AddComponentParameter(2, "Text", "Name");
                content.CloseComponent();
                content.OpenComponent<DropDownListEvents<string, CountryStateVM>>(3);
                content.AddComponentParameter(4, "ValueChange",
                    EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM>>(this,
                        new Func<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, CountryStateVM>, Task>(OnValueChange)));
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(13);
            builder.AddComponentParameter(14, "For", (Expression<Func<string>>)(() => model.Country));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the state dropdown over the flattened States list, narrowed by StateQuery, and
        /// binds the selected state name to model.Region.
        /// </summary>
        private void RenderStateRow(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row mb-6");
            builder.AddMarkupContent(2, "<label class=\"col-lg-4 col-form-label required fw-semibold fs-6\">State / Province</label>");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-lg-8 fv-row");
            builder.OpenComponent<SfDropDownList<string, State>>(5);
            builder.AddComponentParameter(6, "Placeholder", "Select State/Region");
            builder.AddComponentParameter(7, "DataSource", States);
            // This is re-read on every render, so a new StateQuery from OnValueChange takes effect
            // on the next render.
            builder.AddComponentParameter(8, "Query", StateQuery);
            builder.AddComponentParameter(9, "Value", model.Region);
            builder.AddComponentParameter(10, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { model.Region = value; }));
            builder.AddComponentParameter(11, "ValueExpression", (Expression<Func<string>>)(() => model.Region));
            builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<DropDownListFieldSettings>(0);
                content.AddComponentParameter(1, "Value", "Name");
                content.AddComponentParameter(2, "Text", "Name");
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(13);
            builder.AddComponentParameter(14, "For", (Expression<Func<string>>)(() => model.Region));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

    }
}
