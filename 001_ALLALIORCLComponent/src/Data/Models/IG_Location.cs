/*
 * Plain latitude and longitude pair, both starting at -1 until they are set.
 */
namespace ALLALIO.RCLComponent.Data.Models;
public class IG_Location
{
    public double Latitude { get; set; } = -1;

    public double Longitude { get; set; } = -1;
}
