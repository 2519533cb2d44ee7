/*
 * User record holding name, preferences, roles and permission lists, with the linked Employee and
 * Customer embedded as objects next to their numbers. Most properties have no JsonPropertyName, so
 * they serialize under their C# names.
 */
using System.Text.Json.Serialization;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace ALLALIO.RCLComponent.Data.Models;

public class CustomUserData{
    public string? id { get; set; }

    /// <summary>
    /// DefaultValue sets nothing at construction, so Name stays null until it is assigned.
    /// </summary>
    [DefaultValue("")]
    public string? Name { get; set; }

    [DefaultValue("")]
    [Required]
    public string? Username { get; set; }
    public UserPreferenceModel? Preferences { get; set; }

    public IList<string>? Roles {get;set;}
    public IList<UserPermission>? UserPermissions { get; set; }

    public Employee? Employee { get; set; }
    public string? EmployeeNo { get; set; }

    public Customer? Customer { get; set; }
    public string? CustomerNo { get; set; }

    public IList<string>? AppPermissions { get; set; }

    public bool IsActivated { get; set; }

    [JsonPropertyName("type")]
    public string Type { get => "customUserData"; }   

    

}
