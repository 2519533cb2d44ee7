/*
 * Declares an empty component class marked with Authorize, so only authenticated users reach it;
 * it has no members, parameters or lifecycle overrides of its own.
 */
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Extensions;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.Authorization;
using ALLALIO.RCLComponent.Services;

namespace ALLALIO.RCLComponent.Pages
{
    [Authorize]
    public class AccountActivation : ComponentBase
    {
    }
}
