/*
 * Builds business PDFs with Syncfusion and returns each one as a MemoryStream rewound to position
 * 0: an invoice, a payment receipt, a shipping note, an inventory adjustment sheet, a package
 * slip, a shipment order and a generic data-grid report. The six business documents share one
 * header pattern: an embedded logo, a grey company contact block, and a right-aligned title in an
 * accent colour. After the header come party and reference lines, and all of them except the
 * receipt draw a paginating PdfGrid fed from an anonymous projection of the input rows. Layout is
 * a chain: each Draw call returns a layout result whose Bounds anchor the next element, so
 * reordering or removing a draw moves everything placed after it. The class holds no fields, so
 * calls share no state, and the caller receives ownership of each returned stream.
 */
using Syncfusion.Drawing;
using Syncfusion.Pdf;
using Syncfusion.Pdf.Barcode;
using Syncfusion.Pdf.Grid;
using Syncfusion.Pdf.Graphics;
using System.IO;
using System.Reflection;
using ALLALIO.RCLComponent.Data.Models;
using NumericWordsConversion;
using ALLALIO.RCLComponent.Data.ViewModel;

namespace ALLALIO.RCLComponent.Data.Repositories
{
    /// <summary>
    /// Has no fields: every method builds, saves and closes its own PdfDocument before returning,
    /// so the methods can be called in any order and any number of times on one instance.
    /// </summary>
    public class GeneratePDFService
    {

        /// <summary>
        /// Lays out an invoice that treats all given lines as one order. The order number, order
        /// date and discount come from the first line only, while the grid and the sub total cover
        /// every line. orders must hold at least one element, because FirstOrDefault yields null on
        /// an empty list and the property access after it would then throw. company and customer
        /// are dereferenced without null checks.
        /// </summary>
        public MemoryStream CreateInvoicePdf(IList<OrderVM> orders, CompanyProfile company, Customer customer)
        {
            // The document uses its default page settings; nothing in this method changes size,
            // orientation or margins.
            PdfDocument doc = new PdfDocument();
            PdfPage page = doc.Pages.Add();
            // Usable drawing area of the first page inside its margins. The right-aligned titles
            // and reference labels are anchored against its Width, and the grid width is derived
            // from it.
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            // The logo bytes come from a resource embedded in this assembly.
            // GetManifestResourceStream returns null when the name matches no embedded resource,
            // so the string must follow the resource's namespace-and-folder path. The using
            // declaration above keeps the stream open until the method returns, which happens
            // after doc.Save.
            var image = new PdfBitmap(stream);
            // The logo box is 80 by 63 points at (14, 13), so it ends at x = 94. The contact lines
            // below start at x = 100, which leaves a 6-point gap.
            SizeF requiredSize = new SizeF(80, 63);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);

            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            // Plain concatenation turns a null Phone into an empty string, so the line then reads
            // just "Tel:". The other contact fields use ?? "" instead.
            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // Draw returns a layout result. Each following contact line is placed 3 points under
            // the previous line's Bounds.Bottom, so the block grows downward by however tall each
            // line actually renders.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            // This is the same 8-point regular Helvetica as the line above; AddressLine2 and Email
            // share it.
            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
            // The accent brush built from FromArgb here is also used for the header cell
            // background of the grid further down.
            top = new PdfTextElement("INVOICE", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The title's y is 13 + 10 = 23, taken from the logo position rather than from the
            // contact block, so the title sits level with the top of the logo however many contact
            // lines there are. Right alignment anchors it against x = Width - 25.
            result = top.Draw(page, new PointF(clientSize.Width - 25, position.Y + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement("To ", font);
            // "To" is placed 30 points below the title's bottom, not below the contact block,
            // because result still holds the title's layout at this point.
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 30));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            top = new PdfTextElement(customer.CustomerName + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // Null customer fields become empty strings in concatenation. For example, a null City
            // renders this line as "Street, , ".
            top = new PdfTextElement(customer.AddressLine1 + ", " + customer.City + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));

            top = new PdfTextElement(customer.Country + ", " + customer.Region + " ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Bold);
            // The order number and, on the next statement, the order date are read from the first
            // order line only.
            top = new PdfTextElement("Order No.#" + orders.FirstOrDefault().OrderNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // result is the last address line here, so the order number's top is placed 20 points
            // above that line's top. For example, if the country line's top is at y = 150, the
            // order number's top lands at 130.
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y - 20));
            top = new PdfTextElement($"Order Date: {orders.FirstOrDefault().OrderDate:dd MMM, yyyy} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The y is taken from the order-number element just drawn, so the date goes another 20
            // points up, to 110 in the example above. The two labels stack upward, on the
            // right-hand side beside the customer block.
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y - 20));
            PdfGrid grid = new PdfGrid();

            // The code's column indices below assume the grid's columns follow this property
            // order: 0 ProductName, 1 Brand, 2 Size, 3 Qty, 4 Unit, 5 Price, 6 Total. Reordering
            // or adding properties shifts every index used later. Price and Total are preformatted
            // with N2 in the current culture, e.g. 1234.5 becomes "1,234.50" under an English
            // culture, so those two columns hold strings.
            grid.DataSource = orders
                .Select(s => new
                {
                    ProductName = s.ProductName,
                    Brand = s.Brand,
                    Size = s.Size,
                    Qty = s.Qty,
                    Unit = s.Unit,
                    Price = s.Price.ToString("N2"),
                    Total = s.Total.ToString("N2")
            });

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);
            // The font is set on the grid's current Style object.
            grid.Style.Font = font;

            // Column 0 (the item description) is left without a fixed width. Columns 1 to 6 are
            // fixed at 70, 50, 50, 50, 80 and 80 points, 380 in total.
            grid.Columns[1].Width = 70;
            grid.Columns[2].Width = 50;
            grid.Columns[3].Width = 50;
            grid.Columns[4].Width = 50;
            grid.Columns[5].Width = 80;
            grid.Columns[6].Width = 80;

            // One PdfStringFormat instance is assigned to the Qty, price and total cells of both
            // the header and every body row, so changing it later changes all of them at once.
            // Right alignment lines the figures up on their right edges.
            PdfStringFormat numberFormat = new PdfStringFormat(PdfTextAlignment.Right, PdfVerticalAlignment.Middle);

            // The header row is generated from the data source; its captions are overwritten
            // below.
            PdfGridRow header = grid.Headers[0];

            // Text columns only receive vertical centring and keep their existing horizontal
            // alignment. Numeric columns replace their whole string format with the shared
            // right-aligned one.
            header.Cells[0].Value = "Item Description";
            header.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[1].Value = "Brand";
            header.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[2].Value = "Size";
            header.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[3].Value = "Qty";
            header.Cells[3].StringFormat = numberFormat;

            header.Cells[4].Value = "Unit";
            header.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            // The (GHC) captions match the "GHC" prefix printed on the amounts under the grid.
            header.Cells[5].Value = "Unit Price (GHC)";
            header.Cells[5].StringFormat = numberFormat;

            header.Cells[6].Value = "Total (GHC)";
            header.Cells[6].StringFormat = numberFormat;


            // Repeats the header block's per-column alignment on every body row so that body cells
            // line up under their captions. The indices here must stay in step with the header
            // block and the projection order.
            foreach (PdfGridRow row in grid.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat = numberFormat;
                row.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[5].StringFormat = numberFormat;
                row.Cells[6].StringFormat = numberFormat;

            }

            // The header look is transparent borders, white text and the accent background. One
            // style instance is shared by every header cell through the loop below.
            var gridCellStyle = new PdfGridCellStyle();
            gridCellStyle.Borders.All = PdfPens.Transparent;
            gridCellStyle.TextBrush = PdfBrushes.White;
            gridCellStyle.BackgroundBrush = new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));


            // The loop runs over header.Cells.Count, so every generated column's header gets the
            // style, including any column added to the projection later.
            for (int i = 0; i < header.Cells.Count; i++)
            {
                header.Cells[i].Style = gridCellStyle;
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable2);

            // Replaces the grid's Style object with a fresh one whose only setting is 5-point
            // padding on all four sides. It is assigned after ApplyBuiltinStyle.
            PdfGridStyle gridStyle = new PdfGridStyle();
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;


            var format = new PdfGridLayoutFormat();
            // Paginate lets the grid continue on new pages when its rows need more room than is
            // left on the current page.
            format.Layout = PdfLayoutType.Paginate;

            // The grid starts 30 points below the bottom of the last drawn element, which is the
            // right-hand order date, not the customer block. It sits at x = 14 and is
            // clientSize.Width - 35 wide.
            result = grid.Draw(page, 14, result.Bounds.Bottom + 30, clientSize.Width - 35, format);
            // With pagination the grid can end on a later page. Switching page to result.Page
            // makes the totals below draw where the grid ends, and result.Bounds now describes the
            // grid's last fragment on that page.
            page = result.Page;


            // The totals area is three 120-point-wide, 20-point-high boxes aligned to the grid's
            // right edge, at 20, 50 and 80 points below the grid. For example, with the grid's
            // right edge at 494, each box spans x = 374 to 494. The first and third boxes get a
            // tinted fill; the middle one is filled with a transparent brush.
            page.Graphics.DrawRectangle(new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(255, 255, 238, 243)), new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 20, 120, 20));

            top = new PdfTextElement("Sub Total", font);
            // The label starts at the box's left edge, 2 points below its top. The font is still
            // the 10-point regular font created for the grid.
            top.Draw(page, new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 22, result.Bounds.Width, result.Bounds.Height));


            // The sub total is the sum of every line's Total as a double; for an empty list it
            // would be 0, but the first-line reads above already require at least one line.
            double total = orders.Sum(s => s.Total);

            top = new PdfTextElement($"GHC {total:N2}", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The amount rectangle starts at x = 15 and is as wide as the grid, so its
            // right-aligned text ends about one point past the grid's right edge and lands inside
            // the tinted box's right end.
            top.Draw(page, new RectangleF(15, result.Bounds.Bottom + 22, result.Bounds.Width, result.Bounds.Height));

            page.Graphics.DrawRectangle(new PdfSolidBrush(Syncfusion.Drawing.Color.Transparent), new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 50, 120, 20));

            top = new PdfTextElement("Discount", font);
            top.Draw(page, new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 54, result.Bounds.Width, result.Bounds.Height));

            // The discount is read from the first order line. It is appended with default string
            // conversion, not N2, so its decimal places follow the value's own ToString.
            var taxTotal = orders.FirstOrDefault().DiscountApplied;
            top = new PdfTextElement($"GHC " + taxTotal, font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            top.Draw(page, new RectangleF(15, result.Bounds.Bottom + 54, result.Bounds.Width, result.Bounds.Height));


            // The Total row uses a 12-point bold font, and its box sits 80 points under the grid.
            font = new PdfStandardFont(PdfFontFamily.Helvetica, 12, PdfFontStyle.Bold);
            page.Graphics.DrawRectangle(new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(255, 255, 238, 243)), new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 80, 120, 20));

            top = new PdfTextElement("Total", font);
            // The label is drawn 8 points into the 20-point box, where the earlier labels were
            // drawn 2 and 4 points in.
            top.Draw(page, new RectangleF(result.Bounds.Right - 120, result.Bounds.Bottom + 88, result.Bounds.Width, result.Bounds.Height));


            // balance holds the same summed total that the Sub Total row prints; the discount
            // value shown above is not used in it.
            var balance = total;

            top = new PdfTextElement($"GHC {balance:N2}", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };


            top.Draw(page, new RectangleF(15, result.Bounds.Bottom + 88, result.Bounds.Width, result.Bounds.Height));



            // Save writes the whole document into the memory stream, and Close(true) then releases
            // the document. The position is reset to 0 so the caller can read or copy the stream
            // from the start without seeking. The caller owns the returned stream.
            var returnStream = new MemoryStream();
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;
        }



        /// <summary>
        /// Draws a single-page A5 landscape receipt for one payment: the amount in words and in
        /// figures, balance lines, and a QR code that encodes url. PaymentDate and AmountPaid are
        /// read through .Value, so both are expected to carry a value when this is called.
        /// </summary>
        public MemoryStream CreateReceiptPdf(Payment payment, CompanyProfile company, Customer customer, string url)
        {
            PdfDocument doc = new PdfDocument();
            // Size and orientation are set on the document before Pages.Add, so the first page is
            // created with them; clientSize below therefore reflects the A5 landscape area.
            doc.PageSettings.Size = PdfPageSize.A5;
            doc.PageSettings.Orientation = PdfPageOrientation.Landscape;

            PdfPage page = doc.Pages.Add();
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            // Uses the same embedded logo and 80 by 63 box as the invoice, so the contact block
            // again starts at x = 100.
            var image = new PdfBitmap(stream);
            SizeF requiredSize = new SizeF(80, 63);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);

            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // The contact lines chain 3 points apart from y = 14, exactly as in the invoice
            // header.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
            top = new PdfTextElement("RECEIPT", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The title is anchored at y = 23 and right-aligned against Width - 25, independent of
            // the contact block's height.
            result = top.Draw(page, new PointF(clientSize.Width - 25, position.Y + 10));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 12);
            // The label and the value are one string, so the tabs before the colon are part of the
            // drawn text.
            top = new PdfTextElement("Received From\t\t: " + customer.CustomerName, font);
            // The first body line goes 40 points below the title's bottom, which leaves more room
            // than the 30 used in the other documents.
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 40));

            top = new PdfTextElement($"Date: {payment.PaymentDate.Value:dd/MM/yyyy}", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The y is the top of the "Received From" line just drawn, so the date shares that
            // line on the right, anchored at Width - 40.
            result = top.Draw(page, new PointF(clientSize.Width - 40, result.Bounds.Y));

            // The converter is configured for cedis with pesewas as the sub-unit, joined by "And"
            // and closed with "Only". It is created on every call.
            CurrencyWordsConverter currencyWordsConverter = new CurrencyWordsConverter(new CurrencyWordsConversionOptions()
            {
                Culture = Culture.International,
                OutputFormat = NumericWordsConversion.OutputFormat.English,
                CurrencyUnitSeparator = "And",
                CurrencyUnit ="Ghana Cedis",
                SubCurrencyUnit = "Pesewas",
                EndOfWordsMarker = "Only",

            });


            // AmountPaid is cast to decimal for ToWords. result is the date element here, which
            // shares the first line's top, so the words line goes 10 points under that shared
            // line.
            top = new PdfTextElement("Amount\t\t\t\t\t: " + currencyWordsConverter.ToWords((decimal)payment.AmountPaid.Value), font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 10));


            // A tinted band spans x = 130 to Width - 20 (130 plus Width - 150) and is 25 points
            // high, 10 points under the words line. The figure is drawn 5 points in from its left
            // and 2 points down.
            page.Graphics.DrawRectangle(new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(255, 255, 238, 243)), new RectangleF(130, result.Bounds.Bottom + 10, clientSize.Width - 150, 25));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 16, PdfFontStyle.Bold);
            top = new PdfTextElement($"GHC {payment.AmountPaid.Value:N2}", font);
            // The amount is drawn into a rectangle, and result is reassigned from that rectangle's
            // layout, so the next line follows the figure's text rather than the band.
            result = top.Draw(page, new RectangleF(135, result.Bounds.Bottom + 12, clientSize.Width, 25));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 12);
            top = new PdfTextElement("Payment For\t\t\t: Order No:# " + payment.OrderNo, font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // With PaymentMode "Cash" and Remarks "Ref 12", the value reads "Cash  ,Ref 12": the
            // mode, a space, then the Join of " " and the remarks with a comma between them. With
            // null or empty Remarks it reads "Cash ".
            var line1 = "Payment Mode\t\t\t  : " + payment.PaymentMode + " " + (string.IsNullOrEmpty(payment.Remarks) ? string.Empty : string.Join(',', new string[] { " ", payment.Remarks }));
            top = new PdfTextElement(line1, font);
            // This line leaves a 20-point gap above it, while the balance lines after it use 10.
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 20));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // The three figures that follow are each formatted with N2: the balance brought
            // forward, the amount paid and the balance due.
            top = new PdfTextElement($"Amount of Balance\t\t: GHC {payment.BalanceBF:N2}", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // AmountPaid is formatted directly here; the .Value reads above already required it to
            // have a value.
            top = new PdfTextElement($"Payment Amount \t\t  : GHC {payment.AmountPaid:N2}", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 10));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement($"Balance Due \t\t\t\t : GHC {payment.Balance:N2}", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 10));


            PdfQRBarcode barcode = new PdfQRBarcode();
            barcode.Text = url;
            barcode.ForeColor = new PdfColor(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));
            // The QR code is 50 by 50 points, placed at the horizontal centre with its top 50
            // points above the Balance Due line's bottom, so its lower edge meets that bottom. For
            // example, a bottom of 300 gives a code spanning y = 250 to 300. barcode.Draw does not
            // update result.
            barcode.Draw(page, new PointF(clientSize.Width / 2, result.Bounds.Bottom - 50), new SizeF(50, 50));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement("Authorized Signature", font);
            top.StringFormat = new PdfStringFormat(PdfTextAlignment.Right);
            // result still holds the Balance Due line, so the signature caption shares that line's
            // top, right-aligned at Width - 40 like the date.
            result = top.Draw(page, new PointF(clientSize.Width - 40, result.Bounds.Y));


            var returnStream = new MemoryStream();
            // Same hand-off as the invoice: save into memory, close the document, and rewind so
            // the caller reads from byte 0.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;

        }



        /// <summary>
        /// Builds a shipping note: the invoice's header layout with a shorter logo, three
        /// right-hand reference lines, and a quantities-only grid with no prices or totals. The
        /// shipping number, order reference and shipping date are read from the first element, so
        /// shippings must not be empty.
        /// </summary>
        public MemoryStream CreateShippingPdf(IList<Shipping> shippings, CompanyProfile company, Customer customer)
        {
            PdfDocument doc = new PdfDocument();

            PdfPage page = doc.Pages.Add();
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            var image = new PdfBitmap(stream);
            // This logo is 80 by 44 points, shorter than the 63 used by the invoice and receipt;
            // the contact block and title anchors are unchanged.
            SizeF requiredSize = new SizeF(80, 44);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);
            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // The contact lines chain 3 points apart from y = 14 at x = 100, as in the invoice.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
            top = new PdfTextElement("SHIPPING", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, position.Y + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement("To ", font);
            // "To" is anchored 30 points under the title's bottom, because result holds the title
            // at this point.
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 30));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            top = new PdfTextElement(customer.CustomerName + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // As in the invoice, null address parts turn into empty segments between the commas.
            top = new PdfTextElement(customer.AddressLine1 + ", " + customer.City + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));

            top = new PdfTextElement(customer.Country + ", " + customer.Region + " ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Bold);

            // Unlike the invoice, these reference lines stack downward. The first starts 30 points
            // above the top of the last address line, and each following one starts 20 points
            // below the previous top. For example, with that line's top at y = 150 they sit at
            // 120, 140 and 160.
            top = new PdfTextElement("Shipping No.#" + shippings.FirstOrDefault().ShippingNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y - 30));


            top = new PdfTextElement("Order No. Ref. #" + shippings.FirstOrDefault().OrderNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y + 20));

            // The date is formatted "dd MMM, yyyy" like the invoice's order date, and it comes
            // from the first shipping row.
            top = new PdfTextElement($"Shipping Date: {shippings.FirstOrDefault().ShippingDate:dd MMM, yyyy} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y + 20));

            PdfGrid grid = new PdfGrid();

            // The grid gets five columns in property order: ProductName, Brand (taken from
            // BrandName), Size, Qty and Unit. The indices below follow this order.
            grid.DataSource = shippings
                .Select(s => new
                {
                    ProductName = s.ProductName,
                    Brand = s.BrandName,
                    Size = s.Size,
                    Qty = s.Qty,
                    Unit = s.Unit

                });


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);
            grid.Style.Font = font;

            // Columns 1 to 4 are fixed at 100, 80, 100 and 80 points, 360 in total; column 0 is
            // left unset.
            grid.Columns[1].Width = 100;
            grid.Columns[2].Width = 80;
            grid.Columns[3].Width = 100;
            grid.Columns[4].Width = 80;

            // Despite its name, this format is left-aligned and vertically centred. It is shared
            // by the Qty header cell and every Qty body cell.
            PdfStringFormat numberFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

            PdfGridRow header = grid.Headers[0];

            header.Cells[0].Value = "Item Description";
            header.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[1].Value = "Brand";
            header.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[2].Value = "Size";
            header.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[3].Value = "Qty";
            header.Cells[3].StringFormat = numberFormat;

            header.Cells[4].Value = "Unit";
            header.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            // Mirrors the header alignment on every row; the indices must match the five projected
            // properties.
            foreach (PdfGridRow row in grid.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat = numberFormat;
                row.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            }

            // Uses the same accent header style as the invoice, applied to every header cell in
            // the loop below.
            var gridCellStyle = new PdfGridCellStyle();
            gridCellStyle.Borders.All = PdfPens.Transparent;
            gridCellStyle.TextBrush = PdfBrushes.White;
            gridCellStyle.BackgroundBrush = new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));


            for (int i = 0; i < header.Cells.Count; i++)
            {
                header.Cells[i].Style = gridCellStyle;
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable2);

            // Replaces the grid style with one that only sets 5-point padding, after the built-in
            // style has been applied.
            PdfGridStyle gridStyle = new PdfGridStyle();
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;


            var format = new PdfGridLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;

            // The grid starts 30 points under the shipping date line. Nothing is drawn after it,
            // so the possibly later page in result is not needed.
            result = grid.Draw(page, 14, result.Bounds.Bottom + 30, clientSize.Width - 35, format);

            var returnStream = new MemoryStream();
            // The document is saved, closed, and the stream rewound before being handed back.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;
        }


        /// <summary>
        /// Builds an inventory adjustment sheet. The date, reason and creator come from model; each
        /// grid row comes from items, which already carries quantities, prices and totals, and no
        /// sum is computed here.
        /// </summary>
        public MemoryStream CreateAdjustmnetPdf(InventoryAdjustmentVM model, CompanyProfile company, List<ItemVM> items)
        {
            PdfDocument doc = new PdfDocument();

            PdfPage page = doc.Pages.Add();
            // The margins of the page's section are set to 5 points on every side after the page
            // is added; clientSize is read on the next line, after this change.
            page.Section.PageSettings.SetMargins(5f);
           
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            var image = new PdfBitmap(stream);
            // This one also uses the shorter 80 by 44 logo box.
            SizeF requiredSize = new SizeF(80, 44);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);
            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // The contact block follows the same 3-point chain from y = 14.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));



            // The title is 18-point, smaller than the 20 of the other documents, likely to fit the
            // longer text.
            font = new PdfStandardFont(PdfFontFamily.Helvetica, 18, PdfFontStyle.Bold);
            top = new PdfTextElement("INVENTORY ADJUSTMENT", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The title is anchored at y = 43 (13 + 30) and right-aligned against Width - 10,
            // closer to the edge than the Width - 25 used elsewhere.
            result = top.Draw(page, new PointF(clientSize.Width - 10, position.Y + 30));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);


            top = new PdfTextElement($"Date: {model.AdjustmentDate:dd MMM yyyy} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The date, reason and creator stack downward from the title's top: the date at +30,
            // then +20 for each line after. For example, a title top of 43 puts them at 73, 93 and
            // 113.
            result = top.Draw(page, new PointF(clientSize.Width - 10, result.Bounds.Y + 30));


            // A null Reason or EmployeeName interpolates as an empty string, leaving just the
            // label.
            top = new PdfTextElement($"Reason: {model.Reason} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 10, result.Bounds.Y + 20));

            top = new PdfTextElement($"Created By: {model.EmployeeName} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 10, result.Bounds.Y + 20));

            PdfGrid grid = new PdfGrid();

            // The grid gets seven columns in property order: ProductName, BatchNo, Size, Unit,
            // QtyAdjusted, Price and Total. Price and Total are passed unformatted, unlike the
            // invoice's N2 strings.
            grid.DataSource = items
                .Select(s => new
                {
                    ProductName = s.ProductName,
                    BatchNo = s.BatchNo,
                    Size = s.Size,
                    Unit = s.Unit,
                    QtyAdjusted = s.QtyAdjusted,
                    Price = s.Price,
                    Total = s.Total

                });


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);
            grid.Style.Font = font;

            // All seven column widths are fixed here and total 560 points: 100, 80, 50, 50, 100,
            // 80 and 100.
            grid.Columns[0].Width = 100;
            grid.Columns[1].Width = 80;
            grid.Columns[2].Width = 50;
            grid.Columns[3].Width = 50;
            grid.Columns[4].Width = 100;
            grid.Columns[5].Width = 80;
            grid.Columns[6].Width = 100;

            // The format is left-aligned and vertically centred, and it is shared by the Qty
            // Adjusted, Unit Price and Total columns.
            PdfStringFormat numberFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

            PdfGridRow header = grid.Headers[0];

            // The captions follow the projection order, so Unit comes before Qty Adjusted here,
            // unlike the invoice and shipping grids.
            header.Cells[0].Value = "Item Description";
            header.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[1].Value = "Batch #";
            header.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[2].Value = "Size";
            header.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[3].Value = "Unit";
            header.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[4].Value = "Qty Adjusted";
            header.Cells[4].StringFormat = numberFormat;

            header.Cells[5].Value = "Unit Price (GHC)";
            header.Cells[5].StringFormat = numberFormat;

            header.Cells[6].Value = "Total (GHC)";
            header.Cells[6].StringFormat = numberFormat;


            // Every body row gets the header's alignment: columns 0 to 3 are vertically centred,
            // and columns 4 to 6 take the shared format.
            foreach (PdfGridRow row in grid.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[4].StringFormat = numberFormat;
                row.Cells[5].StringFormat = numberFormat;
                row.Cells[6].StringFormat = numberFormat;


            }

            // The accent header style is built once and shared by all seven header cells.
            var gridCellStyle = new PdfGridCellStyle();
            gridCellStyle.Borders.All = PdfPens.Transparent;
            gridCellStyle.TextBrush = PdfBrushes.White;
            gridCellStyle.BackgroundBrush = new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));


            for (int i = 0; i < header.Cells.Count; i++)
            {
                header.Cells[i].Style = gridCellStyle;
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable2);

            // The padding-only style replaces the grid's style after the built-in one.
            PdfGridStyle gridStyle = new PdfGridStyle();
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;


            var format = new PdfGridLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;

            // The grid sits 30 points below the "Created By" line, at x = 14, clientSize.Width -
            // 35 wide.
            result = grid.Draw(page, 14, result.Bounds.Bottom + 30, clientSize.Width - 35, format);

            var returnStream = new MemoryStream();
            // The PDF is serialised into memory, the document is closed, and the stream is rewound
            // for the caller.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;
        }

        /// <summary>
        /// Builds a package slip from package lines. The customer name, market, country and slip
        /// number come from the first line. A summary grid totals the packed quantity per slip, and
        /// a detail grid lists each line's product through s.Order.Product, which must be populated
        /// on every element.
        /// </summary>
        public MemoryStream CreatePackagePdf(IList<PackageVM> packages, CompanyProfile company)
        {
            PdfDocument doc = new PdfDocument();

            PdfPage page = doc.Pages.Add();
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            var image = new PdfBitmap(stream);
            // The logo box is 80 by 44 points.
            SizeF requiredSize = new SizeF(80, 44);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);
            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // The contact block again chains 3 points apart from y = 14.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
            top = new PdfTextElement("PACKAGE", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The title is anchored at y = 23 against Width - 25.
            result = top.Draw(page, new PointF(clientSize.Width - 25, position.Y + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement("To ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 30));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            // The recipient comes from the first package's CustomerName rather than from a
            // separate customer argument.
            top = new PdfTextElement(packages.FirstOrDefault().CustomerName + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // Market and Country are coalesced to empty strings, so a missing value draws an empty
            // line that still advances the layout.
            top = new PdfTextElement((packages.FirstOrDefault().Market ?? ""), font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));

            top = new PdfTextElement( (packages.FirstOrDefault().Country ?? ""), font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Bold);

            top = new PdfTextElement("Package # " + packages.FirstOrDefault().PackageSlipNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The slip number's top is placed 30 points above the top of the country line,
            // right-aligned against Width - 25.
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y - 30));


           PdfGrid grid1 = new PdfGrid();

            // Each projected row carries the sum of QtyPacked over the whole list, not over its
            // own line. Distinct compares anonymous objects by all their property values, so lines
            // sharing slip number, date text and order number collapse into one row. For example,
            // three lines with the same keys and quantities 2, 3 and 5 give one row with 10; two
            // different order numbers would give two rows, each showing 10.
            grid1.DataSource = packages.Select(s => new
            { PackageSlipNo = s.PackageSlipNo, PackageDate = s.PackageDate.ToString("dd/MM/yyyy"), OrderNo = s.OrderNo, QtyPacked = packages.Sum(x => x.QtyPacked) }).Distinct();

            // The summary grid's font is 16-point. Columns 1 to 3 are fixed at 100, 80 and 100
            // points, and column 0 is left unset.
            font = new PdfStandardFont(PdfFontFamily.Helvetica, 16, PdfFontStyle.Regular);
            grid1.Style.Font = font;

            grid1.Columns[1].Width = 100;
            grid1.Columns[2].Width = 80;
            grid1.Columns[3].Width = 100;

            var header1 = grid1.Headers[0];

            header1.Cells[0].Value = "PACKAGE #";
            header1.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            // Column 1 holds the PackageDate string built in the projection, formatted dd/MM/yyyy.
            header1.Cells[1].Value = "ORDER DATE";
            header1.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header1.Cells[2].Value = "SALES ORDER #";
            header1.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header1.Cells[3].Value = "TOTAL QTY";
            header1.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            // Every body row of the summary grid is only vertically centred; no custom horizontal
            // format is applied.
            foreach (PdfGridRow row in grid1.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
               


            }


            // This grid keeps the TableGridLight look and gets no accent header style, unlike the
            // detail grid below.
            grid1.ApplyBuiltinStyle(PdfGridBuiltinStyle.TableGridLight);

            PdfGridStyle gridStyle1 = new PdfGridStyle();
            gridStyle1.CellPadding = new PdfPaddings(5, 5, 5, 5);

            // The summary grid's style is replaced by one that only sets 5-point padding.
            grid1.Style = gridStyle1;


            var format1 = new PdfGridLayoutFormat();
            format1.Layout = PdfLayoutType.Paginate;



            // The summary grid starts 40 points under the slip number line and may paginate.
            result = grid1.Draw(page, 14, result.Bounds.Bottom + 40,  clientSize.Width - 35, format1);


            PdfGrid grid = new PdfGrid();

            // The detail grid gets five columns: product name, batch, size, packed quantity and
            // unit, with the product fields read through each line's Order.Product.
            grid.DataSource = packages
                .Select(s => new
                {
                    ProductName = s.Order.Product.Name,
                    BatchNo = s.BatchNo,
                    Size = s.Order.Product.Size,
                    Qty = s.QtyPacked,
                    Unit = s.Order.Product.Unit

                });


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);
            grid.Style.Font = font;

            // Columns 1 to 4 are fixed at 100, 100, 80 and 100 points.
            grid.Columns[1].Width = 100;
            grid.Columns[2].Width = 100;
            grid.Columns[3].Width = 80;
            grid.Columns[4].Width = 100;

            // The format is left-aligned and vertically centred, and it is shared by the Qty
            // header and body cells.
            PdfStringFormat numberFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

            PdfGridRow header = grid.Headers[0];

            header.Cells[0].Value = "Item Description";
            header.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[1].Value = "Batch #.";
            header.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[2].Value = "Size";
            header.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[3].Value = "Qty";
            header.Cells[3].StringFormat = numberFormat;

            header.Cells[4].Value = "Unit";
            header.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            // Each detail row gets the header's alignment; the indices follow the five projected
            // properties.
            foreach (PdfGridRow row in grid.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat = numberFormat;
                row.Cells[4].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            }

            // The accent header style is applied to every detail-grid header cell in the loop
            // below.
            var gridCellStyle = new PdfGridCellStyle();
            gridCellStyle.Borders.All = PdfPens.Transparent;
            gridCellStyle.TextBrush = PdfBrushes.White;
            gridCellStyle.BackgroundBrush = new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));


            for (int i = 0; i < header.Cells.Count; i++)
            {
                header.Cells[i].Style = gridCellStyle;
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable2);

            // The padding-only style replaces the detail grid's style.
            PdfGridStyle gridStyle = new PdfGridStyle();
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;


            var format = new PdfGridLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;

            // result holds the summary grid's layout here, so the detail grid starts 30 points
            // below where the summary grid ended.
            result = grid.Draw(page, 14, result.Bounds.Bottom + 30, clientSize.Width - 35, format);

            var returnStream = new MemoryStream();
            // The PDF is saved to memory, the document is closed, and the stream is rewound before
            // being returned.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;
        }


        /// <summary>
        /// Builds a shipment order for one Shipment. The customer block comes from
        /// shipment.Customer and the rows from shipment.Packages, each of which needs Order.Product
        /// loaded for the projection.
        /// </summary>
        public MemoryStream CreateShipmentPdf(Shipment shipment, CompanyProfile company)
        {
            PdfDocument doc = new PdfDocument();

            PdfPage page = doc.Pages.Add();
            SizeF clientSize = page.GetClientSize();
            using Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("ALLALIO.RCLComponent.wwwroot.files.images.ALLALIO-logo.png");
            var image = new PdfBitmap(stream);
            // The logo box is 80 by 63 points, matching the invoice.
            SizeF requiredSize = new SizeF(80, 63);
            PointF position = new PointF(14, 13);
            page.Graphics.DrawImage(image, position, requiredSize);
            var deliveryfont = new PdfStandardFont(PdfFontFamily.Helvetica, 8, PdfFontStyle.Bold);

            var deliveryAddress = "Tel:" + company.Phone;
            var top = new PdfTextElement(deliveryAddress, deliveryfont, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));


            // The contact lines start at (100, 14) and chain 3 points apart.
            var result = top.Draw(page, new PointF(100, 14));
            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);
            top = new PdfTextElement(company.AddressLine1 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 8);

            top = new PdfTextElement(company.AddressLine2 ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));

            top = new PdfTextElement(company.Email ?? "", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkGray));
            result = top.Draw(page, new PointF(100, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 20, PdfFontStyle.Bold);
            top = new PdfTextElement("SHIPMENT ORDER", font, new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26)))
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The title is anchored at y = 23 against Width - 25.
            result = top.Draw(page, new PointF(clientSize.Width - 25, position.Y + 10));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement("To ", font);
            // "To" is placed 30 points under the title's bottom.
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 30));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            top = new PdfTextElement(shipment.Customer.CustomerName + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            // Null parts of the customer address become empty segments between commas.
            top = new PdfTextElement(shipment.Customer.AddressLine1 + ", " + shipment.Customer.City + ", ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));

            top = new PdfTextElement(shipment.Customer.Country + ", " + shipment.Customer.Region + " ", font);
            result = top.Draw(page, new PointF(14, result.Bounds.Bottom + 3));



            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Bold);
            top = new PdfTextElement("Shipment No.#" + shipment.ShipmentNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            // The shipment number's top goes 20 points above the country line's top. The date and
            // sales order number then follow 20 points apart going down, so with the country
            // line's top at 150 they sit at 130, 150 and 170.
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y - 20));

            // The font changes back to regular for the date and sales order lines after the bold
            // shipment number.
            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10);
            top = new PdfTextElement($"Shipment Date: {shipment.ShipmentDate:dd MMM yyyy hh:mm} ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y + 20));

            top = new PdfTextElement($"Sales Order #: " + shipment.OrderNo + " ", font)
            {
                StringFormat = new PdfStringFormat(PdfTextAlignment.Right)
            };
            result = top.Draw(page, new PointF(clientSize.Width - 25, result.Bounds.Y + 20));
            PdfGrid grid = new PdfGrid();

            // The grid gets six columns in property order, with the package slip number first and
            // then product name, batch, size, quantity and unit. Size and unit come from the
            // product's SizeName and UnitName.
            grid.DataSource = shipment.Packages
                .Select(s => new
                {
                    PackageSlipNo = s.PackageSlipNo,
                    ProductName = s.Order.Product.Name,
                    BatchNo = s.BatchNo,
                    Size = s.Order.Product.SizeName,
                    Qty = s.Qty,
                    Unit = s.Order.Product.UnitName

                });


            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10, PdfFontStyle.Regular);
            grid.Style.Font = font;

            // All six column widths are fixed here and total 540 points: 80, 100, 100, 80, 80 and
            // 100.
            grid.Columns[0].Width = 80;
            grid.Columns[1].Width = 100;
            grid.Columns[2].Width = 100;
            grid.Columns[3].Width = 80;
            grid.Columns[4].Width = 80;
            grid.Columns[5].Width = 100;

            // The format is left-aligned and vertically centred, and it is shared by the Qty
            // column at index 4.
            PdfStringFormat numberFormat = new PdfStringFormat(PdfTextAlignment.Left, PdfVerticalAlignment.Middle);

            PdfGridRow header = grid.Headers[0];

            header.Cells[0].Value = "Package #";
            header.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[1].Value = "Item Description";
            header.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[2].Value = "Batch #";
            header.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[3].Value = "Size";
            header.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;

            header.Cells[4].Value = "Qty";
            header.Cells[4].StringFormat = numberFormat;

            header.Cells[5].Value = "Unit";
            header.Cells[5].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            // Each body row gets the header alignment; Qty is index 4 here because the package
            // number occupies index 0.
            foreach (PdfGridRow row in grid.Rows)
            {
                row.Cells[0].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[1].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[2].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[3].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;
                row.Cells[4].StringFormat = numberFormat;
                row.Cells[5].StringFormat.LineAlignment = PdfVerticalAlignment.Middle;


            }

            // The shared accent header style goes on every header cell.
            var gridCellStyle = new PdfGridCellStyle();
            gridCellStyle.Borders.All = PdfPens.Transparent;
            gridCellStyle.TextBrush = PdfBrushes.White;
            gridCellStyle.BackgroundBrush = new PdfSolidBrush(Syncfusion.Drawing.Color.FromArgb(1, 228, 12, 26));


            for (int i = 0; i < header.Cells.Count; i++)
            {
                header.Cells[i].Style = gridCellStyle;
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.PlainTable2);

            // The grid's style is replaced by one holding only the 5-point padding.
            PdfGridStyle gridStyle = new PdfGridStyle();
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;


            var format = new PdfGridLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;

            // The grid sits 30 points under the sales order line, the last element drawn.
            result = grid.Draw(page, 14, result.Bounds.Bottom + 30, clientSize.Width - 35, format);

            var returnStream = new MemoryStream();
            // The document is saved, closed, and the stream rewound for the caller.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;
        }

        /// <summary>
        /// Builds a generic report: a title, a period line and one grid built directly from data,
        /// with captions taken from headers. There is no logo or company block, and the layout
        /// starts at the client area's origin.
        /// </summary>
        public MemoryStream CreateGridPdf(List<object> data, List<string> headers, string title,string period)
        {
            //Create a new PDF document.
            PdfDocument doc = new PdfDocument();

            PdfPage page = doc.Pages.Add();
            SizeF clientSize = page.GetClientSize();
            // The document's page settings are set to A4 with 5-point margins on all sides. These
            // statements run after the first page was added and after clientSize was read.
            doc.PageSettings.Size = PdfPageSize.A4;
            doc.PageSettings.Margins.All = 5f;

            var font = new PdfStandardFont(PdfFontFamily.Helvetica, 14, PdfFontStyle.Bold);
            // A null title or period becomes an empty string before drawing.
            var top = new PdfTextElement(title??"", font, new PdfSolidBrush(Syncfusion.Drawing.Color.DarkRed));


            // The title is drawn at (0, 0) in the client area, and the period line follows 3
            // points below it.
            var result = top.Draw(page, new PointF(0, 0));

            font = new PdfStandardFont(PdfFontFamily.Helvetica, 10 );

            top = new PdfTextElement(period??"",font, new PdfSolidBrush(Syncfusion.Drawing.Color.Black));
            result = top.Draw(page, new PointF(0, result.Bounds.Bottom + 3));


            PdfGrid grid = new PdfGrid();

            // The caller's list is handed to the grid as-is; the grid's columns come from the data
            // source, with no projection in between.
            grid.DataSource = data;

            PdfGridRow header = grid.Headers[0];

            // Captions are assigned by position, so headers[i] names column i. headers must not
            // hold more entries than the grid has columns, because Cells is indexed directly by
            // the loop counter.
            for (int i = 0; i < headers.Count; i++)
            {
                header.Cells[i].Value = headers[i];
            }


            grid.ApplyBuiltinStyle(PdfGridBuiltinStyle.GridTable5DarkAccent6);
            PdfGridStyle gridStyle = new PdfGridStyle();
            // After the built-in style, the grid's style is replaced with one that sets 5-point
            // padding.
            gridStyle.CellPadding = new PdfPaddings(5, 5, 5, 5);

            grid.Style = gridStyle;

            // When the grid paginates, the header row is drawn again at the top of each
            // continuation page.
            grid.RepeatHeader = true;



            var format = new PdfGridLayoutFormat();
            format.Layout = PdfLayoutType.Paginate;

            // The grid spans the full client width from x = 0, starting 20 points under the period
            // line.
            result = grid.Draw(page, 0, result.Bounds.Bottom + 20, clientSize.Width, format);


            //Save the document.

            var returnStream = new MemoryStream();
            // The document is written to memory, closed, and the stream rewound to 0 before being
            // returned.
            doc.Save(returnStream);
            doc.Close(true);
            returnStream.Position = 0;
            return returnStream;


        }




    }
}
