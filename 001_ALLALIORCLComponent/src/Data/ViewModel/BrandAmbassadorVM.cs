/*
 * Form model that assigns an ambassador, by id, to a list of products between a start date and an
 * end date.
 */
using System.ComponentModel.DataAnnotations;
using ALLALIO.RCLComponent.Data.Models;

namespace ALLALIO.RCLComponent.Data.ViewModel {
	public class BrandAmbassadorVM {
		public string Id { get; set; }
		[Required]
		public string AmbassadorId { get; set; }
		public IList<AmbassadorProduct> Products {
			get;
		}
		[Required]
		public DateTimeOffset StartDate { get; set; }
		[Required]
		public DateTimeOffset EndDate { get; set; }
	}
}
