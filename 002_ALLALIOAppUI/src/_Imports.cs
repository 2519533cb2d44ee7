/*
 * Gathers shared namespace imports. The class holds no state, and Execute has an empty body.
 */
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using ALLALIO.RCLComponent;
using ALLALIO.RCLComponent.Pages;

namespace ALLALIO.AppUI;

public class _Imports {
    protected void Execute() {
    }
}
