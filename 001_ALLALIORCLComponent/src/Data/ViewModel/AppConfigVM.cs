/*
 * Form model for app settings: app URL, map API, SMS client credentials and sender, and support
 * email, all required.
 */
using System.ComponentModel.DataAnnotations;


namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class AppConfigVM
    {
        /// <summary>
        /// Id has no Required attribute, so validation passes while it is null.
        /// </summary>
        public string Id { get; set; }
        [Required]
        public string AppUrl { get; set; }
        [Required]
        public string MapApi { get; set; }
        [Required]
        public string SMSClientId { get; set; }
        [Required]
        public string SMSClientSecret { get; set; }
        [Required]
        public string SMSSender { get; set; }
        [Required]
        public string SupportEmail { get; set; }
    }
}
