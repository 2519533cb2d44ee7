/*
 * Holds SQL++ query texts, mostly over collections qualified with _, each selecting one main
 * collection and joining referenced documents by id. Most joined documents come back whole under
 * an alias such as productData or customerData. None of the queries filters or orders rows, so
 * each returns every document of its main collection that survives its joins. All joins are left
 * outer except in ProductQuery and InventoryAdjustmentQuery1, where inner joins drop rows with an
 * unresolved reference.
 */
namespace ALLALIO.RCLComponent.Helper
{
    public class QueryConstant
    {
        /// <summary>
        /// An order whose product, customer, salesRep or market id matches no document still
        /// appears, with the matching Data field absent; order is backtick-quoted because it is a
        /// reserved word.
        /// </summary>
        public const string OrderQuery = "select " +
             "o.id,o.orderNo,o.orderDate,o.product,o.customer,o.salesRep,o.market,o.price,o.qty,o.qtyDelivered,o.discount,o.discountApplied,o.total,o.status," +
             "o.Remarks,o.owner_id,o.createdDate,o.updatedBy,o.updatedDate,o.saleType,o.itemStatus,o.paymentStatus,o.approvalStatus,o.shipmentStatus,o.qtyReturned," +
             "p as productData,c as customerData,e as salesRepData,m as marketData from _.`order` as o " +
             "left outer join _.product p on o.product=p.id left outer join _.customer c on o.customer=c.id left outer join _.employee e on o.salesRep=e.id " +
             "left outer join _.market m on o.market=m.id";
        /// <summary>
        /// One row per product: grouping by a.id lets sum(i.qty) add up every inventory row whose
        /// productCode matches, so batches of 10 and 5 give inventoryQty 15. A product is dropped
        /// if its brand, size, category or unit id matches nothing.
        /// </summary>
        public const string ProductQuery = "select " +
             "a.id,a.name,a.description,a.imageUrl,a.price,a.qty,sum(i.qty) as inventoryQty,a.qtyOnSelf,a.status,a.brand,a.category,a.size,a.unit,a.owner_id,a.createdDate," +
                    "a.updatedDate,a.updatedBy,b.* as productBrand,c.* as productCategory,s.* as productSize,u.* as productUom from _.product a inner join _.productBrand b on a.brand=b.id " +
                    "inner join productSize s on a.size=s.id inner join productCategory c on a.category=c.id inner join uom u on a.unit=u.id " +
                    "left join _.inventory i on a.id=i.productCode group by a.id";
        public const string InventoryAdjustmentQuery = "select " +
            "a.id,a.refNo,a.adjDate,a.reason,a.description,a.product,p as productData,a.qtyAvailable,a.qtyAdjusted,a.newQty,a.referenceNumber,a.status," +
            "a.price,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.adjustmentType,a.batchNo from _.inventoryAdjustment a " +
            "left outer join _.product p on a.product=p.id left outer join _.employee e on a.employee=e.id";
        /// <summary>
        /// Same fields as InventoryAdjustmentQuery minus employeeData, but it returns only
        /// adjustments whose product, and that product's brand, size, category and unit, all
        /// resolve.
        /// </summary>
        public const string InventoryAdjustmentQuery1 = "select " +
            "a.id,a.refNo,a.adjDate,a.reason,a.description,a.product,p as productData,a.qtyAvailable,a.qtyAdjusted,a.newQty,a.referenceNumber,a.status," +
            "a.price,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,a.adjustmentType,a.batchNo from _.inventoryAdjustment a " +
             "inner join _.product as p on a.product=p.id inner join _.productBrand b on p.brand=b.id " +
                    "inner join productSize s on p.size=s.id inner join productCategory c on p.category=c.id inner join uom u on p.unit=u.id left outer join _.employee e on a.employee=e.id";
        /// <summary>
        /// The customer's sales rep comes back as the whole employee document under employee.
        /// </summary>
        public const string CustomerQuery = "select " +
            "a.id,a.customerName,a.email,a.phone,a.description,a.addressLine1,a.addressLine2,a.city,a.region,a.country,a.salesRep,a.owner_id,a.createdDate," +
            "a.updatedBy,a.updatedDate,a.status,a.creditLimit,a.releaseCreditLimit,e as employee from _.customer a left outer join _.employee e on a.salesRep=e.id";
        /// <summary>
        /// Only positionName is taken from the position document; it is absent when position
        /// matches nothing.
        /// </summary>
        public const string EmployeeQuery = "select " +
            "a.id,a.employeeNo,a.firstName,a.lastName,a.dateOfBirth,a.email,a.phone,a.addressLine1,a.addressLine2,a.codeName,a.city,a.region,a.country,a.status,a.position,b.positionName from _.employee a " +
            "left outer join _.position b on a.position=b.id";
        public const string ShipmentQuery = "select " +
             "a.id,a.shipmentDate,a.packages,a.orderNo,a.customer,c as customerData,a.carrier,a.remarks,a.status,a.sendNotification,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate " +
             "from _.shipment a left outer join _.customer c on a.customer=c.id";

        /// <summary>
        /// The order document is matched on the order id field, not on orderNo.
        /// </summary>
        public const string PackageQuery = "select " +
         "a.id,a.packageSlipNo,a.batchNo,a.packageDate,a.orderNo,a.`order`,o as orderData,a.customer,c as customerData,a.qty,a.status," +
         "a.remarks,a.owner_id,a.createdDate,a.updatedDate" +
         " from _.package a left outer join _.`order` o on a.`order`=o.id left outer join _.customer c on a.customer=c.id";

        /// <summary>
        /// Unlike ShipmentQuery and PackageQuery, no customer is joined; the customer is reachable
        /// only as the id inside orderData.
        /// </summary>
        public const string ShippingQuery = "select " +
             "a.id,a.shippingNo,a.shippingDate,a.orderNo,a.`order`,o as orderData,a.qty,a.approvalStatus,a.status,a.remarks,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate" +
             " from _.shipping a left outer join _.`order` o on a.`order`=o.id";
        public const string PaymentCollectionQuery = "select " +
            "a.id,a.collectionDate,a.customer,c as customerData,a.amountReceived,a.receiptNo,a.remarks,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate,a.employee,e as employeeData,a.paymentMode " +
            "from _.paymentCollection a left outer join _.customer c on a.customer=c.id left outer join _.employee e on a.employee=e.id";
        /// <summary>
        /// Reads the complaint collection alone, with no joins.
        /// </summary>
        public const string CompliantQuery = "select " +
            "a.id,a.complaintName,a.complaintDate,a.description,a.status,a.reason,a.resolution,a.owner_id,a.createdDate," +
            "a.updatedBy,a.updatedDate from _.complaint a";
        /// <summary>
        /// The related order and employee come back whole as orderData and employeeData.
        /// </summary>
        public const string ReturnQuery = "select " +
            "a.id,a.rmaNo,a.returnDate,a.`order`,a.orderNo,a.batchNo,o as orderData,a.reason,a.qtyReturn,a.qtyRecieved,a.remarks,a.status,a.receiveStatus,a.employee,e as employeeData,a.owner_id,a.createdDate,a.updatedBy,a.updatedDate from _.`Return` a " +
            "left outer join _.`order` o on a.`order`=o.id left outer join _.employee e on a.employee=e.id";
        /// <summary>
        /// Returns every geoTracking point, not just the latest per sales rep, because nothing
        /// groups or orders the rows.
        /// </summary>
        public const string LocationQuery = "select " +
            "a.id,a.latitude,a.longitude,a.owner_id,a.salesRep,a.updatedDate,e as employee from _.geoTracking a left outer join _.employee e on a.salesRep=e.id";
        /// <summary>
        /// p is the product joined on productCode; an inventory row with no matching product still
        /// returns with product absent.
        /// </summary>
        public const string InventoryQuery = "select " +
            "a.id,a.productCode,a.batchNo,a.qty,a.qtyOnShelf,a.updatedBy,a.updatedDate,p as product from _.inventory a " +
            "left outer join _.product p on a.productCode=p.id";
    }
}
