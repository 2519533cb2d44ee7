/*
 * Builds a pivot report of orders grouped by sales rep, product and size from a local Couchbase
 * Lite store. On initialization it opens the order collection, starts its replication, loads every
 * order joined with its product, customer, employee and market documents, and then runs GetReport.
 * GetReport attaches products to orders, keeps orders inside the chosen date range, projects them
 * into PivotOrdersByEmployee rows and rebuilds the member lists for the filter dropdown. The
 * dropdown handlers edit FilterSettings, which reach the pivot view only through Applyfilter, and
 * the export methods render the pivot through Syncfusion and pass the resulting streams to
 * SaveFile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Syncfusion.Blazor.PivotView;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Grids;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;

namespace ALLALIO.RCLComponent.Pages.Reports.Sales
{
	[Authorize]
	public partial class SalesOrdersByEmployee : PageBase
	{
		#region DropDowns
		private string[] selectedItems = null!;
		private string selectedField = null!;
		private string selectedType = null!;
		/// <summary>
		/// Index into FilterSettings and into the member lists: 0 for Employee, 1 for Product and 2
		/// for Size, the same order as dropDownData.
		/// </summary>
		private int selectedIndex = 0;

		private bool disabled = false;
		private List<string> dropDownData = new List<string> { "Employee", "Product", "Size" };
		private List<string> typeData = new List<string> { "Include", "Exclude" };
		private List<string> memberData = null!;
		private List<string> employeeData = null!;
		private List<string> productData = null!;
		private List<string> sizeData = null!;

		#endregion

		#region SfPivotView
		/// <summary>
		/// The entries must stay in the SalesRep, Product, Size order because selectedIndex
		/// addresses them by position. Each starts as Exclude with no items, so nothing is filtered
		/// out at first.
		/// </summary>
		public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
		{
			new PivotViewFilterSetting { Name = "SalesRep", Type = FilterType.Exclude, Items = new string[0] },
			new PivotViewFilterSetting { Name = "Product", Type = FilterType.Exclude, Items = new string[0] },
			new PivotViewFilterSetting { Name = "Size", Type = FilterType.Exclude, Items = new string[0] }
		};

		private string collectionName = "order";

	   
		SfPivotView<PivotOrdersByEmployee> PivotView { get; set; } = null!;
		public IList<Order> Orders { get; set; } = null!;
        public IList<PivotOrdersByEmployee> OrderVMs { get; set; } = null!;

        /// <summary>
        /// The default range covers the whole current calendar year, from 1 January to 31 December.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
		public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
		public List<PdfHeaderFooterContent>? HeaderContent = null!;
		public List<ToolbarItems>? PivotToolbar = null!;

        Couchbase.Lite.Collection OrderCollection { get; set; } = null!;
		#endregion

		protected override async Task OnInitializedAsync()
		{
			InitPredifinedDateRange();

            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

			await Task.Run(() => CouchbaseService.StartReplication(new List<Couchbase.Lite.Collection> { OrderCollection }));

            // Left outer joins keep an order even when its product, customer, employee or market
            // document is missing; those fields then come back empty.
            var q = OrderCollection.CreateQuery(@"select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData
from _.`order` as o
left outer join _.product p on o.product=p.id
left outer join _.customer c on o.customer=c.id
left outer join _.employee e on o.salesRep=e.id
left outer join _.market m on o.market=m.id").Execute().AllResults();

			// An empty result gives an empty list, so GetReport can loop over Orders without a
			// null check.
			Orders = q.Count > 0 ? (q?.ToCObjects<Order>()?.ToList() ?? []) : [];

			await GetReport();

			await base.OnInitializedAsync();
		}

		async Task GetReport()
		{
            // Inner joins drop any product that lacks a brand, size, category or unit. The left
            // join to inventory, grouped by product id, sums the inventory quantity for each
            // product.
            var model = OrderCollection.CreateQuery(@"select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom
from _.product a
inner join _.productBrand b
on a.brand=b.id
inner join productSize s
on a.size=s.id
inner join productCategory c
on a.category=c.id
inner join uom u
on a.unit=u.id
left join _.inventory i
on a.id=i.productCode
group by a.id").Execute().AllResults();

			var products = model.Count > 0 ? (model?.ToCObjects<Product>()?.ToList() ?? []) : [];

			foreach (var order in Orders)
			{
				// Links each order to its product by code. When no product matches, Product
				// becomes null and the projection below leaves its product fields empty.
				order.Product = products.FirstOrDefault(x => x.Code == order.ProductCode)!;
			}

            // Only the date part of each order is compared, with lifted comparisons against the
            // nullable range. If either bound is null, every comparison is false and no rows
            // remain. An order at 15:00 on 31 December becomes 31 December 00:00, which is not
            // later than the default EndValue, so it is included.
            OrderVMs = Orders.Where(x => x.OrderDate.Date >= StartValue && x.OrderDate.Date <= EndValue).Select(x => new PivotOrdersByEmployee
            {
                OrderDate = x.OrderDate.Date,
                SalesRep = x.Employee?.EmployeeName,
                Product = x.Product?.Name,
                Size = x.Product?.SizeName,
                Qty = x.QtySold,
                Total = x.TotalSold!.Value
            }).ToList();

            // Distinct keeps a single null entry when some rows have no employee, product or size.
            employeeData = OrderVMs.Select(x => x.SalesRep).Distinct().ToList();
            productData = OrderVMs.Select(x => x.Product).Distinct().ToList();
            sizeData = OrderVMs.Select(x => x.Size).Distinct().ToList();
            // memberData shares the list of the currently selected field rather than copying it.
            memberData = selectedIndex == 1 ? productData : (selectedIndex == 2 ? sizeData : employeeData);
        }

        public async Task ExportPDF(bool withChart)
		{
			try
			{
				var pdfExportProperties = new PdfExportProperties()
				{
					FileName = "Sales Report by Employee",
					Header = new PdfHeader
					{
						FromTop = 0,
						Height = 50,
						Contents = new List<PdfHeaderFooterContent>
						{
							new PdfHeaderFooterContent
							{
								// The title sits at Y 5 and the period line at Y 30, both inside
								// the 50-point header band.
								Type = ContentType.Text,
								Value = "Sales By Employee",
								Position = new PdfPosition { X = 0, Y = 5},
								Style = new PdfContentStyle
								{
									TextBrushColor = "#000000",
									FontSize = 13,
								}
							},
							new PdfHeaderFooterContent
							{
								Type = ContentType.Text,
								Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
								Position = new PdfPosition { X = 0, Y = 30 },
								Style = new PdfContentStyle
								{
									TextBrushColor = "#000000",
									FontSize = 10,
								}
							}
						}
					},
					IncludeTemplateColumn = true,
					PageOrientation = PageOrientation.Landscape
				};

				// The using block disposes the exported PDF stream once SaveFile has finished
				// writing it.
				using (var stream = await PivotView.ExportToPdfAsync(pdfExportProperties, withChart, true))
				{
					await SaveFile.Save($"Sales Report by Employee.pdf", stream);
				}
			}
			catch (Exception ex)
			{

			}
		}

		public async Task ExportChart()
		{
			try
			{
				// The chart comes back as a base64 string, which is decoded into the PNG bytes
				// that are saved.
				var base64image = await PivotView.ExportToChartAsync();

				using (var stream = new MemoryStream(Convert.FromBase64String(base64image)))
				{
					await SaveFile.Save($"Sales Analysis by Employee.png", stream);
				}
			}
			catch (Exception ex)
			{

			}
		}

		public async Task ExportExcel()
		{
			var exportProperties = new ExcelExportProperties();

			var header = new ExcelHeader();
			var footer = new ExcelFooter();

			// Two header rows, the title and then the period, each spanning 11 columns and
			// centred.
			header.HeaderRows = 2;
			header.Rows = new List<ExcelRow>()
			{

				new() {
					Index = 1 ,
					Cells = new List<ExcelCell>()
					{
						new() {
							Index = 1,
							RowSpan = 1,
							ColSpan = 11,
							Value = "Sales By Employee",
							Style = new ExcelStyle()
							{
								FontColor = "#000000",
								Bold = true,
								FontSize = 20,
								Italic = true,
								HAlign = ExcelHorizontalAlign.Center
							}
						}
					}
				},
				new() {
					Index = 2 ,
					Cells = new List<ExcelCell>()
					{
						new() {
							Index = 2,
							RowSpan = 1,
							ColSpan = 11,
							Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
							Style = new ExcelStyle()
							{
								FontColor = "#000000",
								Bold = true,
								FontSize = 14,
								Italic = true,
								HAlign = ExcelHorizontalAlign.Center
							}
						}
					}
				}
			};

			exportProperties.FileName = "Sales Report by Employee";
			exportProperties.Header = header;

			await PivotView.ExportToExcelAsync(exportProperties);
		}

		async void ExportCompleted(object args)
		{

		}

		#region DropDown
		void ChangeField(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
		{
			// Any value other than "Product" or "Size", null included, falls back to index 0
			// (Employee).
			selectedIndex = args.Value == "Product" ? 1 : (args.Value == "Size" ? 2 : 0);
			memberData = args.Value == "Product" ? productData : (args.Value == "Size" ? sizeData : employeeData);

			// Reloads the members already stored for this field so the multiselect shows its
			// earlier picks.
			selectedItems = FilterSettings[selectedIndex].Items;
			// Carries the current Include/Exclude choice over to the field that was just selected.
			FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;

		}

		void MembersChange(MultiSelectChangeEventArgs<string[]> args)
		{
			FilterSettings[selectedIndex].Items = args.Value;
			// disabled becomes true only when the employee and product filter items are both null.
			disabled = FilterSettings[0].Items != null || FilterSettings[1].Items != null ? false : true;
		}

		void ChangeOrder(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
		{
			// Reads the bound selectedType field instead of args, so the binding has to update
			// before this runs.
			FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
		}

		void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
		{
			// Only the range is stored here. The rows are not rebuilt until Applyfilter or Reload
			// calls GetReport.
			this.StartValue = args.StartDate;
			this.EndValue = args.EndDate;
		}
		async Task Applyfilter()
		{
			// Rebuilds the rows for the current date range before the filters are handed to the
			// pivot view.
			await GetReport();
			PivotView.DataSourceSettings.FilterSettings = FilterSettings;

			await HideDropDown("filterdropdown");
		}
		async Task ResetFilter()
		{
			// Only the pivot's filters are cleared. FilterSettings keeps its values, so the next
			// Applyfilter applies them again.
			PivotView.DataSourceSettings.FilterSettings = new List<PivotViewFilterSetting>();

			await HideDropDown("filterdropdown");
		}

		async Task Reload()
		{
			await GetReport();

			// Asks the component to render again so the pivot picks up the new OrderVMs.
			StateHasChanged();
		}
		#endregion

		/// <summary>
		/// Called from JavaScript with a base64 workbook, which is decoded and saved as an .xlsx
		/// file.
		/// </summary>
		[JSInvokable("ExcelExportStream")]
        public async Task ExcelExportStream(string base64str)
        {
            using (var stream = new MemoryStream(Convert.FromBase64String(base64str)))
            {
                await SaveFile.Save($"Sales Report By Employee.xlsx", stream);
            }
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                // Runs on the first render only, giving the script a reference to this component
                // so it can call ExcelExportStream.
                var objRef = DotNetObjectReference.Create(this);
                await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", objRef);
            }
        }

        /// <summary>
        /// One row per order within the date range, with text fields that stay null when the joined
        /// data is missing.
        /// </summary>
        public class PivotOrdersByEmployee
        {
            public DateTime OrderDate { get; set; }
			public string SalesRep { get; set; }
            public string Product { get; set; }
            public string Size { get; set; }
            public int Qty { get; set; }
            public double Total { get; set; }
        }
    }
}
