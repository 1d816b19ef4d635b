/*
 * Finds the cable route polylines in the active drawing, turns them into CableRoute items, and
 * reads a conduit model's periodic components from an XML file. GetAllCableRoutes collects ids of
 * tagged model-space polylines, and GetCableRoutes reopens those ids in a second transaction to
 * build the items; GetPeriodicComponents needs only a file path and a route's Model.
 */
using raldadex.XData;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Xml;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ComboBox = System.Windows.Controls.ComboBox;
using Document = ZwSoft.ZwCAD.ApplicationServices.Document;
using Entity = ZwSoft.ZwCAD.DatabaseServices.Entity;
using Color = ZwSoft.ZwCAD.Colors.Color;
using System.Windows.Controls;

namespace raldadex.Classes;

public static class CableRoutesMethods
{
    /// <summary>
    /// Registered application name whose extended data marks a polyline as a cable route; both the
    /// scan and the XData read use it.
    /// </summary>
    private static string _appName = "GALRIRIOCableRoutes";

    public static List<ObjectId> GetAllCableRoutes()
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
                // Checking the class name on the id before GetObject avoids opening entities that
                // are not lightweight polylines; old-style 2D or 3D polylines have other class
                // names and are skipped.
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

    public static ObservableCollection<CableRoute> GetCableRoutes()
    {
        var observableRoutes = new ObservableCollection<CableRoute>();
        var collection = GetAllCableRoutes();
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
                // GetXData builds the route from the polyline's extended data, and the ObjectId is
                // then set from the id so each list item points back to its polyline.
                var cableRoute = XData.CableRoutes.GetXData(_appName, route);
                cableRoute.ObjectId = id;
                observableRoutes.Add(cableRoute);
            }
            tr.Commit();
        }

        return observableRoutes;
    }
    
    public static List<PeriodicComponentClass> GetPeriodicComponents(string xmlPath, CableRoute cr)
    {
        var listOfPer = new List<PeriodicComponentClass>();
        var doc = new XmlDocument();
        doc.Load(xmlPath);
        // A null Model is compared as an empty string, so it matches only a Conduit whose Model
        // attribute is empty.
        var model = cr.Model ?? string.Empty;
        XmlNode matchingConduit = null;
        // Takes the first Conduit whose Model attribute matches exactly and case-sensitively;
        // later duplicates are ignored and a Conduit without the attribute is skipped.
        foreach (XmlNode conduit in doc.SelectNodes("/Conduits/Conduit"))
        {
            var modelAttribute = conduit.Attributes?["Model"];
            if (modelAttribute != null && modelAttribute.Value == model)
            {
                matchingConduit = conduit;
                break;
            }
        }
        
        if (matchingConduit == null)
            return listOfPer;
        // The indexer returns the first child element named PeriodicComponents, or null when there
        // is none, which yields an empty list.
        var periodics = matchingConduit["PeriodicComponents"];
        if (periodics != null)
        {
            foreach (XmlNode periodic in periodics.ChildNodes)
            {
                if (periodic.Name == "PeriodicComponent")
                {
                    var perClass = new PeriodicComponentClass();
                    // Each field comes from a child element; a missing Model, Period or Quantity
                    // stays null, and a repeated child overwrites the earlier value.
                    foreach (XmlNode periodicItem in periodic.ChildNodes)
                    {
                        if (periodicItem.Name == "Model")
                        {
                            perClass.Model = periodicItem.InnerText;
                        }
                        
                        if (periodicItem.Name == "Period")
                        {
                            perClass.Period = periodicItem.InnerText;
                        }
                        
                        if (periodicItem.Name == "Quantity")
                        {
                            perClass.Quantity = periodicItem.InnerText;
                        }
                    }
                    
                    listOfPer.Add(perClass);
                }
            }
        }
        
        return listOfPer;
    }
}
