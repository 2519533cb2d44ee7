using System.IO;
using System.Reflection;
using ClosedXML.Excel;

namespace ALLALIO.RCLComponent.Data.Repositories
{
    /// <summary>
    /// The Excel counterpart of GeneratePDFService.CreateGridPdf: a workbook with the title, the period
    /// and one row per object, returned as a MemoryStream rewound to the start.
    /// </summary>
    public class GenerateExcelService
    {
        /// <summary>
        /// Columns are the public properties of the objects in gridData, in declaration order. gridColumns
        /// renames the first gridColumns.Count of them; any further columns keep their property names.
        /// </summary>
        public MemoryStream CreateGridExcel(List<object> gridData, string title, string period, List<string> gridColumns)
        {
            using var workbook = new XLWorkbook();
            var sheet = workbook.Worksheets.Add("Report");

            sheet.Cell(1, 1).Value = title ?? "";
            sheet.Cell(1, 1).Style.Font.SetBold().Font.SetFontSize(14).Font.SetFontColor(XLColor.DarkRed);
            sheet.Cell(2, 1).Value = period ?? "";

            var properties = gridData.FirstOrDefault()?.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance) ?? Array.Empty<PropertyInfo>();
            for (int c = 0; c < properties.Length; c++)
            {
                var header = sheet.Cell(4, c + 1);
                header.Value = c < gridColumns.Count ? gridColumns[c] : properties[c].Name;
                header.Style.Font.SetBold().Fill.SetBackgroundColor(XLColor.FromArgb(112, 173, 71)).Font.SetFontColor(XLColor.White);
            }

            for (int r = 0; r < gridData.Count; r++)
            {
                for (int c = 0; c < properties.Length; c++)
                {
                    sheet.Cell(5 + r, c + 1).Value = XLCellValue.FromObject(properties[c].GetValue(gridData[r]));
                }
            }
            sheet.Columns(1, Math.Max(properties.Length, 1)).AdjustToContents(4);

            var returnStream = new MemoryStream();
            workbook.SaveAs(returnStream);
            returnStream.Position = 0;
            return returnStream;
        }
    }
}
