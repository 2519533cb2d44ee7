// Stand-in for the Syncfusion Blazor chart package (Syncfusion.Blazor.Charts): the enums the pages pass.
namespace Syncfusion.Blazor.Charts
{
    public enum ChartSeriesType { Column, Line, Area, Bar }
    public enum LabelPosition { Top, Middle, Bottom, Auto }
    public enum AccumulationLabelPosition { Outside }
    public enum ValueType { Category, DateTime, DateTimeCategory, Double }
    public enum IntervalType { Auto, Years, Months }
    public enum LabelIntersectAction { None, Trim, Hide }
    public enum EdgeLabelPlacement { None, Hide, Shift }
    public enum ChartShape { Circle, Rectangle }
    /// <summary>Image format of a chart export.</summary>
    public enum ExportType { PNG, JPEG }
}
