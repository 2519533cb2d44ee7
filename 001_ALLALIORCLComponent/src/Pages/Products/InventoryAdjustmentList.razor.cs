/*
 * Lists inventory adjustments stored in a Couchbase Lite collection, merging the stored lines that
 * share a reference number into one grid row each. On initialization the page fetches the database
 * and collection, starts replication, reads the adjustment reasons, loads and groups the
 * adjustments, and then applies a date filter for the current year. The search box, reason
 * dropdown, date range and reset handlers each replace the shared Predicate, ColumnPredicate and
 * SearchQuery, so a new filter discards the previous one. Only Applyfilter combines the date range
 * with a reason. Export writes the rows in the grid's current view to a PDF or Excel file, and the
 * add and view actions prepare the adjustment component before opening its modal.
 */
using System.IO;
using System.Threading;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Shared;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Syncfusion.Blazor.Calendars;
using Syncfusion.Blazor.Grids;
using Syncfusion.XlsIO;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Data;
using Microsoft.JSInterop;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Repositories;
using Syncfusion.Blazor.Popups;

namespace ALLALIO.RCLComponent.Pages.Products
{
    [Authorize]
    [Route("/product/inventoryadjustment")]
    public partial class InventoryAdjustmentList : PageBase
    {
        /// <summary>
        /// Grid component reference: Export reads its current view data and visible columns, and
        /// RealmChanged checks it for null before refreshing it.
        /// </summary>
        SfGrid<InventoryAdjustmentGroupVM> DefaultGrid;

        /// <summary>
        /// Both bounds are midnight at the local offset, so the default range covers the current
        /// calendar year, from 1 January to 31 December.
        /// </summary>
        public DateTimeOffset? StartValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year,1,1));
        public DateTimeOffset? EndValue { get; set; } = new DateTimeOffset(new DateTime(DateTime.Now.Year, 12, 31));

        /// <summary>
        /// Scratch filter state shared by every filter handler; each handler rebuilds Predicate and
        /// ColumnPredicate from scratch before it replaces SearchQuery.
        /// </summary>
        private WhereFilter ColumnPredicate = new WhereFilter();

        private List<WhereFilter> Predicate = new List<WhereFilter>();

        IList<InventoryAdjustment> InventoryAdjustments { get; set; }
        IList<AdjustmentReason> AdjustmentReasons { get; set; }
        IList<InventoryAdjustmentGroupVM> InventoryAdjustmentGroupVMs { get; set; }

        public Query SearchQuery { get; set; }

        public string[] InitSearch = { "AdjustmentDate" };
        private string collectionName = "inventoryAdjustment";

        public InventoryAdjustmentComponent adjustmentComponent { get; set; }

        public string Reason { get; set; }

        private Collection InventoryAdjCollection { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                InitPredifinedDateRange();
                // The collection has to be assigned before the queries below run, because both the
                // reason query and LoadAdjustments are built on InventoryAdjCollection.
                Database = await Task.Run(() =>CouchbaseService.GetDatabase());
                InventoryAdjCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
                await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { InventoryAdjCollection }));

               


                // With select *, each result row nests the document under the collection's name,
                // which is why that same key is passed to ToCObjects.
                IQuery query = InventoryAdjCollection.CreateQuery("select * from _.adjustmentReason");

                List<Result> results = query.Execute().AllResults();
                AdjustmentReasons = results?.ToCObjects<AdjustmentReason>("adjustmentReason")?.ToList();

                

                // Grouping must finish before InitFilter so that the first filter applies to
                // loaded rows.
                LoadAdjustments();

                InitFilter();

                await base.OnInitializedAsync();
            }
            catch (Exception)
            {
                // A failure at any step skips the remaining ones, so SearchQuery can stay null and
                // the adjustments unloaded.
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }



        }

        /// <summary>
        /// Each keystroke keeps rows whose ReferenceNo or Reason contains the typed text, ignoring
        /// case. This drops any date or reason filter that was active.
        /// </summary>
        public void OnInput(ChangeEventArgs args)
        {
            Predicate = new()
            {
                new WhereFilter()
                {
                    Field = "ReferenceNo",
                    value = args.Value,
                    Operator = "contains",
                    IgnoreCase = true
                },

                 new WhereFilter()
                {
                    Field = "Reason",
                    value = args.Value,
                    Operator = "contains",
                    IgnoreCase = true
                },

            };


            ColumnPredicate = WhereFilter.Or(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);

        }

        public void OnReasonChanged(ChangeEventArgs<string, AdjustmentReason> args)
        {
            // Clearing the dropdown removes every condition, including the date range, rather than
            // only the reason.
            if (args.Value == null)
            {
                SearchQuery = new Query();
                return;
            }

                // A single exact-match condition on Reason; And over one item yields just that
                // condition.
                Predicate = new()
            {



                 new WhereFilter()
                {
                    Field = "Reason",
                    value = args.Value,
                    Operator = "equal",
                    IgnoreCase = true
                },

            };


            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }

        /// <summary>
        /// Only stores the chosen range; nothing is filtered until Applyfilter runs.
        /// </summary>
        private void onDateRangeChange(RangePickerEventArgs<DateTimeOffset?> args)
        {

            StartValue = args.StartDate;
            EndValue = args.EndDate;

        }

        private async Task Applyfilter()
        {


            // The range runs from StartValue through the whole day of EndValue, so with the default
            // range of 1 Jan to 31 Dec every adjustment of the year is included.
            Predicate = new()
            {
                new WhereFilter()
                {
                    Field = "AdjustmentDate",
                    value = StartValue,
                    Operator = "greaterThanOrEqual",
                    IgnoreCase = true
                },

                 new WhereFilter()
                {
                    Field = "AdjustmentDate",
                    value = EndValue?.AddDays(1),
                    Operator = "lessThan",
                    IgnoreCase = true
                },

            };

            // An empty or null Reason adds no condition, leaving only the date bounds.
            if (!string.IsNullOrEmpty(Reason))
            {
                Predicate.Add(new WhereFilter
                {
                    Field = "Reason",
                    value = Reason,
                    Operator = "equal",
                    IgnoreCase = true
                });
            }


            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);


            // The query is replaced before the filter dropdown is hidden.
            await HideDropDown("filterdropdown");
        }


        /// <summary>
        /// Gives the same date bounds as Applyfilter but without a reason. For example, with the
        /// default range the rows must be on or after 1 January at midnight and before midnight at
        /// the start of the next year.
        /// </summary>
        private void InitFilter()
        {

            Predicate = new()
            {
                new WhereFilter()
                {
                    Field = "AdjustmentDate",
                    value = StartValue,
                    Operator = "greaterThanOrEqual",
                    IgnoreCase = true
                },

                 new WhereFilter()
                {
                    Field = "AdjustmentDate",
                    value = EndValue?.AddDays(1),
                    Operator = "lessThan",
                    IgnoreCase = true
                },

            };

            


            ColumnPredicate = WhereFilter.And(Predicate);

            SearchQuery = new Query().Where(ColumnPredicate);
        }

        private async Task ResetFilter()
        {


            // An empty query drops all conditions, yet StartValue and EndValue keep their values,
            // so Export still prints them as the period.
            SearchQuery = new Query();

            await HideDropDown("filterdropdown");
        }

        public async Task Export(string type)
        {
            try
            {
                string fileName = "Inventory Ajustment List";
                string title = "Inventory Ajustments";
                // If either date is null, .Value throws, and the method ends in the catch without
                // saving a file.
                string period = $"Period : {StartValue.Value:dd MMM yyy} - {EndValue.Value:dd MMM yyy}";

                // Uses the rows the grid currently shows, so any active search or filter also
                // limits the export.
                IEnumerable<InventoryAdjustmentGroupVM> Data = DefaultGrid.CurrentViewData.Cast<InventoryAdjustmentGroupVM>();

                // The field order must match the first eight visible column headers. The hidden
                // RefNo column is not visible, so DATE is the first header.
                var gridData = Data.Select(x => new { AdjustmentDate = x.AdjustmentDate.ToString("dd/MM/yyyy"),
                                                 x.Reason,
                                                 x.AdjustmentType,
                                                 x.Description,
                                                 x.Status,
                                                 x.ReferenceNo,
                                                 x.CreatedBy,
                                                 CreatedDate = x.CreatedDate.ToString("dd/MM/yyyy HH:mm") }).ToList<object>();

                //Hide some columns from view data
                var headers = (await DefaultGrid.GetVisibleColumnsAsync()).Take(8).Select(x => x.HeaderText).ToList();

                // A type other than "pdf" or "excel" produces no file.
                if (type == "pdf")
                {
                    GeneratePDFService pdfService = new GeneratePDFService();
                    // The using block disposes the stream only after Save has finished writing it.
                    using (MemoryStream pdfStream = pdfService.CreateGridPdf(gridData, headers, title, period))
                    {
                        await SaveFile.Save(fileName + ".pdf", pdfStream, CancellationToken.None);

                    }
                }
                else if (type == "excel")
                {
                    GenerateExcelService excelService = new GenerateExcelService();
                    using (MemoryStream pdfStream = excelService.CreateGridExcel(gridData, title, period, headers))
                    {
                        await SaveFile.Save(fileName + ".xlsx", pdfStream, CancellationToken.None);
                    }
                }
            }
            catch (Exception)
            {


            }


        }

        private async Task Reload()
        {
            // Re-runs the query and regrouping synchronously; the active SearchQuery is left
            // unchanged.
            LoadAdjustments();
        }

        private void LoadAdjustments()
        {

            // Each row is one product line of an adjustment. The left outer joins keep lines whose
            // product or employee id has no match, with productData or employeeData empty.
            var qr = InventoryAdjCollection.CreateQuery("select a.id,a.refNo,a.adjDate,a.reason,a.description,a.product,p as productData,a.qtyAvailable,a.qtyAdjusted,a.newQty,a.referenceNumber,a.status,a.price,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.adjustmentType,a.batchNo from _.inventoryAdjustment a left outer join _.product p on a.product=p.id left outer join _.employee e on a.employee=e.id");

            List<Result> result = qr.Execute().AllResults();

            // A null or empty result becomes an empty list, so the grouping below yields no rows
            // instead of throwing.
            InventoryAdjustments = result?.Count > 0 ? result?.ToCObjects<InventoryAdjustment>().ToList() : new List<InventoryAdjustment>();

            // Lines that share a RefNo form one adjustment: the header fields come from the
            // group's first line, and ProductCount counts its lines. For example, three lines with
            // the same RefNo give one row with ProductCount 3.
            InventoryAdjustmentGroupVMs = InventoryAdjustments
                                                       .GroupBy(g => new { g.RefNo })
                                                       .Select(s => new InventoryAdjustmentGroupVM
                                                       {
                                                           RefNo = s.Key.RefNo,
                                                           ReferenceNo = s.FirstOrDefault().ReferenceNumber,
                                                           AdjustmentDate = s.FirstOrDefault().AdjustmentDate,
                                                           Reason = s.FirstOrDefault().Reason,
                                                           Description = s.FirstOrDefault().Description,
                                                           Status = s.FirstOrDefault().Status,
                                                           CreatedBy = s.FirstOrDefault().EmployeeName,
                                                           CreatedDate = s.FirstOrDefault().CreatedDate,
                                                           AdjustmentType = s.FirstOrDefault().AdjustmentType,
                                                           ProductCount = s.Count()
                                                       }).ToList();

            // Re-renders the page so the grid shows the rebuilt groups, including after Reload.
            StateHasChanged();
        }

        private async Task AddAdjustment()
        {
            // Clearing RefNo first keeps a previously viewed adjustment from carrying over into
            // the new one.
            adjustmentComponent.RefNo = null;
            await adjustmentComponent.AddAdjustment();

            // The modal opens only after the component has been prepared, so it never shows stale
            // content.
            await OpenModal("kt_modal_inventoryadjustment");

        }

        private async Task ViewAdjustment(string refNo)
        {

            // The same modal is used for viewing, set to the selected reference number.
            adjustmentComponent.RefNo = refNo;

            await adjustmentComponent.ViewAdjustment(refNo);

            await OpenModal("kt_modal_inventoryadjustment");
        }

        private async void RealmChanged(object? sender, EventArgs eventArgs)
        {

            if (DefaultGrid != null)
            {
                // Refresh makes the grid redraw from its bound data.
                await DefaultGrid.Refresh();
            }
       

        }

        public void Dispose()
        {


        }
    }
}
