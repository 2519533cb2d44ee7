using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;

namespace ALLALIO.RCLComponent.Data.Repositories
{
    /// <summary>
    /// What the cart holds for the components that show it (the drawer, the badge); they listen to
    /// OnCartChanged and re-render.
    /// </summary>
    public class CartState
    {
        private readonly ICartService _cartService;

        public CartState(ICartService cartService)
        {
            _cartService = cartService;
            // Some callers don't await their cart change before asking for the count; reloading
            // again once the change is stored keeps the state right.
            _cartService.OnChange += GetProductCount;
        }

        public List<CartProduct> CartProducts { get; private set; } = new List<CartProduct>();

        public int CartCount { get; private set; }

        public event Action OnCartChanged;

        /// <summary>
        /// Reloads the cart from the cart service and tells the listeners. Callers don't await it.
        /// </summary>
        public async void GetProductCount()
        {
            CartProducts = (await _cartService.GetAllCart()).ToList();
            CartCount = CartProducts.Count;
            OnCartChanged?.Invoke();
        }
    }
}
