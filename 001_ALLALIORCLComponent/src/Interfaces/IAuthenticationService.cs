/*
 * Contract for authentication: registration, credential login and customer-based mobile login,
 * each returning AuthResponse, plus state notification, logout, token removal and token refresh.
 */
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;

namespace ALLALIO.RCLComponent.Interfaces;

public interface IAuthenticationService
{
    Task<AuthResponse> RegisterUser(RegisterModel userForRegistration, EmployeeDoc employee);
    Task<AuthResponse> Login(CBUser userForAuthentication);
    Task<AuthResponse> LoginMobile(CustomerDoc param);
    Task NotifyAuthState();
    Task Logout();
    Task RemoveToken();
    Task<string> RefreshToken();
}
