/*
 * Holds a rack name and a rack view string as two settable properties.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;

namespace FillRack
{
    public class CheckRack
    {
        public String Check_RackName { get; set; }
        public String Check_RackView { get; set; }
    }
}
