/*
 * Country entry with name, dial code and country code.
 */
namespace ALLALIO.RCLComponent.Data.ViewModel;

public class CountryCodes {
	public string Name { get; set; }
	public string Dial_Code { get; set; }
	public string Code { get; set; }
}
