/*
 * Serves as the Blazor page for creating a new order from the cart or viewing and re-saving an
 * existing order, stored in a local Couchbase Lite database. OnInitializedAsync opens the order,
 * customer and employee collections, starts replication for orders and loads the lookup lists;
 * OnParametersSetAsync then either loads the rows of an existing order number or turns the cart
 * into draft rows. Each product line of an order is its own document, and all of them share one
 * order number and the header fields held on model. On submit the customer's credit balance is
 * checked, every row is written, an SMS is sent to the customer and the cart is cleared. Credit
 * balance comes from the customer's order totals minus their payments.
 */
using Append.Blazor.Printing;
using Couchbase.Lite;
using Couchbase.Lite.Query;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Shared;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using Newtonsoft.Json.Linq;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace ALLALIO.RCLComponent.Pages.Orders
{
    [Authorize]
    [Route("/orders/orderdetails/{orderno}")]
    [Route("/orders/orderdetails")]
    public partial class OrderForm
    {
        /// <summary>
        /// Collection name opened as OrderCollection in OnInitializedAsync; the other collections
        /// are opened by literal name.
        /// </summary>
        private string collectionName = "order";

        /// <summary>
        /// Bound to the grid in the markup; CommandClickHandler and OnInput call it directly, so
        /// they only work after the grid has rendered.
        /// </summary>
        private SfGrid<OrderVM> DefaultGrid;

        [Inject]
        IUserService UserService { get; set; }
        [Parameter] public string OrderNo { get; set; }
        ObservableCollection<OrderVM> orderVMs { get; set; }
        public Order Order { get; set; } = new Order();
        /// <summary>
        /// Order header being edited; its customer, employee, market, remarks, status and sale type
        /// are copied onto every row when saving.
        /// </summary>
        public OrderVM model { get; set; } = new OrderVM();

        public CartProduct SelectedProduct { get; set; } = new CartProduct();

        /// <summary>
        /// Line items shown in the grid, one per product; these become one stored document each on
        /// submit.
        /// </summary>
        IList<OrderVM> Orders { get; set; } = new List<OrderVM>();

        private IList<Customer> Customers { get; set; }

        private IList<Market> Markets { get; set; }
        private IList<Employee> Employees { get; set; }
        private IList<ProductPrice> Prices { get; set; }
        [Inject]
        ICartService CartService { get; set; }
        [Inject]
        CartState CartState { get; set; }
        [Inject]
        HttpClient HttpClient { get; set; }

        bool IsReadOnly { get; set; }

        /// <summary>
        /// Compared with CreditLimitBalance in OnValidSubmit; a null value makes both comparisons
        /// false, so the credit checks are skipped.
        /// </summary>
        double? grandTotal { get; set; }

        double? fixedPrice { get; set; }
        string strDiscount { get; set; }

        CustomUserData customUserData { get; set; }

        /// <summary>
        /// Remaining credit for the selected customer, written by GetCreditLimitBalance and never
        /// below zero.
        /// </summary>
        private double CreditLimitBalance { get; set; }
        /// <summary>
        /// Reference to the customer dropdown, used by onCreate to raise its ValueChange event.
        /// </summary>
        public DropDownListEvents<string, Customer> custObj { get; set; }

        Collection OrderCollection { get; set; }
        Collection CustomerCollection { get; set; }
        Collection EmployeeCollection { get; set; }
        /// <summary>
        /// Blazor runs this after OnInitializedAsync has finished, so the collections and lookup
        /// lists are already loaded here.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // A route order number means an existing order is shown; with no number the page
            // starts a new order from the cart.
            if (OrderNo != null)
            {
                // The left outer joins keep an order row even when its product, customer, sales
                // rep or market is missing; the row count is the number of products in the order.
                var query = OrderCollection.CreateQuery("select o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status,o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned,p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id left outer join _.market m on o.market=m.id where o.orderNo=$orderNo");
                query.Parameters.SetString("orderNo", OrderNo);
                var result = query.Execute().AllResults();
                // An empty result gives an empty list, so the loops below do nothing and model
                // ends up null.
                var orders = result.Count() > 0 ? result?.ToCObjects<Order>().ToList() : new List<Order>();

                // Inventory quantity is summed per product through the group by; the inner joins
                // drop any product that lacks a brand, size, category or unit.
                var prodQuery = OrderCollection.CreateQuery("select a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate,a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id left join _.inventory i on a.id=i.productCode group by a.id order by a.id");
                var products = prodQuery.Execute().AllResults()?.ToCObjects<Product>()?.ToList();

                foreach (var item in orders)
                {
                    // Products are matched by code in memory rather than taken from the joined p
                    // column of the order query.
                    item.Product = products.FirstOrDefault(x => x.Code == item.ProductCode);
                }

                var ordersList = new List<OrderVM>();
                foreach (var item in orders)
                {
                    // Flattens the matched product into the view model the grid and cart use, with
                    // unit, category and brand as names.
                    ProductVM productVM = new ProductVM()
                    {
                        Code = item.Product.Code,
                        Name = item.Product.Name,
                        ImageUrl = item.Product.ImageUrl,
                        Price = item.Product.Price,
                        Discounts = item.Product.Discounts,
                        Unit = item.Product.UnitName,
                        Category = item.Product.CategoryName,
                        Brand = item.Product.BrandName
                    };

                    ordersList.Add(new OrderVM()
                    {
                        Id = item.Id.ToString(),
                        Product = productVM,
                        Discount = item.Discount,
                        DiscountApplied = item.DiscountApplied,
                        Price = item.Price,
                        Qty = item.Qty,
                        Total = item.Total,
                        CreatedBy = item.CreatedBy,
                        CreatedDate = item.CreatedDate,
                        OrderDate = item.OrderDate,
                        QtyDelivered = item.QtyDelivered,
                        CustomerId = item.CustomerNo,
                        EmployeeId = item.SalesRepNo,
                        MarketId = item.MarketNo,
                        OrderNo = item.OrderNo,
                        SaleType = item.SaleType,
                        Status = item.Status,
                        Remarks = item.Remarks,
                        ItemStatus = item.ItemStatus,
                        ShipmentStatus = item.ShipmentStatus
                        
                    });
                }

                Orders = ordersList;
                // The first row stands for the header, since every row of one order carries the
                // same customer, rep, market and status.
                model = Orders.FirstOrDefault();
                StateHasChanged();
            }
            else
            {
                await LoadCartitems();
            }
        }
        protected override async Task OnInitializedAsync()
        {
            // The calls to the database service run on the thread pool so the UI thread is not
            // blocked while collections open.
            Database = await Task.Run(() => CouchbaseService.GetDatabase());
            OrderCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
            CustomerCollection = await Task.Run(() => CouchbaseService.GetCollection("customer"));
            EmployeeCollection = await Task.Run(() => CouchbaseService.GetCollection("employee"));
            // Only the order collection is replicated; customer and employee data are read locally
            // as they stand.
            await Task.Run(() => CouchbaseService.StartReplication(new List<Collection> { OrderCollection }));
            customUserData = CurrentUserProfile;

            // Users with the Customer role get the form read-only.
            IsReadOnly = customUserData.Roles.Contains("Customer") ? true : false;
            var strMarkets = "select * from _.market";
            var Marketquery = OrderCollection.CreateQuery(strMarkets);
            Markets = Marketquery.Execute().AllResults()?.ToCObjects<Market>("market")?.ToList();

            var strCustomer = "select * from _.customer";
            var Customerquery = CustomerCollection.CreateQuery(strCustomer);
            Customers = Customerquery.Execute().AllResults()?.ToCObjects<Customer>("customer")?.ToList();

            var strEmployee = "select * from _.employee";
            var Employeequery = EmployeeCollection.CreateQuery(strEmployee);
            // No employees gives an empty list rather than null, which LoadCartitems relies on
            // when it filters by role.
            Employees = Employeequery.Execute().AllResults()?.Count > 0 ? Employeequery.Execute().AllResults()?.ToCObjects<Employee>("employee")?.ToList() : new List<Employee>();

            var strPrice = "select * from _.productPrice";
            var Productquery = OrderCollection.CreateQuery(strPrice);
            Prices = Productquery.Execute().AllResults()?.ToCObjects<ProductPrice>("productPrice")?.ToList();

            await base.OnInitializedAsync();
        }


        /// <summary>
        /// Rebuilds Orders from the cart; it is called on page load and again after each cart
        /// change, so the grid always mirrors the cart.
        /// </summary>
        async Task LoadCartitems()
        {
            try
            {
                var carts = await CartService.GetAllCart();

                List<OrderVM> ordersList = new List<OrderVM>();
                foreach (var item in carts)
                {
                    // Cart rows have no stored id yet, so each gets a fresh 32-character GUID;
                    // that id becomes the document id when the order is saved.
                    ordersList.Add(new OrderVM()
                    {
                        Id = Guid.NewGuid().ToString("N"),
                        Product = item.Product,
                        Discount = item.Discount,
                        Price = item.Price.Value,
                        Qty = item.Qty.Value,
                        Total = item.TotalAmount.Value,
                        CreatedBy = CurrentUserProfile.id,
                        CreatedDate = DateTimeOffset.Now,
                        Status = "Draft",
                        OrderDate = DateTimeOffset.Now,
                    });
                }
                // ToList makes a separate list, so later grid removals do not touch the list built
                // above.
                Orders = ordersList.ToList();

                // A Manager may only pick themselves as sales rep; filtering again on a later
                // reload keeps the same single entry.
                if (customUserData.Roles.Contains("Manager"))
                {
                    Employees = Employees.Where(x => x.EmployeeNo == customUserData.EmployeeNo).ToList();
                }

                // The first cart row becomes the header, or an empty view model when the cart is
                // empty, and the first employee and first customer become the defaults.
                model = Orders.FirstOrDefault() ?? new OrderVM();
                model.EmployeeId = Employees?.Count > 0 ? Employees.FirstOrDefault().EmployeeNo : "";
                model.CustomerId = Customers != null ? Customers.FirstOrDefault().CustomerNo : "";
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Copies the row into SelectedProduct and opens the cart dialog; AddToCart later writes
        /// the edited values back through the cart service.
        /// </summary>
        public async Task EditRecord(OrderVM record)
        {
            SelectedProduct = new CartProduct
            {
                Product = record.Product,
                Qty = record.Qty,
                Discount = record.Discount,
                TotalAmount = record.Total
            };
            await OpenModal("order_cart");
        }

        /// <summary>
        /// Removes by product code, so the cart holds at most one entry per product; the badge
        /// count and the grid are then refreshed from the cart.
        /// </summary>
        private async Task DeleteRecord(OrderVM record)
        {
            try
            {
                if (await ConfirmDeleteDialog(record.ProductName ?? ""))
                {
                    CartService.RemoveFromCart(record.Product.Code);
                    CartState.GetProductCount();
                    await LoadCartitems();
                    await ShowToast(ToastLevel.Success, "Success", "Item Deleted");
                }
            }
            catch (Exception e)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
            }
        }


        private void QtyChanged(ChangeEventArgs args)
        {
            try
            {
                // An empty box counts as 1 and zero is raised to 1. For example, "3" at a price of
                // 2.50 gives a total of 7.50; non-numeric text throws and the catch leaves
                // SelectedProduct unchanged.
                var qty = Convert.ToInt32(string.IsNullOrEmpty((string)args.Value) ? 1 : args.Value);
                SelectedProduct.Qty = qty == 0 ? 1 : qty;
                SelectedProduct.TotalAmount = SelectedProduct.Price * SelectedProduct.Qty;

                StateHasChanged();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Saves the dialog's product to the cart, then reloads Orders from the cart before closing
        /// the dialog so the grid shows the new quantity.
        /// </summary>
        private async Task AddToCart()
        {
            try
            {
                await CartService.UpdateCart(SelectedProduct);
                CartState.GetProductCount();
                await LoadCartitems();
                await CloseModal("order_cart");

                StateHasChanged();
                await ShowToast(ToastLevel.Success, "Cart Updated", SelectedProduct.Product.Name);

            }
            catch (Exception e)
            {

                throw;
            }
        }


        /// <summary>
        /// Checks credit first, then builds one Order per grid row, saves them, notifies the
        /// customer and clears the cart. The order of steps matters: the cart is cleared only after
        /// every row has been written.
        /// </summary>
        private async Task OnValidSubmit()
        {


            await OnIndicator("kt_ecommerce_edit_order_submit");
            try
            {
                var customer = Customers.FirstOrDefault(x => x.CustomerNo == model.CustomerId);
                // Example: balance 500 and grand total 800. If the customer allows credit release,
                // confirming saves the order as "Pending Approval"; if not, the user may send a
                // release request and the order is not saved.
                if (grandTotal > CreditLimitBalance && customer.ReleaseCreditLimit)
                {
                    if (await ConfirmDialog("Credit Limit Exceeded. Approval Required"))
                    {
                        model.Status = "Pending Approval";
                    }
                    else
                    {
                        await OffIndicator("kt_ecommerce_edit_order_submit");
                        // Declining approval leaves the form and cart untouched so the user can
                        // change the order.
                        return;
                    }
                }
                else if (grandTotal > CreditLimitBalance && !customer.ReleaseCreditLimit)
                {
                    if (await ConfirmAction("Sorry!. Order has been block. Credit Limit Exceeded. Would you like to request for release"))
                    {
                        await SendSMS();
                    }
                    await OffIndicator("kt_ecommerce_edit_order_submit");
                    return;
                }

                var eachOrder = new List<Order>();

                // A null order number means a new order; the else branch re-saves an existing one
                // and keeps its creation date.
                if (model.OrderNo == null)
                {
                    // Builds the order number from "O" and the current time to the millisecond,
                    // giving "O" followed by 15 digits. All rows in this save share that number.
                    model.OrderNo = $"O{DateTime.Now:yyMMddHHmmssfff}";
                    // New rows start as "Pending" items that are "Not Fullfilled", and their ids
                    // are the GUIDs made in LoadCartitems.
                    foreach (var item in Orders)
                    {
                        eachOrder.Add(new Order
                        {
                            Id = item.Id,
                            OrderNo = model.OrderNo,
                            OrderDate = model.OrderDate,
                            ProductCode = item.Product.Code,
                            CustomerNo = model.CustomerId,
                            SalesRepNo = model.EmployeeId,
                            MarketNo = model.MarketId,
                            Price = item.Price,
                            Qty = item.Qty,
                            Discount = item.Discount,
                            DiscountApplied = model.DiscountApplied,
                            QtyDelivered = item.QtyDelivered,
                            Total = item.Total,
                            CreatedBy = model.CreatedBy,
                            CreatedDate = DateTimeOffset.Now,
                            Remarks = model.Remarks,
                            Status = model.Status,
                            SaleType = model.SaleType,
                            ItemStatus = "Pending",
                            ShipmentStatus = "Not Fullfilled"
                        });
                    }

                }
                else
                {
                    // Existing rows keep their own item status, get the current user and time as
                    // the updater, and take shipment status from the header.
                    foreach (var item in Orders)
                    {
                        eachOrder.Add(new Order
                        {
                            Id = item.Id,
                            OrderNo = model.OrderNo,
                            OrderDate = model.OrderDate,
                            ProductCode = item.Product.Code,
                            CustomerNo = model.CustomerId,
                            SalesRepNo = model.EmployeeId,
                            MarketNo = model.MarketId,
                            Price = item.Price,
                            Qty = item.Qty,
                            Discount = item.Discount,
                            DiscountApplied = model.DiscountApplied,
                            QtyDelivered = item.QtyDelivered,
                            Total = item.Total,
                            CreatedBy = model.CreatedBy,
                            CreatedDate = model.CreatedDate,
                            Remarks = model.Remarks,
                            Status = model.Status,
                            SaleType = model.SaleType,
                            ItemStatus = item.ItemStatus,
                            UpdatedBy = CurrentUserProfile.id,
                            UpdatedDate = DateTimeOffset.Now,
                            ShipmentStatus = model.ShipmentStatus

                        });
                    }
                }


                // Each row is written under its own id, so re-saving an order replaces the earlier
                // documents rather than adding new ones.
                foreach (var item in eachOrder)
                {
                    var jsonDef = item.ToJson();
                    MutableDocument doc = new MutableDocument(item.Id, jsonDef);
                    var stored = OrderCollection.GetDocument(item.Id);
                    if (stored != null)
                    {
                        // These three fields are copied from the stored document over whatever
                        // ToJson produced, so values set on those keys elsewhere survive a re-save
                        // of the order.
                        foreach (var key in new[] { "paymentStatus", "approvalStatus", "qtyReturned" })
                        {
                            if (stored.Contains(key)) doc.SetValue(key, stored.GetValue(key));
                        }
                    }
                    OrderCollection.Save(doc);
                }


                // SendOrderSMS handles its own errors, so a failed message does not stop the cart
                // from being cleared.
                await SendOrderSMS(customer, eachOrder);

                await CartService.ClearCart();

                await ShowToast(ToastLevel.Success, "Success", "Record Updates");
                await OffIndicator("kt_ecommerce_edit_order_submit");
                // Goes back to the order list only after a full save; any failure stays on this
                // page with an error toast.
                navigationManager.NavigateTo(@"orders/orderlist", false, false);

            }
            catch (Exception e)
            {
                await ShowToast(ToastLevel.Error, "Error", "An error as occured");
                await OffIndicator("kt_ecommerce_edit_order_submit");
            }

        }


        private async Task ApproveOrder(string status)
        {

        }

        /// <summary>
        /// Save ends the grid's inline edit; Delete removes the row from Orders as well as from the
        /// grid, so the row is also left out on submit.
        /// </summary>
        public async Task CommandClickHandler(CommandClickEventArgs<OrderVM> args)
        {
            if (args.CommandColumn.Type == CommandButtonType.Save)
            {
                await DefaultGrid.EndEditAsync();
            }

            if (args.CommandColumn.Type == CommandButtonType.Delete)
            {
                Orders.Remove(args.RowData);
                await DefaultGrid.DeleteRecordAsync("Id", args.RowData);
            }
        }

        public void OnPriceValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<double, ProductPrice> args)
        {
            if (args.ItemData == null)
            {
                return;
            }

            // Only a price whose description contains "discount", in any case, sets
            // DiscountApplied; 12.5 becomes "12.50". Any other price clears it.
            model.DiscountApplied = args.ItemData.Description.ToLower().Contains("discount") ? args.Value.ToString("N2") : "";

            StateHasChanged();
        }

        /// <summary>
        /// Each customer choice recalculates CreditLimitBalance, which OnValidSubmit compares on
        /// submit.
        /// </summary>
        public async Task OnValueChange(Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Customer> args)
        {
            if (string.IsNullOrEmpty(args.Value)) { return; }

            await GetCreditLimitBalance(args.Value);
        }

        /// <summary>
        /// Raises the dropdown's change event for the customer preset in LoadCartitems, so the
        /// credit balance is computed without the user picking a customer.
        /// </summary>
        public void onCreate()
        {

            var args = new Syncfusion.Blazor.DropDowns.ChangeEventArgs<string, Customer>()
            {
                Value = model.CustomerId,
                Cancel = false,

            };

            custObj.ValueChange.InvokeAsync(args);
        }

        /// <summary>
        /// Balance is credit limit minus (all order totals minus all payments) for the customer.
        /// Example: limit 1000, orders 700, paid 300 gives 400 due and a balance of 600; more due
        /// than the limit gives 0.
        /// </summary>
        private async Task<double> GetCreditLimitBalance(string customerNo)
        {
            /// get customer detail
            var customerDetails = Customers.FirstOrDefault(x => x.CustomerNo == customerNo);

            ///calculate credit
            var paymentsQuery = OrderCollection.CreateQuery("select * from _.payment where customerNo=$customerNo");
            paymentsQuery.Parameters.SetString("customerNo", customerNo);
            var result = paymentsQuery?.Execute().AllResults();
            var payments = result?.ToCObjects<Payment>("payment")?.ToList();

            // All order rows of the customer are summed, whatever their status, including rows of
            // the same order that were saved before.
            var QueryResult = OrderCollection.CreateQuery("select o.* from _.`order` as o where o.customer=$customerNo");
            QueryResult.Parameters.SetString("customerNo", customerDetails.CustomerNo);
            var orders = QueryResult.Execute().AllResults()?.ToCObjects<Order>()?.ToList();
            var totalOrdersCost = (orders?.Count ?? 0) > 0 ? orders.Sum(x => x.Total) : 0;
            var totalAmtPaid = (payments?.Count ?? 0) > 0 ? payments.Sum(x => x.AmountPaid.Value) : 0;

            var amountDue = totalOrdersCost - totalAmtPaid;
            var creditLimit = customerDetails != null ? customerDetails.CreditLimit : 0;
            var limitBalance = creditLimit - amountDue;

            // Sets the field as a side effect as well as returning it; negative balances are
            // clamped to zero.
            return await Task.Run(() => CreditLimitBalance = limitBalance > 0 ? limitBalance : 0);
        }

        public void OnInput(Microsoft.AspNetCore.Components.ChangeEventArgs args)
        {
            // Runs the grid's built-in search with the typed text on every input event.
            DefaultGrid.SearchAsync((string)(args.Value));
        }

        /// <summary>
        /// Texts every user in the CreditApprover role who has an employee phone, naming the
        /// requesting employee and the selected customer.
        /// </summary>
        public async Task SendSMS()
        {
            try
            {
                var recepients = (await UserService.GetCustomUsersData()).Where(x => x.Roles != null && x.Roles.Contains("CreditApprover"))
                    .ToList();
                var Employeequery = EmployeeCollection.CreateQuery("select * from _.employee where id=$empID");
                Employeequery.Parameters.SetString("empID", CurrentUserProfile.EmployeeNo);
                var employeeResult = Employeequery?.Execute().AllResults();
                // The current user's EmployeeNo is matched against the employee document id; no
                // match gives a blank Employee so the message text can still be built.
                var employee = employeeResult?.Count > 0 ? employeeResult?.ToCObjects<Employee>("employee")?.FirstOrDefault() : new Employee();

                var QueryResult = CustomerCollection.CreateQuery("select * from _.customer where id=$custNo");
                QueryResult.Parameters.SetString("custNo", model.CustomerId);
                var customerResult = QueryResult.Execute().AllResults();
                var customer = customerResult?.ToCObjects<Customer>("customer")?.FirstOrDefault();

                using (var client = new HttpClient())
                {
                    foreach (var user in recepients)
                    {

                        if (user.Employee != null)
                        {
                            if (user.Employee.Phone != null)
                            {
                                // Basic authentication from the configured client id and secret,
                                // Base64 encoded as the HTTP Basic scheme requires.
                                var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{HubtelConfig.ClientId}:{HubtelConfig.ClientSecret}"));
                                // The header is removed before each add because the client is
                                // reused across recipients and would otherwise carry the header
                                // twice.
                                client.DefaultRequestHeaders.Remove("Authorization");
                                client.DefaultRequestHeaders.Add("Authorization", "Basic " + encodedCredentials);

                                var jsonParams = JObject.Parse("{}");
                                jsonParams["from"] = HubtelConfig.Sender;
                                jsonParams["to"] = user.Employee.Phone;
                                jsonParams["content"] = $"{employee.EmployeeName} has requested for credit limit release for customer : {customer.CustomerName}";

                                var content = new StringContent(jsonParams.ToString(), Encoding.UTF8, "application/json");

                                var resp = await client.PostAsync(HubtelConfig.SmsUrl, content);
                                var response = await resp.Content.ReadAsStringAsync();
                            }
                        }

                    }

                    // Shown once after the loop, however many messages were posted.
                    await ShowToast(ToastLevel.Success, "Success", "SMS sent");
                }
            }
            catch (Exception e)
            {
                await ShowToast(ToastLevel.Error, "Message not sent", "Check internet connection and try again");
                await OffIndicator("kt_ecommerce_edit_order_submit");
            }
        }

        /// <summary>
        /// Sends one confirmation text to the customer; customers without a phone get none.
        /// </summary>
        public async Task SendOrderSMS(Customer customer, List<Order> orders)
        {
            try
            {
                if (customer.Phone != null)
                {
                    var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes($"{HubtelConfig.ClientId}:{HubtelConfig.ClientSecret}"));

                    using (var client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Add("Authorization", "Basic " + encodedCredentials);

                        var jsonParams = JObject.Parse("{}");
                        jsonParams["from"] = HubtelConfig.Sender;
                        jsonParams["to"] = customer.Phone;
                        // All rows share one order number, so the first row's number is used; the
                        // total is the sum of row totals formatted with two decimals.
                        jsonParams["content"] = $"Your order with order number {orders.FirstOrDefault().OrderNo} has been successfully placed. Total amount is GHC {orders.Sum(x => x.Total).ToString("N2")}";

                        var content = new StringContent(jsonParams.ToString(), Encoding.UTF8, "application/json");

                        var resp = await client.PostAsync(HubtelConfig.SmsUrl, content);
                    }
                }
            }
            catch (Exception e)
            {

            }
        }
    }
}
