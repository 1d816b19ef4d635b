/*
 * Holds a periodic component's model, period and quantity as text read from XML.
 */
namespace raldadex.Classes;

public class PeriodicComponentClass
{
    public string Model { get; set; }
    public string Period { get; set; }
    public string Quantity { get; set; }
}
