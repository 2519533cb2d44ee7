/*
 * Holds an app id and base URL as static, process-wide settings.
 */
using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data;


public class RealmAppConfig {
	public static string AppId { get; set; }
	public static string BaseUrl { get; set; }
}
