/*
 * Registers the component layer's services and the Blazor libraries it uses in the DI container,
 * then fills the static settings holders CouchbaseAppConfig, HubtelConfig and EmailSettings from
 * IConfiguration, falling back to built-in values when a key is absent. It also fixes the default
 * thread culture for the whole process. AddComponentLayer is the public entry point, and
 * AddRepositories sets the lifetime of each service. Because the settings are static, calling
 * AddComponentLayer again overwrites them for every consumer.
 */
using Append.Blazor.Printing;
using Blazored.LocalStorage;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.AuthProviders;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using GoogleCaptchaComponent;
using GoogleCaptchaComponent.Configuration;
using GoogleCaptchaComponent.Models;
using GoogleMapsComponents;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Popups;
using Syncfusion.Licensing;
using Couchbase;
using Microsoft.Extensions.Configuration;
using Couchbase.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.RCLComponent.Extensions
{
    public static class IServiceCollectionExtensions
    {
        public static void AddComponentLayer(this IServiceCollection services, IConfiguration configuration)
        {
            // Provides an implementation, singleton service for the Blazored.LocalStorage library
            services.AddBlazoredLocalStorage();
            services.AddRepositories();
            services.AddSyncfusionBlazor();

            services.AddGoogleCaptcha(a =>
            {
                a.V2SiteKey = "Your V2 site key from Google developer console";
                a.V3SiteKey = "<recaptcha-v3-site-key>";

                // The default captcha version, theme and language are fixed here rather than read
                // from configuration.
                a.DefaultVersion = CaptchaConfiguration.Version.V3;
                a.DefaultTheme = CaptchaConfiguration.Theme.Dark;
                a.DefaultLanguage = CaptchaLanguages.English;
            });

            services.AddBlazorGoogleMaps("<google-maps-api-key>");
            services.AddAuthorizationCore();
            SyncfusionLicenseProvider.RegisterLicense("<syncfusion-license-key>");

            // These statics are set before AddCouchbase so the options lambda reads the connection
            // string from them. Each endpoint and credential comes from configuration where it is set
            // (sections CapellaConfig, HubtelConfig and EmailSettings, as in DalvotraConfig).
            CouchbaseAppConfig.EndpointUrl = configuration["CapellaConfig:EndpointUrl"] ?? "wss://sync.salesdb.example:4984/salesdb";
            // CapellaUrl, like BucketName below, is fixed and never read from configuration.
            CouchbaseAppConfig.CapellaUrl = "https://cloud.capella.com";
            CouchbaseAppConfig.AdminUrl = configuration["CapellaConfig:AdminUrl"] ?? "https://sync.salesdb.example:4985/salesdb";
            CouchbaseAppConfig.PublicUrl = configuration["CapellaConfig:PublicUrl"] ?? "https://sync.salesdb.example:4984/salesdb";
            CouchbaseAppConfig.ConnectionString = configuration["CapellaConfig:ConnectionString"] ?? "couchbases://cb.salesdb.example";
            CouchbaseAppConfig.BucketName = "salesdb";
            CouchbaseAppConfig.Username = configuration["CapellaConfig:Username"] ?? "salesdbApp";
            CouchbaseAppConfig.Password = configuration["CapellaConfig:Password"] ?? "<couchbase-password>";
            // Configures the Cluster object as a singleton service with a lifetime equal to the service provider.
            services.AddCouchbase(options => {
                options.ConnectionString = CouchbaseAppConfig.ConnectionString;
                options.UserName = configuration["CapellaConfig:ServerUserName"] ?? "salesdb";
                options.Password = configuration["CapellaConfig:ServerPassword"] ?? "<couchbase-password>";
                options.ApplyProfile("wan-development");
            });

            HubtelConfig.ClientId = configuration["HubtelConfig:ClientId"] ?? "<hubtel-client-id>";
            HubtelConfig.ClientSecret = configuration["HubtelConfig:ClientSecret"] ?? "<hubtel-client-secret>";
            HubtelConfig.Sender = "ShopSender";
            HubtelConfig.OtpUrl = configuration["HubtelConfig:OtpUrl"] ?? "https://api-otp.hubtel.com/otp";
            HubtelConfig.DevOtpUrl = configuration["HubtelConfig:DevOtpUrl"] ?? "https://api-devp-otp-2704.hubtel.com/otp";
            HubtelConfig.SmsUrl = configuration["HubtelConfig:SmsUrl"] ?? "https://smsc.hubtel.com/v1/messages/send";

            // An en-GH culture with a day-first short date pattern and the cedi symbol; for
            // example, day 5 of month 3 formats as 05/03 followed by the four-digit year.
            var dateFormat = new System.Globalization.CultureInfo("en-GH")
            {
                DateTimeFormat = { ShortDatePattern = "dd/MM/yyyy" },
                NumberFormat = { CurrencySymbol = "GH¢" },
            };

            // Setting both defaults makes every thread that has not chosen its own culture format
            // dates, numbers and resources with dateFormat, process-wide rather than per request.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = dateFormat;
            System.Globalization.CultureInfo.DefaultThreadCurrentUICulture = dateFormat;

            EmailSettings.Server = configuration["EmailSettings:Server"] ?? "email-smtp.us-west-2.amazonaws.com";
            EmailSettings.Port = configuration["EmailSettings:Port"] ?? "587";
            EmailSettings.SenderName = "noreply";
            EmailSettings.SenderEmail = "noreply@salesdb.example";
            EmailSettings.UserName = configuration["EmailSettings:UserName"] ?? "<smtp-username>";
            EmailSettings.Password = configuration["EmailSettings:Password"] ?? "<smtp-password>";
            // ApiBaseUrl and ApiToken, like the sender fields, are fixed values that configuration
            // cannot override.
            EmailSettings.ApiBaseUrl = "https://api.zeptomail.com/v1.1/";
            EmailSettings.ApiToken = "<zeptomail-api-token>";
        }
        /// <summary>
        /// Singletons here (CouchbaseServerService, GeneratePDFService) are shared across the app,
        /// so the open bucket is reused by all scopes; scoped services get one instance per scope,
        /// and ItemRepository gets a fresh one per resolution.
        /// </summary>
        private static void AddRepositories(this IServiceCollection services)
        {

            services.AddScoped<IDatabaseService, CouchbaseService>();
            services.AddScoped<IUserService, UserService>();
            services.AddSingleton<ICouchbaseServerService, CouchbaseServerService>();
            services.AddScoped<IPrintingService, PrintingService>();
            services.AddScoped<SfDialogService>();
            services.AddScoped<IEmailService, EmailService>();
            // The base AuthenticationStateProvider resolves to the same scoped
            // CustomAuthenticationStateProvider instance, so both types see one authentication
            // state; the factory runs at resolve time, so registering the concrete type two lines
            // later still works.
            services.AddScoped<AuthenticationStateProvider>(s => s.GetRequiredService<CustomAuthenticationStateProvider>());
            services.AddScoped<IAuthenticationService, AuthenticationService>();
            services.AddScoped<CustomAuthenticationStateProvider>();
            services.AddSingleton<GeneratePDFService>();
            services.AddScoped<CartState>();
            services.AddScoped<ICartService, CartService>();
            services.AddScoped<LocalStorage>();
            services.AddTransient<ItemRepository>();
            services.AddScoped<TokenStorage>();
        }
    }
}
