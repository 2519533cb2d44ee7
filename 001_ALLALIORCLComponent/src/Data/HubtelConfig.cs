using System.Text.Json.Serialization;

namespace ALLALIO.RCLComponent.Data;

/// <summary>
/// Hubtel configuration properties.
/// </summary>
public class HubtelConfig {
	/// <summary>
	/// Static, so one value is shared process-wide rather than held per instance.
	/// </summary>
	public static string ClientId { get; set; }
	public static string ClientSecret { get; set; }
	public static string Sender { get; set; }
	/// <summary>
	/// Service addresses: the OTP service (send, resend and verify are appended), the development OTP
	/// service used by LoginWithMobile, and the SMS send address.
	/// </summary>
	public static string OtpUrl { get; set; }
	public static string DevOtpUrl { get; set; }
	public static string SmsUrl { get; set; }

	/// <summary>
	/// Constructor
	/// </summary>
	public HubtelConfig()
	{
	}
}
