// Stand-in for the Syncfusion package family (not to be had here): one public placeholder type per namespace the code
// imports, so every using resolves; the real stand-in types live beside these in the folder of each namespace.
namespace Syncfusion.Blazor.Data.Internal { public sealed class BlazorDataInternalNamespaceMarker { } }
namespace Syncfusion.Blazor.DropDowns.Internal { public sealed class BlazorDropDownsInternalNamespaceMarker { } }
namespace Syncfusion.Blazor.PivotView.Internal { public sealed class BlazorPivotViewInternalNamespaceMarker { } }
namespace Syncfusion.Blazor.Popups.Internal { public sealed class BlazorPopupsInternalNamespaceMarker { } }
namespace Syncfusion.PdfExport { public sealed class PdfExportNamespaceMarker { } }
namespace Syncfusion.XlsIO { public sealed class XlsIONamespaceMarker { } }
