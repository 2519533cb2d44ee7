// Stand-in for the NumericWordsConversion package: writes an amount of money in words, handing the numbers to Humanizer.
using System;
using System.Globalization;
using Humanizer;

namespace NumericWordsConversion
{
    /// <summary>International groups digits in thousands, millions, billions (the one scale written here).</summary>
    public enum Culture { International }

    public enum OutputFormat { English }

    public class CurrencyWordsConversionOptions
    {
        public Culture Culture { get; set; }
        public OutputFormat OutputFormat { get; set; }
        public string CurrencyUnitSeparator { get; set; }
        public string CurrencyUnit { get; set; }
        public string SubCurrencyUnit { get; set; }
        public string EndOfWordsMarker { get; set; }
    }

    public class CurrencyWordsConverter
    {
        readonly CurrencyWordsConversionOptions options;
        public CurrencyWordsConverter(CurrencyWordsConversionOptions options) => this.options = options;

        /// <summary>1250.50 → "One Thousand Two Hundred Fifty Ghana Cedis And Fifty Pesewas Only" (units from the options;
        /// the sub-unit is hundredths and is left out when zero).</summary>
        public string ToWords(decimal amount)
        {
            var english = CultureInfo.GetCultureInfo("en");
            long whole = (long)decimal.Truncate(amount);
            long cents = (long)Math.Round((amount - whole) * 100, MidpointRounding.AwayFromZero);
            string Words(long n) => n.ToWords(english, false).Transform(To.TitleCase);
            var text = Words(whole) + " " + options.CurrencyUnit;
            if (cents != 0) text += " " + options.CurrencyUnitSeparator + " " + Words(cents) + " " + options.SubCurrencyUnit;
            if (!string.IsNullOrEmpty(options.EndOfWordsMarker)) text += " " + options.EndOfWordsMarker;
            return text;
        }
    }
}
