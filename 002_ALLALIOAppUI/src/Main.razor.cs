/*
 * Builds the root render tree by hand rather than from markup. Authentication state cascades to a
 * Router that finds pages in the assembly that defines EmptyLayout. A matched route renders
 * through AuthorizeRouteView, with MainLayout as the default layout. An unmatched route renders
 * Error400 inside EmptyLayout. RedirectToLogin is a nested component that only navigates.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using maui = Microsoft.Maui;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Routing;
using ALLALIO.RCLComponent.Pages;
using ALLALIO.RCLComponent.Shared;

namespace ALLALIO.AppUI;

/// <summary>
/// The root component: routes to the component layer's pages, each inside its layout and behind its
/// authorization; a visitor who is not signed in is sent to the sign-in page.
/// </summary>
public class Main : ComponentBase {
	protected override void BuildRenderTree(RenderTreeBuilder __builder) {
		// Sequence numbers are fixed literals that are unique across the whole tree, so the
		// renderer's diff can match frames between renders.
		__builder.OpenComponent<CascadingAuthenticationState>(0);
		__builder.AddAttribute(1, nameof(CascadingAuthenticationState.ChildContent), (RenderFragment)(router => {
			router.OpenComponent<Router>(2);
			// Only routable components in the assembly that defines EmptyLayout can be reached.
			router.AddAttribute(3, nameof(Router.AppAssembly), typeof(EmptyLayout).Assembly);
			router.AddAttribute(4, nameof(Router.Found), (RenderFragment<RouteData>)(routeData => found => {
				found.OpenComponent<AuthorizeRouteView>(5);
				found.AddAttribute(6, nameof(AuthorizeRouteView.RouteData), routeData);
				found.AddAttribute(7, nameof(AuthorizeRouteView.DefaultLayout), typeof(MainLayout));
				found.AddAttribute(8, nameof(AuthorizeRouteView.NotAuthorized), (RenderFragment<AuthenticationState>)(state => denied => {
					// A signed-in user who fails the page's requirements gets a static message. A
					// null Identity or an anonymous user falls through to the redirect.
					if (state.User.Identity?.IsAuthenticated == true) {
						denied.AddMarkupContent(9, "<p>You are not authorized to see this page.</p>");
					} else {
						denied.OpenComponent<RedirectToLogin>(10);
						denied.CloseComponent();
					}
				}));
				found.CloseComponent();
			}));
			router.AddAttribute(11, nameof(Router.NotFound), (RenderFragment)(notFound => {
				notFound.OpenComponent<LayoutView>(12);
				notFound.AddAttribute(13, nameof(LayoutView.Layout), typeof(EmptyLayout));
				notFound.AddAttribute(14, nameof(LayoutView.ChildContent), (RenderFragment)(page => {
					page.OpenComponent<Error400>(15);
					page.CloseComponent();
				}));
				notFound.CloseComponent();
			}));
			router.CloseComponent();
		}));
		__builder.CloseComponent();
	}

	/// <summary>
	/// Sends the visitor to the sign-in page.
	/// </summary>
	class RedirectToLogin : ComponentBase {
		[Inject] NavigationManager Navigation { get; set; }

		/// <summary>
		/// This runs during initialization, so the component renders nothing. The relative "login2"
		/// resolves against the app's base URI.
		/// </summary>
		protected override void OnInitialized() => Navigation.NavigateTo("login2");
	}
}
