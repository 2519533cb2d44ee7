namespace ALLALIO.RCLComponent.Utilities
{
    /// <summary>
    /// Names of the local database's collections.
    /// </summary>
    public static class PVdb
    {
        public static class Product
        {
            public const string Name = "product";
        }
    }
}
