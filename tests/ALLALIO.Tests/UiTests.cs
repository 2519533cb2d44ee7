using System.Security.Claims;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Syncfusion.Blazor.Popups;

namespace ALLALIO.Tests;

/// <summary>
/// The shared UI with the program's own registrations (MauiProgram's): the main layout and its side menu, the cart
/// drawer, and PageBase's dialogs.
/// </summary>
[Collection("AccessTokenInfo")]
public class UiTests
{
    static BunitContext Context(StartApp start, string role, params string[] permissions)
    {
        var ctx = new BunitContext();
        // Loose mode returns defaults for JS calls that the test has not set up, instead of
        // failing.
        ctx.JSInterop.Mode = JSRuntimeMode.Loose;
        ctx.Services.AddFallbackServiceProvider(start.App.Services);
        // bUnit's test authorization is registered here, so it wins over the program's sign-in
        // state that the fallback would supply.
        var auth = ctx.AddAuthorization();
        auth.SetAuthorized("Ama Mensah");
        auth.SetRoles(role);
        // Each permission becomes a "Permission" claim, which decides the side menu links shown.
        auth.SetClaims(System.Array.ConvertAll(permissions, p => new Claim("Permission", p)));
        return ctx;
    }

    /// <summary>
    /// The marker text in Body shows that the layout renders the page inside #kt_wrapper.
    /// </summary>
    static IRenderedComponent<MainLayout> RenderLayout(BunitContext ctx) =>
        ctx.Render<MainLayout>(p => p.Add(l => l.Body, (RenderFragment)(b => b.AddContent(0, "page body"))));

    [Fact]
    public async Task MainLayout_shows_the_side_menu_links_the_users_claims_allow()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start, "Employee", "Permission.Customers.Read", "Permission.Orders.Read");

        var layout = RenderLayout(ctx);

        var links = layout.FindAll("#kt_aside a.nav-link");
        var hrefs = System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(links, a => a.GetAttribute("href")));
        Assert.Contains("customer/list", hrefs);
        Assert.Contains("orders/orderlist", hrefs);
        Assert.DoesNotContain("product/list", hrefs);
        Assert.DoesNotContain("employee/list", hrefs);
        Assert.DoesNotContain("settings/index", hrefs);
        Assert.Contains("page body", layout.Find("#kt_wrapper").TextContent);
    }

    [Fact]
    public async Task The_cart_keeps_an_added_product_and_the_drawer_shows_it()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start, "Customer", "Permission.Orders.Read");
        var cart = ctx.Services.GetRequiredService<ICartService>();
        // The product goes into the cart before rendering so the drawer has it when it loads.
        // TotalAmount is 2 × 12 = 24.
        await cart.AddToCart(new CartProduct { Product = new ProductVM { Code = "P01", Name = "Sugar 1kg", Unit = "bag", Price = 12 }, Qty = 2, TotalAmount = 24 });

        var layout = RenderLayout(ctx);

        layout.WaitForAssertion(() => Assert.Contains("Sugar 1kg", layout.Find("#kt_shopping_cart").TextContent));
        Assert.Contains("2 bag", layout.Find("#kt_shopping_cart").TextContent);

        layout.Find("#kt_shopping_cart a[title=delete]").Click();
        layout.WaitForAssertion(() => Assert.Contains("You have no items in your cart", layout.Find("#kt_shopping_cart").TextContent));
        // Deleting from the drawer empties the cart service itself, not only the markup.
        Assert.Empty(await cart.GetAllCart());
    }

    public class ConfirmProbe : PageBase
    {
        /// <summary>
        /// This exposes PageBase's protected dialog so the test can call it.
        /// </summary>
        public Task<bool> Delete(string name) => ConfirmDeleteDialog(name);
    }

    [Fact]
    public async Task A_confirm_dialog_from_PageBase_returns_the_users_answer()
    {
        await using var start = new StartApp();
        await using var ctx = Context(start, "Employee");
        // The dialog provider must be rendered for PageBase's dialogs to appear in any markup.
        var provider = ctx.Render<SfDialogProvider>();
        var page = ctx.Render<ConfirmProbe>();

        var first = page.Instance.Delete("Sugar 1kg");
        provider.WaitForAssertion(() => Assert.Contains("Are you sure you want to delete Sugar 1kg?", provider.Markup));
        // The task stays pending until the user answers.
        Assert.False(first.IsCompleted);
        provider.Find(".sf-cancel").Click();
        Assert.False(await first);

        var second = page.Instance.Delete("Sugar 1kg");
        // The click is retried until the second dialog's OK button exists.
        provider.WaitForAssertion(() => provider.Find(".sf-ok").Click());
        Assert.True(await second);
    }
}
