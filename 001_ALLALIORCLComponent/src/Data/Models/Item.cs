namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// Item kept by ItemRepository and CouchbaseService's previous-items cache; it has no fields.
/// </summary>
public class Item
{
}
