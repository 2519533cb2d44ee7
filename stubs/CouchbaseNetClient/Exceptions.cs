// Stands in for the Couchbase server SDK's exceptions (namespaces Couchbase.Core.Exceptions and .KeyValue).
namespace Couchbase.Core.Exceptions
{
    public class CouchbaseException : Exception
    {
        public CouchbaseException(string message) : base(message) { }
    }

    internal static class Errors
    {
        internal static async Task ThrowIfFailed(HttpResponseMessage response)
        {
            if (response.IsSuccessStatusCode) return;
            var text = await response.Content.ReadAsStringAsync();
            // Only 404 and 409 get their own exception types here; every other status gives a
            // plain CouchbaseException, while the real SDK throws narrower subclasses, for example
            // on timeouts.
            throw response.StatusCode switch
            {
                System.Net.HttpStatusCode.NotFound => new KeyValue.DocumentNotFoundException(text),
                System.Net.HttpStatusCode.Conflict => new KeyValue.DocumentExistsException(text),
                _ => new CouchbaseException($"{(int)response.StatusCode}: {text}")
            };
        }
    }
}

namespace Couchbase.Core.Exceptions.KeyValue
{
    public class DocumentNotFoundException : CouchbaseException
    {
        public DocumentNotFoundException(string message) : base(message) { }
    }

    public class DocumentExistsException : CouchbaseException
    {
        public DocumentExistsException(string message) : base(message) { }
    }
}
