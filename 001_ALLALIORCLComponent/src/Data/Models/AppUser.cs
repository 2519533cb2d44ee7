/*
 * Defines an immutable record pairing a username with a password.
 */
namespace ALLALIO.RCLComponent.Data.Models
{
    public record AppUser(string Username, string Password);
}
