/*
 * Holds plain rack data: Rack ties a drawing object's ObjectId to its name, view, depth, size and
 * an inches flag, while CheckRack keeps only name and view as strings.
 */
using System.Data.SQLite;
using System.Windows;
using System.Windows.Forms;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZW = ZwSoft.ZwCAD.ApplicationServices;

//В данном файле                                    ДЛЯ СТОЙКИ

namespace DrawRack
{
    public class Rack
    {
        public ObjectId Obj { get; set; } // это ObjectId представляет идентификатор объекта (например, полилинии)
        public string RackName { get; set; }
        public string View { get; set; }
        /// <summary>
        /// Depth is a double and Size an int, so only depth can keep fractional values.
        /// </summary>
        public double Depth { get; set; }
        public bool Inches { get; set; }
        public int Size { get; set; }
    }

    public class CheckRack
    {
        public string Check_RackName { get; set; }
        public string Check_RackView { get; set; }
    }
}
