/*
 * Contract for an asynchronous cart of CartProduct items. OnChange lets listeners react to
 * changes, and removal is by product code.
 */
using ALLALIO.RCLComponent.Data.ViewModel;

namespace ALLALIO.RCLComponent.Interfaces
{
    public interface ICartService
    {
        event Action OnChange;
        Task AddToCart(CartProduct product);
        Task RemoveFromCart(string code);
        Task UpdateCart(CartProduct product);
        Task ClearCart();
        Task<IList<CartProduct>> GetAllCart();
    }
}
