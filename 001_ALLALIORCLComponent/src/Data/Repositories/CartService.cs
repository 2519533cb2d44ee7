using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;

namespace ALLALIO.RCLComponent.Data.Repositories
{
    /// <summary>
    /// The shopping cart, kept in the app's preferences under one key, one line per product code.
    /// </summary>
    public class CartService : ICartService
    {
        private const string CartKey = "cart";
        private readonly IPreferencesStoreClone _preferences;

        public CartService(IPreferencesStoreClone preferences)
        {
            _preferences = preferences;
        }

        public event Action OnChange;

        public async Task<IList<CartProduct>> GetAllCart()
        {
            return await _preferences.Get<List<CartProduct>>(CartKey) ?? new List<CartProduct>();
        }

        public async Task AddToCart(CartProduct product)
        {
            await UpdateCart(product);
        }

        /// <summary>
        /// Replaces the line of the same product, or adds it when the cart has none.
        /// </summary>
        public async Task UpdateCart(CartProduct product)
        {
            var cart = await GetAllCart();
            var index = cart.ToList().FindIndex(c => c.Product?.Code == product.Product?.Code);
            if (index >= 0)
            {
                cart[index] = product;
            }
            else
            {
                cart.Add(product);
            }
            Save(cart);
        }

        public async Task RemoveFromCart(string code)
        {
            var cart = await GetAllCart();
            Save(cart.Where(c => c.Product?.Code != code).ToList());
        }

        public Task ClearCart()
        {
            _preferences.Delete(CartKey);
            OnChange?.Invoke();
            return Task.CompletedTask;
        }

        private void Save(IList<CartProduct> cart)
        {
            _preferences.Set(CartKey, cart);
            OnChange?.Invoke();
        }
    }
}
