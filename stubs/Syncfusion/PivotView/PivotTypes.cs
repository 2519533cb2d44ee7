// Stand-in for the Syncfusion Blazor pivot table package (Syncfusion.Blazor.PivotView): the enums and the filter
// setting type the pages use.
namespace Syncfusion.Blazor.PivotView
{
    public enum FilterType { Include, Exclude }

    /// <summary>The toolbar entries a page may list; the pivot acts on Grid and Chart (switch view), the rest are shown as given.</summary>
    public enum ToolbarItems
    {
        New, Save, SaveAs, Rename, Remove, Load, Grid, Chart, Export, SubTotal, GrandTotal, ConditionalFormatting,
        NumberFormatting, Formatting, FieldList, ExportPdf, NewConditionalFormatting, DrillThrough, ExcelExport,
        NewFormatting, PdfExport, NewCalculatedField, FullScreen
    }

    public enum ChartSeriesType { Line, Column, Pie, Bar, Doughnut, Funnel, Pyramid, Area }
    public enum LabelPosition { Auto, Middle }
    public enum FormatType { Date, DateTime }
    public enum Primary { Table, Chart }
    public enum View { Both, Table, Chart }
    public enum GroupType { Custom }
    public enum PivotCellSelectionMode { Box }
    public enum PivotTableSelectionType { Single }

    /// <summary>Keeps (Include) or drops (Exclude) the records whose member of field Name is one of Items; no Items, no filter.</summary>
    public class PivotFilterSetting
    {
        public string Name { get; set; }
        public FilterType Type { get; set; }
        public string[] Items { get; set; }
    }

    public class PivotViewFilterSetting : PivotFilterSetting { }
}

