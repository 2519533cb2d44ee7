// Stand-in for Syncfusion.Blazor's root namespace: the service registration the code calls and the few
// root types shared by the components (search operator, animation effect).
using Microsoft.Extensions.DependencyInjection;

namespace Syncfusion.Blazor
{
    public static class SyncfusionBlazorExtensions
    {
        /// <summary>The components need no services of their own (the code registers SfDialogService itself).</summary>
        public static IServiceCollection AddSyncfusionBlazor(this IServiceCollection services) => services;
    }

    /// <summary>Comparison used by searches and filters; (Operator)5 is NotEqual.</summary>
    public enum Operator { None, Contains, StartsWith, EndsWith, Equal, NotEqual }

    /// <summary>Animation played when a tab's content changes; the stand-in switches without animation.</summary>
    public enum AnimationEffect { None }
}
