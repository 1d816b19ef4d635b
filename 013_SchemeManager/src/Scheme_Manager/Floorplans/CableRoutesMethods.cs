/*
 * Collects cable-route records from drawing files and looks up a route's periodic components in an
 * XML catalog. GetCableRoutes loops over the given file paths and calls GetAllCableRoutes for
 * each. GetAllCableRoutes reads the drawing into a side database and turns each model-space
 * polyline that carries extended data under _appName into a CableRoute, filling in its length,
 * object id and file path. GetPeriodicComponents does not touch drawings: it matches a route's
 * Model against Conduit elements and returns the components listed under the match.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using CableRoutes.XData;
using System.ComponentModel;
using System.Xml;
using System.IO;

namespace Scheme_Manager.Floorplans
{
    public static class CableRoutesMethods
    {
        /// <summary>
        /// Reads a drawing that is not open in the editor. Any exception while reading or iterating
        /// is swallowed, so a missing or unreadable file yields an empty list, and a failure
        /// partway yields the routes gathered so far.
        /// </summary>
        public static List<CableRoute> GetAllCableRoutes(string file)
        {
            List<CableRoute> list = new List<CableRoute>();

            // Arguments false, true create a database with no default drawing and no attached
            // document, since ReadDwgFile supplies the contents; the using block disposes it on
            // return.
            using (Database database = new Database(false, true))
            {
                try
                {
                    database.ReadDwgFile(file, FileShare.ReadWrite, false, "");

                    using (Transaction t = database.TransactionManager.StartTransaction())
                    {
                        //get block table
                        BlockTable bt = t.GetObject(database.BlockTableId, OpenMode.ForRead) as BlockTable;

                        //get block table record
                        BlockTableRecord btr = t.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                        //iterate entitites
                        foreach (ObjectId id in btr)
                        {
                            // Only lightweight polylines are considered, and checking the class
                            // name first avoids opening any other entity.
                            if (id.ObjectClass.Name == "AcDbPolyline")
                            {
                                Polyline polyline = t.GetObject(id, OpenMode.ForRead) as Polyline;
                                // Polylines without extended data registered under _appName are
                                // skipped.
                                if (polyline.GetXDataForApplication(_appName) != null)
                                {
                                    CableRoute cableRoute = CableRoutes.XData.CableRoutes.GetXData(_appName, polyline);
                                    // Length is rounded up to a whole drawing unit and stored as
                                    // text, e.g. 12.3 becomes "13" and 12.0 stays "12".
                                    cableRoute.Length = Math.Ceiling(polyline.Length).ToString();
                                    cableRoute.ObjectId = polyline.ObjectId;
                                    // The file path is recorded because routes from many drawings
                                    // end up in one collection and the object id alone does not
                                    // say which drawing it came from.
                                    cableRoute.File = file;

                                    list.Add(cableRoute);
                                }
                            }
                        }
                        t.Commit();
                    }
                }
                catch (Exception)
                {
                }
            }
            return list;
        }

        /// <summary>
        /// Concatenates the routes of every file in list order, so a path listed twice contributes
        /// its routes twice. It dereferences the active document, so one must be open.
        /// </summary>
        public static ObservableCollection<CableRoute> GetCableRoutes(List<string> files)
        {
            Document acDoc = Application.DocumentManager.MdiActiveDocument;
            Database acCurDb = acDoc.Database;
            Editor ed = acDoc.Editor;

            ObservableCollection<CableRoute> cableRoutes = new ObservableCollection<CableRoute>();

            using (Transaction transaction = acCurDb.TransactionManager.StartTransaction())
            {
                //get block table
                BlockTable blockTable = transaction.GetObject(acCurDb.BlockTableId, OpenMode.ForRead) as BlockTable;

                //get block table record
                BlockTableRecord blockTableRecord = transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (string file in files)
                {
                    List<CableRoute> list = GetAllCableRoutes(file);
                    foreach (CableRoute item in list)
                    {
                        cableRoutes.Add(item);
                    }
                }
                transaction.Commit();
            }
            return cableRoutes;
        }

        /// <summary>
        /// Returns the PeriodicComponent entries of the first Conduit whose Model attribute equals
        /// the route's Model, with a null Model compared as the empty string. No matching conduit,
        /// or no PeriodicComponents element under it, gives an empty list. Errors from loading or
        /// parsing the XML are not caught here.
        /// </summary>
        public static List<PeriodicComponentClass> GetPeriodicComponents(string xmlPath, CableRoute cr)
        {
            List<PeriodicComponentClass> list = new List<PeriodicComponentClass>();

            XmlDocument XmlDoc = new XmlDocument();
            XmlDoc.Load(xmlPath);

            XmlNode node = null;
            foreach (XmlNode conduit in XmlDoc.SelectNodes("/Conduits/Conduit"))
            {
                XmlAttribute modelAttribute = conduit.Attributes?["Model"];
                if (modelAttribute != null && modelAttribute.Value == (cr.Model ?? ""))
                {
                    node = conduit;
                    break;
                }
            }

            if (node == null)
                return list;

            else
            {
                XmlElement periodicComponents = node["PeriodicComponents"];
                if (periodicComponents != null)
                {
                    foreach (XmlNode childNode in periodicComponents.ChildNodes)
                    {
                        // Child nodes with any other name, including comments and whitespace
                        // nodes, are ignored.
                        if (childNode.Name == "PeriodicComponent")
                        {
                            PeriodicComponentClass periodicComponent = new PeriodicComponentClass();

                            // Fields are taken from child elements by name. An absent element
                            // leaves its field unset, and a repeated one keeps its last value.
                            foreach (XmlNode item in childNode.ChildNodes)
                            {
                                if (item.Name == "Model")
                                {
                                    periodicComponent.Model = item.InnerText;
                                }
                                if (item.Name == "Period")
                                {
                                    periodicComponent.Period = item.InnerText;
                                }
                                if (item.Name == "Quantity")
                                {
                                    periodicComponent.Quantity = item.InnerText;
                                }
                            }
                            list.Add(periodicComponent);
                        }
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Registered application name whose extended data marks a polyline as a cable route; it is
        /// also passed to the XData reader.
        /// </summary>
        private static string _appName = "GALRIRIOCableRoutes";
    }
}
