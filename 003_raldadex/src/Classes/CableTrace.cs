/*
 * Carries one cable trace for display: the ObjectId of its polyline plus identifier, model and
 * length as text, filled per polyline by CableTracesMethods.GetCableTraces.
 */
using System.Runtime.CompilerServices;
using System.Xml;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using System.Windows.Controls;
using ZwSoft.ZwCAD.Geometry;
using ComboBox = System.Windows.Controls.ComboBox;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using Color = ZwSoft.ZwCAD.Colors.Color;

namespace raldadex.Classes;

public class CableTrace
{
    public ObjectId ObjectId { get; set; }
    public string UniqueId { get; set; }
    public string Model { get; set; }
    public string Length {get; set; }
}
