/*
 * Gives the app's pages their shared services and the signed-in user's profile. It also wraps
 * calls into the host page's script (toasts, modals, drop-downs, busy indicators, device check)
 * and Syncfusion dialogs. The date-range properties stay at their default until
 * InitPredifinedDateRange runs, and IsMobile stays false until CheckDeviceType runs. Pages call
 * these first, before reading the values.
 */
using System.Globalization;
using Append.Blazor.Printing;
using ALLALIO.RCLComponent.Data.Constants;
using ALLALIO.RCLComponent.Interfaces;
using Syncfusion.Blazor.Popups;

namespace ALLALIO.RCLComponent.Shared
{
    /// <summary>
    /// Base of the app's pages: the services they share, the signed-in user's profile, and the
    /// toasts, modals, drop-downs, dialogs and busy indicators of the host page's script.
    /// </summary>
    public class PageBase : ComponentBase
    {
        [Inject] protected IDatabaseService CouchbaseService { get; set; }
        [Inject] protected ISaveFile SaveFile { get; set; }
        [Inject] protected IJSRuntime jsRuntime { get; set; }
        [Inject] protected NavigationManager navigationManager { get; set; }
        [Inject] protected IPrintingService PrintingService { get; set; }
        // Asks through the layout's SfDialogProvider.
        [Inject] private SfDialogService Dialogs { get; set; }

        /// <summary>
        /// Holds no value of its own; it keeps whatever a page assigns.
        /// </summary>
        public Couchbase.Lite.Database Database { get; set; }

        /// <summary>
        /// The signed-in user's profile, as the authentication state provider read it from the
        /// stored token; valid before a page's own initialisation runs.
        /// </summary>
        public static CustomUserData CurrentUserProfile => AccessTokenInfo.CustomData;

        public bool IsMobile { get; set; }

        public DateTime Today { get; set; }
        public DateTime WeekStart { get; set; }
        public DateTime WeekEnd { get; set; }
        public DateTime MonthStart { get; set; }
        public DateTime MonthEnd { get; set; }
        public DateTime LastMonthStart { get; set; }
        public DateTime LastMonthEnd { get; set; }
        public DateTime YearStart { get; set; }
        public DateTime YearEnd { get; set; }
        public DateTime LastYearStart { get; set; }
        public DateTime LastYearEnd { get; set; }

        /// <summary>
        /// Sets the bounds of the date-range presets (today, this week, this month, last month,
        /// this year, last year).
        /// </summary>
        public void InitPredifinedDateRange()
        {
            // DateTime.Today has no time part, so every bound below is midnight at the start of
            // its day, end bounds included.
            Today = DateTime.Today;
            var firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;
            // Goes back to the culture's first day of the week. With Monday first (1) and today a
            // Sunday (0), (0 - 1 + 7) % 7 = 6, so WeekStart is six days back. The + 7 keeps the
            // operand non-negative, since C#'s % keeps the dividend's sign.
            WeekStart = Today.AddDays(-(((int)Today.DayOfWeek - (int)firstDay + 7) % 7));
            WeekEnd = WeekStart.AddDays(6);
            MonthStart = new DateTime(Today.Year, Today.Month, 1);
            // MonthStart is always day 1, so AddMonths never clamps. One month on, less a day,
            // gives the last day, for example 29 for February 2024.
            MonthEnd = MonthStart.AddMonths(1).AddDays(-1);
            LastMonthStart = MonthStart.AddMonths(-1);
            // The day before this month's first day is last month's last day, whatever its length.
            LastMonthEnd = MonthStart.AddDays(-1);
            YearStart = new DateTime(Today.Year, 1, 1);
            YearEnd = new DateTime(Today.Year, 12, 31);
            LastYearStart = YearStart.AddYears(-1);
            // The day before this year's January 1 is December 31 of last year.
            LastYearEnd = YearStart.AddDays(-1);
        }

        public async Task ShowToast(ToastLevel level, string title, string message)
        {
            // The script gets the enum member's name as a string, not its number.
            await jsRuntime.InvokeVoidAsync("pageBase.showToast", level.ToString(), title, message);
        }

        public async Task OpenModal(string id)
        {
            await jsRuntime.InvokeVoidAsync("pageBase.openModal", id);
        }

        public async Task CloseModal(string id)
        {
            await jsRuntime.InvokeVoidAsync("pageBase.closeModal", id);
        }

        public async Task HideDropDown(string id)
        {
            await jsRuntime.InvokeVoidAsync("pageBase.hideDropDown", id);
        }

        public async Task OnIndicator(string buttonId)
        {
            await jsRuntime.InvokeVoidAsync("indicator.on", buttonId);
        }

        public async Task OffIndicator(string buttonId)
        {
            await jsRuntime.InvokeVoidAsync("indicator.off", buttonId);
        }

        public async Task CheckDeviceType()
        {
            var device = await jsRuntime.InvokeAsync<string>("isDevice");
            // Null from the script, or any text without the exact lowercase "mobile", leaves
            // IsMobile false.
            IsMobile = device != null && device.Contains("mobile");
        }

        public Task<bool> ConfirmDeleteDialog(string name)
        {
            // A null or empty name falls back to the words "this record" in the question.
            return Dialogs.ConfirmAsync($"Are you sure you want to delete {(string.IsNullOrEmpty(name) ? "this record" : name)}?", "Delete", "btn btn-danger");
        }

        public Task<bool> ConfirmAction(string msg)
        {
            return Dialogs.ConfirmAsync(msg, "Confirm");
        }

        public Task<bool> ConfirmDialog(string msg)
        {
            return Dialogs.ConfirmAsync(msg, "Confirm");
        }

        public Task Alert(ToastLevel level, string msg, string buttonCss)
        {
            // The level's enum name becomes the dialog's title.
            return Dialogs.AlertAsync(msg, level.ToString(), buttonCss);
        }

        /// <summary>
        /// True when the user presses OK, false when they cancel it.
        /// </summary>
        public Task<bool> CustomAlert(ToastLevel level, string title, string msg, string buttonCss)
        {
            return Dialogs.ConfirmAsync(msg, title, buttonCss);
        }

        public Task<bool> CustomConfirm(ToastLevel level, string title, string msg)
        {
            return Dialogs.ConfirmAsync(msg, title);
        }
    }
}
