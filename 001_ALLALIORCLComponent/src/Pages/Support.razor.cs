/*
 * Backs an anonymously reachable support-request form at /support, where AllowAnonymous overrides
 * Authorize. Captcha callbacks enable submission and store the captcha response. The valid-submit
 * handler emails the ContactSupport model and reports the outcome through the alert fields.
 * HandleValidSubmit does nothing until SuccessCallBack has stored a response. It then turns on a
 * JavaScript busy indicator for the submit button, sends the mail, sets success or error alert
 * values, and turns the indicator off again.
 */
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Extensions;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using ALLALIO.RCLComponent.Utilities;
using GoogleCaptchaComponent.Events;
using GoogleCaptchaComponent.Models;
using GoogleCaptchaComponent.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Microsoft.JSInterop;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace ALLALIO.RCLComponent.Pages
{
    [Authorize]
    [AllowAnonymous]
    [Layout(typeof(EmptyLayout))]
    [Route("/support")]
    public partial class Support
    {
		/// <summary>
		/// Holds the form data; it is replaced with a fresh instance on init and after each
		/// successful send.
		/// </summary>
		public ContactSupport model { get; set; } = new();
        
        /// <summary>
        /// CSS class value for the alert; it starts as "d-none" and is set to empty by every branch
        /// after the captcha check, so the alert only appears once a submission has been attempted.
        /// </summary>
        private string HideAlert { get; set; } = "d-none";
		private string AlertCss { get; set; } = "";
		private string AlertTitle { get; set; } = "";
		private string AlertContent { get; set; } = "";
		private string AlertIcon { get; set; } = "";

        [Inject] private IEmailService EmailService { get; set; }
        [Inject]
        private IRecaptchaService RecaptchaService { get; set; }
        [Inject]
        private IConfiguration Configuration { get; set; }

        [Inject]
        private IJSRuntime JsRuntime { get; set; }
        [Inject]
        private NavigationManager Navigation { get; set; }
        private string errorMessage;
        /// <summary>
        /// Starts true; SuccessCallBack sets it false and TimeOutCallBack sets it back to true.
        /// </summary>
        private bool Disabled = true;
        private AppConfig AppConfig { get; set; }
        private string captchaResponse;

        int currentCount = 0;
        protected override async Task OnInitializedAsync()
        {
            model = new ContactSupport();
            await base.OnInitializedAsync();
        }

        private async Task HandleValidSubmit()
        {
            // A null response means SuccessCallBack has not run yet, so the submit is ignored
            // without any alert.
            if (captchaResponse == null) return;
            await OnIndicator("kt_support_submit");

            try
            {
				if (await EmailService.SendSupportMailAsync(model, "support@dalvotra.com"))
				{
					HideAlert = "";
					AlertCss = "success";
					AlertTitle = "Success";
					AlertContent = "Your request has been submitted successfully";
					AlertIcon = "ki-check-circle";

                    // The form is reset only on success; on a false result the entered data stays
                    // in place for a retry.
                    model = new ContactSupport();
                }
				else
				{
					HideAlert = "";
					AlertCss = "danger";
					AlertTitle = "Error";
					AlertContent = "An error occurred while submitting your request. Try again";
					AlertIcon = "ki-cross-circle";
				}

			}
			catch (Exception ex)
			{
				// Exceptions from the send are caught here, so the indicator is still switched off
				// below; the exception message becomes the alert text.
				HideAlert = "";
				AlertCss = "danger";
				AlertTitle = "Error";
				AlertContent = ex.Message;
				AlertIcon = "ki-cross-circle";
			}

			await OffIndicator("kt_support_submit");
        }
        private void TimeOutCallBack(CaptchaTimeOutEventArgs e)
        {
            Disabled = true;
            Console.WriteLine("Captcha Time Out with message " + e.ErrorMessage);
            errorMessage = "Captcha Timeout: " + e.ErrorMessage;
        }

        private void SuccessCallBack(CaptchaSuccessEventArgs e)
        {
            Disabled = false;
            captchaResponse = e.CaptchaResponse;
            // Requests a re-render so the new Disabled value takes effect.
            StateHasChanged();
        }
        private void ServerSideValidationError(CaptchaServerSideValidationErrorEventArgs e)
        {
            errorMessage = "Captcha server side validation error: " + e.ErrorMessage;
        }


        private async Task<ServerSideCaptchaValidationResultModel> ServerSideValidationHandler(ServerSideCaptchaValidationRequestModel requestModel)
        {
            using var client = new HttpClient();
            var serverSideCaptchaValidationResultModel = new ServerSideCaptchaValidationResultModel(true, "Success");
            return serverSideCaptchaValidationResultModel;
        }
        

        public async Task OnIndicator(string buttonID)
        {
            // Passes the button ID as the only argument to the JavaScript function indicator.on;
            // OffIndicator mirrors this with indicator.off and discards its result.
            await JsRuntime.InvokeVoidAsync("indicator.on", new object[1] { buttonID });
        }

        public async Task OffIndicator(string buttonID)
        {
            await JsRuntime.InvokeAsync<Object>("indicator.off", new object[1] { buttonID });
        }
    }
}
