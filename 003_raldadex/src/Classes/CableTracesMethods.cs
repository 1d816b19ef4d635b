/*
 * Lists the cable trace polylines of the active drawing. GetAllCableTraces collects ids of
 * model-space lightweight polylines that carry extended data under _appName, and GetCableTraces
 * reopens them in a new transaction and turns each into a CableTrace through CableTraces.GetXData.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ComboBox = System.Windows.Controls.ComboBox;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using Color = ZwSoft.ZwCAD.Colors.Color;
using System.Windows.Controls;
using raldadex.XData;

namespace raldadex.Classes;

public static class CableTracesMethods
{
    /// <summary>
    /// Marker application name for traces; it differs from the one in CableRoutesMethods, so a
    /// polyline carrying both tags appears in both lists.
    /// </summary>
    private static string _appName = "GALRIRIORoutesTitle";

    public static List<ObjectId> GetAllCableTraces()
    {
        var doc = Application.DocumentManager.MdiActiveDocument;
        var db = doc.Database;
        var ids = new List<ObjectId>();
        using (var tr = db.TransactionManager.StartTransaction())
        {
            
            var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            
            foreach (ObjectId id in btr)
            {
                // The class-name test runs on the id before the object is opened, so other entity
                // types cost no GetObject call.
                if (id.ObjectClass.Name == "AcDbPolyline")
                {
                    var traceRoute = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                    if (traceRoute.GetXDataForApplication(_appName) != null)
                    {
                        ids.Add(traceRoute.ObjectId);
                    }
                }
            }
            tr.Commit();
        }

        return ids;
    }

    public static ObservableCollection<CableTrace> GetCableTraces()
    {
        var observableTraces = new ObservableCollection<CableTrace>();
        // Ids are gathered first in their own transaction; this one only reads each polyline's
        // extended data.
        var collection = GetAllCableTraces();
        var doc = Application.DocumentManager.MdiActiveDocument;
        var db = doc.Database;
        var ed = doc.Editor;
        using (var tr = db.TransactionManager.StartTransaction())
        {
            var bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
            var btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;
            foreach (var id in collection)
            {
                var route = tr.GetObject(id, OpenMode.ForRead) as Polyline;
                var cableTrace = CableTraces.GetXData(_appName, route);
                // The id is assigned after GetXData so each item points back to its drawing
                // polyline.
                cableTrace.ObjectId = id;
                observableTraces.Add(cableTrace);
            }
            tr.Commit();
        }

        return observableTraces;
    }
}
