/*
 * Runs a two-step sign-in by mobile number as a Blazor component whose markup is built by hand in
 * BuildRenderTree. The country list is loaded once from an embedded JSON resource. A valid first
 * form posts the number to the OTP endpoint's send route, and the reply held in messageResponse
 * supplies the request id and prefix that Verify later posts with the typed code. Both forms are
 * always rendered and are shown or hidden by swapping the Step1 and Step2 CSS classes. A
 * successful verify reveals a panel whose Proceed button runs Login, which navigates away.
 */
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Inputs;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq.Expressions;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages
{

    /// <summary>
    /// Declares both Authorize and AllowAnonymous, and uses the empty layout so the page renders
    /// without the normal site chrome.
    /// </summary>
    [Authorize, AllowAnonymous, Layout(typeof(Shared.EmptyLayout)), Route("/loginwithmobile")]
    public class LoginWithMobile : ComponentBase
    {
        #region Inject
        [Inject] IJSRuntime JsRuntime { get; set; } 
        [Inject] private IAuthenticationService AuthenticationService { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Drives the hidden attribute of every error alert built by BuildErrorAlert, so one flag
        /// shows or hides all three alerts together with the shared Error text.
        /// </summary>
        public bool LoginFailureHidden { get; set; } = true;
        #endregion


        /// <summary>
        /// Stays true until Verify succeeds; Login checks it as a guard, so Proceed does nothing
        /// before the code is verified.
        /// </summary>
        public bool ShowSuccessHidden { get; set; } = true;

        private string? Error { get; set; }
        private string? VCode { get; set; }



        #region Model
        /// <summary>
        /// Form model for step one; DataAnnotationsValidator checks its Required attributes before
        /// HandleValidSubmit is called.
        /// </summary>
        public class MobileLoginModel
        {
            [Required]
            public string? CountryCode { get; set; }

            /// <summary>
            /// DataType is metadata only and adds no check, so Required is the only rule on this
            /// value; being a long, leading zeros typed by the user are dropped.
            /// </summary>
            [Required, DataType(DataType.PhoneNumber)]
            public long? MobileNo { get; set; }

            /// <summary>
            /// Concatenates the two parts with no separator, for example CountryCode "233" and
            /// MobileNo 244123456 give "233244123456"; when both are null the result is an empty
            /// string.
            /// </summary>
            public string? PhoneNumber
            {
                get { return $"{CountryCode}{MobileNo}"; }
            }
        }
        /// <summary>
        /// Model for the code form; Required rejects null and empty strings, so an empty mask
        /// blocks Verify from running.
        /// </summary>
        public class VerifyModel
        {
            [Required]
            public string? VCode { get; set; }
        }
        #endregion

        #region Private Variables
        private MobileLoginModel loginModel = new();
        private VerifyModel verifyModel = new();
        /// <summary>
        /// The values must match the visible and invisible classes in PageStyle; the two forms stay
        /// in the tree, so their typed values survive switching between steps.
        /// </summary>
        private string Step1 = "visible";
        private string Step2 = "invisible";

        /// <summary>
        /// Filled in OnInitializedAsync and bound as the dropdown's DataSource.
        /// </summary>
        private List<CountryCodes> CountryCodes = new();
        /// <summary>
        /// Holds the whole selected country item, set only by OnValueChange; SendCode reads its
        /// Code, while loginModel.CountryCode holds the dropdown's bound Value.
        /// </summary>
        private CountryCodes? SelectedCountryCodes { get; set; }
        /// <summary>
        /// Shared state between the two steps: SendCode writes it and Verify reads its
        /// Data.RequestId and prefix, so Verify depends on a prior SendCode that returned Data.
        /// </summary>
        private MessageResponse? messageResponse { get; set; }
        #endregion

        protected override async Task OnInitializedAsync()
        {
            // Runs once when the component is first initialised; GetCountries can return null when
            // the resource is missing.
            CountryCodes = await GetCountries();
        }

        #region HandleSubmission
        /// <summary>
        /// Called by the first EditForm only after validation passes; the indicator is switched on
        /// for the submit button before the request and off after it in every normal path.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            await OnIndicator("kt_sign_in_submit");
            var response = await SendCode();
            // The comparison ignores case, so "Success" or "SUCCESS" also advances; any other
            // reply, or a null reply, leaves step one visible and sets no Error text.
            if (response != null && response.Message?.ToLower() == "success")
            {
                // The handler was created with this component as receiver, so Blazor re-renders
                // after it finishes and the class swap takes effect.
                Step1 = "invisible";
                Step2 = "visible";

            }
            await OffIndicator("kt_sign_in_submit");
        }

        /// <summary>
        /// Bound to the "Change number" link in the verify form; loginModel keeps its values, so
        /// the first form reappears already filled in.
        /// </summary>
        private void ChangeNumber()
        {
            Step1 = "visible";
            Step2 = "invisible";
            VCode = string.Empty;

        }
        #endregion

        #region JSON
        /// <summary>
        /// Static and free of component state; the resource name follows the namespace.folder.file
        /// form that embedded resources take.
        /// </summary>
        public static async Task<List<CountryCodes>> GetCountries()
        {
            try
            {
                var _Assembly = Assembly.GetExecutingAssembly();

                using var stream = _Assembly.GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.CountryCodes.json");

               // When the resource is not embedded under that name, the method returns null rather
               // than an empty list.
               if (stream == null)
                {
                    return null;
                }

                using var reader = new StreamReader(stream);
                string text = await reader.ReadToEndAsync();

                // Case-insensitive matching lets lower-case JSON keys fill the PascalCase
                // properties of CountryCodes.
                var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
                var jsonResponse = JsonSerializer.Deserialize<List<CountryCodes>>(text, options);

                return jsonResponse;
            }
            catch (Exception ex)
            {
                // The bare throw rethrows without replacing the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Reply shape of the send call; Data carries the values that Verify has to echo back.
        /// </summary>
        public class MessageResponse
        {
            public string Message { get; set; }
            public string Code { get; set; }
            public MessageData Data { get; set; }

            public class MessageData
            {
                public string RequestId { get; set; }
                public string prefix { get; set; }
            }
        }
        /// <summary>
        /// Always returns something usable by HandleValidSubmit: the parsed reply, or after an
        /// exception the empty instance created first, whose null Message counts as failure.
        /// </summary>
        public async Task<MessageResponse> SendCode()
        {
            try
            {
               
                // Reset before the call so that a failure further on returns an empty reply
                // instead of one left over from an earlier send.
                messageResponse = new MessageResponse();
                // A new HttpClient is created and disposed on each call.
                using (var client = new HttpClient())
                {
                    // The Basic scheme carries the Base64 of the ASCII id:secret pair; Verify
                    // builds the same header.
                    var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes("YOUR_CLIENT_ID:YOUR_CLIENT_SECRET"));
                    client.DefaultRequestHeaders.Add("Authorization", "Basic " + credentials);

                    // Newtonsoft's parser accepts the unquoted key and single-quoted value, which
                    // gives a base object that already holds senderId.
                    var requestBody = JObject.Parse(@"{
            senderId: 'OtpSender'
             }");

                    requestBody["phoneNumber"] = loginModel.PhoneNumber;
                    // Uses the selected item's Code, the same value that names the flag image, not
                    // the dial code bound to loginModel.CountryCode; a NullReferenceException here
                    // is caught and returns the empty reply.
                    requestBody["countryCode"] = SelectedCountryCodes.Code;

                    var content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");

                    // The HTTP status is not checked; the body is parsed whatever it is, and a
                    // body that is not JSON throws a JsonException into the catch.
                    var response = await client.PostAsync($"{ALLALIO.RCLComponent.Data.HubtelConfig.DevOtpUrl}/send", content);
                    var responseBody = await response.Content.ReadAsStringAsync();
                    messageResponse = JsonSerializer.Deserialize<MessageResponse>(responseBody, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });

                    return messageResponse;
                }
            }
            catch (Exception ex)
            {
                return messageResponse;
            }
        }

        /// <summary>
        /// Shape used only to read Message from a verify reply that has a body.
        /// </summary>
        public class VerifyResponse
        {
            public string Code { get; set; }
            public string Status { get; set; }
            public string Message { get; set; }
            public object Data { get; set; }
        }
        /// <summary>
        /// Bound as OnValidSubmit of the second form; every path, including the catch, turns the
        /// submit indicator off and leaves the component to re-render.
        /// </summary>
        public async Task Verify()
        {
            try
            {
                await OnIndicator("kt_sign_in_submit");
                using (var client = new HttpClient())
                {
                    var credentials = Convert.ToBase64String(Encoding.ASCII.GetBytes("YOUR_CLIENT_ID:YOUR_CLIENT_SECRET"));
                    client.DefaultRequestHeaders.Add("Authorization", "Basic " + credentials);
                    var requestBody = JObject.Parse(@"{}");
                    // Throws when SendCode never returned Data, and the catch then reports
                    // "Invalid Code".
                    requestBody.Add("requestId", messageResponse.Data.RequestId);
                    requestBody.Add("prefix", messageResponse.Data.prefix);
                    requestBody.Add("code", verifyModel.VCode);

                    var content = new StringContent(requestBody.ToString(), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync($"{ALLALIO.RCLComponent.Data.HubtelConfig.DevOtpUrl}/verify", content);
                    var responseBody = await response.Content.ReadAsStringAsync();

                    // Success requires a 2xx status and an empty body; a 2xx reply with any body
                    // takes the error branch.
                    if (response.IsSuccessStatusCode && string.IsNullOrEmpty(responseBody))
                    {
                        // Hides the code form and reveals the success panel with its Proceed
                        // button.
                        Step2 = "invisible";
                        ShowSuccessHidden = false;
                    }
                    else
                    {
                        var deserializeResponse = JsonSerializer.Deserialize<VerifyResponse>(responseBody, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                        // Shows the server's Message when one is present and falls back to
                        // "Invalid Code"; a body that is not JSON throws and reaches the catch
                        // with the same fallback text.
                        Error = deserializeResponse?.Message ?? "Invalid Code";
                        LoginFailureHidden = false;

                        // This branch turns the indicator off itself and returns, so the
                        // OffIndicator after the using block runs only on success.
                        await OffIndicator("kt_sign_in_submit");
                        return;
                    }
                }
                await OffIndicator("kt_sign_in_submit");
            }
            catch (Exception ex)
            {
                Error = "Invalid Code";
                LoginFailureHidden = false;
                await OffIndicator("kt_sign_in_submit");

            }
        }
        /// <summary>
        /// Proceed handler; the guard means it acts only after Verify has cleared
        /// ShowSuccessHidden.
        /// </summary>
        private async Task Login()
        {
            if (ShowSuccessHidden)
            {
                return;
            }

            await OnIndicator("kt_sign_in_submit");

            var userData = new CustomUserData();

            // A null Name sends the user to /profile as an in-app navigation; otherwise forceLoad
            // reloads the whole app at the root.
            if (userData != null && userData.Name == null)
            {
                Navigation.NavigateTo("/profile",  forceLoad: false,  replace: false);
            }
            else
            {
                Navigation.NavigateTo("/", forceLoad: true);

            }
        }
           #endregion

        #region Events
        /// <summary>
        /// Wired through DropDownListEvents; a null ItemData, as when the selection is cleared,
        /// keeps the previous selection.
        /// </summary>
        public void OnValueChange(ChangeEventArgs<string, CountryCodes> args)

        {
            if (args.ItemData != null)
            {
                SelectedCountryCodes = args.ItemData;
            }

        }
        #endregion

        #region Javascript

        /// <summary>
        /// Passes the button id as the single argument to the JS function indicator.on; both submit
        /// buttons render with the id kt_sign_in_submit.
        /// </summary>
        public async Task OnIndicator(string buttonID)
        {
            await JsRuntime.InvokeVoidAsync("indicator.on", [buttonID]);
        }
        public async Task OffIndicator(string buttonID)
        {
            // Uses InvokeAsync<object> and discards the result, so it behaves like a void call.
            await JsRuntime.InvokeAsync<object>("indicator.off", [buttonID]);
        }
        #endregion

        #region Render
        /// <summary>
        /// Raw SVG markup inserted unescaped by AddMarkupContent in every error alert.
        /// </summary>
        private const string AlertIconMarkup =
            "<span class=\"svg-icon svg-icon-2hx svg-icon-danger me-4\"><svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"24px\" height=\"24px\" viewBox=\"0 0 24 24\" version=\"1.1\"><g stroke=\"none\" stroke-width=\"1\" fill=\"none\" fill-rule=\"evenodd\"><rect x=\"0\" y=\"0\" width=\"24\" height=\"24\"></rect>" +
            "<path d=\"M4,4 L11.6314229,2.5691082 C11.8750185,2.52343403 12.1249815,2.52343403 12.3685771,2.5691082 L20,4 L20,13.2830094 C20,16.2173861 18.4883464,18.9447835 16,20.5 L12.5299989,22.6687507 C12.2057287,22.8714196 11.7942713,22.8714196 11.4700011,22.6687507 L8,20.5 C5.51165358,18.9447835 4,16.2173861 4,13.2830094 L4,4 Z\" fill=\"#000000\" opacity=\"0.3\"></path>" +
            "<path d=\"M11.1750002,14.75 C10.9354169,14.75 10.6958335,14.6541667 10.5041669,14.4625 L8.58750019,12.5458333 C8.20416686,12.1625 8.20416686,11.5875 8.58750019,11.2041667 C8.97083352,10.8208333 9.59375019,10.8208333 9.92916686,11.2041667 L11.1750002,12.45 L14.3375002,9.2875 C14.7208335,8.90416667 15.2958335,8.90416667 15.6791669,9.2875 C16.0625002,9.67083333 16.0625002,10.2458333 15.6791669,10.6291667 L11.8458335,14.4625 C11.6541669,14.6541667 11.4145835,14.75 11.1750002,14.75 Z\" fill=\"#000000\"></path></g></svg></span>";

        /// <summary>
        /// Defines the visible and invisible classes used by Step1 and Step2 with !important so
        /// they override other display rules, and adjusts the dropdown and input styling.
        /// </summary>
        private const string PageStyle =
            "<style>\n" +
            "    .visible {\n    display:inline-block !important;\n    }\n\n" +
            "    .invisible {\n    display: none !important;\n    }\n\n" +
            "    .e-ddl.e-input-group .e-input-value {\n    margin: 5px;\n    }\n\n" +
            "    .e-numerictextbox {\n    text-align:left;\n    }\n\n" +
            "    .e-input-group input.e-input, .e-input-group.e-control-wrapper input.e-input, .e-input-group textarea.e-input, .e-input-group.e-control-wrapper textarea.e-input {\n    border-color:transparent;\n    height: 40px;\n    border: hidden;\n    }\n" +
            "</style>";

        /// <summary>
        /// Sequence numbers are fixed per call site so the diff algorithm can match frames between
        /// renders; they must stay constant and must not be computed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "auth-bg");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-column flex-root");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-column flex-column-fluid bgi-position-y-bottom position-x-center bgi-no-repeat bgi-size-contain bgi-attachment-fixed");
            builder.AddAttribute(6, "style", "background-image: url(_content/ALLALIO.RCLComponent/assets/media/illustrations/sigma-1/14.png)");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex flex-center flex-column flex-column-fluid p-10 pb-lg-20");
            builder.AddMarkupContent(9, "<a href=\"#\" class=\"mb-12\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/logos/gcflogo.png\" class=\"h-60px\"></a>");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "w-lg-500px bg-body rounded shadow-sm p-10 p-lg-15 mx-auto");

            builder.OpenElement(12, "div");
            // Step1 is read on every render, so changing the field and re-rendering swaps which
            // form is shown.
            builder.AddAttribute(13, "class", Step1);
            builder.OpenComponent<EditForm>(14);
            builder.AddComponentParameter(15, "Model", loginModel);
            builder.AddComponentParameter(16, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(HandleValidSubmit)));
            builder.AddComponentParameter(17, "class", "form w-100");
            builder.AddComponentParameter(18, "novalidate", "novalidate");
            builder.AddComponentParameter(19, "id", "kt_sign_in_form");
            // The EditContext argument is ignored; the fragment returns BuildMobileForm, which
            // gets its own builder and therefore its own sequence numbering from 0.
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment<EditContext>)(context => BuildMobileForm));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", Step2);
            builder.OpenComponent<EditForm>(23);
            builder.AddComponentParameter(24, "Model", verifyModel);
            builder.AddComponentParameter(25, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, new Func<Task>(Verify)));
            builder.AddComponentParameter(26, "class", "form w-100");
            builder.AddComponentParameter(27, "novalidate", "novalidate");
            builder.AddComponentParameter(28, "id", "kt_sign_in_form1");
            builder.AddComponentParameter(29, "ChildContent", (RenderFragment<EditContext>)(context => BuildVerifyForm));
            builder.CloseComponent();
            builder.CloseElement();

            // BuildErrorAlert uses sequence numbers from 0; wrapping the call in a region gives
            // them a separate numbering space so they don't clash with this method's numbers.
            builder.OpenRegion(30);
            BuildErrorAlert(builder);
            builder.CloseRegion();

            builder.OpenElement(31, "div");
            // Blazor renders a boolean attribute only when it is true, so false removes hidden and
            // shows the panel.
            builder.AddAttribute(32, "hidden", ShowSuccessHidden);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "alert bg-light-success d-flex flex-center flex-column py-10 px-10 px-lg-20 mb-10");
            builder.AddMarkupContent(35, "<i class=\"ki-duotone ki-check-square fs-5tx text-success mb-5\"><span class=\"path1\"></span><span class=\"path2\"></span></i>");
            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "text-center");
            builder.AddMarkupContent(38,
                "<h1 class=\"fw-bold mb-5\">Verification Successful</h1>\n" +
                "<div class=\"separator separator-dashed border-success opacity-25 mb-5\"></div>\n" +
                "<div class=\"mb-9 text-gray-900\">\n" +
                "    The alert component can be used to highlight certain parts of your page for <strong>higher content visibility</strong>.<br>\n" +
                "    Please read our <a href=\"#\" class=\"fw-bold me-1\">Terms and Conditions</a> for more info.\n" +
                "</div>");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "d-flex flex-center flex-wrap");
            builder.OpenElement(41, "a");
            builder.AddAttribute(42, "role", "button");
            builder.AddAttribute(43, "class", "btn btn-success m-2");
            // The receiver makes Blazor re-render after Login completes, as with the form
            // callbacks.
            builder.AddAttribute(44, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Func<Task>(Login)));
            builder.AddContent(45, "Proceed");
            // These five closes end, in order, the link, the button row, the text block, the alert
            // and the success wrapper.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Closes the card and the centred column; the footer below sits inside the fluid
            // column that the next three closes end, along with the two outer wrappers.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(46,
                "<div class=\"d-flex flex-center flex-column-auto p-10\"><div class=\"d-flex align-items-center fw-semibold fs-6\">" +
                "<a href=\"#\" class=\"text-muted text-hover-primary px-2\">About</a>\n" +
                "<a href=\"#\" class=\"text-muted text-hover-primary px-2\">Support</a></div></div>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The style block is emitted after the layout, at the end of the component's output.
            builder.AddMarkupContent(47, PageStyle);
        }

        private void BuildMobileForm(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"text-center mb-10\"><h1 class=\"text-dark mb-3\">Sign In With Mobile</h1></div>");
            // Enables the Required checks on MobileLoginModel for this EditForm.
            builder.OpenComponent<DataAnnotationsValidator>(1);
            builder.CloseComponent();

            builder.OpenRegion(2);
            BuildErrorAlert(builder);
            builder.CloseRegion();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "row e-bigger mb-10");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "fv-row col-4");
            builder.AddMarkupContent(7, "<label class=\"form-label required\">Country</label>");
            builder.OpenComponent<SfDropDownList<string, CountryCodes>>(8);
            builder.AddComponentParameter(9, "AllowFiltering", true);
            builder.AddComponentParameter(10, "Placeholder", "Select Country");
            builder.AddComponentParameter(11, "DataSource", (IEnumerable<CountryCodes>)CountryCodes);
            builder.AddComponentParameter(12, "PopupWidth", "200px");
            // Value, ValueChanged and ValueExpression together form a two-way binding;
            // ValueExpression identifies the field for ValidationMessage and the validator.
            builder.AddComponentParameter(13, "Value", loginModel.CountryCode);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => loginModel.CountryCode = value)));
            builder.AddComponentParameter(15, "ValueExpression", (Expression<Func<string>>)(() => loginModel.CountryCode));
            builder.AddComponentParameter(16, "ChildContent", (RenderFragment)BuildCountryDropDownContent);
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(17);
            builder.AddComponentParameter(18, "For", (Expression<Func<string>>)(() => loginModel.CountryCode));
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "fv-row col-8");
            builder.AddMarkupContent(21, "<label class=\"required form-label\">Mobile No.</label>");
            // The nullable long lets the Required check fail while the box is empty.
            builder.OpenComponent<SfNumericTextBox<long?>>(22);
            builder.AddComponentParameter(23, "Placeholder", "244123456");
            builder.AddComponentParameter(24, "ShowSpinButton", false);
            // Thirteen digit placeholders format the number as plain digits without group
            // separators.
            builder.AddComponentParameter(25, "Format", "#############");
            builder.AddComponentParameter(26, "Value", loginModel.MobileNo);
            builder.AddComponentParameter(27, "ValueChanged", EventCallback.Factory.Create<long?>(this, new Action<long?>(value => loginModel.MobileNo = value)));
            builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<long?>>)(() => loginModel.MobileNo));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<long?>>(29);
            builder.AddComponentParameter(30, "For", (Expression<Func<long?>>)(() => loginModel.MobileNo));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(31,
                "<div class=\"text-center\"><button type=\"submit\" id=\"kt_sign_in_submit\" class=\"btn btn-lg btn-primary w-100 mb-5\"><span class=\"indicator-label\">\n    Continue\n</span>\n" +
                "<span class=\"indicator-progress\">\n    Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button>\n" +
                "<div class=\"text-center text-muted text-uppercase fw-bold mb-5\">or</div>\n" +
                "<a href=\"#\" class=\"btn btn-flex flex-center btn-light btn-lg w-100 mb-5\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/svg/brand-logos/google-icon.svg\" class=\"h-20px me-3\">\n    Continue with Email\n</a></div>");
        }

        /// <summary>
        /// Child content of the dropdown, carrying its templates, field mapping and events.
        /// </summary>
        private void BuildCountryDropDownContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<DropDownListTemplates<CountryCodes>>(0);
            // Each list item shows the flag and the country Name; the selected value below shows
            // the flag and Dial_Code instead.
            builder.AddComponentParameter(1, "ItemTemplate", (RenderFragment<CountryCodes>)(country => itemBuilder => BuildCountryFlag(itemBuilder, country, country.Name)));
            builder.AddComponentParameter(2, "ValueTemplate", (RenderFragment<CountryCodes>)(country => valueBuilder => BuildCountryFlag(valueBuilder, country, country.Dial_Code)));
            builder.CloseComponent();

            builder.OpenComponent<DropDownListFieldSettings>(3);
            // Maps the bound Value to Dial_Code, so loginModel.CountryCode receives the dial code
            // and that is what PhoneNumber starts with.
            builder.AddComponentParameter(4, "Value", "Dial_Code");
            builder.AddComponentParameter(5, "Text", "Name");
            builder.CloseComponent();

            builder.OpenComponent<DropDownListEvents<string, CountryCodes>>(6);
            builder.AddComponentParameter(7, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<string, CountryCodes>>(this, new Action<ChangeEventArgs<string, CountryCodes>>(OnValueChange)));
            builder.CloseComponent();
        }

        private static void BuildCountryFlag(RenderTreeBuilder builder, CountryCodes country, object? text)
        {
            builder.OpenElement(0, "span");
            builder.OpenElement(1, "img");
            // The image address is built from the lower-cased Code, so a null Code would throw
            // while the template renders.
            builder.AddAttribute(2, "src", "https://flagcdn.com/" + country.Code.ToLower() + ".svg");
            builder.AddAttribute(3, "class", "w-30px me-2");
            builder.AddAttribute(4, "alt", "image");
            builder.CloseElement();
            builder.AddContent(5, text);
            builder.CloseElement();
        }

        /// <summary>
        /// Built as the second form's child content, so its sequence numbers restart at 0.
        /// </summary>
        private void BuildVerifyForm(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "text-center mb-10");
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "text-gray-700 fs-3 mb-3");
            builder.AddMarkupContent(4, "\n    Enter the verification code sent to ");
            // Shows the combined PhoneNumber of loginModel that SendCode posted.
            builder.AddContent(5, loginModel.PhoneNumber);
            builder.AddMarkupContent(6, "\n    ");
            builder.OpenElement(7, "a");
            builder.AddAttribute(8, "role", "button");
            builder.AddAttribute(9, "class", "link-primary fw-bold");
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, new Action(ChangeNumber)));
            builder.AddContent(11, " Change number");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<DataAnnotationsValidator>(12);
            builder.CloseComponent();

            builder.OpenRegion(13);
            BuildErrorAlert(builder);
            builder.CloseRegion();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "d-flex flex-column flex-md-row gap-5 px-20 mb-10");
            builder.OpenElement(16, "div");
            builder.AddAttribute(17, "class", "flex-row-fluid");
            builder.OpenComponent<SfMaskedTextBox>(18);
            // Four single-digit slots; with EnableLiterals off the bound value holds only the
            // digits, so typing 1234 stores "1234" and not "1-2-3-4".
            builder.AddComponentParameter(19, "Mask", "0-0-0-0");
            builder.AddComponentParameter(20, "EnableLiterals", false);
            builder.AddComponentParameter(21, "style", "text-align:center;font-size:xx-large");
            builder.AddComponentParameter(22, "Value", verifyModel.VCode);
            builder.AddComponentParameter(23, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => verifyModel.VCode = value)));
            builder.AddComponentParameter(24, "ValueExpression", (Expression<Func<string>>)(() => verifyModel.VCode));
            builder.CloseComponent();
            builder.OpenComponent<ValidationMessage<string>>(25);
            builder.AddComponentParameter(26, "For", (Expression<Func<string>>)(() => verifyModel.VCode));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(27,
                "<div class=\"text-center\"><button type=\"submit\" id=\"kt_sign_in_submit\" class=\"btn btn-lg btn-primary w-100 mb-5\"><span class=\"indicator-label\">\n    Verify & Continue\n</span>\n" +
                "<span class=\"indicator-progress\">\n    Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button>\n" +
                "<div class=\"mb-10\"><span>Didn’t receive the code? <strong>Dial *713*90#</strong> to view it</span></div>\n" +
                "<div class=\"text-center text-muted text-uppercase fw-bold mb-5\"><a role=\"button\" class=\"link-primary fw-bold\">\n    Resend Code\n</a></div></div>");
        }

        /// <summary>
        /// Every alert reads the shared LoginFailureHidden and Error at render time; AddContent
        /// encodes Error as text, unlike the icon markup.
        /// </summary>
        private void BuildErrorAlert(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert alert-danger");
            builder.AddAttribute(2, "hidden", LoginFailureHidden);
            builder.AddMarkupContent(3, AlertIconMarkup);
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex flex-row");
            builder.OpenElement(6, "span");
            builder.AddContent(7, Error);
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion
    }
}
