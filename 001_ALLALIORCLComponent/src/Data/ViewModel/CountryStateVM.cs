/*
 * Country with name, Iso2 code, phone code and the list of its states.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace ALLALIO.RCLComponent.Data.ViewModel;

public class CountryStateVM {
	public string Name { get; set; }
	public string Iso2 { get; set; }
	public string Phone_Code { get; set; }
	public List<State> States { get; set; }
}
