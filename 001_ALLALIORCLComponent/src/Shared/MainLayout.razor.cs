/*
 * Layout for authorized users that keeps a cart count and a location readout current. On
 * initialization it loads the cart count, hooks StateHasChanged to cart changes, starts network
 * monitoring when the service reports it is available, and registers for DeviceLocation messages.
 * Dispose detaches the cart handler and stops the network service. After the first render it
 * initializes the page's JavaScript components and the database.
 */
using CommunityToolkit.Mvvm.Messaging;

using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.Repositories;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Services;
using ALLALIO.RCLComponent.Shared;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

using Microsoft.JSInterop;

namespace ALLALIO.RCLComponent.Shared;

[Authorize()]
public partial class MainLayout : LayoutComponentBase, IDisposable
{
	[Inject] IDatabaseService DatabaseService { get; set; }
	[Inject] ILocationSyncService LocationSyncService { get; set; }
	[Inject] INetworkService NetWorkService { get; set; }
	[Inject] ICartService CartService { get; set; }
	[Inject] CartState CartState { get; set; }
	[Inject] NavigationManager Navigation { get; set; }
	[Inject] IJSRuntime jsRuntime { get; set; }
	[Inject] IPreferencesStoreClone LocalStorage{ get; set; }

	protected string Lat { get; set; }
	protected string Lon { get; set; }

	protected override void OnInitialized()
	{
		CartState.GetProductCount();
		// Without the matching unsubscribe in Dispose, the cart state would keep calling into this
		// layout after it is gone.
		CartState.OnCartChanged += StateHasChanged; // Make sure you refresh the component

		if (NetWorkService.isAvailable)
		{
			NetWorkService.Start();
		}

		WeakReferenceMessenger.Default.Register<DeviceLocation>(this, (sender, deviceLocation) =>
		{
			// Messages can arrive off the renderer's context, so InvokeAsync moves the update onto
			// it before StateHasChanged runs.
			InvokeAsync(() =>
			{
				Lat = deviceLocation.Latitude.ToString() + "Lat at " + DateTime.Now.ToString();
				Lon = deviceLocation.Longitude.ToString() + "Lon at " + DateTime.Now.ToString();
				StateHasChanged();
			});
		});
	}

	public void Dispose()
	{
		CartState.OnCartChanged -= StateHasChanged;
		NetWorkService.Stop();
	}
	private async Task ClearCart()
	{
		await CartService.ClearCart();

		CartState.GetProductCount();
	}

	private void DeleteCart(string code)
	{
		CartService.RemoveFromCart(code);

		CartState.GetProductCount();
	}

	protected override void OnAfterRender(bool firstRender)
	{
		if (firstRender)
		{
			jsRuntime.InvokeVoidAsync("KTComponents.init");
			jsRuntime.InvokeVoidAsync("KTThemeMode.init");
			
				DatabaseService.InitDatabase();
					
			
		}
	}

}
