/*
 * Renders an administration settings page for Admin-role users: three nested card divs wrap a
 * Syncfusion tab control with headers on the left, dynamic content loading and a popup for headers
 * that overflow. BuildRenderTree passes the tab control's child content to BuildTabContent.
 * BuildTabContent turns off the previous and next tab animations and hands the item list to
 * BuildTabItems. BuildTabItems calls AddTab eleven times, pairing each header text with a list
 * component. The builders are static and keep no state, so the rendered tree is fixed.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Navigations;
using ALLALIO.RCLComponent.Pages.Administration.GeneralSetupPages;

namespace ALLALIO.RCLComponent.Pages.Administration
{
    /// <summary>
    /// Displays the General Setup (Settings) page in the Administration area.
    /// </summary>
    [Authorize]
    [Authorize(Roles = "Admin")]
    [Layout(typeof(Shared.SettingsLayout))]
    [Route("/settings/general")]
    public class GeneralSetup : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mb-5 mb-xl-10");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card card-flush");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body d-flex flex-column flex-md-row rounded p-10 e-bigger");
            builder.OpenComponent<SfTab>(6);
            builder.AddComponentParameter(7, "LoadOn", ContentLoad.Dynamic);
            builder.AddComponentParameter(8, "HeaderPlacement", HeaderPosition.Left);
            builder.AddComponentParameter(9, "OverflowMode", OverflowMode.Popup);
            builder.AddComponentParameter(10, "CssClass", "e-fill");
            // The static method group becomes the tab control's inner markup, and its sequence
            // numbers restart at zero because it renders into its own fragment.
            builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildTabContent);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        private static void BuildTabContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TabAnimationSettings>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(animationBuilder =>
            {
                animationBuilder.OpenComponent<TabAnimationPrevious>(0);
                animationBuilder.AddComponentParameter(1, "Effect", AnimationEffect.None);
                animationBuilder.CloseComponent();
                animationBuilder.OpenComponent<TabAnimationNext>(2);
                animationBuilder.AddComponentParameter(3, "Effect", AnimationEffect.None);
                animationBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.OpenComponent<TabItems>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)BuildTabItems);
            builder.CloseComponent();
        }

        /// <summary>
        /// Tabs appear in call order, while the sequence argument only places each region, so it
        /// should stay unique and increasing; inserting a tab means renumbering those after it.
        /// </summary>
        private static void BuildTabItems(RenderTreeBuilder builder)
        {
            AddTab<ProductBrandList>(builder, 0, "Product Brands");
            AddTab<ProductCategoryList>(builder, 1, "Product Categories");
            AddTab<ProductUnitList>(builder, 2, "Product Units");
            AddTab<ProductSizeList>(builder, 3, "Product Sizes");
            AddTab<PriceList>(builder, 4, "Product Prices");
            AddTab<AdjustmentReasonList>(builder, 5, "Adjustment Reasons");
            AddTab<MarketList>(builder, 6, "Markets");
            AddTab<PositionList>(builder, 7, "Positions");
            AddTab<UserList>(builder, 8, "Users");
            AddTab<BrandAmbassadorList>(builder, 9, "Brand Ambassadors");
            AddTab<GeoTrackingList>(builder, 10, "Geotracking");
        }

        private static void AddTab<TContent>(RenderTreeBuilder builder, int sequence, string header)
            where TContent : IComponent
        {
            // The region starts a new sequence scope, so every tab can reuse 0, 1 and 2 internally
            // without the eleven tabs emitting clashing sequence numbers to the diff.
            builder.OpenRegion(sequence);
            builder.OpenComponent<TabItem>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenComponent<TabHeader>(0);
                headerBuilder.AddComponentParameter(1, "Text", header);
                headerBuilder.CloseComponent();
            }));
            // TContent is created with no parameters, inside a template fragment that the tab
            // control renders as the tab's body, separate from the header fragment.
            builder.AddAttribute(2, "ContentTemplate", (RenderFragment)(contentBuilder =>
            {
                contentBuilder.OpenComponent<TContent>(0);
                contentBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseRegion();
        }
    }
}
