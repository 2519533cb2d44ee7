// Stand-in for Syncfusion.Blazor.Grids' plain types: the enums, button options, event arguments and export properties
// the code names (the export properties are read by the grid and pivot exports of this stand-in).
using System.Collections.Generic;

namespace Syncfusion.Blazor.Grids
{
    // Numeric values are relied on by the code ((ColumnType)8 is Date): keep the order.
    public enum ColumnType { None, String, Number, Integer, Double, Long, Decimal, Boolean, Date, DateTime, CheckBox }
    public enum TextAlign { Left, Right, Center, Justify }
    public enum ClipMode { Clip, EllipsisWithTooltip }
    public enum EditType { DefaultEdit, DropDownEdit, NumericEdit }
    public enum EditMode { Normal, Batch }
    public enum CommandButtonType { None, Edit, Delete, Save, Cancel }
    public enum SelectionMode { Row, Cell, Both }
    public enum SelectionType { Single, Multiple }
    public enum AggregateType { Sum, Average, Max, Min, Count, Custom }
    public enum PageOrientation { Landscape, Portrait }
    public enum ContentType { Text, Line, Image }
    public enum ExcelHorizontalAlign { Left, Right, Center, Fill }

    public class CommandButtonOptions
    {
        public string IconCss { get; set; }
        public string CssClass { get; set; }
    }

    /// <summary>A cell of a rendered row; AddClass puts CSS classes on its td.</summary>
    public class CellDOM
    {
        internal List<string> Classes { get; } = new();
        public void AddClass(string[] classNames) => Classes.AddRange(classNames);
    }

    public class CommandClickEventArgs<T>
    {
        public GridCommandColumn CommandColumn { get; set; }
        public T RowData { get; set; }
    }

    public class QueryCellInfoEventArgs<T>
    {
        public GridColumn Column { get; set; }
        public T Data { get; set; }
        public CellDOM Cell { get; set; }
    }

    // Named by handlers the code declares but never wires to a grid.
    public class CellEditArgs<T>
    {
        public T RowData { get; set; }
    }

    public class CellSaveArgs<T>
    {
        public string ColumnName { get; set; }
        public object Value { get; set; }
    }

    public class RowEditedEventArgs<T> { }

    // Export settings: a header of text blocks (PDF) or of rows of cells (Excel) above the exported table.
    public class PdfExportProperties
    {
        public string FileName { get; set; }
        public PdfHeader Header { get; set; }
        public bool IncludeTemplateColumn { get; set; }
        public bool IncludeHeaderRow { get; set; } = true;
        public PageOrientation PageOrientation { get; set; } = PageOrientation.Portrait;
    }

    public class PdfHeader
    {
        public double FromTop { get; set; }
        public double Height { get; set; }
        public List<PdfHeaderFooterContent> Contents { get; set; } = new();
    }

    public class PdfHeaderFooterContent
    {
        public ContentType Type { get; set; }
        public string Value { get; set; }
        public PdfPosition Position { get; set; }
        public PdfContentStyle Style { get; set; }
    }

    public class PdfPosition
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class PdfContentStyle
    {
        public string TextBrushColor { get; set; }
        public double FontSize { get; set; }
    }

    public class ExcelExportProperties
    {
        public string FileName { get; set; }
        public ExcelHeader Header { get; set; }
        public ExcelFooter Footer { get; set; }
    }

    public class ExcelHeader
    {
        public int HeaderRows { get; set; }
        public List<ExcelRow> Rows { get; set; } = new();
    }

    public class ExcelFooter
    {
        public List<ExcelRow> Rows { get; set; } = new();
    }

    public class ExcelRow
    {
        public int Index { get; set; }
        public List<ExcelCell> Cells { get; set; } = new();
    }

    public class ExcelCell
    {
        public int Index { get; set; }
        public int RowSpan { get; set; }
        public int ColSpan { get; set; }
        public string Value { get; set; }
        public ExcelStyle Style { get; set; }
    }

    public class ExcelStyle
    {
        public string FontColor { get; set; }
        public bool Bold { get; set; }
        public bool Italic { get; set; }
        public int FontSize { get; set; }
        public ExcelHorizontalAlign HAlign { get; set; }
    }
}
