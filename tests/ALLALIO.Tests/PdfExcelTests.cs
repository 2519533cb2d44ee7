using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ClosedXML.Excel;
using UglyToad.PdfPig;

namespace ALLALIO.Tests;

/// <summary>The documents the pages hand to the user: invoice, receipt, and a list's "Export as PDF/Excel".</summary>
public class PdfExcelTests
{
    static readonly CompanyProfile Company = new() { Phone = "+233 30 000 0000", AddressLine1 = "1 Ring Road", Email = "sales@allalio.test" };
    static readonly Customer Customer = new() { CustomerName = "Kofi Mensah Stores", AddressLine1 = "12 Market St", City = "Kumasi", Country = "Ghana", Region = "Ashanti" };

    // A PDF reader opens the document; its text is the words of every page in reading order.
    static string PdfText(MemoryStream pdf)
    {
        // The generator hands back the stream rewound to the start, ready to be read.
        Assert.Equal(0, pdf.Position);
        using var document = PdfDocument.Open(pdf.ToArray());
        Assert.True(document.NumberOfPages > 0);
        // Words are joined by single spaces, so the assertions compare space-separated text.
        return string.Join(" ", document.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
    }

    /// <summary>
    /// The totals are i × 100.5 in N2 format: 100.50, 201.00 and 301.50.
    /// </summary>
    static List<object> ThreeRecords() => Enumerable.Range(1, 3)
        .Select(i => (object)new { OrderNo = "SO-10" + i, Customer = "Customer " + i, Total = (i * 100.5).ToString("N2") }).ToList();

    [Fact]
    public void Invoice_of_an_order_with_two_lines_holds_the_customer_the_lines_and_the_total()
    {
        var orders = new List<OrderVM>
        {
            new() { OrderNo = "SO-1001", OrderDate = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero), Product = new ProductVM { Name = "Mineral Water", Brand = "Voltic", Size = "1L", Unit = "Box" }, Price = 100, Qty = 2, DiscountApplied = "0" },
            new() { OrderNo = "SO-1001", OrderDate = new DateTimeOffset(2026, 12, 1, 0, 0, 0, TimeSpan.Zero), Product = new ProductVM { Name = "Orange Juice", Brand = "Fanta", Size = "500ml", Unit = "Crate" }, Price = 50.25, Qty = 3, DiscountApplied = "0" },
        };

        using var pdf = new GeneratePDFService().CreateInvoicePdf(orders, Company, Customer);
        var text = PdfText(pdf);

        Assert.Contains("Kofi Mensah Stores", text);
        Assert.Contains("Order No.#SO-1001", text);
        // Each line reads name, brand, size, quantity, unit, price, then price × quantity: 2 × 100
        // = 200.00 and 3 × 50.25 = 150.75.
        Assert.Contains("Mineral Water Voltic 1L 2 Box 100.00 200.00", text);
        Assert.Contains("Orange Juice Fanta 500ml 3 Crate 50.25 150.75", text);
        // 200.00 + 150.75 = 350.75.
        Assert.Contains("Total GHC 350.75", text);
    }

    [Fact]
    public void Receipt_writes_the_amount_paid_in_words()
    {
        // 2000 brought forward − 1250.50 paid = 749.50 balance.
        var payment = new Payment { OrderNo = "SO-1001", PaymentDate = DateTimeOffset.Now, PaymentMode = "Cash", BalanceBF = 2000, AmountPaid = 1250.50, Balance = 749.50 };

        using var pdf = new GeneratePDFService().CreateReceiptPdf(payment, Company, Customer, "http://127.0.0.1:5080/orders/SO-1001");
        var text = PdfText(pdf);

        Assert.Contains("One Thousand Two Hundred Fifty Ghana Cedis And Fifty Pesewas Only", text);
        Assert.Contains("GHC 1,250.50", text);
    }

    [Fact]
    public void Grid_export_to_excel_writes_the_title_and_one_row_per_record()
    {
        using var stream = new GenerateExcelService().CreateGridExcel(ThreeRecords(), "Orders Report", "Date : 01 Dec 2026", new List<string> { "Order #", "Customer", "Total" });

        using var workbook = new XLWorkbook(stream);
        var sheet = workbook.Worksheets.First();
        Assert.Equal("Orders Report", sheet.Cell(1, 1).GetString());
        // Row 1 holds the title, row 4 the column headers, and records follow from row 5.
        var header = sheet.Row(4);
        Assert.Equal(new[] { "Order #", "Customer", "Total" }, Enumerable.Range(1, 3).Select(c => header.Cell(c).GetString()));
        var data = sheet.RowsUsed().Where(r => r.RowNumber() > 4).ToList();
        Assert.Equal(3, data.Count);
        // The third record's total, 3 × 100.5, stays the string "301.50".
        Assert.Equal("SO-103", data[2].Cell(1).GetString());
        Assert.Equal("301.50", data[2].Cell(3).GetString());
    }

    [Fact]
    public void Grid_export_to_pdf_draws_the_title_the_headers_and_the_records()
    {
        using var pdf = new GeneratePDFService().CreateGridPdf(ThreeRecords(), new List<string> { "Order #", "Customer", "Total" }, "Orders Report", "Date : 01 Dec 2026");
        var text = PdfText(pdf);

        Assert.Contains("Orders Report", text);
        Assert.Contains("Order # Customer Total", text);
        Assert.Contains("SO-101 Customer 1 100.50", text);
        Assert.Contains("SO-103 Customer 3 301.50", text);
    }

    [Fact]
    public void Long_grid_export_to_pdf_continues_over_pages_with_the_header_row_on_each()
    {
        // 120 rows are more than one page holds.
        var records = Enumerable.Range(1, 120).Select(i => (object)new { OrderNo = "SO-" + i, Customer = "Customer " + i }).ToList();

        using var pdf = new GeneratePDFService().CreateGridPdf(records, new List<string> { "Order #", "Customer" }, "Orders Report", "");
        using var document = PdfDocument.Open(pdf.ToArray());

        Assert.True(document.NumberOfPages > 1);
        var pages = document.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))).ToList();
        Assert.All(pages, text => Assert.Contains("Order # Customer", text));
        var all = string.Join(" ", pages);
        // The appended space makes "Customer 1" match only as a whole word, not inside "Customer
        // 10", and lets the last record match too.
        Assert.All(Enumerable.Range(1, 120), i => Assert.Contains("SO-" + i + " Customer " + i + " ", all + " "));
    }
}
