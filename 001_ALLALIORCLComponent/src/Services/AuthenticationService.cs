using ALLALIO.RCLComponent.AuthProviders;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Interfaces;

namespace ALLALIO.RCLComponent.Services;

/// <summary>
/// Signs users in and out: checks the account on the server, loads its custom data, gives the sync
/// user its channels, opens the user's local database with replication and stores the token.
/// The sync password is the stored bcrypt hash, so every sign-in path gives the same credentials.
/// </summary>
internal class AuthenticationService : IAuthenticationService
{
    private const string Tenant = "_default";
    private readonly IUserService _userService;
    private readonly IDatabaseService _databaseService;
    private readonly CustomAuthenticationStateProvider _authStateProvider;
    private readonly TokenStorage _tokenStorage;

    public AuthenticationService(IUserService userService, IDatabaseService databaseService,
        CustomAuthenticationStateProvider authStateProvider, TokenStorage tokenStorage)
    {
        _userService = userService;
        _databaseService = databaseService;
        _authStateProvider = authStateProvider;
        _tokenStorage = tokenStorage;
    }

    public async Task<AuthResponse> RegisterUser(RegisterModel userForRegistration, EmployeeDoc employee)
    {
        if (await _userService.UserExists(Tenant, userForRegistration.Email))
            return Failed("An account with this email already exists.");

        var user = await _userService.CreateUser(Tenant, userForRegistration.Email, userForRegistration.Password);
        if (user == null || !await _userService.CreateCustomUserData(Tenant, user, employee))
            return Failed("The account could not be created.");

        return new AuthResponse { IsAuthSuccessful = true };
    }

    /// <summary>
    /// A user without an id carries the typed password and is checked here; a user read from the
    /// server (with its id) has been checked by the caller already.
    /// </summary>
    public async Task<AuthResponse> Login(CBUser userForAuthentication)
    {
        var user = userForAuthentication;
        if (string.IsNullOrEmpty(user?.Id))
        {
            if (string.IsNullOrEmpty(user?.UserName) || string.IsNullOrEmpty(user.Password))
                return Failed("Invalid login attempt.");
            user = await _userService.GetAndAuthenticateUser(Tenant, user.UserName, user.Password);
            if (user == null)
                return Failed("Invalid login attempt.");
        }

        var customData = await _userService.GetCustomUserData(Tenant, user.Id);
        return await SignIn(user, customData);
    }

    public async Task<AuthResponse> LoginMobile(CustomerDoc param)
    {
        var customData = await _userService.GetCustomUserDataByPhone(Tenant, param);
        if (customData == null)
            return Failed("Failed to login user");

        var user = await _userService.GetUserByUsername(Tenant, customData.Username)
            ?? await _userService.CreateUser(Tenant, customData.Username, Guid.NewGuid().ToString("N"));
        if (user == null)
            return Failed("Failed to login user");
        return await SignIn(user, customData);
    }

    private async Task<AuthResponse> SignIn(CBUser user, CustomUserData customData)
    {
        if (customData == null)
            return Failed("No profile is linked to this account.");

        try
        {
            if (!await _databaseService.UpdateAppUser(user.UserName, user.Password, customData))
                return Failed("Unable to connect to the server. Please check your network connection.");
            await _authStateProvider.Login(user, customData);
            await _databaseService.LoginAsync(user);
        }
        catch (Exception ex)
        {
            await _authStateProvider.Logout();
            return Failed(ex.Message);
        }

        return new AuthResponse { IsAuthSuccessful = true };
    }

    public async Task NotifyAuthState()
    {
        await _authStateProvider.GetAuthenticationStateAsync();
    }

    public async Task Logout()
    {
        try
        {
            _databaseService.Logout();
        }
        catch (Exception)
        {
            // Nothing was open in this session (for example after a reload).
        }
        await _authStateProvider.Logout();
    }

    public async Task RemoveToken()
    {
        await _tokenStorage.RemoveTokenAsync();
    }

    public async Task<string> RefreshToken()
    {
        return (await _tokenStorage.RetrieveTokenAsync())?.User?.Id;
    }

    private static AuthResponse Failed(string message) => new() { IsAuthSuccessful = false, ErrorMessage = message };
}
