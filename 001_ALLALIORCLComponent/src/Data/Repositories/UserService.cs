/*
 * Manages user login documents and their profile documents in Couchbase. Login documents live in a
 * tenant's "user" collection, keyed by a fresh GUID, with the password stored as a BCrypt enhanced
 * hash at work factor 13; profile documents in "customUserData" share that id. Lookups by
 * username, id or phone run parameterized queries against the bucket's _default scope after
 * InitDB, while writes and key reads go through TenantCollection. Every method catches its
 * exceptions and returns null or false instead of throwing.
 */
using ALLALIO.RCLComponent.Data.ViewModel;
using ALLALIO.RCLComponent.Data.Models;
using ALLALIO.RCLComponent.Interfaces;
using BCrypt.Net;
using Couchbase.KeyValue;
using Couchbase.Query;
using System.Text.Json.Serialization;
using System.Text.Json;
using Couchbase.Core.IO.Transcoders;

namespace ALLALIO.RCLComponent.Data.Repositories
{
    public class UserService : IUserService
    {
        /// <summary>
        /// Supplies both the per-tenant collections and the bucket used for queries.
        /// </summary>
        private readonly ICouchbaseServerService _couchbaseServerService;
        public UserService(ICouchbaseServerService couchbaseServerService)
        {
            _couchbaseServerService = couchbaseServerService;
        }

        /// <summary>
        /// Connects to the server; false when it can't be reached.
        /// </summary>
        public async Task<bool?> Init()
        {
            // Any exception from InitDB yields false; the nullable result is never null here.
            try
            {
                await _couchbaseServerService.InitDB();
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> UserExists(string tenant, string username)
        {
            // Document keys are GUIDs, so the lookup goes by the stored username field.
            var existing = await GetUserByUsername(tenant, username);
            // Also false when the lookup fails, because GetUserByUsername turns errors into null.
            return existing != null;
        }

        public async Task<CBUser> CreateUser(string tenant, string username, string password)
        {
            // Format N gives 32 hex digits without hyphens.
            var documentID = Guid.NewGuid().ToString("N"); ;
            var user = new CBUser { Id = documentID, UserName = username, Password = BCrypt.Net.BCrypt.EnhancedHashPassword(password, 13), ResetPassword = false };
            // Each EnhancedHashPassword call draws its own salt, so the hash stored here differs
            // from the one on the returned user, yet both verify the same password. Lowercase
            // field names and type "user" are what the username query matches.
            var doc = new { id = documentID, username = username, password = BCrypt.Net.BCrypt.EnhancedHashPassword(password, 13), resetPassword = false, type = "user" };
            try
            {
                var userCollection = await _couchbaseServerService.TenantCollection(tenant, "user");
                // Upsert writes the document whether or not the key already exists.
                _ = await userCollection.UpsertAsync(documentID, doc);
                return user;
            }
            catch (Exception ex)
            {
                return null;
            }
        }


        public async Task<CBUser> GetUser(string tenant, string id)
        {
            try
            {
                var userCollection = await _couchbaseServerService.TenantCollection(tenant, "user");
                // A missing key makes GetAsync throw, which the catch turns into null.
                var result = await userCollection.GetAsync(id);
                var user = result.ContentAs<CBUser>();
                return user;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<CBUser> GetUserByUsername(string tenant, string username)
        {
            try
            {
                // InitDB runs before Bucket is read, as in each query method here.
                await _couchbaseServerService.InitDB();
                var userScope = _couchbaseServerService.Bucket.Scope("_default");

                var queryOptions = new QueryOptions().Parameter("username", username);
                // The query reads the user keyspace in the _default scope, so the tenant argument
                // does not narrow it; LIMIT 1 keeps SingleOrDefault from throwing on duplicate
                // usernames, and it returns null when none match.
                var resultDynamic = await userScope.QueryAsync<CBUser>("SELECT u.* FROM user u WHERE u.username = $username LIMIT 1", queryOptions);
                var user = await resultDynamic.Rows.SingleOrDefaultAsync();
                return user;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        #region - Private Classes -------------------------------------

        private class CBUsers
        {
            [JsonPropertyName("user")] private List<CBUser> User { get; set;}
        }
        #endregion
        public async Task<CBUser> GetAndAuthenticateUser(string tenant, string username, string password)
        {
            // An unknown username and a wrong password both end in null, so callers cannot tell
            // them apart.
            var user = await GetUserByUsername(tenant, username);
            if (user == null)
            {
                Console.WriteLine("User not found!");
                return null;
            }

            // EnhancedVerify matches the SHA-384 pre-hashing used by EnhancedHashPassword; plain
            // Verify would reject these hashes.
            if (!BCrypt.Net.BCrypt.EnhancedVerify(password, user.Password))
            {
                Console.WriteLine("User password wrong");
                return null;
            }
            return user;
        }

        public async Task<bool> UpdateUser(string tenant, CBUser user)
        {
            try
            {
                var userCollection = await _couchbaseServerService.TenantCollection(tenant, "user");
                // Expects user.Password to hold plain text: it is hashed and written back onto the
                // caller's object, so passing an already hashed value stores a hash of that hash.
                user.Password = BCrypt.Net.BCrypt.EnhancedHashPassword(user.Password, 13);
                // Rebuilds the whole document in the shape CreateUser writes, so any other stored
                // fields are replaced.
                var userdoc = new { id = user.Id, password = user.Password, username = user.UserName, type = "user", resetPassword = user.ResetPassword };
                await userCollection.UpsertAsync(user.Id, userdoc);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> CreateCustomUserData(string tenant, CBUser user, EmployeeDoc employee)
        {
            // The profile reuses the login document's id, starts inactive, and gets the User and
            // Employee roles; customer, preferences and permissions stay null.
            var customUserData = new CustomUserDataDoc
            {
                id = user.Id,
                Username = user.UserName,
                Employee = employee.EmployeeNo,
                IsActivated = false,
                Name = employee.EmployeeName,
                Customer = null,
                Preferences = null,
                Roles = new List<string> { "User", "Employee" },
                AppPermissions = null

            }; 

            try
            {
                var jsonString = JsonSerializer.Serialize(customUserData);
                var customUserDataCollection = await _couchbaseServerService.TenantCollection(tenant, "customUserData");
                // The RawJsonTranscoder stores the serialized string as the JSON body instead of
                // encoding it as a JSON string value; InsertAsync throws if the id exists, giving
                // false.
                await customUserDataCollection.InsertAsync(customUserData.id, jsonString,
                    options =>
                    {
                        options.Transcoder(new RawJsonTranscoder());
                    });

                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public async Task<CustomUserData> GetCustomUserData(string tenant, string id)
        {
            try
            {
                await _couchbaseServerService.InitDB();
                var userScope = _couchbaseServerService.Bucket.Scope("_default");

                var queryOptions = new QueryOptions().Parameter("docId", id);
                // Left outer joins keep the profile when no employee or customer matches, leaving
                // those nested objects null; the raw Employee and Customer keys come back as
                // EmployeeNo and CustomerNo so the joined documents can take the Employee and
                // Customer names.
                var resultDynamic = await userScope.QueryAsync<CustomUserData>("SELECT u.id,u.AppPermissions,u.Customer as CustomerNo,u.Employee as EmployeeNo,u.IsActivated,u.Name,u.Preferences,u.`Roles`,u.Username, e as Employee,c as Customer FROM customUserData u left outer join employee e on u.Employee=e.id left outer join customer c on u.Customer=c.id WHERE u.id = $docId LIMIT 1", queryOptions);
                var userData = await resultDynamic.Rows.SingleOrDefaultAsync();
                return userData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<IList<CustomUserData>> GetCustomUsersData()
        {
            try
            {
                await _couchbaseServerService.InitDB();
                var userScope = _couchbaseServerService.Bucket.Scope("_default");

                // No WHERE clause, so every profile in the keyspace is returned; errors give null
                // rather than an empty list.
                var resultDynamic = await userScope.QueryAsync<CustomUserData>(@$"SELECT u.id,u.Name,u.Username,u.Preferences,u.`Roles`,u.UserPermissions,u.AppPermissions,u.IsActivated,u.Employee as EmployeeNo,u.Customer as CustomerNo,c as Customer,e as Employee FROM customUserData u left outer join customer c on u.Customer=c.id left outer join employee e on u.Employee=e.id");
                var userData = await resultDynamic.Rows.ToListAsync();
                return userData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<CustomUserData> GetCustomUserDataByPhone(string tenant, CustomerDoc customer)
        {
            try
            {
                await _couchbaseServerService.InitDB();
                var userScope = _couchbaseServerService.Bucket.Scope("_default");

                var phoneOptions = new QueryOptions().Parameter("phone", customer.Phone);
                // The customer's phone number serves as the profile's username for customers.
                var resultDynamic = await userScope.QueryAsync<CustomUserData>("SELECT u.id,u.AppPermissions,u.Customer as CustomerNo,u.Employee as EmployeeNo,u.IsActivated,u.Name,u.Preferences,u.`Roles`,u.Username, e as Employee,c as Customer FROM customUserData u left outer join employee e on u.Employee=e.id left outer join customer c on u.Customer=c.id WHERE u.Username = $phone LIMIT 1", phoneOptions);
                var userData = await resultDynamic.Rows.SingleOrDefaultAsync();
                // With no match, a customer profile is created with a new GUID id and the User and
                // Customer roles, then read back through the same joined query.
                if (userData == null)
                {
                    var documentID = Guid.NewGuid().ToString("N"); ;
                    var customUserData = new CustomUserDataDoc
                    {
                        id = documentID,
                        Username = customer.Phone,
                        Employee = null,
                        IsActivated = false,
                        Name= customer.CustomerName,
                        Customer = customer.CustomerNo,
                        Preferences = null,
                        Roles = new List<string> { "User", "Customer" },
                        AppPermissions = null

                    };

                    var jsonString = JsonSerializer.Serialize(customUserData);
                    var customUserDataCollection = await _couchbaseServerService.TenantCollection(tenant, "customUserData");
                    await customUserDataCollection.InsertAsync(customUserData.id, jsonString,
                        options =>
                        {
                            options.Transcoder(new RawJsonTranscoder());
                        });
                    // RequestPlus makes the query wait until the index includes the insert just
                    // made; without it the read-back could miss the new profile and return null.
                    var idOptions = new QueryOptions().Parameter("docId", documentID).ScanConsistency(QueryScanConsistency.RequestPlus);
                    var resultUser = await userScope.QueryAsync<CustomUserData>("SELECT u.id,u.AppPermissions,u.Customer as CustomerNo,u.Employee as EmployeeNo,u.IsActivated,u.Name,u.Preferences,u.`Roles`,u.Username, e as Employee,c as Customer FROM customUserData u left outer join employee e on u.Employee=e.id left outer join customer c on u.Customer=c.id WHERE u.id = $docId LIMIT 1", idOptions);
                    userData = await resultUser.Rows.SingleOrDefaultAsync();
                }
                return userData;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<bool> UpdateCustomUsersData(CustomUserData data)
        {
            try
            {
                await _couchbaseServerService.InitDB();
                var userScope = _couchbaseServerService.Bucket.Scope("_default");

                // Only documents whose type field is 'customUserData' and whose key equals data.id
                // are changed; Preferences is not in the SET list and keeps its stored value.
                var updateQuery = @"
    UPDATE customUserData AS d
    SET d.Name = $Name,
		d.Username = $Username,
		d.`Roles` = $Roles,
		d.AppPermissions = $AppPermissions,
		d.IsActivated = $IsActivated,
		d.Employee = $EmployeeNo,
		d.Customer = $CustomerNo
    WHERE d.type = 'customUserData' AND META(d).id = $docId";

                var options = new QueryOptions()
                    .Parameter("Name", data.Name)
                    .Parameter("Username", data.Username)
                    .Parameter("Roles", data.Roles)
                    .Parameter("AppPermissions", data.AppPermissions)
                    .Parameter("IsActivated", data.IsActivated)
                    .Parameter("EmployeeNo", data.EmployeeNo)
                    .Parameter("CustomerNo", data.CustomerNo)
                    .Parameter("docId", data.id);

                var result = await userScope.QueryAsync<dynamic>(updateQuery, options);
                // A Success status only means the statement ran; it is also reported when no
                // document matched.
                if (result.MetaData.Status != Couchbase.Query.QueryStatus.Success) { return false; }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<bool> DeleteCustomUserData(string tenant, CustomUserData userData)
        {
            try
            {
                var customUserData = await _couchbaseServerService.TenantCollection(tenant, "customUserData");
                // RemoveAsync throws for a missing id, which becomes false.
                await customUserData.RemoveAsync(userData.id);
                return true;
            }
            catch (Exception ex) {
                return false;
            }
        }
    }
}
