/*
 * A plain settable record of one attribute: its tag, text string, 3D position and a show flag,
 * with an empty constructor and no behaviour.
 */
using System;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.Runtime;


namespace raldadex.CAD
{
    public class Attribute
    {
        public Attribute()
        {

        }
        public string Tag { get; set; }
        public string TextString { get; set; }
        public Point3d Position { get; set; }
        public bool Show { get; set; }  
    }
}
