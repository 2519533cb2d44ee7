// Stand-in for Syncfusion.Blazor.Calendars: the date-time picker, the range picker's events, presets and event
// arguments, the calendar views, and the conversions between the bound date types.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace Syncfusion.Blazor.Calendars
{
    public enum CalendarView { Month, Decade }

    /// <summary>The chosen range; raised when both ends are set, and with both null when the range is cleared.</summary>
    public class RangePickerEventArgs<T>
    {
        public T StartDate { get; set; }
        public T EndDate { get; set; }
    }

    /// <summary>A date-and-time input; the rest as SfDatePicker.</summary>
    public class SfDateTimePicker<TValue> : SfDatePicker<TValue>
    {
        protected override string InputType => "datetime-local";
        protected override string InputFormat => "yyyy-MM-ddTHH:mm";
    }

    public class DateRangePickerEvents<TValue> : ComponentBase
    {
        [CascadingParameter] SfDateRangePicker<TValue> Parent { get; set; }
        [Parameter] public EventCallback<RangePickerEventArgs<TValue>> ValueChange { get; set; }
        protected override void OnInitialized() { if (Parent != null) Parent.Events = this; }
    }

    /// <summary>Lets the presets (which know no type argument) join their range picker.</summary>
    public interface IRangePresetHost { void AddPreset(DateRangePickerPreset preset); void RemovePreset(DateRangePickerPreset preset); }

    public class DateRangePickerPresets : ComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder) => builder.AddContent(0, ChildContent);
    }

    /// <summary>A named range offered beside the pickers ("This Month").</summary>
    public class DateRangePickerPreset : ComponentBase, IDisposable
    {
        [CascadingParameter] IRangePresetHost Host { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public DateTime Start { get; set; }
        [Parameter] public DateTime End { get; set; }
        protected override void OnInitialized() => Host?.AddPreset(this);
        public void Dispose() => Host?.RemovePreset(this);
    }

    static class DateConvert
    {
        public static DateTime? From<T>(T value) => value switch
        {
            DateTimeOffset o => o.LocalDateTime,
            DateTime d => d,
            _ => null
        };

        public static T To<T>(DateTime? date)
        {
            if (date is not DateTime d) return default;
            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            object value = target == typeof(DateTimeOffset) ? (object)new DateTimeOffset(DateTime.SpecifyKind(d, DateTimeKind.Unspecified), TimeZoneInfo.Local.GetUtcOffset(d)) : d;
            return (T)value;
        }

        /// <summary>Reads what a date, date-time or number (year) input sends.</summary>
        public static DateTime? Parse(string text, bool yearOnly)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            if (yearOnly) return int.TryParse(text, out var y) && y >= 1 && y <= 9999 ? new DateTime(y, 1, 1) : null;
            return DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
        }
    }
}
