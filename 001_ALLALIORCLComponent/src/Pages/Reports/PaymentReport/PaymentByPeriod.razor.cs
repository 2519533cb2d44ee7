/*
 * Blazor page that loads every payment document from a Couchbase Lite collection, keeps those
 * inside a chosen date range, and feeds them to a Syncfusion pivot view as flat date, mode and
 * amount rows. On initialization the database and collection are opened, replication is started
 * and the full payment list is cached in Payments. GetReport then builds PaymentVMs and the list
 * of payment modes from that cache and the current StartValue and EndValue. Date-range and filter
 * events only change page state, which takes effect when Applyfilter or Reload rebuilds the rows.
 * Exports go through the pivot view to PDF, chart image or Excel.
 */
using System.IO;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Charts;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using Syncfusion.Blazor.PivotView;
using FilterType = Syncfusion.Blazor.PivotView.FilterType;

namespace ALLALIO.RCLComponent.Pages.Reports.PaymentReport
{
    [Authorize]
    [Route("/report/payment/paymentbyperiod")]
    public partial class PaymentByPeriod : PageBase
    {
        #region Properties
        /// <summary>
        /// Used by the export, Applyfilter and ResetFilter methods, which assume it has been
        /// assigned before they run.
        /// </summary>
        private SfPivotView<PivotPaymentByPeriod> PivotView { get; set; }
        /// <summary>
        /// Unfiltered cache filled once at initialization; GetReport only reads it, so a new date
        /// range never re-queries the database.
        /// </summary>
        public IList<Payment> Payments { get; set; }
        public IList<PivotPaymentByPeriod> PaymentVMs { get; set; }
        private string[] selectedItems;
        public DateTimeOffset? StartValue { get; set; } = new DateTime(DateTime.Now.Year, 1, 1);
        public DateTimeOffset? EndValue { get; set; } = new DateTime(DateTime.Now.Year, 12, 31);

        private string selectedField;
        private string selectedType;
        private int selectedIndex;
        private bool disabled;
        private List<string> dropDownData;
        private List<string> typeData = new List<string> { "Include", "Exclude" };
        private List<string> memberData;
        private List<string> paymentModeData;
        /// <summary>
        /// Entry 0 filters PaymentMode and entry 1 has no Name; both start as Exclude with empty
        /// arrays, so nothing is filtered out. selectedIndex is only ever set to 0, so the event
        /// handlers edit only entry 0.
        /// </summary>
        public List<PivotViewFilterSetting> FilterSettings = new List<PivotViewFilterSetting>
        {
            new PivotViewFilterSetting { Name = "PaymentMode", Type = FilterType.Exclude, Items = new string[0] },
            new PivotViewFilterSetting { Type = FilterType.Exclude, Items = new string[0] }
        };
        private string collectionName = "payment";
        private Collection PaymentCollection { get; set; }
        public List<PdfHeaderFooterContent> HeaderContent;
        public List<ToolbarItems> PivotToolbar;
        #endregion //Properties
        #region Overrides

        protected override async Task OnInitializedAsync()
        {
            // The presets; the date range, read by the filter and the chart title,
            // is set where StartValue and EndValue are declared.
            InitPredifinedDateRange();
            
            // Each Couchbase call runs on the thread pool and is awaited in turn, because the
            // collection must exist before replication starts and before the query runs.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            PaymentCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            await Task.Run(() => CouchbaseService.StartReplication([PaymentCollection]));
            

            // Reads every document in the collection at once; date filtering happens later in
            // memory.
            var paymentResult = PaymentCollection.CreateQuery($"select * from _.{collectionName}").Execute().AllResults();
            // With no results Payments becomes an empty list, so GetReport yields no rows rather
            // than failing on null.
            Payments = paymentResult.Count > 0 ? paymentResult?.ToCObjects<Payment>(collectionName)?.ToList() : new List<Payment>();
            await GetReport();
            await base.OnInitializedAsync();
        }

        private async Task GetReport()
        {
            // Both dates are compared as midnight values, so the default EndValue of 31 December
            // at 00:00 still includes payments made later that day. Each payment must have a
            // PaymentDate and an AmountPaid, because .Value is read on both.
            PaymentVMs = Payments.Where(x => x.PaymentDate.Value.Date >= StartValue && x.PaymentDate.Value.Date <= EndValue)
                .Select(x => new PivotPaymentByPeriod
                {
                    PaymentDate = x.PaymentDate.Value.Date,
                    PaymentMode = x.PaymentMode,
                    Amount = x.AmountPaid.Value
                })
                .ToList();

            // memberData refers to this same list, not to a copy, so the member picker shows
            // exactly the modes found within the current range.
            paymentModeData = PaymentVMs.Select(x => x.PaymentMode).Distinct().ToList();
            memberData = paymentModeData;
        }

        #endregion //Overrides

        #region Exports

        public async Task ExportPDF(bool withChart)
        {
            try
            {
                var exportProperties = new PdfExportProperties();

                var Contents = new List<PdfHeaderFooterContent>
                {
                    new PdfHeaderFooterContent
                    {
                        Type = ContentType.Text,
                        Value = "Payment Report",
                        Position = new PdfPosition{ X = 0, Y = 5 },
                        Style = new PdfContentStyle {TextBrushColor = "#000000", FontSize = 13 }
                },
                    new PdfHeaderFooterContent
                    {
                        Type = ContentType.Text,
                        Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                        Position = new PdfPosition{ X = 0 , Y = 30},
                        Style = new PdfContentStyle {TextBrushColor = "#000000", FontSize = 10 }
                    }
                };

                var PdfHeader = new PdfHeader
                {
                    FromTop = 0,
                    Height = 50,
                    Contents = Contents
                };

                exportProperties.FileName = "Payment Report";
                exportProperties.Header = PdfHeader;
                exportProperties.PageOrientation = PageOrientation.Landscape;

                // withChart is passed as isMultipleExport, which decides whether the chart is
                // exported together with the table.
                using var memoryStream = await PivotView.ExportToPdfAsync(exportProperties, isMultipleExport: withChart);
                // An error in the export or the save ends the method without being rethrown.
                await SaveFile.Save("Payment Report.pdf", memoryStream);
            }
            catch (Exception ex)
            {

            }
        }
        public async Task ExportChart()
        {
            try
            {
                // The image comes back as a base64 string, which is decoded into bytes before
                // saving.
                var imageString = await PivotView.ExportToChartAsync(ExportType.JPEG, "Payment Chart", null, true);
                var bytes = Convert.FromBase64String(imageString);
                using var memoryStream = new MemoryStream(bytes);
                await SaveFile.Save("Payment Chart.png", memoryStream);
            }
            catch (Exception ex)
            {

            }
        }

        public async Task ExportExcel()
        {
            ExcelExportProperties exportProperties = new ExcelExportProperties();

            var excelHeader = new ExcelHeader();

            // Two header rows, matching the title row and the period row defined below.
            excelHeader.HeaderRows = 2;

            excelHeader.Rows = new List<ExcelRow>
            {
                new ExcelRow{
                Index = 1,
                    Cells = new List<ExcelCell>
                    {
                        new ExcelCell
                        {
                            Index =1,
                            RowSpan =1,
                            ColSpan = 11,
                            Value = "Payment Report",
                            Style = new ExcelStyle
                            {
                                FontColor ="#000000",
                                Bold = true,
                                FontSize = 20,
                                Italic = true,
                                HAlign = ExcelHorizontalAlign.Center
                            }
                        }
                    }
                    },
                new ExcelRow{
                Index = 2,
                    Cells = new List<ExcelCell>
                    {
                        new ExcelCell
                        {
                            Index =2,
                            RowSpan =1,
                            ColSpan = 11,
                            Value = $"Period:{StartValue:dd/MM/yyy} - {EndValue:dd/MM/yyy}",
                            Style = new ExcelStyle
                            {
                                FontColor ="#000000",
                                Bold = true,
                                FontSize = 14,
                                Italic = true,
                                HAlign = ExcelHorizontalAlign.Center
                            }
                        }
                    }
                    }
            };

            exportProperties.FileName = "Payment by Date";
            exportProperties.Header = excelHeader;

            // Nothing here saves the file. ExcelExportStream, which JavaScript can reach through
            // the reference registered in OnAfterRenderAsync, saves a base64 workbook as an .xlsx
            // file.
            await this.PivotView.ExportToExcelAsync(exportProperties, isMultipleExport: false);
        }

        private async void ExportCompleted(object args)
        {

        }


        #endregion //Exports
        #region Events

        /// <summary>
        /// Switching fields resets the editor to entry 0 and restores the full mode list. It also
        /// reapplies the current include or exclude choice to that entry.
        /// </summary>
        private void ChangeField(ChangeEventArgs<string, string> args)
        {
            selectedIndex = 0;
            memberData = paymentModeData;
            selectedItems = FilterSettings[selectedIndex].Items;
            FilterSettings[selectedIndex].Type = (selectedType == "Include") ? FilterType.Include : FilterType.Exclude;
        }

        private void MembersChange(MultiSelectChangeEventArgs<string[]> args)
        {
            // Only FilterSettings is updated here; the pivot view does not see the change until
            // Applyfilter assigns the list.
            FilterSettings[selectedIndex].Items = args.Value;
            // The initial entries hold empty arrays, not null. disabled therefore stays false
            // until both entries have been set to null.
            disabled = ((FilterSettings[0].Items == null) && (FilterSettings[1].Items == null)) ? true : false;
        }


        private void ChangeOrder(ChangeEventArgs<string, string> args)
        {
            // Any value other than "Include", including null, becomes Exclude.
            FilterSettings[selectedIndex].Type = (selectedType == "Include") ? FilterType.Include : FilterType.Exclude;
        }

        /// <summary>
        /// Only stores the range. PaymentVMs still reflects the old range until Applyfilter or
        /// Reload calls GetReport.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {
            StartValue = args.StartDate;
            EndValue = args.EndDate;
        }


        /// <summary>
        /// The rows are rebuilt from the new date range first, and the member filters are then
        /// handed to the pivot view. The dropdown is closed last.
        /// </summary>
        private async Task Applyfilter()
        {
            await GetReport();

            this.PivotView.DataSourceSettings.FilterSettings = FilterSettings;
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Removes only the pivot's member filters. The date range and the rows in PaymentVMs stay
        /// as they are.
        /// </summary>
        private async Task ResetFilter()
        {
            PivotView.DataSourceSettings.FilterSettings.Clear();
            await HideDropDown("filterdropdown");
        }

        /// <summary>
        /// Rebuilds the rows for the current range without touching the filters. StateHasChanged
        /// re-renders the page with the new rows.
        /// </summary>
        private async Task Reload()
        {
            await GetReport();
            StateHasChanged();
        }

        [JSInvokable]
        public async Task ExcelExportStream(string base64str)
        {
            // The incoming string must be valid base64; Convert.FromBase64String throws otherwise.
            using var memoryStream = new MemoryStream(Convert.FromBase64String(base64str));
            await SaveFile.Save("Payment Report.xlsx", memoryStream);
        }

        #endregion //Events
        #region Pages
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            // Registration happens once, so JavaScript holds a single reference to this page
            // instance.
            if (firstRender)
            {
                var dotnetReference = DotNetObjectReference.Create(this);
                await jsRuntime.InvokeVoidAsync("GLOBAL.SetDotnetReference", dotnetReference);
            }
        }

        #endregion //Pages

        #region Classes

        /// <summary>
        /// One flat pivot row per payment. PaymentDate is the date part only, so payments made on
        /// the same day group together.
        /// </summary>
        public class PivotPaymentByPeriod
        {
            public DateTime PaymentDate { get; set; }

            public string PaymentMode { get; set; }

            public double Amount { get; set; }
        }

        #endregion //Classes
    }
}
