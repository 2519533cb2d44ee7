/*
 * Declares CustomerLogin, an empty component class marked with Authorize so it requires an
 * authenticated user; it defines no fields, parameters, handlers or lifecycle overrides.
 */
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;

namespace ALLALIO.RCLComponent.Pages
{
    [Authorize]
    public class CustomerLogin : ComponentBase
    {

    }
}
