// Stands in for the Couchbase server SDK's transcoders (Couchbase.Core.IO.Transcoders).
namespace Couchbase.Core.IO.Transcoders;

public interface ITypeTranscoder { }

/// <summary>Stores a string content as the document's JSON body as it is, instead of as a JSON string.</summary>
public class RawJsonTranscoder : ITypeTranscoder { }
