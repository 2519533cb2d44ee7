// Stand-in for the Syncfusion Blazor chart package (Syncfusion.Blazor.Charts): the enums the pages pass.
namespace Syncfusion.Blazor.Charts
{
    public enum ChartSeriesType { Column, Line, Area, Bar }
    public enum LabelPosition { Top, Middle, Bottom, Outer, Auto }
    public enum AccumulationLabelPosition { Outside, Inside }
    public enum ValueType { Category, DateTime, DateTimeCategory, Double }
    public enum IntervalType { Auto, Years, Months, Days, Hours, Minutes }
    public enum LabelIntersectAction { None, Trim, Hide, Rotate45, Rotate90 }
    public enum EdgeLabelPlacement { None, Hide, Shift }
    public enum ChartShape { Circle, Rectangle, Triangle, Diamond }
    /// <summary>Image format of a chart export.</summary>
    public enum ExportType { PNG, JPEG }
}
