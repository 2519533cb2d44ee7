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
[Route("/privacypolicy")]
public partial class PrivacyPolicy
{}
