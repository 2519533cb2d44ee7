// Stand-in for Syncfusion.Pdf.Barcode: a QR code (its modules worked out by QRCoder) drawn as filled squares.
using QRCoder;
using Syncfusion.Drawing;
using Syncfusion.Pdf.Graphics;

namespace Syncfusion.Pdf.Barcode
{
    public class PdfQRBarcode
    {
        public string Text { get; set; }
        public PdfColor ForeColor { get; set; } = new(Color.Black);

        public void Draw(PdfPage page, PointF location, SizeF size)
        {
            using var generator = new QRCodeGenerator();
            // Error correction is always level M here, while Syncfusion's PdfQRBarcode lets it be
            // chosen through ErrorCorrectionLevel.
            var matrix = generator.CreateQrCode(Text ?? "", QRCodeGenerator.ECCLevel.M).ModuleMatrix;
            float cellW = size.Width / matrix.Count, cellH = size.Height / matrix.Count;
            var color = ForeColor.XColor;
            for (int r = 0; r < matrix.Count; r++)
                for (int c = 0; c < matrix.Count; c++)
                {
                    if (!matrix[r][c]) continue;
                    int start = c;
                    while (c + 1 < matrix.Count && matrix[r][c + 1]) c++;
                    page.Graphics.Fill(color, new RectangleF(location.X + start * cellW, location.Y + r * cellH, (c - start + 1) * cellW, cellH));
                }
        }
    }
}
