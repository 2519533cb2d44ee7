using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using Couchbase.Lite;
using Couchbase.Lite.Info;
using Couchbase.Lite.Logging;
using Couchbase.Lite.Mapping;
using Couchbase.Lite.Query;
using Couchbase.Lite.Sync;
using RestSharp;
using RestSharp.Authenticators;
using ContentType = RestSharp.ContentType;
using ALLALIO.RCLComponent.Interfaces;
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Data;

/// <summary>
/// Class to access Couchbase Database
/// </summary>
public class CouchbaseService : IDatabaseService {

    #region Private vars

    bool _databaseInitialised;

    /// <summary>
    /// All collections and channels live in the default scope; UpdateAppUser also writes access
    /// under "_default".
    /// </summary>
    private readonly string _scopeName = "_default";
    /// <summary>
    /// Every name here is created or opened at start-up and added to the one replicator, so a
    /// collection missing from this list is neither local nor synced.
    /// </summary>
    private readonly string[] _collectionNames = new string[] {
      "brandAmbassador",
      "payment",
      "position",
      "market",
      "adjustmentReason",
      "Shipping",
      "customer",
      "companyProfile",
      "employee",
      "uom",
      "Return",
      "productSize",
      "package",
      "order",
      "shipment",
      "productBrand",
      "geoTracking",
      "productPrice",
      "inventory",
      "inventoryAdjustment",
      "complaint",
      "productCategory",
      "appConfig",
      "product",
      "paymentCollection",
      "discount"
    };
    /// <summary>
    /// Only these collections get admin channels in UpdateAppUser; each name is also the channel
    /// prefix, so it must match the collection name exactly, including case.
    /// </summary>
    private readonly string[] _collectionChannels = new string[] {
      "brandAmbassador",
      "payment",
      "market",
      "customer",
      "employee",
      "Return",
      "order",
      "shipment",
      "package",
      "geoTracking",
      "inventoryAdjustment",
      "complaint",
      "product",
      "paymentCollection",
      "inventory"
    };



    /// <summary>
    /// The cb replicator.
    /// </summary>
    Replicator? _replicator;

    /// <summary>
    /// Replicator status token.
    /// </summary>
    ListenerToken? _replicatorStatusToken;

    /// <summary>
    /// Gets the cB user.
    /// </summary>
    /// <value>The cB user.</value>
    public AppUser? CurrentUser { get; private set; }

    /// <summary>
    /// Gets an instance of application configuration.
    /// </summary>
    public CouchbaseAppConfig AppConfig { get; private set; }

    /// <summary>
    /// The database.
    /// </summary>
    public Database? _database;

    /// <summary>
    /// The current collection
    /// </summary>
    public Collection? CurrentCollection;

    /// <summary>
    /// Cleared on logout so items from one user never carry over to the next.
    /// </summary>
    private Dictionary<string, Item> _previousItems = new();
    ListenerToken? _queryListenerToken;

    private IQuery? _queryMyTasks;
    private IQuery? _queryAllTasks;

    public SubscriptionType? CurrentSubscriptionType;

    #endregion

    #region Constructors
    #endregion

    public async Task Init() {
    }

    /// <summary>
    /// Gets the database.
    /// </summary>
    /// <returns>The database.</returns>
    public Database GetDatabase() {
      // Credentials come from AccessTokenInfo when no login has set CurrentUser yet; either value
      // may be null at this point.
      if (CurrentUser == null) {
        if (AccessTokenInfo.User?.UserName == null) {
          throw new InvalidOperationException("No signed-in user; the database can't be opened yet.");
        }
        CurrentUser = new AppUser(
            AccessTokenInfo.User?.UserName,
            AccessTokenInfo.User?.Password);
      }
      if (_database == null) {
        // Create a new database. 
        var appUsername = CurrentUser.Username.Replace("@", "-").Replace(".", "-");
        var name = "dalvotra-" + appUsername;
        var options = new DatabaseConfiguration {
          Directory = Path.Combine(Environment.GetFolderPath(Environment
            .SpecialFolder.LocalApplicationData), "dalvotra")
        };
        // Opens the existing file when one with this name is already in the folder, otherwise
        // creates it.
        _database = new Database(name, options);
      }
      return _database;
    }



    /// <summary>
    /// Initializes the database and sets up replication with Capella.
    /// Once this method has executed, the database will be ready for use.
    /// </summary>
    /// <exception cref="InvalidOperationException">Thrown when the application configuration file cannot be read or the database cannot be initialized.</exception>
    public void InitDatabase() {
      // A second call would start a second replicator over the same collections.
      if (_databaseInitialised) {
        return;
      }
      if (CurrentUser == null) {
        // With no signed-in user there is nothing to open yet, so it returns quietly and can be
        // called again after login.
        if (AccessTokenInfo.User == null) {
          return;
        }

        CurrentUser = new AppUser(
            AccessTokenInfo.User?.UserName,
            AccessTokenInfo.User?.Password);
      }

      // We need to capture the Capella Url, this will later be passed into the replicator.
      if (string.IsNullOrEmpty(CouchbaseAppConfig.EndpointUrl)) {
        throw new InvalidOperationException(
            "Can't read application configuration file, " +
            "can't get Capella App Services URL without reading in config.");
      }

      // Ensure that the database has been initialized.
      _database = GetDatabase();
      if (_database == null) {
        throw new InvalidOperationException("Database must be initialized before starting replication");
      }

      // Create/Open collections
      var collections = new List<Collection>();
      // CreateCollection returns the existing collection when it is already there, so reopening a
      // database keeps its data.
      foreach (var collName in _collectionNames) {
        var collection = _database.CreateCollection(collName, _scopeName);
        collections.Add(collection);
      }

      // The flag is set only after replication starts, so a throw here lets the next call retry.
      StartReplication(collections);


      // Update flag so that database is only initialised once.
      // This should prevent database push and pull tasks from being started more than once.
      _databaseInitialised = true;
    }

    /// <summary>
    /// Gets the collection.
    /// </summary>
    /// <returns>The collection.</returns>
    /// <param name="collectionName">Collection name.</param>
    public Task<Collection> GetCollection(string collectionName) {
      if (_database == null) {
        _database = GetDatabase();
      }
      // Any name is accepted; a name not in the configured list gets a local collection that is
      // never replicated.
      return Task.FromResult(_database.CreateCollection(collectionName, _scopeName));
    }

    /// <summary>
    /// Starts the Push and Pull Replication to Capella
    /// </summary>
    public Task StartReplication(List<Collection> collections) {
      if (_database == null) {
        _database = GetDatabase();
      }
      if (CurrentUser == null) {
        CurrentUser = new AppUser(
            AccessTokenInfo.User?.UserName,
            AccessTokenInfo.User?.Password);
      }
      var replColls = new List<CollectionConfiguration?>();
      foreach (var collection in collections) {
        var collConfig = new CollectionConfiguration(collection);
        replColls.Add(collConfig);
      }
      // The endpoint URL is the websocket form (ws or wss); IsPasswordValid turns it into http or
      // https for REST calls.
      URLEndpoint targetEndpoint = new URLEndpoint(new Uri(CouchbaseAppConfig.EndpointUrl));
      // Continuous push and pull keeps running until Stop, including through offline periods.
      ReplicatorConfiguration replConfig = new ReplicatorConfiguration(replColls, targetEndpoint) {
        Continuous = true,
        ReplicatorType = ReplicatorType.PushAndPull,
        Authenticator = new BasicAuthenticator(CurrentUser.Username, CurrentUser.Password)
      };
      _replicator = new Replicator(replConfig);
      // Listen for changes to the replicator and display output
      _replicatorStatusToken = _replicator.AddChangeListener(OnReplicatorUpdate);
      _replicator.Start();
      return Task.CompletedTask;
    }

    /// <summary>
    /// Should be triggered when context changes
    /// </summary>
    private void OnReplicatorUpdate(object? sender, ReplicatorStatusChangedEventArgs e) {
      var status = e.Status;
      switch (status.Activity) {
        case ReplicatorActivityLevel.Busy:
          Console.WriteLine("Busy transferring data.");
          break;
        case ReplicatorActivityLevel.Connecting:
          Console.WriteLine("Connecting to Sync Gateway.");
          break;
        case ReplicatorActivityLevel.Idle:
          Console.WriteLine("Replicator in idle state.");
          break;
        case ReplicatorActivityLevel.Offline:
          Console.WriteLine("Replicator in offline state.");
          break;
        case ReplicatorActivityLevel.Stopped:
          Console.WriteLine("Completed syncing documents.");
          break;
        default: break;
      }

      // Total and Completed are equal at zero too, so a fresh or idle replicator also reports all
      // synced.
      if (status.Progress.Completed == status.Progress.Total) {
        Console.WriteLine("All documents synced.");
      }
      else {
        // For example Total 120 and Completed 90 prints 30 pending.
        Console.WriteLine($"Documents {status.Progress.Total - status.Progress.Completed} still pending sync");
      }
    }

    /// <summary>
    /// Listens for changes to Tasks, gets live list of Items
    /// </summary>
    /// <exception cref="InvalidOperationException">Thrown when thetask database has not been initialized</exception>
    public async Task<IList<T>> GetLiveQueryAsync<T>(IQuery query, Action<IList<T>> callback) {
      var entityList = new List<T>();

      // Only one live query is watched at a time; starting a new one detaches the previous
      // listener.
      _queryListenerToken?.Remove();
      _queryListenerToken = null;

      if (callback is not null) {
        _queryListenerToken = query.AddChangeListener((sender, e) => {
          // Changes that carry an error or no results are dropped without calling back.
          if (e is not { Results: not null } || e.Error != null) return;

          var allResults = e.Results.AllResults();
          // An empty result leaves the previous list in place, so the callback gets the last
          // non-empty list again rather than an empty one.
          if (allResults?.Count > 0) {
            entityList = allResults?.ToCObjects<T>().ToList();
          }

          if (entityList is not null) {
            callback.Invoke(entityList);
          }
        });
      }

      // The returned list is empty at this point; rows arrive only through the callback.
      return await Task.FromResult(entityList.ToList());
    }

    /// <summary>
    /// Saves a new document to the database.
    /// </summary>
    /// <param name="collection">The collection to save the document</param>
    /// <param name="obj">The object to be saved.</param>
    /// <exception cref="InvalidOperationException">Thrown when the task database has not been initialized.</exception>
    public void SaveDocument<T>(Collection collection, T obj) {
      // Saving and reading work only after InitDatabase, even when GetDatabase has already opened
      // the file.
      if (!_databaseInitialised) {
        throw new InvalidOperationException("Database must be initialized before saving items");
      }
      // The object is mapped to a document by the mapping library, so its id property decides
      // whether this is an insert or an overwrite.
      MutableDocument doc = obj?.ToMutableDocument()!;
      collection.Save(doc);
    }

    /// <summary>
    /// Deletes a document from the database.
    /// </summary>
    /// <param name="collection">The collection the document belongs to</param>
    /// <param name="id">The id of the document to be deleted.</param>
    /// <exception cref="InvalidOperationException">Thrown when the task database has not been initialized.</exception>
    public void DeleteDocument<T>(Collection collection, string id) {
      if (!_databaseInitialised) {
        throw new InvalidOperationException("Database must be initialized before deleting items");
      }
      var doc = collection.GetDocument(id);
      // An unknown id is ignored rather than reported.
      if (doc is not null) collection.Delete(doc);
    }
    /// <summary>
    /// Retrieves a document from the database by ID.
    /// </summary>
    /// <param name="collection">The collection to retrieve the document from.</param>
    /// <param name="id">The id of the document to retrieve.</param>
    /// <returns>The retrieved document, or null if not found.</returns>
    /// <exception cref="InvalidOperationException">Thrown when the task database has not been initialized.</exception>
    public T? GetDocumentById<T>(Collection collection, string id) {
      if (!_databaseInitialised) {
        throw new InvalidOperationException("Database must be initialized before getting items");
      }
      T? obj = default;
      var doc = collection.GetDocument(id);
      // An id that does not exist gives default(T), which is null for reference types.
      if (doc is not null) obj = doc.ToObject<T>();
      return obj;
    }


    /// <summary>
    /// Provides authentication (login)
    /// </summary>
    /// <param name="userName">CB Admin username</param>
    /// <param name="password">CB Admin password</param>
    /// <returns>The asynchronous.</returns>
    /// <exception cref="InvalidOperationException">Must call CouchbaseService.init prior to calling Login</exception>
    public async Task<AppUser?> GetAppUserAsync(string userName, string password) {
      // The admin URL and admin credentials are used only to look the user up; the user's own
      // password is checked separately.
      if (CouchbaseAppConfig.AdminUrl == null) {
        throw new InvalidOperationException("Must call CouchbaseService.init prior to calling Login");
      }

      var httpsUrl = CouchbaseAppConfig.AdminUrl;

      // A failed HEAD request stops the login with an exception, so "offline" and "wrong password"
      // are kept apart for the caller.
      var reachable = await IsUrlReachable($"{httpsUrl}/_session");
      if (!reachable)
        throw new InvalidOperationException("Unable to connect to the server. Please check your network connection.");

      var options = new RestClientOptions(httpsUrl) {
        Authenticator = new HttpBasicAuthenticator(CouchbaseAppConfig.Username, CouchbaseAppConfig.Password)
      };
      var client = new RestClient(options);
      var request = new RestRequest($"/_user/{userName}", Method.Get);
      var response = await client.GetAsync(request);
      // Any non-success from the user lookup, such as an unknown user, returns null the same way a
      // bad password does.
      if (!response.IsSuccessStatusCode) {
        return null;
      }
      else if (!await IsPasswordValid(userName, password)) {
        return null;
      }
      else {
        return new AppUser(userName, password);
      }
    }

    /// <summary>
    /// Checks the user's credentials against the session endpoint of the sync service.
    /// </summary>
    /// <param name="userName">User name</param>
    /// <param name="password">User password</param>
    /// <returns>True when the service accepts the credentials for this user.</returns>
    private static async Task<bool> IsPasswordValid(string userName, string password) {
      if (string.IsNullOrEmpty(CouchbaseAppConfig.EndpointUrl)) {
        throw new InvalidOperationException(
            "Can't read application configuration file, " +
            "can't get Capella App Services URL without reading in config.");
      }

      var builder = new UriBuilder(CouchbaseAppConfig.EndpointUrl);
      // The REST session endpoint takes http or https, so the websocket scheme from the sync URL
      // is swapped; any other scheme is kept as is.
      builder.Scheme = builder.Scheme.ToLowerInvariant() switch {
        "wss" => Uri.UriSchemeHttps,
        "ws" => Uri.UriSchemeHttp,
        _ => builder.Scheme
      };
      builder.Path = builder.Path.TrimEnd('/') + "/_session";

      var options = new RestClientOptions(builder.Uri) {
        Authenticator = new HttpBasicAuthenticator(userName, password)
      };
      var client = new RestClient(options);
      var request = new RestRequest();
      var response = await client.ExecuteGetAsync(request);
      if (!response.IsSuccessStatusCode || string.IsNullOrEmpty(response.Content)) {
        return false;
      }

      try {
        // A success status alone is not enough; the session must name this exact user, compared
        // case-sensitively.
        var name = JsonNode.Parse(response.Content)?["userCtx"]?["name"]?.GetValue<string>();
        return string.Equals(name, userName, StringComparison.Ordinal);
      }
      catch (Exception) {
        // A body that is not the expected JSON counts as a failed check.
        return false;
      }
    }

    /// <summary>
    /// Updates the AppUser access channels.
    /// </summary>
    /// <param name="userName"></param>
    /// <param name="password"></param>
    /// <param name="userData"></param>
    /// <returns></returns>
    public async Task<bool> UpdateAppUser(string userName, string password, CustomUserData userData) {
      try {
        if (CouchbaseAppConfig.AdminUrl == null) {
          throw new InvalidOperationException("Must call CouchbaseService.init prior to calling Login");
        }

        var httpsUrl = CouchbaseAppConfig.AdminUrl;

        var reachable = await IsUrlReachable($"{httpsUrl}/_session");
        if (!reachable)
          throw new InvalidOperationException("Unable to connect to the server. Please check your network connection.");

        var options = new RestClientOptions(httpsUrl) {
          Authenticator = new HttpBasicAuthenticator(CouchbaseAppConfig.Username, CouchbaseAppConfig.Password)
        };
        var client = new RestClient(options);

        var request = new RestRequest($"/_user/{userName}", Method.Get);

        // The PUT replaces the user record, so the channel list built below is the user's full
        // access; collections left out end with none.
        var jsonObject = new JsonObject {
          ["name"] = userName,
          ["password"] = password,
          ["email"] = userName,
          ["disabled"] = false,
          ["collection_access"] = new JsonObject {
            ["_default"] = new JsonObject()
          }
        };

        foreach (var collection in _collectionChannels) {
          // A collection is granted when any permission string contains its name without regard to
          // case, so "ordering" also matches "order".
          if (userData.AppPermissions != null && userData.AppPermissions.Any(p => p.Contains(collection, StringComparison.OrdinalIgnoreCase))) {
            JsonArray channels = new JsonArray();
            if (userData.Roles != null) {
              // Admin and Manager also get the bare collection channel; everyone else sees only
              // channels tied to their own numbers.
              if (userData.Roles.Contains("Admin") || userData.Roles.Contains("Manager")) {
                channels.Add(collection);
              }
            }

            // Employee number wins over customer number; with neither, the collection entry is
            // written with only the role channel or an empty list.
            if (!string.IsNullOrEmpty(userData.EmployeeNo)) {
              channels.Add($"{collection}.{userData.EmployeeNo}");
              // For example collection "order", employee "E12" and id "u1" give "order.E12" and
              // "order.u1".
              channels.Add($"{collection}.{userData.id}");
            }
            else if (!string.IsNullOrEmpty(userData.CustomerNo)) {
              channels.Add($"{collection}.{userData.CustomerNo}");
              channels.Add($"{collection}.{userData.id}");
            }

            // A permission that matches no listed collection adds nothing.
            jsonObject["collection_access"]["_default"][collection] = new JsonObject {
              ["admin_channels"] = channels
            };
          }
        }

        var body = JsonSerializer.Serialize(jsonObject, new JsonSerializerOptions { WriteIndented = true });
        request.AddStringBody(body, ContentType.Json);

        var response = await client.PutAsync(request);
        if (response.IsSuccessStatusCode) {
          return true;
        }
        else {
          return false;
        }
      }
      catch (Exception ex) {
        return false;
      }
    }

    /// <summary>
    /// Login the cB User.
    /// </summary>
    /// <param name="user">User.</param>
    public async Task<AppUser?> LoginAsync(CBUser user) {
      var loggedUser = await GetAppUserAsync(user.UserName, user.Password);

      // Should start Replication here
      CurrentUser = loggedUser ??
          throw new UnauthorizedAccessException("Login failed. Invalid email or password.");
      InitDatabase();
      return CurrentUser;
    }


    /// <summary>
    /// Logout current user from database.
    /// </summary>
    public void Logout() {
      CurrentUser = null;
      CurrentSubscriptionType = null;
      _previousItems.Clear();
      _queryListenerToken?.Remove();
      _queryListenerToken = null;
      _queryAllTasks = null;
      _queryMyTasks = null;
      _replicatorStatusToken?.Remove();
      _replicatorStatusToken = null;

      // The listener is removed first, then the replicator is stopped before the database it
      // writes to is closed.
      _replicator?.Stop();
      _replicator?.Dispose();
      _replicator = null;
      _database?.Close();
      _database?.Dispose();
      _database = null;

      // Resetting the flag lets the next login open the new user's database and start replication
      // again.
      _databaseInitialised = false;
    }


    /// <summary>
    /// Stops the sync process.
    /// </summary>
    public void PauseSync() {
      // Stop and Start reuse the same replicator and configuration, so the user and collections do
      // not change.
      _replicator?.Stop();
    }

    /// <summary>
    /// Starts the sync process.
    /// </summary>
    public void ResumeSync() {
      _replicator?.Start();
    }

    /// <summary>
    /// Check the internet connection
    /// </summary>
    /// <param name="urlString"></param>
    /// <returns></returns>
    private static async Task<bool> IsUrlReachable(string urlString) {
      try {
        var client = new RestClient();
        var request = new RestRequest(urlString, Method.Head);
        var response = await client.GetAsync(request);
        return response.IsSuccessStatusCode;
      }
      catch (Exception ex) {
        return false;
      }
    }

    /// <summary>
    /// Get Client 
    /// </summary>
    /// <returns></returns>
    private static HttpClient GetHttpClient() {
      // Create and configure a new HttpClient with a timeout
      var httpClient = new HttpClient {
        Timeout = TimeSpan.FromSeconds(5) // Set a timeout of 5 seconds
      };
      return httpClient;
    }

  }
