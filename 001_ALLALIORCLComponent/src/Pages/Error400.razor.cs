using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Interfaces;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Http;
using System.Text.Json;
namespace ALLALIO.RCLComponent.Pages
{
    [Authorize]
    public partial class Error400 : ComponentBase
    {

    }
}
