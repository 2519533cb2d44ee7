namespace ALLALIO.RCLComponent.Data.Models;

/// <summary>
/// The actions allowed on one module; UserList turns them into "Permission.Module.Action" strings.
/// </summary>
public class AppPermission
{
    public int Id { get; set; }
    public string ModuleName { get; set; }
    public bool Create { get; set; }
    public bool Read { get; set; }
    public bool Update { get; set; }
    public bool Delete { get; set; }
    public bool Approve { get; set; }
    public bool CanReceive { get; set; }
}

/// <summary>
/// A user's permissions on one module, kept in the user's custom data.
/// </summary>
public class UserPermission : AppPermission
{
}
