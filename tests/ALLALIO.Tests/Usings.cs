global using Xunit;
global using Bunit;

// The program keeps its sign-in and endpoint settings in static state (AccessTokenInfo, CouchbaseAppConfig, ...),
// so test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
