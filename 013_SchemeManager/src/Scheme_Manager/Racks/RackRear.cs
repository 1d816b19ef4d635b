using Geometry = ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager.Racks
{
    /// <summary>
    /// Draws a rear view, as RackFront does for the front.
    /// </summary>
    class RackRear : RackFront
    {
        public RackRear(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool inches, string tempInches, Geometry.Point3d locationPoint)
            : base("REAR", NumberOfUnits, NameOfRack, UnitSize, RackWidth, DepthOfRack, inches, tempInches, locationPoint)
        {
        }
    }

    /// <summary>
    /// Draws a side view, RackWidth being the rack's depth, as RackFront does for the front.
    /// </summary>
    class RackSide : RackFront
    {
        public RackSide(double NumberOfUnits, string NameOfRack, double UnitSize, double RackWidth, double DepthOfRack, bool inches, string tempInches, Geometry.Point3d locationPoint)
            : base("SIDE", NumberOfUnits, NameOfRack, UnitSize, RackWidth, DepthOfRack, inches, tempInches, locationPoint)
        {
        }
    }
}
