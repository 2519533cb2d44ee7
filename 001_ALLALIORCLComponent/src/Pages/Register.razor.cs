/*
 * Lets someone sign up from an anonymous page, but only if their email matches an employee record.
 * BuildRenderTree draws an EditForm bound to one RegisterModel instance, so inputs write straight
 * into that model. When DataAnnotations validation passes, HandleValidSubmit runs the steps in
 * order: it turns on the button spinner, queries Couchbase through CheckEmployeeExists, and hands
 * the model and the matched EmployeeDoc to the authentication service. CheckEmployeeExists sets
 * the employeeLookupFailed flag, and HandleValidSubmit reads it straight after the call to choose
 * its error text. Errors appear in an alert that LoginFailureHidden and Error control; success
 * navigates to the confirmation page.
 */
using Couchbase.Query;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages
{
    /// <summary>
    /// When a component has both [Authorize] and [AllowAnonymous], AllowAnonymous wins, so this
    /// route can be reached without signing in.
    /// </summary>
    [Authorize]
    [AllowAnonymous]
    [Route("/register")]
    [Layout(typeof(Shared.EmptyLayout))]
    public class Register : ComponentBase
    {        
        /// <summary>
        /// Its Bucket is only used after InitDB has been awaited in CheckEmployeeExists.
        /// </summary>
        [Inject] private ICouchbaseServerService CouchbaseServerService { get; set; } = default!;

        /// <summary>
        /// Used only to call the global indicator.on and indicator.off script functions on the
        /// submit button.
        /// </summary>
        [Inject] private IJSRuntime JsRuntime { get; set; } = default!;

        /// <summary>
        /// Gets the validated model plus the matched employee record, and reports success or an
        /// error message back.
        /// </summary>
        [Inject] private IAuthenticationService AuthenticationService { get; set; } = default!;

        [Inject] private NavigationManager Navigation { get; set; } = default!;
        /// <summary>
        /// Starts true so the error alert is hidden on first render. It is only set to false after
        /// a failed submit and is never reset, so the alert stays visible once shown.
        /// </summary>
        public bool LoginFailureHidden { get; set; } = true;
        /// <summary>
        /// Text for the error alert. It is null until a failure, and AddContent renders null as
        /// nothing.
        /// </summary>
        private string Error { get; set; }
        /// <summary>
        /// Shared between the two methods: CheckEmployeeExists clears it on entry and sets it only
        /// in its catch block, and HandleValidSubmit must read it right after that call for the
        /// message to match this attempt.
        /// </summary>
        private bool employeeLookupFailed;
        /// <summary>
        /// One instance lives for the whole page. The form edits it in place, and it is not cleared
        /// after a failed attempt, so the user's entries stay in the fields.
        /// </summary>
        private RegisterModel registerModel = new RegisterModel();

        /// <summary>
        /// Sequence numbers are literal and rise in source order so the renderer's diff can match
        /// frames between renders. New elements need new unique numbers rather than computed ones,
        /// and the numbering carries on inside the ChildContent lambda.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex flex-column flex-root");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-column flex-column-fluid bgi-position-y-bottom position-x-center bgi-no-repeat bgi-size-contain bgi-attachment-fixed");
            builder.AddAttribute(4, "style", "background-image: url(_content/ALLALIO.RCLComponent/assets/media/illustrations/sigma-1/14.png)");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex flex-center flex-column flex-column-fluid p-10 pb-lg-20");
            // Static HTML is added as a single markup block instead of separate elements, so it is
            // not diffed piece by piece.
            builder.AddMarkupContent(7, "<a href=\"#\" class=\"mb-12\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/logos/gcflogo.png\" class=\"h-60px\"></a>\r\n        ");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "w-lg-600px bg-body rounded shadow-sm p-10 p-lg-15 mx-auto");
            // EditForm builds an EditContext from Model. It only calls OnValidSubmit when every
            // validator attached to that context reports no errors.
            builder.OpenComponent<EditForm>(10);
            builder.AddComponentParameter(11, "Model", registerModel);
            builder.AddComponentParameter(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddComponentParameter(13, "class", "form w-100");
            // Turns off the browser's built-in validation, so only the DataAnnotations messages
            // below are shown.
            builder.AddComponentParameter(14, "novalidate", "novalidate");
            builder.AddComponentParameter(15, "id", "kt_sign_up_form");
            // The lambda's parameter is the EditContext and is not used. `form` is the builder for
            // the form's inner content.
            builder.AddAttribute(16, "ChildContent", (RenderFragment<EditContext>)(context => form =>
            {
                form.AddMarkupContent(17, "<div class=\"mb-10 text-center\"><h1 class=\"text-dark mb-3\">\r\n            Create an Account\r\n        </h1>\r\n        <div class=\"text-gray-400 fw-semibold fs-4\">\r\n            Already have an account?\r\n\r\n            <a href=\"login2\" class=\"link-primary fw-bold\">\r\n                Sign in here\r\n            </a></div></div>\r\n    ");
                // Checks registerModel's data-annotation attributes on submit and when fields
                // change, and fills the messages the ValidationMessage components show.
                form.OpenComponent<DataAnnotationsValidator>(18);
                form.CloseComponent();
                form.AddMarkupContent(19, "\r\n    ");
                form.AddMarkupContent(20, "<div class=\"d-flex align-items-center mb-10\"><div class=\"border-bottom border-gray-300 mw-50 w-100\"></div>\r\n        <span class=\"fw-semibold text-gray-400 fs-7 mx-2\">OR</span>\r\n        <div class=\"border-bottom border-gray-300 mw-50 w-100\"></div></div>\r\n    ");

                form.OpenElement(21, "div");
                form.AddAttribute(22, "class", "alert alert-danger");
                // Blazor writes a boolean attribute only when the value is true and leaves it out
                // when false, so this flag alone shows or hides the alert.
                form.AddAttribute(23, "hidden", LoginFailureHidden);
                form.AddMarkupContent(24, "<span class=\"svg-icon svg-icon-2hx svg-icon-danger me-4\"><svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"24px\" height=\"24px\" viewBox=\"0 0 24 24\" version=\"1.1\"><g stroke=\"none\" stroke-width=\"1\" fill=\"none\" fill-rule=\"evenodd\"><rect x=\"0\" y=\"0\" width=\"24\" height=\"24\"></rect>\r\n                                    <path d=\"M4,4 L11.6314229,2.5691082 C11.8750185,2.52343403 12.1249815,2.52343403 12.3685771,2.5691082 L20,4 L20,13.2830094 C20,16.2173861 18.4883464,18.9447835 16,20.5 L12.5299989,22.6687507 C12.2057287,22.8714196 11.7942713,22.8714196 11.4700011,22.6687507 L8,20.5 C5.51165358,18.9447835 4,16.2173861 4,13.2830094 L4,4 Z\" fill=\"#000000\" opacity=\"0.3\"></path>\r\n                                    <path d=\"M11.1750002,14.75 C10.9354169,14.75 10.6958335,14.6541667 10.5041669,14.4625 L8.58750019,12.5458333 C8.20416686,12.1625 8.20416686,11.5875 8.58750019,11.2041667 C8.97083352,10.8208333 9.59375019,10.8208333 9.92916686,11.2041667 L11.1750002,12.45 L14.3375002,9.2875 C14.7208335,8.90416667 15.2958335,8.90416667 15.6791669,9.2875 C16.0625002,9.67083333 16.0625002,10.2458333 15.6791669,10.6291667 L11.8458335,14.4625 C11.6541669,14.6541667 11.4145835,14.75 11.1750002,14.75 Z\" fill=\"#000000\"></path></g></svg></span>\r\n                        ");
                form.OpenElement(25, "div");
                form.AddAttribute(26, "class", "d-flex flex-row");
                form.OpenElement(27, "span");
                form.AddContent(28, Error);
                form.CloseElement();
                form.CloseElement();
                form.CloseElement();
                form.AddMarkupContent(29, "\r\n    ");

                form.OpenElement(30, "div");
                form.AddAttribute(31, "class", "fv-row mb-7");
                form.AddMarkupContent(32, "<label class=\"form-label fw-bold text-dark fs-6\">Email</label>\r\n        ");
                form.OpenElement(33, "input");
                form.AddAttribute(34, "class", "form-control form-control-lg form-control-solid");
                form.AddAttribute(35, "type", "email");
                form.AddAttribute(36, "placeholder", "");
                form.AddAttribute(37, "name", "email");
                form.AddAttribute(38, "autocomplete", "off");
                // The value and onchange pair is a two-way binding. The model is updated on the
                // change event, meaning when the field loses focus, not on each keystroke.
                form.AddAttribute(39, "value", BindConverter.FormatValue(registerModel.Email));
                form.AddAttribute(40, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => registerModel.Email = value, registerModel.Email));
                // Tells the renderer that this event updates the value attribute, so the DOM and
                // the model stay in step after a change.
                form.SetUpdatesAttributeName("value");
                form.CloseElement();
                form.AddMarkupContent(41, "\r\n                        ");
                form.OpenComponent<ValidationMessage<string>>(42);
                // The expression names the model field whose messages this component shows. It
                // must point at the same property the input above binds to.
                form.AddComponentParameter(43, "For", (Expression<Func<string>>)(() => registerModel.Email));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(44, "\r\n    ");

                form.OpenElement(45, "div");
                form.AddAttribute(46, "class", "mb-10 fv-row");
                form.AddAttribute(47, "data-kt-password-meter", "true");
                form.OpenElement(48, "div");
                form.AddAttribute(49, "class", "mb-1");
                form.AddMarkupContent(50, "<label class=\"form-label fw-bold text-dark fs-6\">\r\n                Password\r\n            </label>\r\n            ");
                form.OpenElement(51, "div");
                form.AddAttribute(52, "class", "position-relative mb-3");
                form.OpenElement(53, "input");
                form.AddAttribute(54, "class", "form-control form-control-lg form-control-solid");
                form.AddAttribute(55, "type", "password");
                form.AddAttribute(56, "placeholder", "");
                form.AddAttribute(57, "name", "password");
                form.AddAttribute(58, "autocomplete", "off");
                form.AddAttribute(59, "value", BindConverter.FormatValue(registerModel.Password));
                form.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => registerModel.Password = value, registerModel.Password));
                form.SetUpdatesAttributeName("value");
                form.CloseElement();
                form.AddMarkupContent(61, "\r\n\r\n                ");
                form.AddMarkupContent(62, "<span class=\"btn btn-sm btn-icon position-absolute translate-middle top-50 end-0 me-n2\" data-kt-password-meter-control=\"visibility\"><i class=\"ki-duotone ki-eye-slash fs-2\"></i>                    <i class=\"ki-duotone ki-eye fs-2 d-none\"></i></span>\r\n                                ");
                form.OpenComponent<ValidationMessage<string>>(63);
                form.AddComponentParameter(64, "For", (Expression<Func<string>>)(() => registerModel.Password));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(65, "\r\n            ");
                form.AddMarkupContent(66, "<div class=\"d-flex align-items-center mb-3\" data-kt-password-meter-control=\"highlight\"><div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div>\r\n                <div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div>\r\n                <div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px me-2\"></div>\r\n                <div class=\"flex-grow-1 bg-secondary bg-active-success rounded h-5px\"></div></div>");
                form.CloseElement();
                form.AddMarkupContent(67, "\r\n        ");
                form.AddMarkupContent(68, "<div class=\"text-muted\">\r\n            Use 8 or more characters with a mix of letters, numbers & symbols.\r\n        </div>");
                form.CloseElement();
                form.AddMarkupContent(69, "\r\n    ");

                form.OpenElement(70, "div");
                form.AddAttribute(71, "class", "fv-row mb-5");
                form.AddMarkupContent(72, "<label class=\"form-label fw-bold text-dark fs-6\">Confirm Password</label>\r\n        ");
                form.OpenElement(73, "input");
                form.AddAttribute(74, "class", "form-control form-control-lg form-control-solid");
                form.AddAttribute(75, "type", "password");
                form.AddAttribute(76, "placeholder", "");
                form.AddAttribute(77, "name", "confirm-password");
                form.AddAttribute(78, "autocomplete", "off");
                // Each input uses the same binding pattern, each writing its own property of
                // registerModel.
                form.AddAttribute(79, "value", BindConverter.FormatValue(registerModel.ConfirmPassword));
                form.AddAttribute(80, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => registerModel.ConfirmPassword = value, registerModel.ConfirmPassword));
                form.SetUpdatesAttributeName("value");
                form.CloseElement();
                form.AddMarkupContent(81, "\r\n                        ");
                form.OpenComponent<ValidationMessage<string>>(82);
                form.AddComponentParameter(83, "For", (Expression<Func<string>>)(() => registerModel.ConfirmPassword));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(84, "\r\n    ");

                form.OpenElement(85, "div");
                form.AddAttribute(86, "class", "fv-row mb-10");
                form.OpenElement(87, "label");
                form.AddAttribute(88, "class", "form-check form-check-custom form-check-solid form-check-inline");
                form.OpenComponent<InputCheckbox>(89);
                form.AddComponentParameter(90, "class", "form-check-input");
                form.AddComponentParameter(91, "type", "checkbox");
                form.AddComponentParameter(92, "name", "toc");
                // Value, ValueChanged and ValueExpression together give InputCheckbox its two-way
                // binding. ValueExpression also lets the EditContext identify the Agree field for
                // validation and its message.
                form.AddComponentParameter(93, "Value", registerModel.Agree);
                form.AddComponentParameter(94, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool value) => registerModel.Agree = value));
                form.AddComponentParameter(95, "ValueExpression", (Expression<Func<bool>>)(() => registerModel.Agree));
                form.CloseComponent();
                form.AddMarkupContent(96, "\r\n            ");
                form.AddMarkupContent(97, "<span class=\"form-check-label fw-semibold text-gray-700 fs-6\">\r\n                I Agree <a href=\"#\" class=\"ms-1 link-primary\">Terms and conditions</a>.\r\n            </span>");
                form.CloseElement();
                form.AddMarkupContent(98, "\r\n                        ");
                form.OpenComponent<ValidationMessage<bool>>(99);
                form.AddComponentParameter(100, "For", (Expression<Func<bool>>)(() => registerModel.Agree));
                form.CloseComponent();
                form.CloseElement();
                form.AddMarkupContent(101, "\r\n    ");

                // The button is static markup with type submit, so clicking it submits the
                // EditForm. Its id must match the string passed to OnIndicator and OffIndicator.
                form.AddMarkupContent(102, "<div class=\"text-center\"><button type=\"submit\" id=\"kt_sign_up_submit\" class=\"btn btn-lg btn-primary\"><span class=\"indicator-label\">\r\n                Submit\r\n            </span>\r\n            <span class=\"indicator-progress\">\r\n                Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Runs only after validation succeeds. Because the EventCallback was created with this
        /// component, the component re-renders when the method finishes, which is how changes to
        /// LoginFailureHidden and Error reach the screen.
        /// </summary>
        private async Task HandleValidSubmit()
        {
            // The spinner is turned on before any awaited work so the user sees progress during
            // the database query and the registration call.
            await OnIndicator("kt_sign_up_submit");
            // check if there is account that have the same email as registered 

            var result = await CheckEmployeeExists(registerModel.Email);
            // A null result covers both "no employee with this email" and any query or connection
            // failure; employeeLookupFailed tells them apart for the message, and either way no
            // account is created.
            if(result == null)
            {
                // Each early return turns the spinner off first. The success path does not,
                // because it leaves the page.
                await OffIndicator("kt_sign_up_submit");
                LoginFailureHidden = false;
                Error = employeeLookupFailed ? "Unable to check employee profile, please try again" : "Employee profile not found";
                return;
            }


            // Reached only when an employee row was found. The row is passed along with the form
            // data for the service to use in creating the account.
            var response = await AuthenticationService.RegisterUser(registerModel,result);
            // A false IsAuthSuccessful puts the service's own ErrorMessage in the alert. Otherwise
            // execution falls through to client-side navigation (forceLoad false) to the
            // confirmation route.
            if (response.IsAuthSuccessful == false)
            {
                await OffIndicator("kt_sign_up_submit");
                LoginFailureHidden = false;
                Error = response.ErrorMessage;
                return;
            }
            //registered
            Navigation.NavigateTo("/registerconfirm", false);
        }
        /// <summary>
        /// Returns the first matching employee row, or null when none matches or the lookup throws.
        /// The query selects only id, firstName and lastName, with id renamed to employeeNo, so
        /// those are the fields filled in on EmployeeDoc.
        /// </summary>
        public async Task<EmployeeDoc?> CheckEmployeeExists(string email)
        {
            // Every exception, including a database that cannot be reached, ends as null here; the
            // failure is recorded in employeeLookupFailed so "not on file" and "lookup failed"
            // can be told apart.
            employeeLookupFailed = false;
            try
            {
                // Awaited before Bucket is used, so a connection problem here is caught below the
                // same way as a query error.
                await CouchbaseServerService.InitDB();
                // The email is sent as the named parameter $email instead of being joined into the
                // query text.
                var options = new QueryOptions().Parameter("email", email);
                // LIMIT 1 together with FirstOrDefaultAsync yields one row or null. If two
                // employees share an email, an unspecified one of them is returned.
                var result = await (await CouchbaseServerService.Bucket.Scope("_default").QueryAsync<EmployeeDoc>("SELECT e.id as employeeNo,e.firstName,e.lastName FROM employee as e WHERE email = $email LIMIT 1", options)).Rows.FirstOrDefaultAsync();
                if (result != null)
                {
                    return result;
                }
                return null;
            }
            catch (Exception ex)
            {
                employeeLookupFailed = true;
                return null;
            }

        }
        
        /// <summary>
        /// The identifier is resolved from the browser's global window object, so a script defining
        /// indicator.on must already be loaded on the page.
        /// </summary>
        public async Task OnIndicator(string buttonID)
        {
            await JsRuntime.InvokeVoidAsync("indicator.on", buttonID);
        }
        /// <summary>
        /// Awaits indicator.off and discards whatever value the script returns.
        /// </summary>
        public async Task OffIndicator(string buttonID)
        {
            await JsRuntime.InvokeAsync<object>("indicator.off", buttonID);
        }
    }
}
