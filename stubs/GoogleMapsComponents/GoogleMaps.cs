// Stands in for the GoogleMapsComponents (BlazorGoogleMaps) library: the map is a plain panel listing the
// markers placed on it with their labels, titles and positions, and the area it was fitted to.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GoogleMapsComponents.Maps;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;

namespace GoogleMapsComponents
{
    public static class GoogleMapsServiceCollectionExtensions
    {
        // The panel needs no map service, so the key is not used.
        public static IServiceCollection AddBlazorGoogleMaps(this IServiceCollection services, string apiKey) => services;
    }

    public class GoogleMap : ComponentBase
    {
        [Inject] public IJSRuntime JsRuntime { get; set; }

        [Parameter] public string Id { get; set; }
        [Parameter] public MapOptions Options { get; set; }
        [Parameter] public string Height { get; set; }
        [Parameter] public EventCallback OnAfterInit { get; set; }

        public Map InteropObject { get; private set; }

        protected override void OnInitialized() => InteropObject = new Map(this);

        internal void Changed() => InvokeAsync(StateHasChanged);

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender) await OnAfterInit.InvokeAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "id", Id);
            b.AddAttribute(2, "class", "border rounded p-4 overflow-auto");
            b.AddAttribute(3, "style", $"height:{Height}");
            var area = InteropObject.Bounds ?? (Options?.Center is { } c ? new LatLngBoundsLiteral(c) : null);
            if (area != null)
                b.AddMarkupContent(4, $"<div class=\"text-muted mb-3\">Area: latitude {F(area.South)} to {F(area.North)}, longitude {F(area.West)} to {F(area.East)}</div>");
            b.OpenElement(5, "table");
            b.AddAttribute(6, "class", "table table-row-bordered");
            b.AddMarkupContent(7, "<thead><tr><th></th><th>Label</th><th>Title</th><th>Latitude</th><th>Longitude</th></tr></thead>");
            b.OpenElement(8, "tbody");
            foreach (var m in InteropObject.Markers)
            {
                var o = m.Options;
                b.OpenElement(9, "tr");
                b.OpenElement(10, "td");
                if (o.Icon?.Url != null)
                {
                    b.OpenElement(11, "img");
                    b.AddAttribute(12, "src", o.Icon.Url);
                    b.AddAttribute(13, "style", "height:24px");
                    b.CloseElement();
                }
                b.CloseElement();
                b.OpenElement(14, "td");
                b.AddAttribute(15, "class", o.Label?.ClassName);
                b.AddAttribute(16, "style", o.Label?.FontWeight == null ? null : $"font-weight:{o.Label.FontWeight}");
                b.AddContent(17, o.Label?.Text);
                b.CloseElement();
                b.OpenElement(18, "td");
                b.AddAttribute(19, "style", "white-space:pre-line");
                b.AddContent(20, o.Title);
                b.CloseElement();
                b.AddMarkupContent(21, $"<td>{F(o.Position.Lat)}</td><td>{F(o.Position.Lng)}</td>");
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        static string F(double d) => d.ToString("0.######", CultureInfo.InvariantCulture);
    }
}

namespace GoogleMapsComponents.Maps
{
    public enum MapTypeId { Roadmap }

    public class MapTypeStyle { }

    public class MapOptions
    {
        public int? Zoom { get; set; }
        public LatLngLiteral Center { get; set; }
        public MapTypeId? MapTypeId { get; set; }
        public MapTypeStyle[] Styles { get; set; }
    }

    public class LatLngLiteral
    {
        public LatLngLiteral(double lat, double lng)
        {
            Lat = lat;
            Lng = lng;
        }

        public double Lat { get; set; }
        public double Lng { get; set; }
    }

    public class LatLngBoundsLiteral
    {
        public LatLngBoundsLiteral(LatLngLiteral point)
        {
            North = South = point.Lat;
            East = West = point.Lng;
        }

        public double North { get; set; }
        public double South { get; set; }
        public double East { get; set; }
        public double West { get; set; }

        // Widens the bounds to take in the point, or starts them at it.
        public static void CreateOrExtend(ref LatLngBoundsLiteral bounds, LatLngLiteral point)
        {
            if (bounds == null)
            {
                bounds = new LatLngBoundsLiteral(point);
                return;
            }
            bounds.North = Math.Max(bounds.North, point.Lat);
            bounds.South = Math.Min(bounds.South, point.Lat);
            bounds.East = Math.Max(bounds.East, point.Lng);
            bounds.West = Math.Min(bounds.West, point.Lng);
        }
    }

    public class Map
    {
        readonly GoogleMap _view;
        internal readonly List<Marker> Markers = new();

        internal Map(GoogleMap view) => _view = view;

        internal LatLngBoundsLiteral Bounds { get; private set; }

        internal void Changed() => _view.Changed();

        /// <summary>
        /// This stub ignores padding, while the real map leaves that many pixels around the bounds.
        /// </summary>
        public Task FitBounds(LatLngBoundsLiteral bounds, int padding)
        {
            Bounds = bounds;
            Changed();
            return Task.CompletedTask;
        }
    }

    public class Icon
    {
        public string Url { get; set; }
    }

    public class MarkerLabel
    {
        public string Text { get; set; }
        public string FontWeight { get; set; }
        public string ClassName { get; set; }
    }

    public class MarkerOptions
    {
        public LatLngLiteral Position { get; set; }
        public Map Map { get; set; }
        public MarkerLabel Label { get; set; }
        public string Title { get; set; }
        public Icon Icon { get; set; }
        public bool Clickable { get; set; }
    }

    public class Marker
    {
        internal MarkerOptions Options { get; private set; }

        // Places the marker on the map of its options.
        public static Task<Marker> CreateAsync(IJSRuntime jsRuntime, MarkerOptions options)
        {
            var marker = new Marker { Options = options };
            if (options.Map != null)
            {
                options.Map.Markers.Add(marker);
                options.Map.Changed();
            }
            return Task.FromResult(marker);
        }
    }

    public class MarkerClustererOptions { }

    // Groups markers of a map; clearing takes them off the map.
    public class MarkerClustering
    {
        Map _map;
        List<Marker> _markers;

        /// <summary>
        /// This stub forms no clusters and lists each marker on its own, while the real clusterer
        /// groups nearby markers under one icon.
        /// </summary>
        public static Task<MarkerClustering> CreateAsync(IJSRuntime jsRuntime, Map map, IEnumerable<Marker> markers, MarkerClustererOptions options)
        {
            var clustering = new MarkerClustering { _map = map, _markers = markers.ToList() };
            foreach (var m in clustering._markers.Where(m => !map.Markers.Contains(m)))
                map.Markers.Add(m);
            map.Changed();
            return Task.FromResult(clustering);
        }

        public Task ClearMarkers(bool noDraw)
        {
            _map.Markers.RemoveAll(_markers.Contains);
            _markers.Clear();
            if (!noDraw) _map.Changed();
            return Task.CompletedTask;
        }
    }
}

namespace GoogleMapsComponents.Maps.Coordinates
{
    public static class GoogleMapsCoordinatesNamespaceMarker { }
}

namespace GoogleMapsComponents.Maps.StreetView
{
    public static class GoogleMapsStreetViewNamespaceMarker { }
}
