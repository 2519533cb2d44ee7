using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Pages.Administration;
using ALLALIO.RCLComponent.Pages.Orders;
using Couchbase.Lite;
using Microsoft.Extensions.DependencyInjection;

namespace ALLALIO.Tests;

/// <summary>
/// Pages through the drop-down and input stand-ins, with the program's own registrations (MauiProgram's).
/// </summary>
public class SfInputsTests : LocalAppTest
{
    [Fact]
    public async Task Catlog_brand_filter_shows_the_chosen_brands_products_and_clearing_it_shows_all()
    {
        await Save("productBrand", "B1", new ProductBrand { Id = "B1", BrandName = "Coco Farms" }.ToJson());
        await Save("productBrand", "B2", new ProductBrand { Id = "B2", BrandName = "Sun Foods" }.ToJson());
        await Save("productCategory", "K1", new ProductCategory { Id = "K1", Name = "Food" }.ToJson());
        await Save("productSize", "S1", new ProductSize { Id = "S1", Size = "1kg" }.ToJson());
        await Save("uom", "U1", new Uom { Id = "U1", Unit = "Bag" }.ToJson());
        foreach (var (code, name, brand) in new[] { ("P1", "Cocoa powder", "B1"), ("P2", "Sunflower oil", "B2"), ("P3", "Coconut flakes", "B1") })
            await Save("product", code, new Product { Code = code, Name = name, BrandId = brand, CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 5, Status = "Active" }.ToJson());

        // The products are expected in code order (P1, P2, P3), not sorted by name.
        var page = _ctx.Render<Catlog>();
        string[] Shown() => page.FindAll(".product-content h3").Select(h => h.TextContent.Trim()).ToArray();
        page.WaitForAssertion(() => Assert.Equal(new[] { "Cocoa powder", "Sunflower oil", "Coconut flakes" }, Shown()));

        // Live-query renders may hold the dispatcher, so each step waits for the page to show its result.
        page.Find(".sf-dd-value").Click();
        // The pick sits inside the retry, so it happens once the open list holds exactly one "Coco
        // Farms" item.
        page.WaitForAssertion(() => page.FindAll("li.sf-item").Single(li => li.TextContent.Trim() == "Coco Farms").MouseDown());

        // Brand B1 holds P1 and P3 only.
        page.WaitForAssertion(() => Assert.Equal(new[] { "Cocoa powder", "Coconut flakes" }, Shown()));
        Assert.Contains("Coco Farms", page.Find(".sf-dd-value").TextContent);

        // Clearing the drop-down removes the brand filter.
        page.Find(".sf-clear").Click();
        page.WaitForAssertion(() => Assert.Equal(3, Shown().Length));
    }

    [Fact]
    public void GeneralSetup_switches_to_the_markets_tab_where_a_country_narrows_the_states_offered()
    {
        var page = _ctx.Render<GeneralSetup>();

        var headers = page.FindAll(".sf-tab-headers .nav-link");
        // Eleven tabs, with "Product Brands" active by default.
        Assert.Equal(11, headers.Count);
        Assert.Equal("Product Brands", page.Find(".sf-tab-headers .nav-link.active").TextContent);
        // Live-query renders may hold the dispatcher, so each step waits for the page to show its result.
        page.FindAll(".sf-tab-headers .nav-link").Single(a => a.TextContent == "Markets").Click();
        page.WaitForAssertion(() => Assert.Equal("Markets", page.Find(".sf-tab-headers .nav-link.active").TextContent));

        // The add-market form: its country list narrows the state list to that country's states.
        page.WaitForElement("#kt_modal_add_location .sf-dd-value").Click();
        // The first drop-down in the form is the country list. The second, opened below, is the
        // state list, and only offers states once a country is chosen.
        page.WaitForAssertion(() => page.FindAll("#kt_modal_add_location li.sf-item").Single(li => li.TextContent.Trim() == "Ghana").MouseDown());
        page.WaitForAssertion(() => Assert.Contains("Ghana", page.FindAll("#kt_modal_add_location .sf-dd-value")[0].TextContent));
        page.FindAll("#kt_modal_add_location .sf-dd-value")[1].Click();
        page.WaitForAssertion(() =>
        {
            var states = page.FindAll("#kt_modal_add_location li.sf-item").Select(li => li.TextContent.Trim()).ToList();
            Assert.Contains("Ashanti", states);
            Assert.Contains("Ahafo", states);
            // Lagos, though offered in the full list, must be gone after choosing Ghana.
            Assert.DoesNotContain("Lagos", states);
        });
    }
}
