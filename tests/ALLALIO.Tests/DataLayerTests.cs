using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ALLALIO.RCLComponent.Data;
using ALLALIO.RCLComponent.Data.Helper;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Helper;
using Couchbase.Lite;
using Couchbase.Lite.Query;

namespace ALLALIO.Tests;

/// <summary>
/// Tests that set the process-wide AccessTokenInfo.User or the app data folder run alone.
/// </summary>
[CollectionDefinition("AccessTokenInfo", DisableParallelization = true)]
public class AccessTokenInfoCollection { }

/// <summary>
/// The data layer: CouchbaseService over the Couchbase Lite stand-in, the SQL++ the pages send and
/// the mapping of rows to the models.
/// </summary>
[Collection("AccessTokenInfo")]
public class DataLayerTests : IDisposable
{
    /// <summary>
    /// Each test instance gets its own folder, so database files from one test never reach another.
    /// </summary>
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "allalio-data-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// The process-wide settings changed by the constructor are captured here so that Dispose can
    /// put them back.
    /// </summary>
    private readonly string? _xdg = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string _endpoint = CouchbaseAppConfig.EndpointUrl;
    private readonly CBUser _user = AccessTokenInfo.User;
    private readonly List<CouchbaseService> _services = new();

    public DataLayerTests()
    {
        // CouchbaseService keeps its databases under the local application data folder.
        Directory.CreateDirectory(_dir);
        // On Linux, .NET resolves the local application data folder from XDG_DATA_HOME, so this
        // redirects CouchbaseService's databases into the temporary folder.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
        // A loopback endpoint, so the sync configuration never points at a remote server during
        // the tests.
        CouchbaseAppConfig.EndpointUrl = "ws://127.0.0.1:9/salesdb";
    }

    public void Dispose()
    {
        // A service whose Logout throws NullReferenceException is skipped so that the restores
        // below still run.
        foreach (var s in _services) try { s.Logout(); } catch (NullReferenceException) { }
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", _xdg);
        AccessTokenInfo.User = _user;
        CouchbaseAppConfig.EndpointUrl = _endpoint;
        // Deletion is best effort, because database files may still be held open.
        try { Directory.Delete(_dir, true); } catch (IOException) { }
    }

    private CouchbaseService SignedIn(string user = "ama@example.com")
    {
        AccessTokenInfo.User = new CBUser { UserName = user, Password = "secret" };
        var service = new CouchbaseService();
        service.InitDatabase();
        // Tracked so that Dispose logs the service out.
        _services.Add(service);
        return service;
    }

    private static void Save(Collection c, string id, string json) => c.Save(new MutableDocument(id, json));

    [Fact]
    public async Task CouchbaseService_saves_reads_back_after_a_new_sign_in_and_deletes_a_model()
    {
        var first = SignedIn();
        Assert.NotEmpty(Directory.GetFiles(Path.Combine(_dir, "dalvotra"), "dalvotra-ama-example-com*"));
        var customers = await first.GetCollection("customer");
        first.SaveDocument(customers, new Customer { CustomerNo = "C1", CustomerName = "Shop One", CreditLimit = 250, ReleaseCreditLimit = true });
        first.Logout();
        // It is already logged out, so Dispose must not log it out a second time.
        _services.Remove(first);

        // The same user name opens the same database file, so the customer saved above is read
        // back.
        var second = SignedIn();
        customers = await second.GetCollection("customer");
        var back = second.GetDocumentById<Customer>(customers, "C1");
        Assert.Equal("Shop One", back.CustomerName);
        Assert.Equal(250, back.CreditLimit);
        Assert.True(back.ReleaseCreditLimit);

        second.DeleteDocument<Customer>(customers, "C1");
        // After a delete, GetDocumentById gives null rather than throwing.
        Assert.Null(second.GetDocumentById<Customer>(customers, "C1"));
    }

    [Fact]
    public async Task A_live_query_delivers_mapped_rows_on_registration_and_again_after_a_save()
    {
        var service = SignedIn();
        var brands = await service.GetCollection("productBrand");
        Save(brands, "B2", new ProductBrand { Id = "B2", BrandName = "Second" }.ToJson());
        // The query ProductBrandList builds.
        IOrderBy query = QueryBuilder.Select(SelectResult.Property("id"), SelectResult.Property("brandName"), SelectResult.Property("type"))
            .From(DataSource.Collection(brands)).OrderBy(Ordering.Property("id").Ascending());
        // Deliveries may come from another thread, so they are queued and awaited with a timeout.
        var deliveries = new BlockingCollection<IList<ProductBrand>>();

        var immediate = await service.GetLiveQueryAsync<ProductBrand>(query, deliveries.Add);

        // The returned list is empty even though B2 already exists. The rows arrive only through
        // the callback.
        Assert.Empty(immediate);
        Assert.True(deliveries.TryTake(out var first, TimeSpan.FromSeconds(10)));
        Assert.Equal("Second", Assert.Single(first).BrandName);

        Save(brands, "B1", new ProductBrand { Id = "B1", BrandName = "First" }.ToJson());
        Assert.True(deliveries.TryTake(out var second, TimeSpan.FromSeconds(10)));
        // Rows follow the query's ascending id order, not the order they were saved.
        Assert.Equal(new[] { "B1", "B2" }, second.Select(b => b.Id));
        Assert.Equal("First", second[0].BrandName);

        // The next page's live query detaches this one.
        var units = await service.GetCollection("uom");
        // Registering this query must stop deliveries to the brand listener.
        await service.GetLiveQueryAsync<Uom>(QueryBuilder.Select(SelectResult.Property("id"), SelectResult.Property("unit"))
            .From(DataSource.Collection(units)).OrderBy(Ordering.Property("id").Ascending()), _ => { });
        Save(brands, "B3", new ProductBrand { Id = "B3", BrandName = "Third" }.ToJson());
        // A save to brands within 500 ms must produce no further delivery.
        Assert.False(deliveries.TryTake(out _, TimeSpan.FromMilliseconds(500)));
    }

    [Fact]
    public async Task The_product_query_joins_brand_category_size_unit_and_sums_inventory()
    {
        var service = SignedIn();
        var products = await service.GetCollection("product");
        Save(await service.GetCollection("productBrand"), "B1", new ProductBrand { Id = "B1", BrandName = "Brandy" }.ToJson());
        Save(await service.GetCollection("productCategory"), "K1", new ProductCategory { Id = "K1", Name = "Drinks" }.ToJson());
        Save(await service.GetCollection("productSize"), "S1", new ProductSize { Id = "S1", Size = "500ml" }.ToJson());
        Save(await service.GetCollection("uom"), "U1", new Uom { Id = "U1", Unit = "Bottle" }.ToJson());
        Save(products, "P07", new Product { Code = "P07", Name = "Juice", BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 2.5 }.ToJson());
        Save(products, "P08", new Product { Code = "P08", Name = "Water", BrandId = "B1", CategoryId = "K1", SizeId = "S1", UomId = "U1", Price = 1 }.ToJson());
        Save(products, "P09", new Product { Code = "P09", Name = "No brand", BrandId = "B9", CategoryId = "K1", SizeId = "S1", UomId = "U1" }.ToJson());
        var inventory = await service.GetCollection("inventory");
        Save(inventory, "I1", new Inventory { Id = "I1", ProductCode = "P07", BatchNo = "B-1", Qty = 10 }.ToJson());
        Save(inventory, "I2", new Inventory { Id = "I2", ProductCode = "P07", BatchNo = "B-2", Qty = 5 }.ToJson());

        // ToCObjects maps each joined row onto Product, including the joined names and the
        // inventory sum.
        var list = products.CreateQuery(QueryConstant.ProductQuery).Execute().AllResults().ToCObjects<Product>().ToList();

        // P09 refers to brand B9, which does not exist, so the join drops it.
        Assert.Equal(new[] { "P07", "P08" }, list.Select(p => p.Code).OrderBy(c => c));
        var juice = list.Single(p => p.Code == "P07");
        // The sum is 10 + 5 = 15 over P07's two batches, and it fills both InventoryQty and Qty.
        Assert.Equal(15, juice.InventoryQty);
        Assert.Equal(15, juice.Qty);
        Assert.Equal(("Brandy", "Drinks", "500ml", "Bottle"), (juice.BrandName, juice.CategoryName, juice.SizeName, juice.UnitName));
        Assert.Equal(("B1", "K1", "S1", "U1"), (juice.BrandId, juice.CategoryId, juice.SizeId, juice.UomId));
        Assert.Equal(2.5, juice.Price);
        var water = list.Single(p => p.Code == "P08");
        // With no inventory, InventoryQty stays null while Qty falls back to 0.
        Assert.Null(water.InventoryQty);
        Assert.Equal(0, water.Qty);
    }

    [Fact]
    public async Task An_order_updated_the_way_OrderManage_writes_it_still_reads_back_with_its_joined_documents()
    {
        var service = SignedIn();
        var orders = await service.GetCollection("order");
        Save(await service.GetCollection("customer"), "C1", new Customer { CustomerNo = "C1", CustomerName = "Shop One" }.ToJson());
        Save(orders, "O1", new Order { Id = "O1", OrderNo = "ORD1", CustomerNo = "C1", SalesRepNo = "E9", Qty = 4, Status = "Approved" }.ToJson());
        Save(orders, "O2", new Order { Id = "O2", OrderNo = "ORD2", CustomerNo = "C1", Qty = 1, Status = "Pending" }.ToJson());
        var doc = orders.GetDocument("O1").ToMutable();
        // The quantity and date are written as strings. Both the mapping and the "qtyDelivered >
        // 0" filter must still accept a string-typed value.
        doc.SetString("qtyDelivered", "4");
        doc.SetString("updatedDate", DateTimeOffset.Now.ToString());
        orders.Save(doc);

        // ReturnComponent's query: orders with deliveries.
        var query = orders.CreateQuery(QueryConstant.OrderQuery + " where o.orderNo=$orderNo and o.qtyDelivered > 0");
        query.Parameters.SetString("orderNo", "ORD1");
        var order = Assert.Single(query.Execute().AllResults().ToCObjects<Order>());

        Assert.Equal(4, order.QtyDelivered);
        Assert.NotNull(order.UpdatedDate);
        Assert.Equal("Shop One", order.Customer.CustomerName);
        Assert.Null(order.Employee);  // no employee E9: the left join leaves salesRepData out
    }

    [Fact]
    public async Task Select_star_rows_map_through_their_collection_column_and_order_by_id_is_ordinal()
    {
        var service = SignedIn();
        var products = await service.GetCollection("product");
        foreach (var code in new[] { "P10", "P08", "P09" })
            Save(products, code, new Product { Code = code, Name = code }.ToJson());

        // ProductForm takes the last product by id to number the next one.
        var last = products.CreateQuery("select * from _.product order by id").Execute().AllResults().ToCObjects<Product>("product").LastOrDefault();
        // An empty collection and one never created both give no rows rather than an error.
        var none = products.CreateQuery("select * from _.complaint").Execute().AllResults();
        var missing = products.CreateQuery("select * from _.notCreatedYet").Execute().AllResults();

        Assert.Equal("P10", last.Code);
        Assert.Empty(none);
        Assert.Empty(missing);
    }
}
