// Stand-in for Syncfusion.Blazor's root namespace: the service registration the code calls.
using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorExtensions
    {
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services) => services;
    }
}
