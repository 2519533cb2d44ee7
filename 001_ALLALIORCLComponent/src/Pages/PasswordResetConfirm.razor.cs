/*
 * Code-behind for the page at /verifyemail/{email}, shown in the empty layout; AllowAnonymous
 * overrides Authorize, so visitors need not sign in.
 */
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;  
using Microsoft.AspNetCore.Components;  
using Microsoft.AspNetCore.Components.Authorization;  
using Microsoft.Extensions.Configuration;  
using Microsoft.JSInterop;  

namespace ALLALIO.RCLComponent.Pages;  

[Authorize]
[AllowAnonymous]
[Layout(typeof(EmptyLayout))]
[Route("/verifyemail/{email}")]
public partial class PasswordResetConfirm
{
	/// <summary>
	/// Filled from the {email} route segment.
	/// </summary>
	[Parameter]
	public string Email {set; get;}
	[Inject]
	private IJSRuntime JsRuntime { set; get; }
	[Inject]
	private NavigationManager Navigation { set; get; }
}
