/*
 * Contract for user accounts and their custom data, mostly scoped by a tenant string: creation,
 * authentication, lookup by id, username or customer document, updates and deletion.
 */
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Data.ViewModel;

namespace ALLALIO.RCLComponent.Interfaces;

public interface IUserService
{
    Task<CBUser> CreateUser(string tenant, string username, string password);
    Task<CBUser> GetAndAuthenticateUser(string tenant, string username, string password);
    Task<CBUser> GetUser(string tenant, string id);
    Task<CBUser> GetUserByUsername(string tenant, string username);
    /// <summary>
    /// Init returns a nullable bool, so callers must handle a third, null outcome.
    /// </summary>
    Task<bool?> Init();
    Task<bool> UpdateUser(string tenant, CBUser user);
    Task<bool> UserExists(string tenant, string username);
    Task<bool> CreateCustomUserData(string tenant, CBUser user, EmployeeDoc employee);
    Task<CustomUserData> GetCustomUserData(string tenant,string id);
    Task<CustomUserData> GetCustomUserDataByPhone(string tenant, CustomerDoc customer);

    /// <summary>
    /// UpdateCustomUsersData and GetCustomUsersData take no tenant argument, unlike the other
    /// custom data methods.
    /// </summary>
    Task<bool> UpdateCustomUsersData(CustomUserData data);

    Task<bool> DeleteCustomUserData(string tenant, CustomUserData userData);

    Task<IList<CustomUserData>> GetCustomUsersData();



}
