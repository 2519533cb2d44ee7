/*
 * Loads inventory records from a local Couchbase Lite collection after starting its replication,
 * joins each with its product, brand, size, category, unit and employee documents, and shows them
 * in a Syncfusion pivot view as flat PivotStock rows. OnInitializedAsync fills Products first, and
 * GetReport then builds PivotStocks and the member lists the filter controls use. The filter
 * handlers share selectedIndex and FilterSettings: ChangeField picks which of the two settings is
 * edited, MembersChange and ChangeOrder write into it, and Applyfilter hands the whole list to the
 * pivot. Exports save PDF, PNG or Excel files, and ExcelExportStream lets JavaScript pass Excel
 * bytes back once OnAfterRenderAsync has registered this object.
 */
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using ChartSeriesType = Syncfusion.Blazor.PivotView.ChartSeriesType;

namespace ALLALIO.RCLComponent.Pages.Reports.Stock 
{
    [Authorize]
    [Route("/report/stock/stockreportcurrent")]
    public partial class StockReportCurrent : PageBase
    {
        /// <summary>
        /// Pivot component reference; every export and both filter actions call through it.
        /// </summary>
        private SfPivotView<PivotStock> PivotView { get; set; }

        private IList<Inventory>? Products { get; set; }

        public IList<PivotStock>? PivotStocks { get; set; }

        private Collection? ProductCollection { get; set; }

        public ChartSeriesType ChartType;
        /// <summary>
        /// Members currently shown as selected in the multiselect; ChangeField reloads it from the
        /// setting of the newly chosen field.
        /// </summary>
        string[] selectedItems = new string[] { };
        string selectedField = "ProductName";
        string selectedType = "Exclude";
        /// <summary>
        /// 0 means ProductName and 1 means Size; it indexes FilterSettings, so it must follow that
        /// list's order.
        /// </summary>
        int selectedIndex;
        /// <summary>
        /// Recomputed by MembersChange; true only while both filter settings have null Items.
        /// </summary>
        bool disabled = true;
        List<string> dropDownData = new List<string> { "ProductName", "Size" };
        List<string> typeData = new List<string> { "Include", "Exclude" };
        List<string> memberData = new List<string>();
        List<string> sizeData = new List<string>();
        /// <summary>
        /// Order matters: index 0 is ProductName and index 1 is Size, matching selectedIndex. Both
        /// start as Exclude with no items, so applying them unchanged hides nothing.
        /// </summary>
        public List<PivotViewFilterSetting>? FilterSettings = new List<PivotViewFilterSetting> {
                          new PivotViewFilterSetting { Name = "ProductName", Type = FilterType.Exclude, Items = new string[] {}},
                          new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = new string[] {} }
      };

        private string collectionName = "product";

        protected override async Task OnInitializedAsync()
        {
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            ProductCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

            // Replication is started for the product collection before the query below, which
            // reads whatever documents are held locally at that point.
            await Task.Run(() => CouchbaseService.StartReplication([ProductCollection]));

            // Product is left-joined, but brand, size, category and uom are inner-joined on
            // product fields, so an inventory record whose product or any of those documents is
            // missing is dropped. Employee is an outer join, so a missing updater keeps the row.
            var inventoryQuery = ProductCollection.CreateQuery("select i.id,i.productCode,i.batchNo,i.qty,i.qtyOnShelf,i.updatedBy,i.updatedDate, p as product,b as productBrand,c as productCategory,s as productSize,u as productUom, e as employee from _.inventory i left join _.product p on i.productCode=p.id inner join _.productBrand b on p.brand=b.id inner join _.productSize s on p.size=s.id inner join _.productCategory c on p.category=c.id inner join _.uom u on p.unit=u.id left outer join _.employee e on i.updatedBy=e.id").Execute().AllResults();
            // An empty result yields an empty list, so GetReport never sees a null Products after
            // this step.
            Products = inventoryQuery?.Count() > 0 ? inventoryQuery?.ToCObjects<ALLALIO.RCLComponent.Data.Models.Inventory>().ToList() : new List<Inventory>();

            await GetReport();
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Runs synchronously despite its signature. Reload calls it again on the already loaded
        /// Products, without querying the database.
        /// </summary>
        private async Task GetReport()
        {
            // Flattens each inventory record into one pivot row. A null Qty or Price becomes 0.
            PivotStocks = Products.Select(s =>
            {
                return new PivotStock()
                {
                    ProductName = s.ProductName,
                    BatchNo = s.BatchNo,
                    Size = s.Size,
                    Unit = s.ProductUom.Unit,
                    Qty = s.Qty.GetValueOrDefault(),
                    Price = s.Price.GetValueOrDefault()
                };
            }).ToList();

            // These distinct lists feed the Members multiselect. memberData follows the selected
            // field and starts as product names because selectedField defaults to "ProductName".
            sizeData = PivotStocks.Select(x => x.Size).Distinct().ToList();
            // With Size selected (index 1) the members are the distinct sizes; otherwise distinct
            // product names are recomputed.
            memberData = selectedIndex == 1 ? sizeData : PivotStocks.Select(x => x.ProductName).Distinct().ToList();
        }

        /// <summary>
        /// Builds a two-line header with the title and today's date, has the pivot render the PDF
        /// with or without its chart as withChart says, and saves the returned stream.
        /// </summary>
        public async Task ExportPDF(bool withChart)
        {
            PdfExportProperties exportProperties = new PdfExportProperties();
            List<PdfHeaderFooterContent> HeaderContent = new List<PdfHeaderFooterContent>()
            {
                new PdfHeaderFooterContent()
                {
                    Type = ContentType.Text,
                    Value="Stock Report",
                    Position = new PdfPosition() { X = 0, Y = 5 },
                    Style = new PdfContentStyle(){ TextBrushColor = "#000000", FontSize = 13d }
                },
                new PdfHeaderFooterContent()
                {
                    Type = ContentType.Text,
                    Value = $"Period:{DateTime.Now:dd/MM/yyy}",
                    Position = new PdfPosition() { X = 0, Y = 30 },
                    Style = new PdfContentStyle(){ TextBrushColor = "#000000", FontSize = 10d }
                }
            };

            // Height 50 leaves room for both texts, placed at Y 5 and Y 30.
            PdfHeader Header = new PdfHeader() { FromTop = 0, Height = 50, Contents = HeaderContent };

            exportProperties.FileName = "Stock Report V2.pdf";
            exportProperties.Header = Header;
            exportProperties.IncludeTemplateColumn = true;
            // The stream is disposed only after SaveFile.Save has finished with it.
            using (MemoryStream memoryStream = await PivotView.ExportToPdfAsync(exportProperties, withChart, true))
            {
                await SaveFile.Save("Stock Report V2.pdf", memoryStream);
            }
        }

        public async Task ExportChart()
        {
            try
            {
                // The pivot returns the chart image as a base64 PNG string, which is decoded to
                // bytes before saving.
                string base64 = await this.PivotView.ExportToChartAsync(Syncfusion.Blazor.Charts.ExportType.PNG, "Stock Report V2 Chart");
                using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64)))
                {
                    await SaveFile.Save("Stock Report V2.png", memoryStream);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Adds a title row and a date row above the pivot data, each spanning 11 columns. No
        /// stream is saved here; the export call itself produces the file.
        /// </summary>
        public async Task ExportExcel()
        {
            ExcelExportProperties exportProperties = new ExcelExportProperties();
            ExcelHeader excelHeader = new ExcelHeader();
            ExcelFooter excelFooter = new ExcelFooter();

            // Must match the two rows defined below.
            excelHeader.HeaderRows = 2;
            List<ExcelRow> rows = new List<ExcelRow>
            {
                new ExcelRow()
                {
                    Index = 1,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell()
                        {
                            Index = 1,
                            RowSpan = 1,
                            ColSpan = 11,
                            Value = "Stock Report",
                            Style = new ExcelStyle()
                            {
                                FontColor = "#000000",
                                Bold = true,
                                FontSize = 20,
                                Italic = true,
                                HAlign = ExcelHorizontalAlign.Left,
                            },
                        }
                    },
                },
                new ExcelRow()
                {
                    Index = 2,
                    Cells = new List<ExcelCell>()
                    {
                        new ExcelCell()
                        {
                            Index = 2,
                            RowSpan = 1,
                            ColSpan = 11,
                            Value = $"Period : {DateTimeOffset.Now:dd MMM yyyy}",
                            Style = new ExcelStyle()
                            {
                                FontColor = "#000000",
                                Bold = true,
                                FontSize = 14,
                                Italic = true,
                                HAlign = ExcelHorizontalAlign.Left,
                            },
                        }
                    },
                },
            };
            excelHeader.Rows = rows;
            exportProperties.FileName = "Stock Report V2.xlsx";
            exportProperties.Header = excelHeader;
            await this.PivotView.ExportToExcelAsync(false, exportProperties);
        }

        private void ChangeField(ChangeEventArgs<string, string> args)
        {
            // Parsed as (args.Value == "Size") != false, so "Size" gives 1 and "ProductName" gives
            // 0.
            selectedIndex = args.Value == "Size" != false ? 1 : 0;
            var value = args.Value;
            // Falls back to an empty list when PivotStocks has not been built yet.
            memberData = value == "Size" ? sizeData : PivotStocks?.Select(x => x.ProductName).Distinct().ToList() ?? new List<string>();
            // Restores the members saved for the chosen field, so switching fields does not lose
            // earlier selections.
            selectedItems = this.FilterSettings[this.selectedIndex].Items;
            // The current Include or Exclude choice is copied onto the newly selected field's
            // setting as well.
            this.FilterSettings[this.selectedIndex].Type = this.selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }

        private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
        {
            // Only the setting of the currently selected field is changed; the other keeps its
            // items.
            this.FilterSettings[this.selectedIndex].Items = args.Value;
            this.disabled = this.FilterSettings[0].Items == null && this.FilterSettings[1].Items == null;
        }

        private void ChangeOrder(ChangeEventArgs<string, string> args)
        {
            // Reads selectedType instead of args, so it applies whatever type value the field
            // holds at this point.
            this.FilterSettings[this.selectedIndex].Type = this.selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
        }

        private async Task Applyfilter()
        {
            // Edits made by the handlers reach the pivot only at this assignment.
            this.PivotView.DataSourceSettings.FilterSettings = FilterSettings;
            await HideDropDown("filterdropdown");
        }

        private async Task ResetFilter()
        {
            // Only the pivot's filters are cleared; the FilterSettings field keeps its items, so
            // the next Apply brings them back.
            this.PivotView.DataSourceSettings.FilterSettings = new List<PivotViewFilterSetting>();
            await HideDropDown("filterdropdown");
        }

        private async Task Reload()
        {
            await GetReport();
            // Needed because the rebuilt lists are not tied to a UI event that would re-render on
            // its own.
            StateHasChanged();
        }

        /// <summary>
        /// Called from JavaScript under this name; it decodes the base64 Excel bytes and saves them
        /// as a file.
        /// </summary>
        [JSInvokable("ExcelExportStream")]
        public async Task ExcelExportStream(string base64str)
        {
            using (MemoryStream memoryStream = new MemoryStream(Convert.FromBase64String(base64str)))
            {
                await SaveFile.Save("Stock Report V2.xlsx", memoryStream);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Created on first render only, so the reference is registered with JavaScript a
                // single time.
                var dotNetObjRef = DotNetObjectReference.Create(this);
                await this.jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", dotNetObjRef);
            }
        }

        /// <summary>
        /// One flattened pivot row per inventory record.
        /// </summary>
        public class PivotStock
        {
            public string ProductName { get; set; }
            public string BatchNo { get; set; }
            public string Size { get; set; }
            public string Unit { get; set; }
            public int Qty { get; set; }
            public double Price { get; set; }
            /// <summary>
            /// Computed on each read, e.g. Price 2.5 and Qty 4 give 10.
            /// </summary>
            public double Total
            {
                get
                { return Price * Qty; }
            }
        }

        /// <summary>
        /// Pairs a display label with a chart series type for the ChartTypes list.
        /// </summary>
        public class DropDownData
        {
            public string Name { get; set; }
            public ChartSeriesType Value { get; set; }
        }

        /// <summary>
        /// ExportPDF declares a local list with the same name, so this field is not what that
        /// method passes to the PDF header.
        /// </summary>
        public List<PdfHeaderFooterContent> HeaderContent = new List<PdfHeaderFooterContent>()
        {
            new PdfHeaderFooterContent()
            {
                Type = ContentType.Text,
                Value="Stock Report V2",
                Position = new PdfPosition() { X = 0, Y = 5 },
                Style = new PdfContentStyle(){ TextBrushColor = "#000000", FontSize = 13d }
            }
        };

        private List<DropDownData> ChartTypes = new List<DropDownData>()
        {
            new DropDownData{ Name= "Column", Value = ChartSeriesType.Column },
            new DropDownData{ Name= "Bar", Value = ChartSeriesType.Bar },
            new DropDownData{ Name= "Pie", Value = ChartSeriesType.Pie },
            new DropDownData{ Name= "Doughnut", Value = ChartSeriesType.Doughnut },
            new DropDownData{ Name= "Funnel", Value = ChartSeriesType.Funnel },
            new DropDownData{ Name= "Pyramid", Value = ChartSeriesType.Pyramid }
        };

        /// <summary>
        /// Toolbar buttons for the pivot: grid/chart switching, subtotal and grand total toggles,
        /// and export.
        /// </summary>
        public List<ToolbarItems> PivotToolbar = new List<ToolbarItems>()
        {
            ToolbarItems.Grid, ToolbarItems.Chart,
            ToolbarItems.SubTotal, ToolbarItems.GrandTotal,
            ToolbarItems.Export, ToolbarItems.ExportPdf
        };
    }
}
