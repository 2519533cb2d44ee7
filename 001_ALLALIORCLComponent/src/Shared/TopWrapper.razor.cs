/*
 * Renders the application's top header bar: a mobile-only menu toggle and logo, a cart button with
 * an item-count badge, a network-status dot, a light/dark/system theme dropdown, and a user menu
 * that shows the signed-in user's name and email, with an Administration link only for the Admin
 * role. On initialization the component reads the current network status once, re-renders whenever
 * the cart state raises its change event, and listens for network-status messages on the default
 * weak-reference messenger to update the dot. Dispose removes the cart subscription. After the
 * first render it calls the page's menu and theme-mode scripts so the static dropdown markup
 * becomes interactive.
 */
using System.Security.Claims;
using CommunityToolkit.Mvvm.Messaging;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace ALLALIO.RCLComponent.Shared
{
    [Authorize]
    public class TopWrapper : ComponentBase, IDisposable
    {
        /// <summary>
        /// Gives the starting online/offline value; later changes arrive only as messenger
        /// messages, not from this service.
        /// </summary>
        [Inject] INetworkService NetworkService { get; set; }
        /// <summary>
        /// Shared cart state; its count is read on every render and its change event triggers
        /// re-rendering.
        /// </summary>
        [Inject] CartState CartState { get; set; }
        /// <summary>
        /// Used only after the first render, to start the menu and theme-mode scripts.
        /// </summary>
        [Inject] IJSRuntime jsRuntime { get; set; }
        [Inject] IPreferencesStoreClone LocalStorage { get; set; }
        /// <summary>
        /// Chooses the dot's colour class; it is set in OnInitialized and then changed only by the
        /// network-status message handler.
        /// </summary>
        protected bool IsOnline { get; set; }

        /// <summary>
        /// Builds the markup directly through the render tree API instead of a Razor template; the
        /// sequence numbers are fixed literals, which the renderer relies on to match frames
        /// between renders, so new frames need new numbers rather than renumbering existing ones.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Shown only below the large breakpoint (d-lg-none), and sits outside the container
            // opened next.
            builder.AddMarkupContent(0, "<div class=\"d-flex d-lg-none align-items-center ms-n2 me-2\"><div class=\"btn btn-icon btn-active-icon-primary\" id=\"kt_aside_toggle\"><i class=\"ki-duotone ki-abstract-14 fs-1\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i></div>\n<a href=\"/\" class=\"d-flex align-items-center\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/logos/gcflogo.png\" class=\"h-35px max-h-35px\"></a></div>\n");

            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "d-flex align-items-center flex-shrink-0");

            // Shopping cart
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex align-items-center ms-2 ms-lg-3");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "btn btn-icon btn-active-light-primary position-relative w-35px h-35px w-md-40px h-md-40px");
            builder.AddAttribute(7, "id", "kt_drawer_shopping_cart_toggle");
            builder.AddMarkupContent(8, "<i class=\"ki-duotone ki-basket fs-1\"><span class=\"path1\"></span>\n<span class=\"path2\"></span>\n<span class=\"path3\"></span>\n<span class=\"path4\"></span></i>\n");
            builder.OpenElement(9, "span");
            builder.AddAttribute(10, "class", "position-absolute top-0 start-0 translate-middle  badge badge-circle badge-danger");
            // Written on every render, so the badge reflects the cart only because OnCartChanged
            // calls StateHasChanged.
            builder.AddContent(11, CartState.CartCount);
            builder.CloseElement();
            builder.CloseElement();
            // These three closes end the badge span, the button div and its wrapper, in that
            // order.
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n");

            // Network status
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "d-flex align-items-center ms-2 ms-lg-3");
            builder.OpenElement(15, "div");
            builder.AddAttribute(16, "class", "btn btn-icon btn-active-light-primary position-relative w-35px h-35px w-md-40px h-md-40px");
            builder.AddMarkupContent(17, "<i class=\"fas fa-globe fs-1\"></i>\n");
            builder.OpenElement(18, "span");
            // For example, IsOnline true gives "bullet bullet-dot bg-success h-6px ..." and false
            // gives "bullet bullet-dot bg-danger h-6px ...".
            builder.AddAttribute(19, "class", "bullet bullet-dot " + (IsOnline ? "bg-success" : "bg-danger") + " h-6px w-6px position-absolute translate-middle top-0 start-50 animation-blink");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(20, "\n");

            // Theme mode
            builder.AddMarkupContent(21,
                "<div class=\"d-flex align-items-center ms-2 ms-lg-3\">" +
                "<a href=\"#\" class=\"btn btn-icon btn-active-light-primary w-35px h-35px w-md-40px h-md-40px\" data-kt-menu-trigger=\"{default:'click', lg: 'hover'}\" data-kt-menu-attach=\"parent\" data-kt-menu-placement=\"bottom-end\">" +
                "<i class=\"ki-duotone ki-night-day theme-light-show fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span>\n<span class=\"path3\"></span>\n<span class=\"path4\"></span>\n<span class=\"path5\"></span>\n<span class=\"path6\"></span>\n<span class=\"path7\"></span>\n<span class=\"path8\"></span>\n<span class=\"path9\"></span>\n<span class=\"path10\"></span></i>\n" +
                "<i class=\"ki-duotone ki-moon theme-dark-show fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i></a>\n" +
                "<div class=\"menu menu-sub menu-sub-dropdown menu-column menu-rounded menu-title-gray-700 menu-icon-gray-500 menu-active-bg menu-state-color fw-semibold py-4 fs-base w-150px\" data-kt-menu=\"true\" data-kt-element=\"theme-mode-menu\">" +
                "<div class=\"menu-item px-3 my-0\"><a href=\"#\" class=\"menu-link px-3 py-2\" data-kt-element=\"mode\" data-kt-value=\"light\"><span class=\"menu-icon\" data-kt-element=\"icon\"><i class=\"ki-duotone ki-night-day fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span>\n<span class=\"path3\"></span>\n<span class=\"path4\"></span>\n<span class=\"path5\"></span>\n<span class=\"path6\"></span>\n<span class=\"path7\"></span>\n<span class=\"path8\"></span>\n<span class=\"path9\"></span>\n<span class=\"path10\"></span></i></span>\n<span class=\"menu-title\">Light</span></a></div>\n" +
                "<div class=\"menu-item px-3 my-0\"><a href=\"#\" class=\"menu-link px-3 py-2\" data-kt-element=\"mode\" data-kt-value=\"dark\"><span class=\"menu-icon\" data-kt-element=\"icon\"><i class=\"ki-duotone ki-moon fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span></i></span>\n<span class=\"menu-title\">Dark</span></a></div>\n" +
                "<div class=\"menu-item px-3 my-0\"><a href=\"#\" class=\"menu-link px-3 py-2\" data-kt-element=\"mode\" data-kt-value=\"system\"><span class=\"menu-icon\" data-kt-element=\"icon\"><i class=\"ki-duotone ki-screen fs-2\"><span class=\"path1\"></span>\n<span class=\"path2\"></span>\n<span class=\"path3\"></span>\n<span class=\"path4\"></span></i></span>\n<span class=\"menu-title\">System</span></a></div>" +
                "</div></div>\n");

            // User menu
            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "d-flex align-items-center ms-2 ms-lg-3");
            builder.AddAttribute(24, "id", "kt_header_user_menu_toggle");
            builder.AddMarkupContent(25, "<div class=\"cursor-pointer symbol symbol-35px symbol-md-40px\" data-kt-menu-trigger=\"{default:'click', lg: 'hover'}\" data-kt-menu-attach=\"parent\" data-kt-menu-placement=\"bottom-end\"><img src=\"_content/ALLALIO.RCLComponent/assets/media/avatars/user2.png\" alt=\"user\"></div>\n");
            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "menu menu-sub menu-sub-dropdown menu-column menu-rounded menu-gray-800 menu-state-bg menu-state-color fw-semibold py-4 fs-6 w-275px");
            builder.AddAttribute(28, "data-kt-menu", "true");

            // AuthorizeView passes the current authentication state into the fragment as context;
            // the fragment's sequence numbers belong to its own builder.
            builder.OpenComponent<AuthorizeView>(29);
            builder.AddAttribute(30, "Authorized", (RenderFragment<AuthenticationState>)(context => userBuilder =>
            {
                userBuilder.OpenElement(31, "div");
                userBuilder.AddAttribute(32, "class", "menu-item px-3");
                userBuilder.OpenElement(33, "div");
                userBuilder.AddAttribute(34, "class", "menu-content d-flex align-items-center px-3");
                userBuilder.AddMarkupContent(35, "<div class=\"symbol symbol-50px me-5\"><img alt=\"Logo\" src=\"_content/ALLALIO.RCLComponent/assets/media/avatars/user2.png\"></div>\n");
                userBuilder.OpenElement(36, "div");
                userBuilder.AddAttribute(37, "class", "d-flex flex-column");
                userBuilder.OpenElement(38, "div");
                userBuilder.AddAttribute(39, "class", "fw-bold d-flex align-items-center fs-5");
                // Shows the identity's name as supplied by the authentication state.
                userBuilder.AddContent(40, context.User.Identity.Name);
                userBuilder.AddMarkupContent(41, "\n<span class=\"badge badge-light-success fw-bold fs-8 px-2 py-1 ms-2\"></span>");
                userBuilder.CloseElement();
                userBuilder.AddMarkupContent(42, "\n");
                userBuilder.OpenElement(43, "a");
                userBuilder.AddAttribute(44, "href", "#");
                userBuilder.AddAttribute(45, "class", "fw-semibold text-muted text-hover-primary fs-7");
                // Takes the first claim of the standard email type; when the user has none, the
                // value is null and no text is added to the link.
                userBuilder.AddContent(46, context.User.Claims.FirstOrDefault(c => c.Type == ClaimTypes.Email)?.Value);
                userBuilder.CloseElement();
                userBuilder.CloseElement();
                userBuilder.CloseElement();
                userBuilder.CloseElement();
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(47, "\n<div class=\"separator my-2\"></div>\n");
            builder.AddMarkupContent(48, "<div class=\"menu-item px-5\"><a class=\"menu-link px-5\">My Profile</a></div>\n");

            builder.OpenComponent<AuthorizeView>(49);
            // Restricts the fragment below to users in the Admin role; other users get nothing in
            // this slot.
            builder.AddComponentParameter(50, "Roles", "Admin");
            builder.AddAttribute(51, "Authorized", (RenderFragment<AuthenticationState>)(context => adminBuilder =>
            {
                adminBuilder.AddMarkupContent(52, "<div class=\"menu-item px-5\"><a href=\"settings/index\" class=\"menu-link px-5\">Administration</a></div>");
            }));
            builder.CloseComponent();

            builder.AddMarkupContent(53, "\n<div class=\"separator my-2\"></div>\n");
            builder.AddMarkupContent(54, "<div class=\"menu-item px-5 my-1\"><a href=\"support\" class=\"menu-link px-5\">Contact Support</a></div>\n");
            builder.AddMarkupContent(55, "<div class=\"menu-item px-5\"><a href=\"/logout\" class=\"menu-link px-5\">Sign Out</a></div>");
            // Closes the dropdown menu div, then the user-menu wrapper, and finally the container
            // opened at the top of the method.
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        protected override void OnInitialized()
        {
            // Copies the status once so the first render has a value before any message arrives.
            IsOnline = NetworkService.IsOnline;
            // The method-group subscription is removed with the same delegate in Dispose; without
            // that, the cart state would keep calling StateHasChanged on a disposed component.
            CartState.OnCartChanged += StateHasChanged;
            // Registers this instance as the recipient for NetworkStatusMessage; the handler
            // receives the recipient and the message, and m.Value holds the new online flag.
            WeakReferenceMessenger.Default.Register<NetworkStatusMessage>(this, (r, m) =>
            {
                // InvokeAsync moves the update onto the renderer's synchronization context, since
                // the message may be sent from any thread; the returned task is discarded.
                _ = InvokeAsync(() =>
                {
                    IsOnline = m.Value;
                    StateHasChanged();
                });
            });
        }
        public void Dispose()
        {
            // Only the cart event handler is removed here.
            CartState.OnCartChanged -= StateHasChanged;
        }

        protected override void OnAfterRender(bool firstRender)
        {
            // Running only on the first render initializes the scripts once per component
            // instance, after the elements they look up exist in the DOM.
            if (firstRender)
            {
                // The returned tasks are not awaited, so this method does not wait for either
                // script call to finish.
                jsRuntime.InvokeVoidAsync("KTMenu.init");
                jsRuntime.InvokeVoidAsync("KTThemeMode.init");
            }
        }
    }
}
