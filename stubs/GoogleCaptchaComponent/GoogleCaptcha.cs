// Stands in for the GoogleCaptchaComponent (reCAPTCHA) library: the captcha is an "I am not a robot" checkbox;
// ticking it runs the page's server-side validation handler and then its success callback.
using System;
using System.Threading.Tasks;
using GoogleCaptchaComponent.Configuration;
using GoogleCaptchaComponent.Events;
using GoogleCaptchaComponent.Models;
using GoogleCaptchaComponent.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;

namespace GoogleCaptchaComponent
{
    public static class CaptchaServiceCollectionExtensions
    {
        public static IServiceCollection AddGoogleCaptcha(this IServiceCollection services, Action<CaptchaConfiguration> configure)
        {
            var configuration = new CaptchaConfiguration();
            configure(configuration);
            services.AddSingleton(configuration);
            services.AddScoped<IRecaptchaService, RecaptchaService>();
            return services;
        }
    }
}

namespace GoogleCaptchaComponent.Configuration
{
    public class CaptchaConfiguration
    {
        public enum Version { V2, V3 }
        public enum Theme { Light, Dark }

        public string V2SiteKey { get; set; }
        public string V3SiteKey { get; set; }
        public Version DefaultVersion { get; set; }
        public Theme DefaultTheme { get; set; }
        public string DefaultLanguage { get; set; }
    }
}

namespace GoogleCaptchaComponent.Models
{
    public static class CaptchaLanguages
    {
        public const string English = "en";
    }

    public class ServerSideCaptchaValidationRequestModel
    {
        public ServerSideCaptchaValidationRequestModel(string captchaResponse) => CaptchaResponse = captchaResponse;
        public string CaptchaResponse { get; }
    }

    public class ServerSideCaptchaValidationResultModel
    {
        public ServerSideCaptchaValidationResultModel(bool isSuccess, string validationMessage)
        {
            IsSuccess = isSuccess;
            ValidationMessage = validationMessage;
        }

        public bool IsSuccess { get; }
        public string ValidationMessage { get; }
    }
}

namespace GoogleCaptchaComponent.Events
{
    public class CaptchaSuccessEventArgs
    {
        public CaptchaSuccessEventArgs(string captchaResponse) => CaptchaResponse = captchaResponse;
        public string CaptchaResponse { get; }
    }

    public class CaptchaTimeOutEventArgs
    {
        public CaptchaTimeOutEventArgs(string errorMessage) => ErrorMessage = errorMessage;
        public string ErrorMessage { get; }
    }

    public class CaptchaServerSideValidationErrorEventArgs
    {
        public CaptchaServerSideValidationErrorEventArgs(string errorMessage) => ErrorMessage = errorMessage;
        public string ErrorMessage { get; }
    }
}

namespace GoogleCaptchaComponent.Services
{
    public interface IRecaptchaService { }

    internal sealed class RecaptchaService : IRecaptchaService { }
}

namespace GoogleCaptchaComponent.Components
{
    public class GoogleRecaptcha : ComponentBase
    {
        [Parameter] public EventCallback<CaptchaSuccessEventArgs> SuccessCallBack { get; set; }
        /// <summary>
        /// This stub never raises it, while the real captcha raises it when its response expires.
        /// </summary>
        [Parameter] public EventCallback<CaptchaTimeOutEventArgs> TimeOutCallBack { get; set; }
        [Parameter] public EventCallback<CaptchaServerSideValidationErrorEventArgs> ServerValidationErrorCallBack { get; set; }
        [Parameter] public Func<ServerSideCaptchaValidationRequestModel, Task<ServerSideCaptchaValidationResultModel>> ServerSideValidationHandler { get; set; }

        bool _ticked;

        /// <summary>
        /// This stub always draws a checkbox and ignores the configured version, theme and
        /// language, while the real component renders Google's widget to match them.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "label");
            builder.AddAttribute(1, "class", "form-check form-check-custom border rounded p-4");
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "checkbox");
            builder.AddAttribute(4, "class", "form-check-input me-3");
            builder.AddAttribute(5, "checked", _ticked);
            builder.AddAttribute(6, "disabled", _ticked);
            builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, Tick));
            builder.CloseElement();
            builder.AddContent(8, "I am not a robot");
            builder.CloseElement();
        }

        async Task Tick(ChangeEventArgs e)
        {
            if (e.Value is not true) return;
            // The token is a random GUID that Google never issued, so Google's siteverify service
            // would reject it.
            var token = Guid.NewGuid().ToString("N");
            var result = ServerSideValidationHandler == null
                ? new ServerSideCaptchaValidationResultModel(true, "")
                : await ServerSideValidationHandler(new ServerSideCaptchaValidationRequestModel(token));
            _ticked = result.IsSuccess;
            if (result.IsSuccess)
                await SuccessCallBack.InvokeAsync(new CaptchaSuccessEventArgs(token));
            else
                await ServerValidationErrorCallBack.InvokeAsync(new CaptchaServerSideValidationErrorEventArgs(result.ValidationMessage));
        }
    }
}
