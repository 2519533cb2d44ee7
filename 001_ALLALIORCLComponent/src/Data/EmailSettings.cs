namespace ALLALIO.RCLComponent.Data;

/// <summary>
/// Mail settings, set once by AddComponentLayer and read by EmailService. Static like HubtelConfig,
/// so one value is shared process-wide.
/// </summary>
public class EmailSettings
{
    public static string Server { get; set; }
    /// <summary>
    /// Kept as text; EmailService converts it to a number on each send.
    /// </summary>
    public static string Port { get; set; }
    public static string SenderName { get; set; }
    public static string SenderEmail { get; set; }
    public static string UserName { get; set; }
    public static string Password { get; set; }
    public static string ApiBaseUrl { get; set; }
    public static string ApiToken { get; set; }
}
