/*
 * Edits one product stored in the local Couchbase Lite database and records manual stock
 * adjustments against that product's inventory batches. OnInitializedAsync opens the product,
 * inventory and inventoryAdjustment collections, starts replication for them and loads the lookup
 * lists. OnParametersSetAsync then either loads the product named by Code into model and
 * adjustModel, or prepares a new model with a generated code. The main form saves model as a
 * product document. The modal form writes an adjustment document and moves the matching batch qty
 * by the adjusted amount. DeleteAdjustment undoes that move for the newest adjustment, and
 * ReloadData refreshes model and the adjustment grid after either change.
 */
#pragma warning disable 1591

namespace ALLALIO.RCLComponent.Pages.Products
{
    using Couchbase.Lite;
    using Couchbase.Lite.Query;
    using ALLALIO.RCLComponent.Data.ViewModel;
    using Microsoft.AspNetCore.Authorization;
    using Microsoft.AspNetCore.Components;
    using Syncfusion.Blazor.DropDowns;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data;
    using System.Linq;
    using System.Threading.Tasks;
    using static System.Net.Mime.MediaTypeNames;
    using System.Security.Cryptography;
    using Syncfusion.Blazor.Grids;
    using ALLALIO.RCLComponent.Data.Models;
    using ALLALIO.RCLComponent.Data.Constants;
    using Syncfusion.Blazor.Popups;
    using Syncfusion.Blazor.Data;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.JSInterop;
    using ALLALIO.RCLComponent.Shared;
    using System.Collections.ObjectModel;
    using Syncfusion.Blazor.Inputs;
    using Syncfusion.XlsIO;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Forms;
    using Syncfusion.Blazor.Calendars;
    using Syncfusion.Blazor.SplitButtons;
    using System.Globalization;
    using System.Linq.Expressions;

    /// <summary>
    /// Both routes lead to the same page. With no code segment, Code stays null, which selects the
    /// new-product branch in OnParametersSetAsync and hides the back and Adjust Stock controls in
    /// the markup. The attribute requires an authenticated user; the finer Products and
    /// InventoryAdjustment permission claims are checked only inside the rendered markup.
    /// </summary>
    [Authorize]
    [Route("/product/addedit/{code}")]
    [Route("/product/addedit")]
    public class ProductForm : PageBase, IDisposable
    {
        /// <summary>
        /// Route value holding the product id, or null for a new product. ReloadData also assigns
        /// it. LoadProductAdjustment, BatchNoValueChange and the markup read it as the current
        /// product.
        /// </summary>
        [Parameter]
        public string Code { get; set; }
        public Product Product { get; set; } = new Product();
        /// <summary>
        /// Bound to the main EditForm. OnParametersSetAsync and ReloadData replace the whole
        /// instance rather than editing it in place. EditForm builds a fresh EditContext when its
        /// Model instance changes, so validation messages reset on each reload.
        /// </summary>
        public ProductVM model { get; set; } = new ProductVM();
        /// <summary>
        /// Backs the Adjust Stock modal form. Its Product is filled only in the edit branch of
        /// OnParametersSetAsync. AdjustStock clears the per-entry fields before each use, and
        /// OnAdjustValidSubmit copies the fields into the stored adjustment.
        /// </summary>
        public InventoryAdjustmentVM adjustModel {  get; set; } = new InventoryAdjustmentVM();
        /// <summary>
        /// Data source of the adjustment grid. LoadProductAdjustment rebuilds it from the
        /// inventoryAdjustment collection for the product in Code.
        /// </summary>
        public IList<InventoryAdjustmentVM> StockAdjustments { get; set;}
        /// <summary>
        /// Options for the Reason dropdown in the modal, loaded once in OnInitializedAsync.
        /// </summary>
        public IList<AdjustmentReason> AdjustmentReasons { get; set;}


        /// <summary>
        /// Lookup lists loaded once in OnInitializedAsync and used only as dropdown sources. Each
        /// stays null if its query yields no result set or if the loading throws before reaching
        /// it.
        /// </summary>
        IList<ProductBrand> Brands { get; set;}
        IList<ProductCategory> Categories { get; set;}
        IList<Uom> Uoms { get; set;}
        IList<ProductSize> Sizes { get; set;}
        /// <summary>
        /// Price options. The Base Price dropdown maps both its value and its text to the Price
        /// number, so model.Price holds an amount, not an id.
        /// </summary>
        IList<ProductPrice> Prices { get; set; }
        /// <summary>
        /// Batch rows of the current product, loaded only in the edit branch of
        /// OnParametersSetAsync. They feed the batch autocomplete and the QtyAvailable lookup in
        /// BatchNoValueChange.
        /// </summary>
        IList<Inventory> Inventories { get;set; }
        string ImageUrl { get; set;}

        /// <summary>
        /// Set by the reference capture while the page renders. ViewAdjustStock calls it, so it is
        /// usable only after the first render.
        /// </summary>
        InventoryAdjustmentComponent adjustmentComponent { get; set; }

        /// <summary>
        /// Opened in OnInitializedAsync and null before that. Several queries that read other
        /// collections are created through ProductCollection, because the query text itself names
        /// the collection it reads.
        /// </summary>
        Collection ProductCollection { get; set; }
        Collection InventoryAdjCollection { get; set; }
        Collection InventoryCollection { get; set; }

        /// <summary>
        /// Discount rows edited by AddItem and OnDelete. ObservableCollection raises a change
        /// notification on each add and remove. OnValidSubmit does not read this list.
        /// </summary>
        ObservableCollection<DiscountModel> discounts { get; set; } = new ObservableCollection<DiscountModel>();

        /// <summary>
        /// One discount row. Id is the key OnDelete matches on and is assigned from the list count
        /// by AddItem. Qty and Percentage are nullable.
        /// </summary>
        public class DiscountModel
        {
            public int Id { get; set; }
            public int? Qty { get; set; }
            public double? Percentage { get; set; }
        }

        /// <summary>
        /// Name of the collection opened as ProductCollection.
        /// </summary>
        string collectionName = "product";

        /// <summary>
        /// Grid instance assigned by the reference capture in the markup.
        /// </summary>
        private SfGrid<InventoryAdjustmentVM> DefaultGrid;

        /// <summary>
        /// Blazor runs this after OnInitializedAsync has completed, so the collections assigned
        /// there are available here. Any failure sends the user back to the product list.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Any exception in either branch ends in the catch below, which navigates away without
            // a message. This includes a missing product, a missing lookup document, or
            // GenerateCode failing to parse a stored code.
            try
            {
                // A null Code means the add route. Any route value takes the edit branch.
                if (Code != null)
                {
                    // The inner joins return the product row only when its brand, size, category
                    // and unit documents all exist. The left join onto inventory, grouped by a.id,
                    // keeps products with no batches and adds inventoryQty, the sum of qty over
                    // this product's batch rows. $code is bound as a parameter, not spliced into
                    // the text.
                    IQuery query = ProductCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join _.productSize s on a.size=s.id inner join _.productCategory c on a.category=c.id inner join _.uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode where a.id=$code group by a.id");
                    var parameter = new Parameters();
                    parameter.SetString("code", Code);
                    query.Parameters = parameter;

                    // FirstOrDefault gives null when no row matched. The later dereferences of
                    // product then throw into the catch, so an unknown code sends the user back to
                    // the list.
                    var product = query.Execute().AllResults()?.ToCObjects<Product>().FirstOrDefault();

                    // Loads every batch row of this product. It is a separate query, so
                    // Inventories has one entry per batch instead of the summed figure.
                    IQuery invQuery = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode");
                    var invparameter = new Parameters();
                    invparameter.SetString("productCode", Code);
                    invQuery.Parameters = invparameter;

                    // The result set is read once here and reused for both the count check and the
                    // mapping below.
                    var invResults = invQuery.Execute().AllResults();

                    // An empty or null result gives an empty list rather than null. The batch
                    // autocomplete and BatchNoValueChange can then work on it without a null
                    // check.
                    Inventories = invResults?.Count > 0 ? invResults.ToCObjects<Inventory>().ToList() : new List<Inventory>();

                    // Lookup ids come from the joined objects here, as in ReloadData. UpdatedBy and
                    // UpdatedDate are stamped with the current user and time at load, not at save.
                    model = new ProductVM
                    {
                        Code = product.Code,
                        Name = product.Name,
                        Description = product.Description,
                        ProductBrandId = product.Brand.Id.ToString(),
                        ProductCategoryId = product.Category.Id.ToString(),
                        ProductSizeId = product.Size.Id.ToString(),
                        UomId = product.Uom.Id.ToString(),
                        Price = product.Price,
                        Qty = product.Qty,
                        QtyOnShelf = product.QtyOnShelf,
                        Status = product.Status,
                        Discounts = product.Discounts,
                        ImageUrl = product.ImageUrl,
                        CreatedBy = product.CreatedBy,
                        CreatedDate = product.CreatedDate,
                        UpdatedBy = CurrentUserProfile.id,
                        UpdatedDate = DateTimeOffset.Now
                    };

                    // Only display fields of the product are set here; AdjustStock fills the
                    // per-adjustment fields when the modal opens. This is the only place
                    // adjustModel.Product is assigned, and AdjustStock reads Product.Code from it.
                    // That is why the Adjust Stock button is rendered only when Code is set.
                    adjustModel = new InventoryAdjustmentVM
                    {
                        Product = new ProductVM
                        {
                            Code = product.Code,
                            Name = product.Name,
                            Brand = product.BrandName,
                            Size = product.SizeName,
                            Price = product.Price,
                            Qty = product.Qty,
                            Unit = product.UnitName
                        }
                    };
                }
                else
                {
                    // CreatedBy and CreatedDate are set once here, while UpdatedBy and UpdatedDate
                    // stay unset for a new product. Qty starts at 0, and the Quantity field in the
                    // markup is read-only, so the user cannot change it on this form.
                    model = new ProductVM
                    {
                        Code = GenerateCode(),
                        CreatedBy = CurrentUserProfile.id,
                        CreatedDate = DateTimeOffset.Now,
                        Qty = 0
                    };

                }
            }
            catch (Exception ex)
            {
                // Navigates with forceLoad false and replace false. This is an in-app navigation
                // to the relative list path that adds a history entry.
                navigationManager.NavigateTo("product/list", false, false);
            }

            // Runs after either branch or the catch.
            await base.OnParametersSetAsync();
        }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Each lookup runs on a thread-pool thread and is awaited in turn, so the three
                // collections are assigned one after another and all exist before replication
                // starts.
                Database = await Task.Run(() => { return CouchbaseService.GetDatabase(); });
                ProductCollection = await Task.Run(() => { return CouchbaseService.GetCollection(collectionName); });
                InventoryAdjCollection = await Task.Run(() => { return CouchbaseService.GetCollection("inventoryAdjustment"); });
                InventoryCollection = await Task.Run(() => { return CouchbaseService.GetCollection("inventory"); });

                // Replication is started for exactly these three collections. The await ends when
                // StartReplication returns.
                await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>() { InventoryAdjCollection, ProductCollection, InventoryCollection }));

                // The lookup queries read other collections in the default scope "_". A select *
                // row places the document under the collection name, which is also the name passed
                // to ToCObjects for each list.
                IQuery queryBrand = ProductCollection.CreateQuery("select * from _.productBrand");

                // The null-conditional chain leaves Brands null when AllResults yields null.
                // Otherwise each row becomes a ProductBrand. The same pattern fills the lists
                // below.
                Brands = queryBrand.Execute().AllResults()?.ToList().ToCObjects<ProductBrand>("productBrand").ToList();

                IQuery queryCategory = ProductCollection.CreateQuery("select * from _.productCategory");

                Categories = queryCategory.Execute().AllResults()?.ToList().ToCObjects<ProductCategory>("productCategory").ToList();

                IQuery queryUom = ProductCollection.CreateQuery("select * from _.uom");

                Uoms = queryUom.Execute().AllResults()?.ToList().ToCObjects<Uom>("uom").ToList();

                IQuery queryPrice = ProductCollection.CreateQuery("select * from _.productPrice");

                Prices = queryPrice.Execute().AllResults()?.ToList().ToCObjects<ProductPrice>("productPrice").ToList();

                IQuery querySize = ProductCollection.CreateQuery("select * from _.productSize");

                Sizes = querySize.Execute().AllResults()?.ToList().ToCObjects<ProductSize>("productSize").ToList();

                IQuery queryAdjustment = ProductCollection.CreateQuery("select * from _.adjustmentReason");

                AdjustmentReasons = queryAdjustment.Execute().AllResults()?.ToList().ToCObjects<AdjustmentReason>("adjustmentReason").ToList();                

                // Code already holds the route value here, because Blazor assigns parameters
                // before OnInitializedAsync runs. For a new product, Code is null.
                LoadProductAdjustment();
            }
            catch (Exception ex)
            {

            }

            // Reached whether or not the loading above threw, because the catch discards the
            // exception. Any list still null then reaches its dropdown as a null data source.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Reloads the product named by code and its adjustment history, then re-renders. It
        /// repeats the edit-branch query of OnParametersSetAsync without a catch, so a missing
        /// product or lookup document throws to the caller. OnAdjustValidSubmit and
        /// DeleteAdjustment call it inside their try blocks, where that becomes an error toast.
        /// Only model and StockAdjustments are rebuilt; Inventories and adjustModel keep the values
        /// from OnParametersSetAsync.
        /// </summary>
        private void ReloadData(string code)
        {
            // Code must be set first, because both the query parameter below and
            // LoadProductAdjustment read Code rather than the argument.
            Code = code;

            IQuery query = ProductCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join _.productSize s on a.size=s.id inner join _.productCategory c on a.category=c.id inner join _.uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode where a.id=$code group by a.id");
            var parameter = new Parameters();
            parameter.SetString("code", Code);
            query.Parameters = parameter;

            // Null when nothing matches, in which case the initializer below throws a
            // NullReferenceException to the caller.
            var product = query.Execute().AllResults()?.ToCObjects<Product>().FirstOrDefault();

            model = new ProductVM
            {
                Code = product.Code,
                Name = product.Name,
                Description = product.Description,
                ProductBrandId = product.Brand.Id.ToString(),
                ProductCategoryId = product.Category.Id.ToString(),
                ProductSizeId = product.Size.Id.ToString(),
                UomId = product.Uom.Id.ToString(),
                Price = product.Price,
                Qty = product.Qty,
                QtyOnShelf = product.QtyOnShelf,
                Status = product.Status,
                Discounts = product.Discounts,
                ImageUrl = product.ImageUrl,
                CreatedBy = product.CreatedBy,
                CreatedDate = product.CreatedDate,
                UpdatedBy = CurrentUserProfile.id,
                UpdatedDate = DateTimeOffset.Now
            };

            // Runs after model is replaced so the grid reflects the same product.
            LoadProductAdjustment();

            // Queues a render so the replaced model and grid list reach the markup.
            StateHasChanged();
        }
        
        /// <summary>
        /// Rebuilds StockAdjustments for the product in Code. The query runs once to test whether
        /// any rows exist and again to read them. With no rows, the result is an empty list, so the
        /// grid gets an empty source rather than null. Each stored adjustment is copied into a view
        /// model holding the grid's columns plus RefNo and AdjustmentType, which the Details and
        /// Delete actions need.
        /// </summary>
        private void LoadProductAdjustment()
        {
            // Filters on the stored product property, with the code bound as a parameter.
            IQuery queryAdjustment = ProductCollection.CreateQuery("select * from _.inventoryAdjustment where product=$code");
            var parameter1 = new Parameters();
            parameter1.SetString("code", Code);
            queryAdjustment.Parameters = parameter1;

            
            var result = queryAdjustment.Execute().AllResults()?.Count > 0 ? queryAdjustment.Execute().AllResults()?.ToList().ToCObjects<InventoryAdjustment>("inventoryAdjustment").ToList() : new List<InventoryAdjustment>();
            // Only display fields are copied. ProductCode, Id and Price are not carried into the
            // grid rows.
            StockAdjustments = result?.Select(x => new InventoryAdjustmentVM()
            {
                RefNo = x.RefNo,
                ReferenceNumber = x.ReferenceNumber,
                AdjustmentDate = x.AdjustmentDate,
                AdjustmentType = x.AdjustmentType,
                Reason = x.Reason,
                Description = x.Description,
                QtyAvailable = x.QtyAvailable,
                QtyAdjusted = x.QtyAdjusted,
                NewQty = x.NewQty,
                Status = x.Status,
                BatchNo = x.BatchNo
            }).ToList();
        }

        /// <summary>
        /// Builds the next product code as "P" followed by a number one higher than that of the
        /// last product in id order. Numbers below 100 are padded to two digits because codeZero
        /// loses one character per digit of the number, up to both characters. For example, 5 gives
        /// "P05", 12 gives "P12" and 123 gives "P123". With no products at all, the result is
        /// "P01".
        /// </summary>
        private string GenerateCode()
        {
            string codePrefix = "P";
            string codeZero = "00";

            // Ids are ordered as strings, so the last row is the id that sorts highest as text.
            IQuery query = ProductCollection.CreateQuery("select * from _.product order by id");

            // The query is executed once for the count and again for the rows. LastOrDefault takes
            // the final row of the ordered list.
            var latestProduct = query.Execute().AllResults()?.Count > 0 ? query.Execute().AllResults()?.ToList().ToCObjects<Product>("product").LastOrDefault() : null;

            string newCode = "";
            if (latestProduct == null)
            {
                newCode = codePrefix + "01";
            }
            else
            {
                // Substring(1) drops the prefix letter, and the rest must parse as a whole number;
                // "P09" gives 9, then 10. A tail that is not numeric throws FormatException, which
                // the catch in OnParametersSetAsync handles by returning to the list.
                Int64 newCodeNumber = Convert.ToInt64(latestProduct.Code.Substring(1)) + 1;
                newCode = codePrefix + codeZero.Remove(0, Math.Min(codeZero.Length, newCodeNumber.ToString().Length)) + newCodeNumber.ToString();
            }

            return newCode;
        }

        /// <summary>
        /// Runs only after DataAnnotationsValidator accepts model. It copies the form fields into a
        /// Product and saves it with the product code as the document id, so the same call creates
        /// a new product or overwrites the stored one. On success it closes a modal, shows a toast
        /// and returns to the list. On failure it only shows an error toast, and the form stays
        /// open with the user's input.
        /// </summary>
        private async Task OnValidSubmit()
        {
            try
            {
                // Only the fields listed here are taken from the form. Qty and Discounts from
                // model are not set on this object, and neither is the discounts list.
                Product ProductDto = new Product
                {
                    Code = model.Code,
                    Name = model.Name,
                    Description = model.Description,
                    BrandId = model.ProductBrandId,
                    CategoryId = model.ProductCategoryId,
                    SizeId = model.ProductSizeId,
                    UomId = model.UomId,
                    Price = model.Price,
                    QtyOnShelf = model.QtyOnShelf,
                    Status = model.Status,                    
                    ImageUrl = model.ImageUrl,
                    CreatedBy = model.CreatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedBy = model.UpdatedBy,
                    UpdatedDate = model.UpdatedDate                    
                };

                string jsonString = ProductDto.ToJson();

                // Using Code as the document id makes a save for an existing code replace that
                // document instead of adding another.
                MutableDocument mutableDoc = new MutableDocument(ProductDto.Code, jsonString);

                ProductCollection.Save(mutableDoc);

                // These calls are awaited before navigating, so they run while the page is still
                // shown.
                await CloseModal("kt_modal_customer");
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");

                navigationManager.NavigateTo("product/list", false, false);                
            }
            catch (Exception ex)
            {
                // Any exception from serialising or saving ends here. There is no navigation, so
                // the user can retry.
                await ShowToast(ToastLevel.Error, "Error", "An erro as occured");
            }
        }

        /// <summary>
        /// Prepares adjustModel for a new entry and opens the Adjust Stock modal. Every input the
        /// modal binds is reset, so values from a previous submission do not carry over into the
        /// next one.
        /// </summary>
        private async Task AdjustStock(InventoryAdjustment record)
        {
            adjustModel.AdjustmentDate = DateTimeOffset.Now;
            // Product is set only on the edit path, which is also the only path that renders the
            // Adjust Stock button calling this method.
            adjustModel.ProductCode = adjustModel.Product.Code;
            // Starting from an empty batch and zero quantities keeps the three quantity fields
            // consistent: 0 available plus 0 adjusted equals 0 new.
            adjustModel.BatchNo = string.Empty;
            adjustModel.QtyAvailable = 0;
            adjustModel.QtyAdjusted = 0;
            adjustModel.NewQty = 0;
            adjustModel.Reason = string.Empty;
            adjustModel.Description = string.Empty;
            adjustModel.ReferenceNumber = string.Empty;

            // Opens the modal by its element id, which matches the modal div rendered further
            // down.
            await OpenModal("kt_modal_adjuststock");

            // Re-renders so the modal's bound inputs show the cleared values.
            StateHasChanged();
        }
        
        /// <summary>
        /// Shows one stored adjustment in InventoryAdjustmentComponent. It sets the component's
        /// RefNo, lets the component load the record, then opens that component's modal. The
        /// reference is assigned during rendering, so this works from the grid's Details action
        /// once the page has rendered. Changes saved in that component come back through
        /// OnSubmitSuccessful, which calls ReloadData.
        /// </summary>
        private async Task ViewAdjustStock(string refNo)
        {            
            adjustmentComponent.RefNo = refNo;
            await adjustmentComponent.ViewAdjustment(refNo);

            await OpenModal("kt_modal_inventoryadjustment");
        }

        /// <summary>
        /// Saves one manual adjustment from the modal and applies it to the matching inventory
        /// batch. The batch row is looked up by product code and batch number before anything is
        /// written. The adjustment is saved first and the inventory change second, so an exception
        /// in the inventory step leaves the adjustment stored without its stock change. Declining
        /// the confirmation writes nothing and leaves the modal open.
        /// </summary>
        private async Task OnAdjustValidSubmit()
        {
            try
            {
                // Nothing below runs unless the user confirms.
                if(await ConfirmAction("Are you sure?"))
                {
                    // Shows the submit button's busy state. Both exits below, success and the
                    // catch, turn it off again.
                    await OnIndicator("kt_modal_add_adjust_submit");

                    // RefNo is "R" plus yyMMddHHmmss plus milliseconds. These are fixed-width
                    // digits, so string order follows creation time, which CheckIfLast relies on.
                    adjustModel.RefNo = $"R{DateTime.Now:yyMMddHHmmssfff}";

                    // Id is a new GUID in the 32-digit "N" form and is separate from RefNo; the
                    // grid, CheckIfLast and DeleteAdjustment look records up by RefNo. Status and
                    // AdjustmentType are fixed to "Adjusted" and "Manual", so records from this
                    // form never match the "automation" type that DeleteAdjustment refuses to
                    // delete.
                    InventoryAdjustment InventoryAdjustmentDto = new InventoryAdjustment
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        AdjustmentDate = adjustModel.AdjustmentDate,
                        RefNo = adjustModel.RefNo,
                        ProductCode = adjustModel.ProductCode,
                        Reason = adjustModel.Reason,
                        Description = adjustModel.Description,
                        QtyAvailable = adjustModel.QtyAvailable,
                        QtyAdjusted = adjustModel.QtyAdjusted,
                        NewQty = adjustModel.NewQty,
                        CreatedBy = CurrentUserProfile.id,
                        CreatedDate = DateTimeOffset.Now,
                        ReferenceNumber = adjustModel.ReferenceNumber,
                        Status = "Adjusted",
                        Price = adjustModel.Price,
                        AdjustmentType = "Manual",
                        EmployeeNo = CurrentUserProfile.EmployeeNo,
                        BatchNo = adjustModel.BatchNo
                    };

                    string jsonString = InventoryAdjustmentDto.ToJson();

                    // The GUID becomes the document id, so each submission adds a new document.
                    MutableDocument mutableDoc = new MutableDocument(InventoryAdjustmentDto.Id, jsonString);

                    // Selects the batch row for this product and batch number. An empty BatchNo
                    // matches only rows whose stored batchNo is an empty string.
                    IQuery inquery = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");

                    Parameters invParameter = new Parameters();
                    invParameter.SetString("productCode", adjustModel.ProductCode);
                    invParameter.SetString("batchNo", adjustModel.BatchNo);
                    inquery.Parameters = invParameter;

                    // Only the first matching row is used, even if several share the same product
                    // and batch.
                    var inventory = inquery.Execute().AllResults().FirstOrDefault();

                    var inventoryDto = inventory != null ? inventory.ToCObject<Inventory>() : null;

                    // The adjustment is stored before the inventory change.
                    InventoryAdjCollection.Save(mutableDoc);

                    // An existing batch row is moved by QtyAdjusted. Without one, a new row is
                    // created that holds NewQty.
                    if (inventoryDto != null)
                    {
                        // The document is fetched by the id read from the query and edited through
                        // ToMutable, so only qty, updatedBy and updatedDate change while the other
                        // stored properties stay as they are. If the document has gone since the
                        // query, the inventory is left unchanged.
                        Document invDoc = InventoryCollection.GetDocument(inventoryDto.Id);

                        if (invDoc != null)
                        {
                            MutableDocument invMutableDoc = invDoc.ToMutable();

                            // Qty is the stored qty incremented by QtyAdjusted.
                            // For example, 40 stored and an adjustment of -5 stores 35.
                            int currentQty = invMutableDoc.GetInt("qty");
                            invMutableDoc.SetInt("qty", currentQty + InventoryAdjustmentDto.QtyAdjusted);
                            // The inventory row records EmployeeNo as its updater, while the
                            // adjustment's CreatedBy holds CurrentUserProfile.id.
                            invMutableDoc.SetString("updatedBy", CurrentUserProfile.EmployeeNo);
                            invMutableDoc.SetDate("updatedDate", DateTimeOffset.Now);

                            InventoryCollection.Save(invMutableDoc);
                        }
                    }
                    else
                    {
                        // A batch with no row yet starts at NewQty, which QtyAdjustedChangeHandler
                        // keeps equal to QtyAvailable plus QtyAdjusted. For example, with
                        // QtyAvailable 0, an adjustment of 12 gives NewQty 12, and the new row
                        // stores 12.
                        Inventory invDto = new Inventory
                        {
                            Id = Guid.NewGuid().ToString("N"),
                            ProductCode = InventoryAdjustmentDto.ProductCode,
                            BatchNo = InventoryAdjustmentDto.BatchNo,
                            Qty = InventoryAdjustmentDto.NewQty,
                            UpdatedBy = CurrentUserProfile.EmployeeNo,
                            UpdatedDate = DateTimeOffset.Now
                        };

                        string jsonString1 = invDto.ToJson();

                        MutableDocument mutableDoc1 = new MutableDocument(invDto.Id, jsonString1);

                        InventoryCollection.Save(mutableDoc1);
                    }

                    // The indicator is turned off and the toast shown before reloading, so the
                    // user sees success even if ReloadData then throws into the catch.
                    await OffIndicator("kt_modal_add_adjust_submit");
                    await ShowToast(ToastLevel.Success, "Success", "Record Updates");

                    // model.Code names the product to reload. On the edit path, it is the same
                    // product as adjustModel.ProductCode.
                    ReloadData(model.Code);

                    // The modal closes only on success. After a failure it stays open with the
                    // entered values.
                    await CloseModal("kt_modal_adjuststock");                    
                }
             }
            catch (Exception ex)
            {
                await OffIndicator("kt_modal_add_adjust_submit");
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }

        }

        /// <summary>
        /// Reports whether refNo belongs to the adjustment that sorts last by refNo. For refNos
        /// created by OnAdjustValidSubmit, which are "R" plus fixed-width time digits, the last in
        /// string order is the most recently created. The query has no product filter, so true
        /// means refNo is the newest adjustment of any product. With no stored adjustments,
        /// latestAdj is null, the comparison throws, and the catch returns false, as it does for
        /// any other exception.
        /// </summary>
        private async Task<bool> CheckIfLast(string refNo)
        {
            try
            {
                // Reads every stored adjustment, ordered by refNo, on each call.
                IQuery InventoryAdjQuery = InventoryAdjCollection.CreateQuery("select * from _.inventoryAdjustment order by refNo");
                
                var latestAdj = InventoryAdjQuery.Execute().AllResults()?.ToList().ToCObjects<InventoryAdjustment>("inventoryAdjustment").LastOrDefault();

                if (latestAdj.RefNo == refNo)
                {
                    return true;

                }
                else
                {
                    return false;
                }

                
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes an adjustment and reverses its effect on stock. Three gates run in order: the
        /// user must confirm; the record must not have type "automation", an exact case-sensitive
        /// match; and CheckIfLast must report it as the newest. As a result, adjustments can only
        /// be undone from the most recent backwards. All stored documents sharing the refNo are
        /// deleted, and each one's QtyAdjusted is subtracted from its batch row.
        /// </summary>
        private async Task DeleteAdjustment(InventoryAdjustmentVM adjustment)
        {
            try
            {
                // Cancelling returns before any check or write.
                if(!await ConfirmDeleteDialog(""))
                {
                    return;
                }

                if (adjustment.AdjustmentType == "automation")
                {
                    await Alert(ToastLevel.Error, "Sorry! Cannot delete autoamtion adjustment", "btn btn-danger");

                    return;
                }

                // A false result, including one caused by an exception inside CheckIfLast, blocks
                // the delete with the alert below.
                if (!await CheckIfLast(adjustment.RefNo))
                {
                    await Alert(ToastLevel.Error, "Sorry! Past adjustment record exist for this product", "btn btn-danger");

                    return;
                }


                // The refNo may match more than one document, and the loop handles each one.
                IQuery InventoryAdjQuery = InventoryAdjCollection.CreateQuery("select * from _.inventoryAdjustment where refNo=$refNo");

                Parameters invAdjParameter = new Parameters();
                invAdjParameter.SetString("refNo", adjustment.RefNo);
                InventoryAdjQuery.Parameters = invAdjParameter;

                var inventoryAdj = InventoryAdjQuery.Execute().AllResults().ToList().ToCObjects<InventoryAdjustment>("inventoryAdjustment");
               
                foreach (var rec in inventoryAdj)
                {
                    // QtyAdjusted is taken into a local before the document is deleted, and the
                    // subtraction below uses that local.
                    int adjust = rec.QtyAdjusted;                   

                    // A document that is already gone is skipped here, but its stock is still
                    // reversed below.
                    Document doc = InventoryAdjCollection.GetDocument(rec.Id);

                    if(doc != null)
                    {
                        InventoryAdjCollection.Delete(doc);
                    }
                    
                    // Finds the batch row by the product code and batch number stored on the
                    // adjustment itself, not by the current page's Code.
                    IQuery inventoryQuery = InventoryCollection.CreateQuery("select a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a where a.productCode=$productCode and a.batchNo=$batchNo");

                    Parameters invParameter = new Parameters();
                    invParameter.SetString("productCode", rec.ProductCode);
                    invParameter.SetString("batchNo", rec.BatchNo);
                    inventoryQuery.Parameters = invParameter;

                    var inventory = inventoryQuery.Execute().AllResults()?.FirstOrDefault();

                    var inventoryDto = inventory != null ? inventory.ToCObject<Inventory>() : null;

                    if (inventoryDto != null)
                    {
                        Document invDoc = InventoryCollection.GetDocument(inventoryDto.Id);

                        if (invDoc != null)
                        {
                            MutableDocument invMutableDoc = invDoc.ToMutable();

                            int currentQty = invMutableDoc.GetInt("qty");

                            // Subtracting the adjusted amount reverses the earlier increment. A
                            // batch at 52 after an adjustment of +12 returns to 40, and a batch
                            // created at 12 by a +12 adjustment on a new batch returns to 0. The
                            // row itself is kept even at 0.
                            invMutableDoc.SetInt("qty", currentQty - adjust);
                            invMutableDoc.SetString("updatedBy", CurrentUserProfile.EmployeeNo);
                            invMutableDoc.SetDate("updatedDate", DateTimeOffset.Now);

                            InventoryCollection.Save(invMutableDoc);
                        }
                    }
                }

                // Reached after every matching document has been processed. The grid and model are
                // then reloaded.
                await ShowToast(ToastLevel.Success, "Success", "Record Updates");

                ReloadData(model.Code);

            }
            catch (Exception ex)
            {
                // Any exception, including one thrown partway through the loop, shows only an
                // error toast. Documents already deleted and rows already changed stay that way,
                // and the grid is not reloaded.
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }

        }

        /// <summary>
        /// Sets QtyAvailable from the stored qty of the chosen batch. ItemData is null when the
        /// selection is cleared, which resets QtyAvailable to 0. Otherwise the batch is looked up
        /// in Inventories for the current Code; when none matches, QtyAvailable keeps its previous
        /// value. NewQty is not recalculated here, so it updates only when QtyAdjusted next
        /// changes.
        /// </summary>
        public async Task BatchNoValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string> args)
        {
            var batchNo = args.ItemData;

            if (batchNo == null)
            {
                adjustModel.QtyAvailable = 0;
                return;
            }

            var inventory = Inventories.FirstOrDefault(i => i.BatchNo == batchNo && i.ProductCode == Code);

            if (inventory != null)
            {
                // Qty is nullable on Inventory. Value throws InvalidOperationException when it is
                // null, and nothing here catches it.
                adjustModel.QtyAvailable = inventory.Qty.Value;
            }
                
        }

        /// <summary>
        /// Keeps NewQty equal to QtyAvailable plus the entered adjustment. For example, 40
        /// available and an entry of -5 gives a NewQty of 35. args.Value is the new entry itself,
        /// so the result does not depend on whether QtyAdjusted has already been written.
        /// </summary>
        private void QtyAdjustedChangeHandler(ChangeEventArgs<int> args, InventoryAdjustmentVM item)
        {
            var qty = args.Value;

            item.NewQty = (item.QtyAvailable + qty);
        }

        /// <summary>
        /// The inverse of QtyAdjustedChangeHandler: it derives the adjustment from a new on-hand
        /// figure as NewQty minus QtyAvailable. For example, entering 35 against 40 available gives
        /// -5.
        /// </summary>
        private void QtyOnHandChangeHandler(ChangeEventArgs<int> args, InventoryAdjustmentVM item)
        {
            var newQty = args.Value;

            item.QtyAdjusted = (newQty - item.QtyAvailable);
        }

        /// <summary>
        /// Module reference for the page's own script, set on the first render.
        /// </summary>
        IJSObjectReference _jsModule;

        /// <summary>
        /// Runs the imports after the first render, where JS interop calls can be made. Later
        /// renders skip them, so each module is imported once per page instance. The form-repeater
        /// bundle's reference is not kept, while the page's own module is stored in _jsModule.
        /// </summary>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await Task.Run(async () => { return await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/ALLALIO.RCLComponent/assets/plugins/custom/formrepeater/formrepeater.bundle.js"); });

                var test = await Task.Run(async () => { return await jsRuntime.InvokeAsync<IJSObjectReference>("import", "./_content/ALLALIO.RCLComponent/Pages/Products/ProductForm.razor.js"); });

                _jsModule = test;
            }
        }

        /// <summary>
        /// Removes the discount whose Id matches; with duplicate Ids, the first match goes.
        /// FindIndex returns -1 when no Id matches, and RemoveAt(-1) then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        void OnDelete(DiscountModel listDataModel)
        {
            discounts.RemoveAt(discounts.ToList().FindIndex(e => e.Id == listDataModel.Id));
        }

        /// <summary>
        /// Appends a discount row with zero quantity and percentage, using the current count as its
        /// Id. With three rows (Ids 0, 1 and 2), the new row gets 3. After a removal, the count can
        /// equal an Id still present: removing Id 1 from 0, 1, 2 and then adding gives a second Id
        /// 2.
        /// </summary>
        void AddItem()
        {
            int discountCount = discounts != null ? discounts.Count() : 0;

            discounts.Add(new DiscountModel()
            {
                Id = discountCount,
                Qty = 0,
                Percentage = 0,
            });
        }

        /// <summary>
        /// Event handler with the (sender, EventArgs) shape that only queues a re-render.
        /// </summary>
        private async void RealmChanged(object sender, EventArgs eventArgs)
        {
            StateHasChanged();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Renders the page header, the product form with its General and Adjustment tabs, the
        /// Adjust Stock modal and the adjustment detail component. Each builder call takes a
        /// sequence number that Blazor's diffing uses to match frames between renders, so a number
        /// must keep marking the same place in the markup. The back and Adjust Stock controls
        /// appear only when Code is set. The save, submit and delete controls each appear only for
        /// users holding the matching Permission claim.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "id", "kt_header");
            __builder.AddAttribute(2, "class", "header");
            __builder.AddAttribute(3, "data-kt-sticky", "true");
            __builder.AddAttribute(4, "data-kt-sticky-name", "header");
            __builder.AddAttribute(5, "data-kt-sticky-offset", "{default: '200px', lg: '300px'}");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "container-fluid d-flex align-items-stretch justify-content-between");
            __builder.AddAttribute(8, "id", "kt_header_container");
            __builder.AddMarkupContent(9, "<div class=\"page-title d-flex flex-column align-items-start justify-content-center flex-wrap me-lg-2 pb-2 pb-lg-0\" data-kt-swapper=\"true\" data-kt-swapper-mode=\"prepend\" data-kt-swapper-parent=\"{default: '#kt_content_container', lg: '#kt_header_container'}\"><h1 class=\"text-gray-900 fw-bold my-1 fs-2\">Product</h1>\r\n\t\t\t\r\n\t\t\t\r\n\t\t\t<ul class=\"breadcrumb fw-semibold fs-base my-1\"><li class=\"breadcrumb-item text-muted\"><a href=\"index.html\" class=\"text-muted text-hover-primary\">Home</a></li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-muted\">Product</li>\r\n\t\t\t\t<li class=\"breadcrumb-item text-gray-900\">Product Details</li></ul></div>\r\n\t\t\r\n\t\t");
            __builder.OpenComponent<TopWrapper>(10);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(11, "\r\n\r\n\r\n\r\n");
            __builder.OpenElement(12, "div");
            __builder.AddAttribute(13, "class", "content d-flex flex-column flex-column-fluid");
            __builder.AddAttribute(14, "id", "kt_content");
            __builder.OpenElement(15, "div");
            __builder.AddAttribute(16, "class", "container-xxl");
            __builder.AddAttribute(17, "id", "kt_content_container");
            // OnValidSubmit is called only when DataAnnotations validation on model passes.
            // Because model is replaced on reload, the form's EditContext is rebuilt along with
            // it.
            __builder.OpenComponent<EditForm>(18);
            __builder.AddComponentParameter(19, "Model", model);
            __builder.AddComponentParameter(20, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnValidSubmit));
            __builder.AddComponentParameter(21, "id", "kt_ecommerce_add_product_form");
            __builder.AddComponentParameter(22, "class", "form d-flex flex-column flex-lg-row");
            __builder.AddAttribute(23, "ChildContent", (RenderFragment<EditContext>)(context => __builder2 =>
            {
                __builder2.OpenComponent<DataAnnotationsValidator>(24);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(25, "\r\n\t\t\r\n\t\t\t");
                __builder2.OpenElement(26, "div");
                __builder2.AddAttribute(27, "class", "d-flex flex-column gap-7 gap-lg-10 w-100 w-lg-300px mb-7 me-lg-10");
                __builder2.OpenElement(28, "div");
                __builder2.AddAttribute(29, "class", "card card-flush py-4");
                __builder2.AddMarkupContent(30, "<div class=\"card-header\"><div class=\"card-title\"><h2>Thumbnail</h2></div></div>\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                __builder2.OpenElement(31, "div");
                __builder2.AddAttribute(32, "class", "card-body text-center pt-0");
                __builder2.AddMarkupContent(33, "<style>\r\n\t\t\t\t\t\t\t.image-input-placeholder {\r\n\t\t\t\t\t\t\t\tbackground-image: url('_content/ALLALIO.RCLComponent/assets/media/svg/files/blank-image.svg');\r\n\t\t\t\t\t\t\t\tbackground-size: cover;\r\n\t\t\t\t\t\t\t}\r\n\r\n\t\t\t\t\t\t\t[data-bs-theme=\"dark\"] .image-input-placeholder {\r\n\t\t\t\t\t\t\t\tbackground-image: url('_content/ALLALIO.RCLComponent/assets/media/svg/files/blank-image-dark.svg');\r\n\t\t\t\t\t\t\t}</style>\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(34, "div");
                __builder2.AddAttribute(35, "class", "image-input image-input-empty image-input-outline image-input-placeholder mb-3");
                __builder2.AddAttribute(36, "data-kt-image-input", "true");
                __builder2.OpenElement(37, "div");
                __builder2.AddAttribute(38, "class", "image-input-wrapper");
                // The thumbnail preview inserts model.ImageUrl unchanged into an inline
                // background-image style, so it follows whatever URL is typed into the field
                // below.
                __builder2.AddAttribute(39, "style", "background-image: url(" + model.ImageUrl + ")");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(40, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(41, "<label class=\"btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow\" data-kt-image-input-action=\"change\" data-bs-toggle=\"tooltip\" title=\"Change avatar\"><i class=\"ki-duotone ki-pencil fs-7\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t<input type=\"file\" name=\"avatar\" accept=\".png, .jpg, .jpeg\">\r\n\t\t\t\t\t\t\t\t<input type=\"hidden\" name=\"avatar_remove\"></label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(42, "<span class=\"btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow\" data-kt-image-input-action=\"cancel\" data-bs-toggle=\"tooltip\" title=\"Cancel avatar\"><i class=\"ki-duotone ki-cross fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i></span>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(43, "<span class=\"btn btn-icon btn-circle btn-active-color-primary w-25px h-25px bg-body shadow\" data-kt-image-input-action=\"remove\" data-bs-toggle=\"tooltip\" title=\"Remove avatar\"><i class=\"ki-duotone ki-cross fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i></span>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(44, "\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(45, "input");
                __builder2.AddAttribute(46, "class", "form-control form-control-sm");
                __builder2.AddAttribute(47, "type", "url");
                __builder2.AddAttribute(48, "value", BindConverter.FormatValue(model.ImageUrl));
                // Binds on the change event rather than on each keystroke, so model.ImageUrl and
                // the preview update when the field loses focus or Enter is pressed.
                __builder2.AddAttribute(49, "onchange", EventCallback.Factory.CreateBinder(this, __value => model.ImageUrl = __value, model.ImageUrl));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(50, "\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                __builder2.AddMarkupContent(51, "<div class=\"text-muted fs-7\">Set the product thumbnail image. Only *.png, *.jpg and *.jpeg image files are accepted</div>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(52, "\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
                __builder2.OpenElement(53, "div");
                __builder2.AddAttribute(54, "class", "card card-flush py-4");
                __builder2.OpenElement(55, "div");
                __builder2.AddAttribute(56, "class", "card-header");
                __builder2.AddMarkupContent(57, "<div class=\"card-title\"><h2>Status</h2></div>\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(58, "div");
                __builder2.AddAttribute(59, "class", "card-toolbar");
                __builder2.OpenElement(60, "div");
                __builder2.AddAttribute(61, "class", "rounded-circle " + (model.Status == "Active" ? "bg-success" : "bg-danger") + " bg-success w-15px h-15px");
                __builder2.AddAttribute(62, "id", "kt_ecommerce_add_product_status");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(63, "\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                __builder2.OpenElement(64, "div");
                __builder2.AddAttribute(65, "class", "card-body pt-0");
                // The fixed options "Active" and "Inactive" are stored as-is in model.Status, and
                // the status dot's class is chosen by comparing against "Active".
                __builder2.OpenComponent<SfDropDownList<string, string>>(66);
                __builder2.AddComponentParameter(67, "Placeholder", "Select an option");
                __builder2.AddComponentParameter(68, "DataSource", (IEnumerable<string>)new string[] { "Active", "Inactive" });
                __builder2.AddComponentParameter(69, "Value", model.Status);
                __builder2.AddComponentParameter(70, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => model.Status = __value));
                __builder2.AddComponentParameter(71, "ValueExpression", (Expression<Func<string>>)(() => model.Status));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(72, "\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(73);
                __builder2.AddComponentParameter(74, "For", (Expression<Func<string>>)(() => model.Status));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(75, "\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                __builder2.AddMarkupContent(76, "<div class=\"text-muted fs-7\">Set the product status.</div>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(77, "\r\n\t\t\t\r\n\t\t\t\r\n\t\t\t");
                __builder2.OpenElement(78, "div");
                __builder2.AddAttribute(79, "class", "d-flex flex-column flex-row-fluid gap-7 gap-lg-10");
                __builder2.OpenElement(80, "ul");
                __builder2.AddAttribute(81, "class", "nav nav-custom nav-tabs nav-line-tabs nav-line-tabs-2x border-0 fs-4 fw-semibold mb-n2");
                __builder2.AddMarkupContent(82, "<li class=\"nav-item\"><a class=\"nav-link text-active-primary pb-4 active\" data-bs-toggle=\"tab\" href=\"#kt_ecommerce_add_product_general\">General</a></li>\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                __builder2.AddMarkupContent(83, "<li class=\"nav-item\"><a class=\"nav-link text-active-primary pb-4\" data-bs-toggle=\"tab\" href=\"#kt_ecommerce_add_product_adjustment\">Adjustment</a></li>");
                // The back link and Adjust Stock button exist only on the edit route, which is the
                // only route where adjustModel.Product is set.
                if (Code != null)
                {
                    __builder2.OpenElement(84, "li");
                    __builder2.AddAttribute(85, "class", "nav-item ms-auto");
                    __builder2.AddMarkupContent(86, "<a href=\"product/list\" class=\"btn btn-icon btn-light-primary btn-active-secondary btn-sm\"><i class=\"ki-duotone ki-left fs-2\"></i></a>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                    __builder2.OpenComponent<AuthorizeView>(87);
                    __builder2.AddAttribute(88, "Authorized", (RenderFragment<AuthenticationState>)(authContext => __builder3 =>
                    {
                        // HasClaim compares both the claim type and its value. A user without this
                        // exact claim gets no Adjust Stock button, the only control on the page
                        // that starts a new adjustment.
                        if (authContext.User.HasClaim("Permission", "Permission.InventoryAdjustment.Create"))
                        {
                            __builder3.OpenElement(89, "a");
                            __builder3.AddAttribute(90, "role", "button");
                            __builder3.AddAttribute(91, "class", "btn btn-primary btn-sm");
                            __builder3.AddAttribute(92, "onclick", EventCallback.Factory.Create(this, () => AdjustStock(new InventoryAdjustment())));
                            __builder3.AddMarkupContent(93, "\r\n\t\t\t\t\t\t\t\tAdjust Stock\r\n\t\t\t\t\t\t\t");
                            __builder3.CloseElement();
                        }
                    }));
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
                __builder2.AddMarkupContent(94, "\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
                __builder2.OpenElement(95, "div");
                __builder2.AddAttribute(96, "class", "tab-content");
                __builder2.OpenElement(97, "div");
                __builder2.AddAttribute(98, "class", "tab-pane fade show active e-bigger");
                __builder2.AddAttribute(99, "id", "kt_ecommerce_add_product_general");
                __builder2.AddAttribute(100, "role", "tab-panel");
                __builder2.OpenElement(101, "div");
                __builder2.AddAttribute(102, "class", "d-flex flex-column gap-7 gap-lg-10");
                __builder2.OpenElement(103, "div");
                __builder2.AddAttribute(104, "class", "card card-flush py-4");
                __builder2.AddMarkupContent(105, "<div class=\"card-header\"><div class=\"card-title\"><h2>General</h2></div></div>\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationSummary>(106);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(107, "\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(108, "div");
                __builder2.AddAttribute(109, "class", "card-body pt-0");
                __builder2.OpenElement(110, "div");
                __builder2.AddAttribute(111, "class", "mb-10 fv-row");
                __builder2.AddMarkupContent(112, "<label class=\"required form-label\">Product Name</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(113, "input");
                __builder2.AddAttribute(114, "type", "text");
                __builder2.AddAttribute(115, "name", "product_name");
                __builder2.AddAttribute(116, "class", "form-control mb-2");
                __builder2.AddAttribute(117, "placeholder", "Product name");
                __builder2.AddAttribute(118, "value", BindConverter.FormatValue(model.Name));
                __builder2.AddAttribute(119, "onchange", EventCallback.Factory.CreateBinder(this, __value => model.Name = __value, model.Name));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(120, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(121, "<div class=\"text-muted fs-7\">A product name is required and recommended to be unique.</div>\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(122);
                __builder2.AddComponentParameter(123, "For", (Expression<Func<string>>)(() => model.Name));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(124, "\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(125, "div");
                __builder2.AddAttribute(126, "class", "mb-10 fv-row");
                __builder2.AddMarkupContent(127, "<label class=\"required form-label\">Brand</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                // Value maps to the brand's Id and Text to its BrandName. model.ProductBrandId
                // therefore holds an id, and on load it is filled from
                // product.Brand.Id.ToString().
                __builder2.OpenComponent<SfDropDownList<string, ProductBrand>>(128);
                __builder2.AddComponentParameter(129, "Placeholder", "Select Brand");
                __builder2.AddComponentParameter(130, "DataSource", (IEnumerable<ProductBrand>)Brands);
                __builder2.AddComponentParameter(131, "Value", model.ProductBrandId);
                __builder2.AddComponentParameter(132, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => model.ProductBrandId = __value));
                __builder2.AddComponentParameter(133, "ValueExpression", (Expression<Func<string>>)(() => model.ProductBrandId));
                __builder2.AddAttribute(134, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListFieldSettings>(135);
                    __builder3.AddComponentParameter(136, "Value", "Id");
                    __builder3.AddComponentParameter(137, "Text", "BrandName");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(138, "\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(139);
                __builder2.AddComponentParameter(140, "For", (Expression<Func<string>>)(() => model.ProductBrandId));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(141, "\r\n\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(142, "div");
                __builder2.AddAttribute(143, "class", "row mb-10");
                __builder2.OpenElement(144, "div");
                __builder2.AddAttribute(145, "class", "col-md-6 fv-row");
                __builder2.AddMarkupContent(146, "<label class=\"required form-label\">Category</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t");
                // As with brands, the chosen category's Id is stored in model.ProductCategoryId
                // and its Name is shown.
                __builder2.OpenComponent<SfDropDownList<string, ProductCategory>>(147);
                __builder2.AddComponentParameter(148, "Placeholder", "Select Category");
                __builder2.AddComponentParameter(149, "DataSource", (IEnumerable<ProductCategory>)Categories);
                __builder2.AddComponentParameter(150, "Value", model.ProductCategoryId);
                __builder2.AddComponentParameter(151, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => model.ProductCategoryId = __value));
                __builder2.AddComponentParameter(152, "ValueExpression", (Expression<Func<string>>)(() => model.ProductCategoryId));
                __builder2.AddAttribute(153, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListFieldSettings>(154);
                    __builder3.AddComponentParameter(155, "Value", "Id");
                    __builder3.AddComponentParameter(156, "Text", "Name");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(157, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(158);
                __builder2.AddComponentParameter(159, "For", (Expression<Func<string>>)(() => model.ProductCategoryId));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(160, "\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(161, "div");
                __builder2.AddAttribute(162, "class", "col-md-6 fv-row");
                __builder2.AddMarkupContent(163, "<label class=\"required form-label\">Size</label>\r\n\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t");
                // The chosen size's Id is stored in model.ProductSizeId, and its Size text is
                // shown.
                __builder2.OpenComponent<SfDropDownList<string, ProductSize>>(164);
                __builder2.AddComponentParameter(165, "Placeholder", "Select Size");
                __builder2.AddComponentParameter(166, "DataSource", (IEnumerable<ProductSize>)Sizes);
                __builder2.AddComponentParameter(167, "Value", model.ProductSizeId);
                __builder2.AddComponentParameter(168, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => model.ProductSizeId = __value));
                __builder2.AddComponentParameter(169, "ValueExpression", (Expression<Func<string>>)(() => model.ProductSizeId));
                __builder2.AddAttribute(170, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListFieldSettings>(171);
                    __builder3.AddComponentParameter(172, "Value", "Id");
                    __builder3.AddComponentParameter(173, "Text", "Size");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(174, "\r\n\r\n\t\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(175);
                __builder2.AddComponentParameter(176, "For", (Expression<Func<string>>)(() => model.ProductSizeId));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(177, "\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(178, "div");
                __builder2.AddAttribute(179, "class", "mb-10 fv-row");
                __builder2.AddMarkupContent(180, "<label class=\"form-label\">Description</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(181, "textarea");
                __builder2.AddAttribute(182, "rows", "3");
                __builder2.AddAttribute(183, "class", "form-control mb-2");
                __builder2.AddAttribute(184, "value", BindConverter.FormatValue(model.Description));
                __builder2.AddAttribute(185, "onchange", EventCallback.Factory.CreateBinder(this, __value => model.Description = __value, model.Description));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(186, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(187, "<div class=\"text-muted fs-7\">Set a description to the product for better visibility.</div>\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(188);
                __builder2.AddComponentParameter(189, "For", (Expression<Func<string>>)(() => model.Description));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(190, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenElement(191, "div");
                __builder2.AddAttribute(192, "class", "card card-flush py-4");
                __builder2.AddMarkupContent(193, "<div class=\"card-header\"><div class=\"card-title\"><h2>Pricing</h2></div></div>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(194, "div");
                __builder2.AddAttribute(195, "class", "card-body pt-0");
                __builder2.OpenElement(196, "div");
                __builder2.AddAttribute(197, "class", "mb-10 fv-row");
                __builder2.AddMarkupContent(198, "<label class=\"required form-label\">Base Price</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n");
                // TValue is double? and both Value and Text map to Price, so choosing an entry
                // stores the amount itself in model.Price. The item template shows each price next
                // to its description.
                __builder2.OpenComponent<SfDropDownList<double?, ProductPrice>>(199);
                __builder2.AddComponentParameter(200, "DataSource", (IEnumerable<ProductPrice>)Prices);
                __builder2.AddComponentParameter(201, "Value", model.Price);
                __builder2.AddComponentParameter(202, "ValueChanged", EventCallback.Factory.Create<double?>(this, __value => model.Price = __value));
                __builder2.AddComponentParameter(203, "ValueExpression", (Expression<Func<double?>>)(() => model.Price));
                __builder2.AddAttribute(204, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListTemplates<ProductPrice>>(205);
                    __builder3.AddAttribute(206, "ItemTemplate", (RenderFragment<ProductPrice>)(price => __builder4 =>
                    {
                        __builder4.OpenElement(207, "div");
                        __builder4.AddAttribute(208, "class", "d-flex flex-row");
                        __builder4.OpenElement(209, "span");
                        __builder4.AddContent(210, price.Price);
                        __builder4.CloseElement();
                        __builder4.AddMarkupContent(211, "\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenElement(212, "span");
                        __builder4.AddAttribute(213, "class", "text-end");
                        __builder4.AddContent(214, price.Description);
                        __builder4.CloseElement();
                        __builder4.CloseElement();
                    }));
                    __builder3.CloseComponent();
                    __builder3.AddMarkupContent(215, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                    __builder3.OpenComponent<DropDownListFieldSettings>(216);
                    __builder3.AddComponentParameter(217, "Value", "Price");
                    __builder3.AddComponentParameter(218, "Text", "Price");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(219, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(220, "<div class=\"text-muted fs-7\">Set the product price.</div>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<double?>>(221);
                __builder2.AddComponentParameter(222, "For", (Expression<Func<double?>>)(() => model.Price));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(223, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenElement(224, "div");
                __builder2.AddAttribute(225, "class", "card card-flush py-4");
                __builder2.AddMarkupContent(226, "<div class=\"card-header\"><div class=\"card-title\"><h2>Inventory</h2></div></div>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(227, "div");
                __builder2.AddAttribute(228, "class", "card-body pt-0");
                __builder2.OpenElement(229, "div");
                __builder2.AddAttribute(230, "class", "mb-10 row");
                __builder2.OpenElement(231, "div");
                __builder2.AddAttribute(232, "class", "col-md-6 fv-row");
                __builder2.AddMarkupContent(233, "<label class=\"required form-label\">Quantity</label>\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t");
                // Read-only display of the product's stored qty. The user cannot type here, so
                // model.Qty changes only when model is reloaded or built anew.
                __builder2.OpenElement(234, "input");
                __builder2.AddAttribute(235, "name", "shelf");
                __builder2.AddAttribute(236, "class", "form-control mb-2");
                __builder2.AddAttribute(237, "placeholder", "In warehouse");
                __builder2.AddAttribute(238, "readonly");
                __builder2.AddAttribute(239, "value", BindConverter.FormatValue(model.Qty));
                __builder2.AddAttribute(240, "onchange", EventCallback.Factory.CreateBinder(this, __value => model.Qty = __value, model.Qty));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(241, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<int?>>(242);
                __builder2.AddComponentParameter(243, "For", (Expression<Func<int?>>)(() => model.Qty));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(244, "\r\n\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t");
                __builder2.AddMarkupContent(245, "<div class=\"text-muted fs-7\">Enter the product quantity.</div>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(246, "\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(247, "div");
                __builder2.AddAttribute(248, "class", "col-md-6 fv-row");
                __builder2.AddMarkupContent(249, "<label class=\"required form-label\">Unit</label>\r\n\t\t\t\t\t\t\t\t\t\t\t");
                // The chosen unit's Id is stored in model.UomId, and its Unit text is shown.
                __builder2.OpenComponent<SfDropDownList<string, Uom>>(250);
                __builder2.AddComponentParameter(251, "Placeholder", "Select Unit");
                __builder2.AddComponentParameter(252, "DataSource", (IEnumerable<Uom>)Uoms);
                __builder2.AddComponentParameter(253, "Value", model.UomId);
                __builder2.AddComponentParameter(254, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => model.UomId = __value));
                __builder2.AddComponentParameter(255, "ValueExpression", (Expression<Func<string>>)(() => model.UomId));
                __builder2.AddAttribute(256, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListFieldSettings>(257);
                    __builder3.AddComponentParameter(258, "Value", "Id");
                    __builder3.AddComponentParameter(259, "Text", "Unit");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(260, "\r\n\r\n\t\t\t\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(261);
                __builder2.AddComponentParameter(262, "For", (Expression<Func<string>>)(() => model.UomId));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(263, "\r\n\t\t\t\t\t\t\t\t\t<div class=\"mb-10 row\"></div>");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(264, "\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(265, "div");
                __builder2.AddAttribute(266, "class", "d-flex justify-content-end mt-10 me-10");
                __builder2.AddMarkupContent(267, "<a href=\"product/list\" id=\"kt_ecommerce_add_product_cancel\" class=\"btn btn-light me-5\">Cancel</a>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                // Without Permission.Products.Create the submit button is not rendered, so such a
                // user can view the form but has no button to save it.
                __builder2.OpenComponent<AuthorizeView>(268);
                __builder2.AddAttribute(269, "Authorized", (RenderFragment<AuthenticationState>)(authContext => __builder3 =>
                {
                    if (authContext.User.HasClaim("Permission", "Permission.Products.Create"))
                    {
                        __builder3.AddMarkupContent(270, "<button type=\"submit\" id=\"kt_ecommerce_add_product_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Save Changes</span>\r\n\t\t\t\t\t\t\t\t<span class=\"indicator-progress\">\r\n\t\t\t\t\t\t\t\t\tPlease wait...\r\n\t\t\t\t\t\t\t\t\t<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button>");
                    }
                }));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(271, "\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                __builder2.OpenElement(272, "div");
                __builder2.AddAttribute(273, "class", "tab-pane fade show");
                __builder2.AddAttribute(274, "id", "kt_ecommerce_add_product_adjustment");
                __builder2.AddAttribute(275, "role", "tab-panel");
                __builder2.OpenElement(276, "div");
                __builder2.AddAttribute(277, "class", "d-flex flex-column gap-7 gap-lg-10");
                __builder2.OpenElement(278, "div");
                __builder2.AddAttribute(279, "class", "card card-flush py-4");
                __builder2.OpenElement(280, "div");
                __builder2.AddAttribute(281, "class", "card-header");
                __builder2.AddMarkupContent(282, "<div class=\"card-title\"><h2>Inventory Adjustment</h2></div>\r\n\r\n\t\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(283, "div");
                __builder2.AddAttribute(284, "class", "card-toolbar flex-row-fluid justify-content-end gap-5");
                __builder2.OpenElement(285, "button");
                __builder2.AddAttribute(286, "type", "button");
                __builder2.AddAttribute(287, "class", "btn btn-light-primary btn-sm");
                // Reloads model and the adjustment grid through ReloadData. This call sits outside
                // any try block, unlike the reloads after saving or deleting.
                __builder2.AddAttribute(288, "onclick", EventCallback.Factory.Create(this, () => ReloadData(model.Code)));
                __builder2.AddMarkupContent(289, "<i class=\"ki-duotone ki-arrows-circle fs-2\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t\t\t\t\t\t<span class=\"path2\"></span></i>Refresh\r\n\t\t\t\t\t\t\t\t\t\t");
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(290, "\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationSummary>(291);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(292, "\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t");
                __builder2.OpenElement(293, "div");
                __builder2.AddAttribute(294, "class", "card-body pt-0");
                // StockAdjustments is the data source, and it is replaced whenever
                // LoadProductAdjustment runs.
                __builder2.OpenComponent<SfGrid<InventoryAdjustmentVM>>(295);
                __builder2.AddComponentParameter(296, "DataSource", (IEnumerable<InventoryAdjustmentVM>)StockAdjustments);
                __builder2.AddComponentParameter(297, "AllowSorting", true);
                __builder2.AddComponentParameter(298, "AllowResizing", true);
                __builder2.AddComponentParameter(299, "AllowTextWrap", true);
                __builder2.AddComponentParameter(300, "RowHeight", 60d);
                __builder2.AddComponentParameter(301, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<GridColumns>(302);
                    __builder3.AddAttribute(303, "ChildContent", (RenderFragment)(__builder4 =>
                    {
                        // Hidden from view but kept on each row, so the Details and Delete actions
                        // can pass RefNo.
                        __builder4.OpenComponent<GridColumn>(304);
                        __builder4.AddComponentParameter(305, "Field", "RefNo");
                        __builder4.AddComponentParameter(306, "HeaderText", "REFNO");
                        __builder4.AddComponentParameter(307, "Width", "120");
                        __builder4.AddComponentParameter(308, "Visible", false);
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(309, "\r\n\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(310);
                        // Typed as a date column and shown day first, without the time part.
                        __builder4.AddComponentParameter(311, "Field", "AdjustmentDate");
                        __builder4.AddComponentParameter(312, "HeaderText", "Date");
                        __builder4.AddComponentParameter(313, "Width", "100");
                        __builder4.AddComponentParameter(314, "Type", Syncfusion.Blazor.Grids.ColumnType.Date);
                        __builder4.AddComponentParameter(315, "Format", "dd/MM/yyyy");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(316, "\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(317);
                        __builder4.AddComponentParameter(318, "Field", "Reason");
                        __builder4.AddComponentParameter(319, "HeaderText", "Reason");
                        __builder4.AddComponentParameter(320, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
                        __builder4.AddComponentParameter(321, "Width", "100");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(322, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(323);
                        __builder4.AddComponentParameter(324, "Field", "BatchNo");
                        __builder4.AddComponentParameter(325, "HeaderText", "Batch #");
                        __builder4.AddComponentParameter(326, "Width", "80");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(327, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(328);
                        __builder4.AddComponentParameter(329, "Field", "QtyAvailable");
                        __builder4.AddComponentParameter(330, "HeaderText", "Qty");
                        __builder4.AddComponentParameter(331, "Width", "80");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(332, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(333);
                        __builder4.AddComponentParameter(334, "Field", "QtyAdjusted");
                        __builder4.AddComponentParameter(335, "HeaderText", "Adjustment");
                        __builder4.AddComponentParameter(336, "Width", "110");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(337, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(338);
                        __builder4.AddComponentParameter(339, "Field", "NewQty");
                        __builder4.AddComponentParameter(340, "HeaderText", "New Qty ");
                        __builder4.AddComponentParameter(341, "Width", "100");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(342, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(343);
                        __builder4.AddComponentParameter(344, "Field", "Status");
                        __builder4.AddComponentParameter(345, "HeaderText", "Status");
                        __builder4.AddComponentParameter(346, "Width", "100");
                        // editContext is the row object. The as cast gives null for anything other
                        // than InventoryAdjustmentVM, and then the badge is empty.
                        __builder4.AddAttribute(347, "Template", (RenderFragment<object>)(editContext => __builder5 =>
                        {
                            var item = editContext as InventoryAdjustmentVM;
                            __builder5.OpenElement(348, "span");
                            __builder5.AddAttribute(349, "class", "bagde badge-light-info fs-6");
                            __builder5.AddContent(350, item != null ? item.Status : "");
                            __builder5.CloseElement();
                        }));
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(351, "\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(352);
                        __builder4.AddComponentParameter(353, "Field", "ReferenceNumber");
                        __builder4.AddComponentParameter(354, "HeaderText", "Reference #");
                        __builder4.AddComponentParameter(355, "ClipMode", Syncfusion.Blazor.Grids.ClipMode.EllipsisWithTooltip);
                        __builder4.AddComponentParameter(356, "Width", "120");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(357, "\r\n\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(358);
                        __builder4.AddComponentParameter(359, "Field", "Description");
                        __builder4.AddComponentParameter(360, "HeaderText", "Description");
                        __builder4.AddComponentParameter(361, "MinWidth", "100");
                        __builder4.AddComponentParameter(362, "Width", "120");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(363, "\r\n\r\n\t\t\t\t\t\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(364);
                        __builder4.AddComponentParameter(365, "Field", "AdjustmentType");
                        __builder4.AddComponentParameter(366, "HeaderText", "Type");
                        __builder4.AddComponentParameter(367, "Width", "100");
                        __builder4.CloseComponent();
                        __builder4.AddMarkupContent(368, "\r\n\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t");
                        __builder4.OpenComponent<GridColumn>(369);
                        __builder4.AddComponentParameter(370, "Width", "100");
                        __builder4.AddComponentParameter(371, "TextAlign", Syncfusion.Blazor.Grids.TextAlign.Center);
                        // Per-row action menu. Details is always offered, and Delete only with the
                        // delete claim.
                        __builder4.AddAttribute(372, "Template", (RenderFragment<object>)(editContext => __builder5 =>
                        {
                            var record = editContext as InventoryAdjustmentVM;
                            __builder5.OpenComponent<SfDropDownButton>(373);
                            __builder5.AddComponentParameter(374, "Content", "Actions");
                            __builder5.AddComponentParameter(375, "CssClass", "e-outline e-primary");
                            __builder5.AddAttribute(376, "PopupContent", (RenderFragment)(__builder6 =>
                            {
                                __builder6.OpenElement(377, "div");
                                __builder6.AddAttribute(378, "class", "menu menu-column menu-rounded menu-gray-600 menu-state-bg-light-primary fw-semibold fs-7 w-125px py-4");
                                __builder6.AddAttribute(379, "data-kt-menu", "true");
                                __builder6.OpenElement(380, "div");
                                __builder6.AddAttribute(381, "class", "menu-item px-3");
                                __builder6.OpenElement(382, "a");
                                __builder6.AddAttribute(383, "role", "button");
                                // Passes the row's RefNo to ViewAdjustStock, which loads the
                                // record into InventoryAdjustmentComponent.
                                __builder6.AddAttribute(384, "onclick", EventCallback.Factory.Create(this, () => ViewAdjustStock(record.RefNo)));
                                __builder6.AddAttribute(385, "class", "menu-link px-3");
                                __builder6.AddContent(386, "Details");
                                __builder6.CloseElement();
                                __builder6.CloseElement();
                                __builder6.AddMarkupContent(387, "\r\n\t\t\t\t\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t\t");
                                __builder6.OpenComponent<AuthorizeView>(565);
                                __builder6.AddAttribute(566, "Authorized", (RenderFragment<AuthenticationState>)(authContext => __builder7 =>
                                {
                                    // Without Permission.InventoryAdjustment.Delete, the Delete
                                    // entry is not rendered for any row.
                                    if (authContext.User.HasClaim("Permission", "Permission.InventoryAdjustment.Delete"))
                                    {
                                        __builder7.OpenElement(388, "div");
                                        __builder7.AddAttribute(389, "class", "menu-item px-3");
                                        __builder7.OpenElement(390, "a");
                                        __builder7.AddAttribute(391, "role", "button");
                                        // Passes the whole row so DeleteAdjustment can check
                                        // AdjustmentType before querying by RefNo.
                                        __builder7.AddAttribute(392, "onclick", EventCallback.Factory.Create(this, () => DeleteAdjustment(record)));
                                        __builder7.AddAttribute(393, "class", "menu-link px-3");
                                        __builder7.AddContent(394, "Delete");
                                        __builder7.CloseElement();
                                        __builder7.CloseElement();
                                    }
                                }));
                                __builder6.CloseComponent();
                                __builder6.CloseElement();
                            }));
                            __builder5.CloseComponent();
                        }));
                        __builder4.CloseComponent();
                    }));
                    __builder3.CloseComponent();
                }));
                // Assigns DefaultGrid once the grid component exists.
                __builder2.AddComponentReferenceCapture(395, __value => DefaultGrid = (SfGrid<InventoryAdjustmentVM>)__value);
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(396, "\r\n\r\n\r\n\r\n");
            __builder.OpenElement(397, "div");
            __builder.AddAttribute(398, "class", "modal fade");
            __builder.AddAttribute(399, "id", "kt_modal_adjuststock");
            __builder.AddAttribute(400, "tabindex", "-1");
            __builder.AddAttribute(401, "aria-hidden", "true");
            __builder.AddAttribute(402, "data-bs-focus", "false");
            __builder.OpenElement(403, "div");
            __builder.AddAttribute(404, "class", "modal-dialog modal-dialog-centered mw-650px");
            __builder.OpenElement(405, "div");
            __builder.AddAttribute(406, "class", "modal-content");
            // The modal form's OnValidSubmit runs OnAdjustValidSubmit only when DataAnnotations
            // validation on adjustModel passes.
            __builder.OpenComponent<EditForm>(407);
            __builder.AddComponentParameter(408, "Model", adjustModel);
            __builder.AddComponentParameter(409, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, OnAdjustValidSubmit));
            __builder.AddComponentParameter(410, "class", "form e-bigger");
            __builder.AddAttribute(411, "ChildContent", (RenderFragment<EditContext>)(context => __builder2 =>
            {
                __builder2.OpenComponent<DataAnnotationsValidator>(412);
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(413, "\r\n\t\t\t\t");
                __builder2.OpenElement(414, "div");
                __builder2.AddAttribute(415, "class", "modal-header");
                __builder2.AddAttribute(416, "id", "kt_modal_add_customer_header");
                __builder2.OpenElement(417, "h2");
                __builder2.AddAttribute(418, "class", "fw-bold");
                __builder2.AddContent(419, "Adjust Stock - ");
                // adjustModel.Product is null on the add path, so the header then shows only the
                // prefix text.
                __builder2.AddContent(420, adjustModel.Product != null ? adjustModel.Product.Name + "(" + adjustModel.Product.Size + ")" : "");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(421, "\r\n\t\t\t\t\t\r\n\t\t\t\t\t\r\n\t\t\t\t\t");
                __builder2.AddMarkupContent(422, "<div id=\"kt_modal_add_customer_close\" class=\"btn btn-icon btn-sm btn-active-icon-primary\" data-bs-dismiss=\"modal\"><i class=\"ki-duotone ki-cross fs-1\"><span class=\"path1\"></span>\r\n\t\t\t\t\t\t\t<span class=\"path2\"></span></i></div>");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(423, "\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
                __builder2.OpenElement(424, "div");
                __builder2.AddAttribute(425, "class", "modal-body py-10 px-lg-17");
                __builder2.OpenElement(426, "div");
                __builder2.AddAttribute(427, "class", "scroll-y me-n7 pe-7 ps-7");
                __builder2.AddAttribute(428, "id", "kt_modal_add_customer_scroll");
                __builder2.AddAttribute(429, "data-kt-scroll", "true");
                __builder2.AddAttribute(430, "data-kt-scroll-activate", "{default: false, lg: true}");
                __builder2.AddAttribute(431, "data-kt-scroll-max-height", "auto");
                __builder2.AddAttribute(432, "data-kt-scroll-dependencies", "#kt_modal_add_customer_header");
                __builder2.AddAttribute(433, "data-kt-scroll-wrappers", "#kt_modal_add_customer_scroll");
                __builder2.AddAttribute(434, "data-kt-scroll-offset", "300px");
                __builder2.OpenElement(435, "div");
                __builder2.AddAttribute(436, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(437, "<label class=\"required fs-6 fw-semibold mb-2\">Date</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                // Prefilled with the current time by AdjustStock. The clear button lets the user
                // reset the chosen date.
                __builder2.OpenComponent<SfDatePicker<DateTimeOffset>>(438);
                __builder2.AddComponentParameter(439, "ShowClearButton", true);
                __builder2.AddComponentParameter(440, "Value", adjustModel.AdjustmentDate);
                __builder2.AddComponentParameter(441, "ValueChanged", EventCallback.Factory.Create<DateTimeOffset>(this, __value => adjustModel.AdjustmentDate = __value));
                __builder2.AddComponentParameter(442, "ValueExpression", (Expression<Func<DateTimeOffset>>)(() => adjustModel.AdjustmentDate));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(443, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<DateTimeOffset>>(444);
                __builder2.AddComponentParameter(445, "For", (Expression<Func<DateTimeOffset>>)(() => adjustModel.AdjustmentDate));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(446, "\r\n\t\t\t\t\t\t\r\n\t\t\t\t\t\t\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(447, "div");
                __builder2.AddAttribute(448, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(449, "<label class=\"fs-6 fw-semibold mb-2\">Refernece Number</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenElement(450, "input");
                __builder2.AddAttribute(451, "type", "text");
                __builder2.AddAttribute(452, "class", "form-control form-control-solid");
                __builder2.AddAttribute(453, "placeholder", "");
                __builder2.AddAttribute(454, "value", BindConverter.FormatValue(adjustModel.ReferenceNumber));
                __builder2.AddAttribute(455, "onchange", EventCallback.Factory.CreateBinder(this, __value => adjustModel.ReferenceNumber = __value, adjustModel.ReferenceNumber));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(456, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(457);
                __builder2.AddComponentParameter(458, "For", (Expression<Func<string>>)(() => adjustModel.ReferenceNumber));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(459, "\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(460, "div");
                __builder2.AddAttribute(461, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(462, "<label class=\"fs-6 fw-semibold mb-2\">Refernece Number</label>\r\n\t\t\t\t\t\t");
                // Suggestions are the batch numbers in Inventories that start with the typed text;
                // Inventories?. gives a null source when no batches were loaded. Because it is an
                // autocomplete, the typed value can also be a batch with no row yet, which
                // OnAdjustValidSubmit then creates.
                __builder2.OpenComponent<SfAutoComplete<string, string>>(463);
                __builder2.AddComponentParameter(464, "Placeholder", "Batch No.");
                __builder2.AddComponentParameter(465, "ShowPopupButton", false);
                __builder2.AddComponentParameter(466, "ShowClearButton", true);
                __builder2.AddComponentParameter(467, "DataSource", Inventories?.Select(i => i.BatchNo));
                __builder2.AddComponentParameter(468, "FilterType", Syncfusion.Blazor.DropDowns.FilterType.StartsWith);
                __builder2.AddComponentParameter(469, "Value", adjustModel.BatchNo);
                __builder2.AddComponentParameter(470, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => adjustModel.BatchNo = __value));
                __builder2.AddComponentParameter(471, "ValueExpression", (Expression<Func<string>>)(() => adjustModel.BatchNo));
                __builder2.AddAttribute(472, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<AutoCompleteEvents<string, string>>(473);
                    // Each change runs BatchNoValueChange, which fills the read-only Qty Available
                    // field.
                    __builder3.AddComponentParameter(474, "ValueChange", EventCallback.Factory.Create<Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, string>>(this, args => BatchNoValueChange(args)));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(475, "\r\n\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(476);
                __builder2.AddComponentParameter(477, "For", (Expression<Func<string>>)(() => adjustModel.BatchNo));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(478, "\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(479, "div");
                __builder2.AddAttribute(480, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(481, "<label class=\"required fs-6 fw-semibold mb-2\">Qty Available</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenElement(482, "input");
                __builder2.AddAttribute(483, "type", "number");
                __builder2.AddAttribute(484, "class", "form-control form-control-solid");
                __builder2.AddAttribute(485, "placeholder", "");
                __builder2.AddAttribute(486, "readonly");
                // Formatted and parsed with the invariant culture, as number inputs expect. The
                // field is read-only and filled by BatchNoValueChange.
                __builder2.AddAttribute(487, "value", BindConverter.FormatValue(adjustModel.QtyAvailable, CultureInfo.InvariantCulture));
                __builder2.AddAttribute(488, "onchange", EventCallback.Factory.CreateBinder(this, __value => adjustModel.QtyAvailable = __value, adjustModel.QtyAvailable, CultureInfo.InvariantCulture));
                __builder2.SetUpdatesAttributeName("value");
                __builder2.CloseElement();
                __builder2.AddMarkupContent(489, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<int>>(490);
                __builder2.AddComponentParameter(491, "For", (Expression<Func<int>>)(() => adjustModel.QtyAvailable));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(492, "\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenElement(493, "div");
                __builder2.AddAttribute(494, "class", "text-muted text-end");
                __builder2.AddContent(495, adjustModel.Unit);
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(496, "\r\n\r\n\t\t\t\t\t\t\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(497, "div");
                __builder2.AddAttribute(498, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(499, "<label class=\"required fs-6 fw-semibold mb-2\">Quantity Adjusted</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<SfNumericTextBox<int>>(500);
                __builder2.AddComponentParameter(501, "ShowSpinButton", false);
                __builder2.AddComponentParameter(502, "Value", adjustModel.QtyAdjusted);
                __builder2.AddComponentParameter(503, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => adjustModel.QtyAdjusted = __value));
                __builder2.AddComponentParameter(504, "ValueExpression", (Expression<Func<int>>)(() => adjustModel.QtyAdjusted));
                __builder2.AddAttribute(505, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<NumericTextBoxEvents<int>>(506);
                    // Recomputes NewQty on adjustModel each time the adjusted quantity changes.
                    __builder3.AddComponentParameter(507, "ValueChange", EventCallback.Factory.Create<ChangeEventArgs<int>>(this, args => QtyAdjustedChangeHandler(args, adjustModel)));
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(508, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<int>>(509);
                __builder2.AddComponentParameter(510, "For", (Expression<Func<int>>)(() => adjustModel.QtyAdjusted));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(511, "\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(512, "div");
                __builder2.AddAttribute(513, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(514, "<label class=\"required fs-6 fw-semibold mb-2\">New Quantity on hand</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                // Read-only, so NewQty changes only through QtyAdjustedChangeHandler or the reset
                // in AdjustStock.
                __builder2.OpenComponent<SfNumericTextBox<int>>(515);
                __builder2.AddComponentParameter(516, "ShowSpinButton", false);
                __builder2.AddComponentParameter(517, "Readonly", true);
                __builder2.AddComponentParameter(518, "Value", adjustModel.NewQty);
                __builder2.AddComponentParameter(519, "ValueChanged", EventCallback.Factory.Create<int>(this, __value => adjustModel.NewQty = __value));
                __builder2.AddComponentParameter(520, "ValueExpression", (Expression<Func<int>>)(() => adjustModel.NewQty));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(521, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<int>>(522);
                __builder2.AddComponentParameter(523, "For", (Expression<Func<int>>)(() => adjustModel.NewQty));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(524, "\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(525, "div");
                __builder2.AddAttribute(526, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(527, "<label class=\"required fs-6 fw-semibold mb-2\">Reason</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                // Both Value and Text map to the Reason string, so adjustModel.Reason stores the
                // reason text itself. AllowFiltering lets the user narrow the list by typing.
                __builder2.OpenComponent<SfDropDownList<string, AdjustmentReason>>(528);
                __builder2.AddComponentParameter(529, "Placeholder", "Select Reason");
                __builder2.AddComponentParameter(530, "DataSource", (IEnumerable<AdjustmentReason>)AdjustmentReasons);
                __builder2.AddComponentParameter(531, "AllowFiltering", true);
                __builder2.AddComponentParameter(532, "Value", adjustModel.Reason);
                __builder2.AddComponentParameter(533, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => adjustModel.Reason = __value));
                __builder2.AddComponentParameter(534, "ValueExpression", (Expression<Func<string>>)(() => adjustModel.Reason));
                __builder2.AddAttribute(535, "ChildContent", (RenderFragment)(__builder3 =>
                {
                    __builder3.OpenComponent<DropDownListFieldSettings>(536);
                    __builder3.AddComponentParameter(537, "Value", "Reason");
                    __builder3.AddComponentParameter(538, "Text", "Reason");
                    __builder3.CloseComponent();
                }));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(539, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(540);
                __builder2.AddComponentParameter(541, "For", (Expression<Func<string>>)(() => adjustModel.Reason));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(542, "\r\n\r\n\t\t\t\t\t\t");
                __builder2.OpenElement(543, "div");
                __builder2.AddAttribute(544, "class", "fv-row mb-7");
                __builder2.AddMarkupContent(545, "<label class=\"fs-6 fw-semibold mb-2\">Description</label>\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<InputTextArea>(546);
                __builder2.AddComponentParameter(547, "type", "text");
                __builder2.AddComponentParameter(548, "class", "form-control form-control-solid w-100");
                __builder2.AddComponentParameter(549, "Value", adjustModel.Description);
                __builder2.AddComponentParameter(550, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => adjustModel.Description = __value));
                __builder2.AddComponentParameter(551, "ValueExpression", (Expression<Func<string>>)(() => adjustModel.Description));
                __builder2.CloseComponent();
                __builder2.AddMarkupContent(552, "\r\n\t\t\t\t\t\t\t");
                __builder2.OpenComponent<ValidationMessage<string>>(553);
                __builder2.AddComponentParameter(554, "For", (Expression<Func<string>>)(() => adjustModel.Description));
                __builder2.CloseComponent();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.CloseElement();
                __builder2.AddMarkupContent(555, "\r\n\t\t\t\t\r\n\t\t\t\t\r\n\t\t\t\t");
                __builder2.OpenComponent<AuthorizeView>(556);
                __builder2.AddAttribute(557, "Authorized", (RenderFragment<AuthenticationState>)(userContext => __builder3 =>
                {
                    // Without Permission.InventoryAdjustment.Create the footer, with its Discard
                    // and Submit buttons, is not rendered.
                    if (userContext.User.HasClaim("Permission", "Permission.InventoryAdjustment.Create"))
                    {
                        __builder3.AddMarkupContent(558, "<div class=\"modal-footer flex-center\"><button type=\"reset\" id=\"kt_modal_add_customer_cancel\" class=\"btn btn-light me-3\">Discard</button>\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t\r\n\t\t\t\t\t\t\t\t<button type=\"submit\" id=\"kt_modal_add_adjust_submit\" class=\"btn btn-primary\"><span class=\"indicator-label\">Submit</span>\r\n\t\t\t\t\t\t\t\t\t<span class=\"indicator-progress\">\r\n\t\t\t\t\t\t\t\t\t\tPlease wait...\r\n\t\t\t\t\t\t\t\t\t\t<span class=\"spinner-border spinner-border-sm align-middle ms-2\"></span></span></button></div>");
                    }
                }));
                __builder2.CloseComponent();
            }));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(559, "\r\n\r\n");
            // Rendered once, outside both forms. ViewAdjustStock drives it through the captured
            // reference. Its OnSubmitSuccessful callback ignores the bool it receives and reloads
            // the product through ReloadData.
            __builder.OpenComponent<InventoryAdjustmentComponent>(560);
            __builder.AddComponentParameter(561, "OnSubmitSuccessful", EventCallback.Factory.Create<bool>(this, () => ReloadData(model.Code)));
            __builder.AddComponentReferenceCapture(562, __value => adjustmentComponent = (InventoryAdjustmentComponent)__value);
            __builder.CloseComponent();
            __builder.AddMarkupContent(563, "\r\n");
            // Page-level CSS for list views, input groups and the 200 by 262 pixel thumbnail
            // frame.
            __builder.AddMarkupContent(564, "<style>\r\n\t.e-listview .e-list-item {\r\n\t\tborder:none;\r\n\t}\r\n\r\n\t.e-bigger .e-listview:not(.e-list-template) .e-list-item, .e-listview.e-bigger:not(.e-list-template) .e-list-item{\r\n\t\theight: auto;\r\n\t}\r\n\r\n\t.e-listview:not(.e-list-template) .e-list-item {\r\n\theight:auto;\r\n\t}\r\n\r\n\t.e-listview {\r\n\t\tborder:none;\r\n\t}\r\n\t.input-group {\r\n\t\twidth:auto;\r\n\t}\r\n\r\n\t.image-input .image-input-wrapper{\r\n\t\twidth:200px;\r\n\t\theight:262px;\r\n\t}\r\n</style>");
        }
    }
}
#pragma warning restore 1591
