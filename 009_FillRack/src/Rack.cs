/*
 * Holds a rack's drawing object id, name, view, depth with an inches flag, and unit size as
 * settable properties.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace FillRack

{
    public class Rack
    {
        public ObjectId Obj { get; set; }
        public String RackName { get; set; }
        public String View { get; set; }
        public double Depth { get; set; }
        public Boolean Inches { get; set; }
        public Int32 Size { get; set; }
    }
}
