/*
 * Renders a sign-in page at /login inside an empty layout and runs the sign-in round trip. The
 * render method builds a form bound to loginModel: the email and password inputs write back to it
 * on change, and data-annotation messages appear under each field. Once validation passes,
 * HandleValidSubmit turns a busy indicator on for the submit button through JavaScript, copies the
 * model into a CBUser and asks the injected authentication service to log in. On failure it turns
 * the indicator off and reveals an alert with the service's message. On success it navigates to
 * the profile page or to the root, depending on the stored user data.
 */
#pragma warning disable 1591
#pragma warning disable 0414
#pragma warning disable 8019

namespace ALLALIO.RCLComponent.Pages
{
    using System;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Forms;
    using Microsoft.Extensions.Configuration;
    using Microsoft.JSInterop;
    using ALLALIO.RCLComponent.Data.Models;
    using ALLALIO.RCLComponent.Shared;

    using Microsoft.AspNetCore.Authorization;

    
    #nullable disable


    /// <summary>
    /// With both attributes present, AllowAnonymous wins in ASP.NET Core authorization, so the page
    /// can be reached without being signed in.
    /// </summary>
    [Authorize]
    [AllowAnonymous]
    [Route("/login")]
    [Layout(typeof(EmptyLayout))]
    public class Login : ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// The first argument of each builder call is a sequence number the renderer uses to match
        /// output between renders. Keep them as constant, ascending literals tied to their
        /// position, so that adding markup shifts the later numbers instead of reusing existing
        /// ones.
        /// </summary>
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "auth-bg");
            __builder.OpenElement(2, "div");
            __builder.AddAttribute(3, "class", "d-flex flex-column flex-root");
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "d-flex flex-column flex-column-fluid bgi-position-y-bottom position-x-center bgi-no-repeat bgi-size-contain bgi-attachment-fixed");
            // The _content/ALLALIO.RCLComponent prefix is how static assets from this Razor class
            // library are served, so it must match the library's assembly name.
            __builder.AddAttribute(6, "style", "background-image: url(_content/ALLALIO.RCLComponent/assets/media/illustrations/sigma-1/14.png)");
            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "d-flex flex-center flex-column flex-column-fluid p-10 pb-lg-20");
            __builder.AddMarkupContent(9, "<a href=\"#\" class=\"mb-12\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/logos/gcflogo.png\" class=\"h-60px\"></a>\r\n            \r\n            \r\n            ");
            __builder.OpenElement(10, "div");
            __builder.AddAttribute(11, "class", "w-lg-500px bg-body rounded shadow-sm p-10 p-lg-15 mx-auto");
            __builder.OpenComponent<Microsoft.AspNetCore.Components.Forms.EditForm>(12);
            // EditForm builds its EditContext from this model, so the validator and the
            // ValidationMessage components below all check the same loginModel instance the inputs
            // write to.
            __builder.AddComponentParameter(13, "Model", (object)(
                                                                                                        loginModel
            ));
            // EditForm raises OnValidSubmit only after validation of the whole model succeeds, so
            // HandleValidSubmit never runs on input that broke a data annotation. The EditContext
            // argument is not passed to the handler.
            __builder.AddComponentParameter(14, "OnValidSubmit", (object)
                                                                                                                                             Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Forms.EditContext>(this, HandleValidSubmit)
            );
            __builder.AddComponentParameter(15, "class", "form w-100");
            // novalidate turns off the browser's own checks on the email-type input, which leaves
            // validation to the data annotations alone.
            __builder.AddComponentParameter(16, "novalidate", "novalidate");
            __builder.AddComponentParameter(17, "id", "kt_sign_in_form");
            // The child content gets the form's EditContext as context, but nothing inside uses
            // it.
            __builder.AddAttribute(18, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment<Microsoft.AspNetCore.Components.Forms.EditContext>)((context) => (__builder2) => {
                __builder2.AddMarkupContent(19, "<div class=\"text-center mb-10\"><h1 class=\"text-dark mb-3\">\r\n                            Sign In\r\n                        </h1>\r\n                        \r\n                        \r\n                        <div class=\"text-gray-400 fw-semibold fs-4\">\r\n                            New Here?\r\n\r\n                            <a href=\"register\" class=\"link-primary fw-bold\">\r\n                                Create an Account\r\n                            </a></div></div>\r\n                        ");
                // Without this component no annotation on LoginModel would be checked, and every
                // submit would count as valid.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.DataAnnotationsValidator>(20);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(21, "\r\n\r\n\r\n                        \r\n                        ");
                __builder2.OpenElement(22, "div");
                __builder2.AddAttribute(23, "class", "alert alert-danger");
                // Starts true, so the hidden attribute keeps the alert out of view until a failed
                // login sets LoginFailureHidden to false. When the value is false, the attribute
                // is left off entirely.
                __builder2.AddAttribute(24, "hidden", 
                                                                                    LoginFailureHidden
                );
                __builder2.AddMarkupContent(25, "<span class=\"svg-icon svg-icon-2hx svg-icon-danger me-4\"><svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"24px\" height=\"24px\" viewBox=\"0 0 24 24\" version=\"1.1\"><g stroke=\"none\" stroke-width=\"1\" fill=\"none\" fill-rule=\"evenodd\"><rect x=\"0\" y=\"0\" width=\"24\" height=\"24\"></rect>\r\n                                        <path d=\"M4,4 L11.6314229,2.5691082 C11.8750185,2.52343403 12.1249815,2.52343403 12.3685771,2.5691082 L20,4 L20,13.2830094 C20,16.2173861 18.4883464,18.9447835 16,20.5 L12.5299989,22.6687507 C12.2057287,22.8714196 11.7942713,22.8714196 11.4700011,22.6687507 L8,20.5 C5.51165358,18.9447835 4,16.2173861 4,13.2830094 L4,4 Z\" fill=\"#000000\" opacity=\"0.3\"></path>\r\n                                        <path d=\"M11.1750002,14.75 C10.9354169,14.75 10.6958335,14.6541667 10.5041669,14.4625 L8.58750019,12.5458333 C8.20416686,12.1625 8.20416686,11.5875 8.58750019,11.2041667 C8.97083352,10.8208333 9.59375019,10.8208333 9.92916686,11.2041667 L11.1750002,12.45 L14.3375002,9.2875 C14.7208335,8.90416667 15.2958335,8.90416667 15.6791669,9.2875 C16.0625002,9.67083333 16.0625002,10.2458333 15.6791669,10.6291667 L11.8458335,14.4625 C11.6541669,14.6541667 11.4145835,14.75 11.1750002,14.75 Z\" fill=\"#000000\"></path></g></svg></span>\r\n                            \r\n                            \r\n                            ");
                __builder2.OpenElement(26, "div");
                __builder2.AddAttribute(27, "class", "d-flex flex-row");
                __builder2.OpenElement(28, "span");
                // Error is null before the first failure, and adding null content renders nothing.
                __builder2.AddContent(29, 
                                                                        Error
                );
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(30, "\r\n                    \r\n                    \r\n                    ");
                __builder2.OpenElement(31, "div");
                __builder2.AddAttribute(32, "class", "fv-row mb-10");
                __builder2.AddMarkupContent(33, "<label class=\"form-label fs-6 fw-bold text-dark\">Email</label>\r\n                        \r\n                        \r\n                        ");
                __builder2.OpenElement(34, "input");
                __builder2.AddAttribute(35, "class", "form-control form-control-lg form-control-solid");
                __builder2.AddAttribute(36, "type", "email");
                __builder2.AddAttribute(37, "name", "email");
                __builder2.AddAttribute(38, "autocomplete", "off");
                // The value is formatted from the model on each render. The binder on the next
                // line writes the input back to loginModel only when the browser raises change,
                // which happens when the field is committed, not on each keystroke.
                __builder2.AddAttribute(39, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(
                                                                                               loginModel.Username
                ));
                __builder2.AddAttribute(40, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => loginModel.Username = __value, 
                                                                                                                         loginModel.Username
                , culture: null));
                // This tells the renderer that the change handler updates the value attribute, so
                // the DOM value and the model stay in step.
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(41, "\r\n                            ");
                // The expression tells the component which field's messages to show. It must point
                // into the same model instance the form was given.
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(42);
                __builder2.AddComponentParameter(43, "For", (Expression<Func<string>>)(
                                                           () => loginModel.Username
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(44, "\r\n                    \r\n                    \r\n                    ");
                __builder2.OpenElement(45, "div");
                __builder2.AddAttribute(46, "class", "fv-row mb-10");
                __builder2.AddMarkupContent(47, "<div class=\"d-flex flex-stack mb-2\"><label class=\"form-label fw-bold text-dark fs-6 mb-0\">Password</label>\r\n                            \r\n                            \r\n                            <a href=\"/authentication/sign-in/password-reset.html\" class=\"link-primary fs-6 fw-bold\">\r\n                                Forgot Password ?\r\n                            </a></div>\r\n                        \r\n                        \r\n                        ");
                __builder2.OpenElement(48, "input");
                __builder2.AddAttribute(49, "class", "form-control form-control-lg form-control-solid");
                __builder2.AddAttribute(50, "type", "password");
                __builder2.AddAttribute(51, "name", "password");
                __builder2.AddAttribute(52, "autocomplete", "off");
                __builder2.AddAttribute(53, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(
                                                                                                  loginModel.Password
                ));
                __builder2.AddAttribute(54, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => loginModel.Password = __value, 
                                                                                                                            loginModel.Password
                , culture: null));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(55, "\r\n                            ");
                __builder2.OpenComponent<Microsoft.AspNetCore.Components.Forms.ValidationMessage<string>>(56);
                __builder2.AddComponentParameter(57, "For", (Expression<Func<string>>)(
                                                           () => loginModel.Password
                ));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(58, "\r\n                    \r\n                    \r\n                    ");
                // The id kt_sign_in_submit on this button must match the string HandleValidSubmit
                // passes to OnIndicator and OffIndicator. If you rename one, rename the other.
                __builder2.AddMarkupContent(59, "<div class=\"text-center\"><button type=\"submit\" id=\"kt_sign_in_submit\" class=\"btn btn-lg btn-primary w-100 mb-5\"><span class=\"indicator-label\">\r\n                                Continue\r\n                            </span>\r\n\r\n                            <span class=\"indicator-progress\">\r\n                                Please wait... <span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button>\r\n                        \r\n                        \r\n                        <div class=\"text-center text-muted text-uppercase fw-bold mb-5\">or</div>\r\n                        \r\n                            <a href=\"login2\" class=\"btn btn-flex flex-center btn-light btn-lg w-100 mb-5\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/svg/brand-logos/google-icon.svg\" class=\"h-20px me-3\">\r\n                                Continue with Phone\r\n                            </a></div>");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(60, "\r\n        \r\n        \r\n        ");
            __builder.AddMarkupContent(61, "<div class=\"d-flex flex-center flex-column-auto p-10\"><div class=\"d-flex align-items-center fw-semibold fs-6\"><a href=\"#\" class=\"text-muted text-hover-primary px-2\">About</a>\r\n\r\n                <a href=\"#\" class=\"text-muted text-hover-primary px-2\">Support</a></div></div>");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
       
    /// <summary>
    /// Holds the message from the latest failed login. Nothing clears it, so a later failure
    /// overwrites it and a success leaves it as it was.
    /// </summary>
    private string Error { get; set; }

    /// <summary>
    /// Flow: indicator on, then an awaited login with the typed credentials, then either show the
    /// failure or navigate away. The alert and message set in the failure branch show up together,
    /// because the component re-renders after the handler's task completes.
    /// </summary>
    private async Task HandleValidSubmit()
    {
        // The indicator goes on before the awaited login call, so the button shows progress for
        // the whole time the request takes.
        await OnIndicator("kt_sign_in_submit");

        // The service is handed a new CBUser holding the current username and password from the
        // model.
        CBUser user = new()
        {
            UserName = loginModel.Username,
            Password = loginModel.Password
        };

        var result = await AuthenticationService.Login(user);
        // A failed result keeps the user on the page with the form values intact.
        if (!result.IsAuthSuccessful)
        {
            // The indicator is turned off only on failure; the success path navigates away
            // instead.
            await OffIndicator("kt_sign_in_submit");
            LoginFailureHidden = false;
            Error = result.ErrorMessage;
        }
        else
        {
            // The profile the sign-in just stored; one without a name is sent to be completed.
            CustomUserData userData = AccessTokenInfo.CustomData;
            // A null userData skips this branch and falls through to the root. Only a non-null
            // profile whose Name is null is sent to /profile.
            if (userData != null && userData.Name == null)
            {
                // forceLoad is false, so this navigates inside the running app without a page
                // reload. replace is false, so a new history entry is added.
                Navigation.NavigateTo("/profile", false, false);
            }
            else
            {
                // forceLoad true makes the browser reload from the server, so the app starts again
                // at the root instead of navigating in place.
                Navigation.NavigateTo("/", true);
            }
        }
    }

    /// <summary>
    /// Calls the JavaScript function at indicator.on with the button id. If no such function is
    /// defined in the page, the awaited call throws a JSException and HandleValidSubmit stops
    /// before logging in.
    /// </summary>
    public async Task OnIndicator(string buttonID)
    {
        await JsRuntime.InvokeVoidAsync("indicator.on", buttonID);
    }

    public async Task OffIndicator(string buttonID)
    {
        // The object returned from the JavaScript call is thrown away; only its completion is
        // awaited.
        await JsRuntime.InvokeAsync<object>("indicator.off", buttonID);
    }

        /// <summary>
        /// These injected services are filled in by dependency injection before the first render,
        /// so they cannot be used from a constructor.
        /// </summary>
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private IJSRuntime JsRuntime { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private ALLALIO.RCLComponent.Interfaces.IAuthenticationService AuthenticationService { get; set; }
        [global::Microsoft.AspNetCore.Components.InjectAttribute] private NavigationManager Navigation { get; set; }

        public bool LoginFailureHidden { get; set; } = true;

        /// <summary>
        /// Set when the field is declared, so EditForm has a model at first render; EditForm throws
        /// if it gets neither a Model nor an EditContext.
        /// </summary>
        private LoginModel loginModel = new LoginModel();
    }
}
#pragma warning restore 1591
