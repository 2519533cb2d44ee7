/*
 * Shows tracked positions as clustered markers on a Google map. On initialization the page opens
 * the Couchbase database and the geoTracking collection, starts replication, and registers a live
 * query that joins each tracking row to its employee. Each result set is passed to UpdateRecord,
 * which stores it and rerenders. InvokeClustering builds a head-office marker plus one marker per
 * located record, hands them to a marker clusterer and fits the map to them. It reads GeoTrackings
 * and _map1, so a query result must have arrived and the map must be rendered before it runs.
 */
using GoogleMapsComponents;
using Microsoft.AspNetCore.Authorization;
using Couchbase.Lite;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Shared;
using GoogleMapsComponents.Maps;
using GoogleMapsComponents.Maps.Coordinates;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Configuration;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.Grids;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Constants;
using System.Text.Json;
using PSC.Blazor.Components.BrowserDetect;
using Couchbase.Lite.Query;
using Syncfusion.Blazor.PivotView.Internal;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.PdfExport;
using Syncfusion.Blazor.DropDowns.Internal;
using GoogleMapsComponents.Maps.StreetView;
using Microsoft.JSInterop;
using MimeKit;

namespace ALLALIO.RCLComponent.Pages;

[Authorize]
public partial class LocationTracking:PageBase, IDisposable
{
	private GoogleMapsComponents.GoogleMap _map1=null!;
	private readonly Stack<Marker> _markers = new();
	private MapOptions mapOptions=null!;
	/// <summary>
	/// Data for one marker: label text, icon, position and the time shown in its tooltip. The
	/// head-office entry leaves UpdatedDate unset.
	/// </summary>
	public class GeoCoordinate
	{
		public string CodeName { get; set; }=null!;
		public string IconUrl { get; set; }=null!;
		public LatLngLiteral LatLngLiteral { get; set; }=null!;
		public string UpdatedDate {  get; set; }=null!;	
	}
	private IList<GeoTracking> GeoTrackings { get; set; }=null!;
	private AppConfig AppConfig { get; set; } = null!;
	private string MapApi { get; set; } = null!;
	private string _labelText = "";
	private readonly List<string> _events = new();
	private Collection GeoTrackingCollection { get; set; }=null!;
	private string collectionName = "geoTracking";
	protected override async Task OnInitializedAsync()
	{
		Database = await Task.Run(() => CouchbaseService.GetDatabase());
		GeoTrackingCollection = await Task.Run(() => CouchbaseService.GetCollection(collectionName));
		await Task.Run(() => CouchbaseService.StartReplication(new List<Collection>() { GeoTrackingCollection }));
		// The left outer join keeps tracking rows that have no matching employee.
		var geoQuery = GeoTrackingCollection.CreateQuery(@"select a.id,a.latitude,a.longitude,a.owner_id,a.salesRep,a.updatedDate,e as employee from _.geoTracking a left outer join _.employee e on a.salesRep=e.id");		
		// The live query calls UpdateRecord with the whole result list each time it fires.
		await CouchbaseService.GetLiveQueryAsync<GeoTracking>(geoQuery, UpdateRecord); 
		// The map starts centred on the same point used for the head-office marker.
		mapOptions = new MapOptions
			{
				Zoom = 14,
				Center = new LatLngLiteral(5.536451, -0.56913),
				MapTypeId = MapTypeId.Roadmap,
				Styles = Array.Empty<MapTypeStyle>()				
			};
		await base.OnInitializedAsync();
	}
	MarkerClustering _markerClustering = null!;

	async Task ClearClustering()
	{
		await _markerClustering.ClearMarkers(false);
	}

	async Task InvokeClustering()
	{
		// On the first call there is no clusterer yet, so nothing is cleared. Later calls drop the
		// old clusterer's markers before a new one replaces it.
		if (_markerClustering != null)
		{
			await ClearClustering();
		}
		var items = new List<GeoCoordinate>();
		var originLocation = new GeoCoordinate()
		{
			CodeName = "Head Office",
			IconUrl = "/_content/ALLALIO.RCLComponent/assets/media/logos/location-pin.png",
			LatLngLiteral = new LatLngLiteral(5.536451, -0.56913),
		};
		// A latitude or longitude of -1 marks a record without a position, so that record is not
		// plotted.
		var shop = GeoTrackings.Where(x => x.Latitude != -1 && x.Longitude != -1).ToList().Select(s => new GeoCoordinate
		{
			CodeName = s.CodeName,
			IconUrl = "/_content/ALLALIO.RCLComponent/assets/media/logos/pin.png",
			LatLngLiteral = new LatLngLiteral(s.Latitude, s.Longitude),
			UpdatedDate=s.UpdatedDate.ToString("dd-MM-yy HH:mm")
		}
		).ToList();
		// The head office is added first, so items is never empty, which arr.First() below depends
		// on.
		items.Add(originLocation);
		items.AddRange(shop);

		var markers = await GetMarkers(items, _map1.InteropObject);
		_markerClustering = await MarkerClustering.CreateAsync(_map1.JsRuntime, _map1.InteropObject, markers, new MarkerClustererOptions
		{
		});
		List<LatLngLiteral> arr = items.Select(s => s.LatLngLiteral).ToList();
		// The bounds start at the first point and are grown to cover every point. Including the
		// first point again leaves them unchanged.
		var lbl = new LatLngBoundsLiteral(arr.First());
		foreach (var a in arr)
		{
			LatLngBoundsLiteral.CreateOrExtend(ref lbl, a);
		}
		await _map1.InteropObject.FitBounds(lbl, 1);
	}

	private async Task<IEnumerable<Marker>> GetMarkers(IList<GeoCoordinate> coords, Map map)
	{
		// Markers are created one at a time, in the order of coords. Each is attached to the map
		// through its options before clustering.
		var result = new List<Marker>(coords.Count());

		foreach (var c in coords)
		{
			var jsr = _map1.JsRuntime;

			var marker = await Marker.CreateAsync(jsr, new MarkerOptions
			{
				Position = new LatLngLiteral(c.LatLngLiteral.Lat, c.LatLngLiteral.Lng),				
				Map = map,
				Label = new MarkerLabel
				{
					Text = (c.CodeName != null ? c.CodeName : ""),
					FontWeight="bold",
					ClassName="geolabel"
				},
				Title = $"{c.CodeName}  \nLast Seen: {c.UpdatedDate}",
				Icon = new Icon()
				{
					Url =c.IconUrl	
				},
				Clickable = true,
			}); ;

			result.Add(marker);
		}
		return result;
	}
	/// <summary>
	/// StateHasChanged is sent through InvokeAsync, so it runs on the component's dispatcher
	/// whichever thread delivers the callback.
	/// </summary>
	public async void UpdateRecord(IList<GeoTracking> items)
	{
		GeoTrackings = items.ToList();
		await InvokeAsync(StateHasChanged);
	}
	public void Dispose()
	{
	}
	async void RealmChanged(object sender, EventArgs eventArgs)
	{
		StateHasChanged();
	}
}
