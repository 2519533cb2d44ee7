/*
 * Carries the same Admin-role authorization and settings-layout attributes as the general setup
 * page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace ALLALIO.RCLComponent.Pages.Administration
{
    [Authorize]
    [Authorize(Roles = "Admin")]
    [Layout(typeof(Shared.SettingsLayout))]
    public class _Imports
    {
        protected void Execute() { }
    }
}
