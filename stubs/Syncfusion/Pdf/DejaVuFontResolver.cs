// Stand-in support for the Syncfusion PDF library: PDFsharp needs a font resolver on Linux. This one serves the DejaVu
// TrueType fonts (Debian's fonts-dejavu-core) for every family asked for; Syncfusion's standard fonts map onto them.
using System;
using System.IO;
using PdfSharp.Fonts;

namespace Syncfusion.Pdf
{
    public sealed class DejaVuFontResolver : IFontResolver
    {
        public const string FontFolder = "/usr/share/fonts/truetype/dejavu";
        static readonly object Gate = new();

        /// <summary>Installs the resolver as PDFsharp's global font resolver once; later calls do nothing.</summary>
        public static void EnsureInstalled()
        {
            lock (Gate)
            {
                if (GlobalFontSettings.FontResolver is DejaVuFontResolver) return;
                GlobalFontSettings.FontResolver = new DejaVuFontResolver();
            }
        }

        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            var mono = familyName.Contains("Courier", StringComparison.OrdinalIgnoreCase) || familyName.Contains("Mono", StringComparison.OrdinalIgnoreCase);
            var serif = !mono && (familyName.Contains("Times", StringComparison.OrdinalIgnoreCase) || familyName.Contains("Serif", StringComparison.OrdinalIgnoreCase));
            var face = mono ? "DejaVuSansMono" : serif ? "DejaVuSerif" : "DejaVuSans";
            var italic = serif ? "Italic" : "Oblique";
            face += isBold && isItalic ? "-Bold" + italic : isBold ? "-Bold" : isItalic ? "-" + italic : "";
            return new FontResolverInfo(face);
        }

        public byte[] GetFont(string faceName) => File.ReadAllBytes(Path.Combine(FontFolder, faceName + ".ttf"));
    }
}
