/*
 * Holds module-name string constants, each equal to its own identifier, under the nested
 * ModuleName class.
 */
namespace ALLALIO.RCLComponent.Data.Constants
{
    public class AppModules
    {
        public static class ModuleName
        {
            public const string Employees = "Employees";
            public const string Customers = "Customers";
        }
    }
}
