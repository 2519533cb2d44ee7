/*
 * Pairs a state or region name with the country it belongs to.
 */
namespace ALLALIO.RCLComponent.Data.ViewModel
{
    public class State
    {
        public string Name { get; set; }
        public string Country { get; set; }
    }
}
