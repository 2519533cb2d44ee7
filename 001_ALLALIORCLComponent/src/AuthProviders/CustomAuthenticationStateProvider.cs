/*
 * Turns the token kept in secure storage into Blazor authentication state. Login and Logout first
 * change the stored token, then raise NotifyAuthenticationStateChanged with a new
 * GetAuthenticationStateAsync task, so listeners re-read storage. A principal is built from the
 * custom user data through GetClaims when the static User and CustomData members of
 * AccessTokenInfo are set; otherwise the principal is anonymous.
 */
using System.Security.Claims;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Services;
using Microsoft.AspNetCore.Components.Authorization;
using ALLALIO.RCLComponent.Interfaces;

namespace ALLALIO.RCLComponent.AuthProviders;

public class CustomAuthenticationStateProvider : AuthenticationStateProvider
{
    private TokenStorage _tokenStorage { get; set; }
    public CustomAuthenticationStateProvider(IPersistenceSecureStorage localStorage)
    {
        _tokenStorage = new TokenStorage(localStorage);
    }
    
    public async Task Login(CBUser user, CustomUserData customUserData)
    {
       
        await _tokenStorage.StoreTokenAsync(user, customUserData);

        // The task is passed without awaiting because the notification takes a
        // Task<AuthenticationState>. The store above has already finished, so the re-read sees the
        // new token.
        var authState = GetAuthenticationStateAsync();
        
        NotifyAuthenticationStateChanged(authState);


    }

    public async Task Logout()
    {
       
        await _tokenStorage.RemoveTokenAsync();
        var authState = GetAuthenticationStateAsync();
        
        NotifyAuthenticationStateChanged(authState);


    }
    
    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        try
        {
           var token = await _tokenStorage.RetrieveTokenAsync();

           var check = new AccessTokenInfo(token);

            if (AccessTokenInfo.User is not null && AccessTokenInfo.CustomData is not null)
            {
                var user = AccessTokenInfo.CustomData;
            
                // A non-empty authentication type makes IsAuthenticated true. The default name and
                // role claim types let Identity.Name and IsInRole read the claims from GetClaims.
                var authenticationState = new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(GetClaims(user),"Capella authentication")));
                return authenticationState;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"Request failed:"+ e);
        }
        

        // Reached when the data is missing or after any exception, such as a null Username, id or
        // Roles inside GetClaims. With no identity, IsAuthenticated is false.
        return new AuthenticationState(new ClaimsPrincipal());
    }
    
    public List<Claim>GetClaims(CustomUserData user)
    {
        // A null Name becomes an empty string because the Claim constructor rejects null values.
        var claims= new List<Claim>()
        {

            new Claim("http://schemas.xmlsoap.org/ws/2005/05/identity/claims/name", user.Name == null? "":user.Name),
            new Claim("Username", user.Username),
            new Claim("Owner_Id",user.id),


        };
        foreach (var role in user.Roles)
        {
            claims.Add(new Claim("http://schemas.microsoft.com/ws/2008/06/identity/claims/role", role));
        }

        if (user.AppPermissions is not null)
        {
            foreach (var permission in user.AppPermissions)
            {
                claims.Add(new Claim("Permission", permission));
            }
        }

      

        return claims;


    }

}
