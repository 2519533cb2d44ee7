/*
 * Holds a user's theme mode, which starts as "Light" until set.
 */
namespace ALLALIO.RCLComponent.Data.Models
{
    public class UserPreferenceModel
    {
        public string ThemeMode { get; set; } = "Light";
    }
}
