/*
 * Builds a pivot report of customer payments within a date range, loaded from local Couchbase Lite
 * collections. OnInitializedAsync opens the payment and customer collections, starts replication
 * and loads both lists, then GetReport filters payments by date and pairs each one with its
 * customer to form flat rows for the pivot view. The filter handlers edit the two-entry
 * FilterSettings list by index, and the pivot only receives it in Applyfilter. The export methods
 * write PDF, PNG and Excel output, and ExcelExportStream can be called from script through the
 * object reference registered on first render.
 */
using System.IO;
using System.Threading;
using Couchbase.Lite;
using Couchbase.Lite.Mapping;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;
using Syncfusion.PdfExport;

namespace ALLALIO.RCLComponent.Pages.Reports.PaymentReport;

[Authorize]
[Route("/report/payment/paymentbycustomer")]
public partial class PaymentByCustomer : PageBase
{
    #region Variables

    /// <summary>
    /// Members chosen for the field being edited, reloaded from FilterSettings each time the field
    /// changes.
    /// </summary>
    private string[] selectedItems;
    private string selectedField;
    private string selectedType;
    /// <summary>
    /// Index into FilterSettings: 0 for Customer, 1 for PaymentMode, set by ChangeField.
    /// </summary>
    private int selectedIndex;
    private bool disabled;

    #endregion

    #region Collections

    /// <summary>
    /// Field names offered for filtering, in the same order as the FilterSettings entries.
    /// </summary>
    private List<string> dropDownData = new List<string> { "Customer", "PaymentMode" };
    private List<string> typeData = new List<string> { "Include", "Exclude" };
    /// <summary>
    /// Points at customerData or paymentModeData, whichever field is currently selected.
    /// </summary>
    private List<string> memberData;
    private List<string> customerData;
    private List<string> paymentModeData;

    #endregion
    #region Public Properties

    /// <summary>
    /// Entry 0 must stay Customer and entry 1 PaymentMode, because the handlers address them by
    /// index. Both start as Exclude with an empty list, so nothing is filtered out.
    /// </summary>
    public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
    {
        new PivotViewFilterSetting { Name = "Customer", Type = FilterType.Exclude, Items = new string[0] },
        new PivotViewFilterSetting { Name = "PaymentMode", Type = FilterType.Exclude, Items = new string[0] }
    };

    string collectionName = "payment";
    public List<PdfHeaderFooterContent> HeaderContent;
    public List<ToolbarItems> PivotToolbar;
    private SfPivotView<PivotPaymentByCustomer> PivotView { get; set; }

    #endregion
    #region Public Properties
    public IList<Payment> Payments { get; set; }

    public IList<Customer> Customers { get; set; }
    public IList<PivotPaymentByCustomer> PaymentVMs { get; set; }

    /// <summary>
    /// Defaults to the current calendar year. Both ends fall at midnight, so a payment dated Dec 31
    /// still passes GetReport's comparison.
    /// </summary>
    public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);

    public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);
    #endregion
    #region Collections
    private Collection PaymentCollection { get; set; }

    private Collection CustomerCollection { get; set; }

    #endregion
    #region BlazAway Methods
    protected override async Task OnInitializedAsync()
    {
        // The presets; the default range that GetReport below filters on is set where StartValue and
        // EndValue are declared.
        InitPredifinedDateRange();

        // Blocking service calls run on the thread pool so initialisation does not hold the render
        // thread.
        Database = await Task.Run(CouchbaseService.GetDatabase);

        PaymentCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));

        CustomerCollection = await Task.Run(() => CouchbaseService.GetCollection("customer"));

        // Replication starts before the queries below, so they read whatever is already stored
        // locally.
        await Task.Run(() => CouchbaseService.StartReplication([PaymentCollection, CustomerCollection]));

        // A select * query nests each document under the collection name, which is why "payment"
        // is given as the key when mapping.
        var payments = PaymentCollection.CreateQuery("select * from _.payment").Execute().AllResults();
        Payments = payments.Count > 0 ? payments?.ToCObjects<Payment>("payment").ToList() : [];

        // Each customer is joined to its sales rep's employee document, which is returned as the
        // nested "employee" value.
        var customers = PaymentCollection.CreateQuery("select a.id,a.customerName,a.email,a.phone,a.description,a.addressLine1,a.addressLine2,a.city,a.region,a.country,a.salesRep,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate," +
            "a.status,a.creditLimit,a.releaseCreditLimit,e as employee from _.customer a left outer join _.employee e on a.salesRep=e.id").Execute().AllResults();

        // The columns are listed explicitly, so rows map at the top level with no key.
        Customers = customers.Count > 0 ? customers?.ToCObjects<Customer>().ToList() : [];

        await GetReport();

        await base.OnInitializedAsync();
    }


    /// <summary>
    /// Rebuilds PaymentVMs and the member lists from the lists already loaded, without querying the
    /// database again.
    /// </summary>
    private async Task GetReport()
    {
        // Every payment needs PaymentDate and AmountPaid set, because .Value is read on both. If
        // either end of the range is null, the lifted comparison is false and no rows result.
        // GroupJoin keeps payments with no matching CustomerNo and gives them a null Customer. If
        // several customers match, the first one wins. For example, a payment at 2024-03-05 14:00
        // becomes 2024-03-05 00:00 and is kept for a 2024 range.
        PaymentVMs = Payments.Where(x => x.PaymentDate.Value.Date >= StartValue && x.PaymentDate.Value.Date <= EndValue)
                               .GroupJoin(Customers,
                               p => p.CustomerNo,
                               c => c.CustomerNo,
                               (p, c) => new PivotPaymentByCustomer
                               {
                                   PaymentDate = p.PaymentDate.Value.Date,
                                   PaymentMode = p.PaymentMode,
                                   Customer = c.FirstOrDefault()?.CustomerName,
                                   Amount = p.AmountPaid.Value
                               }).ToList();


        // Unmatched payments add a single null entry to the customer names.
        customerData = PaymentVMs.Select(x => x.Customer).Distinct().ToList();
        paymentModeData = PaymentVMs.Select(x => x.PaymentMode).Distinct().ToList();
        // Starts on the customer list, matching the default selectedIndex of 0.
        memberData = customerData;
    }

    public async Task ExportPDF(bool withChart)
    {
        try
        {

            PdfExportProperties exportProperties = new()
            {
                FileName = "Customer Payment",
                Header = new PdfHeader
                {
                    FromTop = 0,
                    Height = 50,
                    Contents = new List<PdfHeaderFooterContent>(2)
                        {
                            new PdfHeaderFooterContent()
                            {
                                // Two text lines fit the 50-unit header: the title at Y 5 and the
                                // period at Y 30.
                                Type = ContentType.Text,
                                Value = "Payment By Customer",
                                Position = new PdfPosition{ X = 0, Y = 5 },
                                Style = new PdfContentStyle{ TextBrushColor = "#000000", FontSize = 13 }
                            },
                           new PdfHeaderFooterContent()
                            {
                                Type = ContentType.Text,
                                Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                                Position = new PdfPosition{ X = 0, Y = 30 },
                                Style = new PdfContentStyle{ TextBrushColor = "#000000", FontSize = 10 }
                            }
                        }
                },
                IncludeTemplateColumn = true,
                PageOrientation = Syncfusion.Blazor.Grids.PageOrientation.Landscape
            };
            using MemoryStream memoryStream = await PivotView.ExportToPdfAsync(exportProperties, withChart, true);
            // The using declaration disposes the stream only after Save has finished.
            await SaveFile.Save("Customer Payment.pdf", memoryStream, CancellationToken.None);
        }
        catch (Exception e)
        {

        }
    }
    public async Task ExportChart()
    {
        try
        {

            // The chart comes back as base64 PNG text and is decoded to bytes for saving.
            string base64Value = await PivotView.ExportToChartAsync(ExportType.PNG, "Customer Payment Chart", null, true);
            using MemoryStream memoryStream = new(Convert.FromBase64String(base64Value));
            await SaveFile.Save("Customer Payment Chart.png", memoryStream, CancellationToken.None);
        }
        catch (Exception e)
        {

        }
    }
    public async Task ExportExcel()
    {
        // Two header rows, each a single centred cell spanning 11 columns: the title, then the
        // period.
        ExcelExportProperties exportProperties = new()
        {
            FileName = "Customer Payment",
            Header = new ExcelHeader
            {
                HeaderRows = 2,
                Rows = new List<Syncfusion.Blazor.Grids.ExcelRow>()
            {
                new Syncfusion.Blazor.Grids.ExcelRow()
                {
                    Index = 1,
                    Cells = new List<Syncfusion.Blazor.Grids.ExcelCell>()
                    {
                        new Syncfusion.Blazor.Grids.ExcelCell()
                        {
                            Index = 1, RowSpan = 1, ColSpan = 11,  Value ="Customer Payment",  Style = new Syncfusion.Blazor.Grids.ExcelStyle()
                            { FontColor = "#000000", Bold = true, FontSize = 20, Italic = true, HAlign = Syncfusion.Blazor.Grids.ExcelHorizontalAlign.Center }

                        }
                    }
                },
                 new Syncfusion.Blazor.Grids.ExcelRow()
                {
                    Index = 2,
                    Cells = new List<Syncfusion.Blazor.Grids.ExcelCell>()
                    {
                        new Syncfusion.Blazor.Grids.ExcelCell()
                        {
                            Index = 2, RowSpan = 1, ColSpan = 11,  Value =$"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",  Style = new Syncfusion.Blazor.Grids.ExcelStyle()
                            { FontColor = "#000000", Bold = true, FontSize = 14, Italic = true,  HAlign = Syncfusion.Blazor.Grids.ExcelHorizontalAlign.Center }

                        }
                    }
                }
            }
            },

        };

        // No file is saved here.
        await PivotView.ExportToExcelAsync(exportProperties, false, null, true);
    }

    private async void ExportCompleted(object args)
    {
    }

    private void ChangeField(ChangeEventArgs<string, string> args)
    {
        // Any value other than "PaymentMode" selects the Customer entry.
        selectedIndex = args.Value == "PaymentMode" ? 1 : 0;
        memberData = args.Value == "PaymentMode" ? paymentModeData : customerData;
        // Restores the members previously chosen for this field, so switching fields keeps each
        // field's selection.
        selectedItems = FilterSettings[selectedIndex].Items;
        // Carries the current Include or Exclude choice over to the newly selected field. While
        // selectedType is still null, this gives Exclude.
        FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
    }

    private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
    {
        FilterSettings[selectedIndex].Items = args.Value;
        // The button is disabled only when both entries have null Items. The initial empty arrays
        // are not null, so clearing one field while the other still has its starting array keeps
        // it enabled.
        disabled = FilterSettings[0].Items != null || FilterSettings[1].Items != null ? false : true;
    }

    private void ChangeOrder(ChangeEventArgs<string, string> args)
    {
        // Reads selectedType rather than args, so selectedType must already hold the new choice
        // when this handler runs.
        FilterSettings[selectedIndex].Type = selectedType == "Include" ? FilterType.Include : FilterType.Exclude;
    }

    private void onDateRangeChange(Syncfusion.Blazor.Calendars.RangePickerEventArgs<DateTimeOffset?> args)
    {
        // Only stores the range; the rows are rebuilt on Applyfilter or Reload.
        StartValue = args.StartDate;
        EndValue = args.EndDate;
    }

    private async Task Applyfilter()
    {
        // Rebuilds the rows for the current range before the filters are handed to the pivot.
        await GetReport();
        PivotView.DataSourceSettings.FilterSettings = FilterSettings;
        await HideDropDown("filterdropdown");
    }

    private async Task ResetFilter()
    {
        // Only the pivot's filters are cleared. The date range and the rows already built stay as
        // they are.
        PivotView.DataSourceSettings.FilterSettings.Clear();
        await HideDropDown("filterdropdown");
    }

    private async Task Reload()
    {
        await GetReport();

        // Forces a re-render so the pivot picks up the new PaymentVMs.
        StateHasChanged();
    }

    [JSInvokable("ExcelExportStream")]
    public async Task ExcelExportStream(string base64str)
    {
        using MemoryStream memoryStream = new(Convert.FromBase64String(base64str));
        // Decodes the base64 workbook text from script and saves it as an .xlsx file.
        await SaveFile.Save("Customer Payment.xlsx", memoryStream, CancellationToken.None);
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Registers the object reference once, on the first render only, so script can call
        // ExcelExportStream.
        if (firstRender)
        {
            var objRef = DotNetObjectReference.Create(this);
            await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", objRef);
        }
    }
    #endregion

    /// <summary>
    /// One flat pivot row per payment that falls inside the date range.
    /// </summary>
    public class PivotPaymentByCustomer
    {
        public DateTime PaymentDate { get; set; }
        public string PaymentMode { get; set; }
        public string Customer { get; set; }
        /// <summary>
        /// Taken from AmountPaid, which must not be null.
        /// </summary>
        public double Amount { get; set; }
    }
}
