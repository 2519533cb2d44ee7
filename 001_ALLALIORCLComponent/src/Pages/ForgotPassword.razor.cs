/*
 * Renders a forgot-password page as a Blazor component written by hand in BuildRenderTree, around
 * an EditForm bound to a one-field model. DataAnnotationsValidator checks that an email was
 * entered. After a valid submit, HandleValidSubmit wraps the navigation to a verifyemail route,
 * which carries the address, between OnIndicator and OffIndicator calls that target the submit
 * button. If navigation throws, IsError and ErrorMessage are set, and the next render shows an
 * alert inside the form.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace ALLALIO.RCLComponent.Pages
{
	/// <summary>
	/// AllowAnonymous overrides Authorize, so the page can be reached without signing in.
	/// </summary>
	[Authorize]
	[AllowAnonymous]
	[Layout(typeof(Shared.EmptyLayout))]
	[Route("/forgotpassword")]
	public class ForgottPassword : PageBase
	{
		/// <summary>
		/// EditForm receives this instance, so replacing it gives the form a fresh, empty model.
		/// </summary>
		public FogottenPasswordModel model { get; set; } = new FogottenPasswordModel();
		public bool IsError { get; set; } = false;
		public string ErrorMessage { get; set; }
		protected override async Task OnInitializedAsync()
		{
            // Each initialization starts with an empty email.
            model = new FogottenPasswordModel();
            await base.OnInitializedAsync();
		}

		private async Task HandleValidSubmit()
		{
            await OnIndicator("kt_password_reset_submit");
            try
            {
                navigationManager.NavigateTo($"verifyemail/{model.email}", false, false);
            }
            catch (Exception )
            {
                // The handler was created with this component as receiver, so the component
                // re-renders when the handler finishes and the alert appears.
                IsError = true;
                ErrorMessage = "An error occured, please check your internet connection and try again";
            }
            // The exception is caught, so this runs on both paths and the indicator is always
            // turned off.
            await OffIndicator("kt_password_reset_submit");
        }

        /// <summary>
        /// Sequence numbers are fixed per source position so the diff can match frames between
        /// renders. Keep each number unchanged and unique when editing.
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
            builder.AddMarkupContent(7,
                "<a href=\"/\" class=\"mb-12\">" +
                "<img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/logos/gcflogo.png\" class=\"h-60px\">" +
                "</a>");

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "w-lg-500px bg-body rounded shadow-sm p-10 p-lg-15 mx-auto");

            // OnValidSubmit fires only after validation of the model passes.
            builder.OpenComponent<EditForm>(10);
            builder.AddAttribute(11, "Model", model);
            builder.AddAttribute(12, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmit));
            builder.AddAttribute(13, "class", "form w-100");
            builder.AddAttribute(14, "id", "kt_password_reset_form");
            // The EditContext argument is not used inside the fragment.
            builder.AddAttribute(15, "ChildContent", (RenderFragment<EditContext>)(context => formBuilder =>
            {
                formBuilder.OpenComponent<DataAnnotationsValidator>(16);
                formBuilder.CloseComponent();

                formBuilder.AddMarkupContent(17,
                    "<div class=\"text-center mb-10\">" +
                    "<h1 class=\"text-gray-900 mb-3\">Forgot Password ?</h1>" +
                    "<div class=\"text-gray-500 fw-semibold fs-4\">Enter your email to reset your password.</div>" +
                    "</div>");

                formBuilder.OpenElement(18, "div");
                formBuilder.AddAttribute(19, "class", "fv-row mb-10");
                formBuilder.AddMarkupContent(20, "<label class=\"form-label fw-bold text-gray-900 fs-6\">Email</label>");

                formBuilder.OpenElement(21, "input");
                formBuilder.AddAttribute(22, "class", "form-control form-control-solid");
                formBuilder.AddAttribute(23, "type", "email");
                formBuilder.AddAttribute(24, "placeholder", "");
                formBuilder.AddAttribute(25, "autocomplete", "off");
                // This line and the next two do by hand what a bind on the input would do. The
                // current value is formatted into the attribute, and onchange writes the value
                // back, so the model updates on change and not on every keystroke.
                formBuilder.AddAttribute(26, "value", BindConverter.FormatValue(model.email));
                formBuilder.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, value => model.email = value, model.email));
                formBuilder.SetUpdatesAttributeName("value");
                formBuilder.CloseElement();

                formBuilder.OpenComponent<ValidationMessage<string>>(28);
                // The expression names model.email so that its Required message appears here.
                formBuilder.AddAttribute(29, "For", (Expression<Func<string>>)(() => model.email));
                formBuilder.CloseComponent();
                formBuilder.CloseElement();

                // Frames 30 to 37 exist only while IsError is true.
                if (IsError)
                {
                    formBuilder.OpenElement(30, "div");
                    formBuilder.AddAttribute(31, "class", "alert alert-danger d-flex align-items-center p-5");
                    formBuilder.AddMarkupContent(32,
                        "<i class=\"ki-duotone ki-shield-tick fs-2hx text-danger me-4\">" +
                        "<span class=\"path1\"></span><span class=\"path2\"></span>" +
                        "</i>");

                    formBuilder.OpenElement(33, "div");
                    formBuilder.AddAttribute(34, "class", "d-flex flex-column");
                    formBuilder.AddMarkupContent(35, "<h4 class=\"mb-1 text-danger\">Error!</h4>");
                    formBuilder.OpenElement(36, "span");
                    formBuilder.AddContent(37, ErrorMessage);
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                    formBuilder.CloseElement();
                }

                // The button id must match the id passed to OnIndicator and OffIndicator.
                formBuilder.AddMarkupContent(38,
                    "<div class=\"d-flex flex-wrap justify-content-center pb-lg-0\">" +
                    "<button type=\"submit\" id=\"kt_password_reset_submit\" class=\"btn btn-lg btn-primary fw-bold me-4\">" +
                    "<span class=\"indicator-label\">Submit</span>" +
                    "<span class=\"indicator-progress\">Please wait..." +
                    "<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span>" +
                    "</button>" +
                    "<a href=\"login2\" class=\"btn btn-lg btn-light-primary fw-bold\">Cancel</a>" +
                    "</div>");
            }));
            // The EditForm closes first, then the four divs close in the reverse order of opening.
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Required rejects a null, empty or whitespace-only email. DataType(EmailAddress) adds no
        /// format check, so only the browser's email input type checks the format.
        /// </summary>
        public class FogottenPasswordModel
        {
            [Required]
            [DataType(DataType.EmailAddress)]
            public string email { get; set; }
        }

    }
}
