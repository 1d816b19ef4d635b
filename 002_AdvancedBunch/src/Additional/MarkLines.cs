/*
 * Labels both ends of a cable. The user picks two polylines. Each end that touches a qualifying
 * block gets an MText with the cable name, and both labels receive xdata describing the connectors
 * at the two ends. MarkCables drives the flow inside one transaction. GetNearestBlocks scans model
 * space for a block reference whose exploded line geometry meets the polyline's start or end, and
 * reports the side it meets as a letter A to D. GetBlockReferenceProperties decides from attribute
 * tags which blocks are considered, and the side letter decides whether the label goes right or
 * left of the touching point.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using AdvancedBunch.Properties;
using System.Data.SqlTypes;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AdvancedBunch.Additional
{
    static public class MarkLines
    {
        static public void MarkCables(string cableName, string side)
        {

            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // The interpolation yields a prompt such as "Select polyline from block-W12" for cable
            // name W12.
            string prompt1 = $"\nSelect polyline from block{"-" + cableName}";
            var ppo1 = new PromptEntityOptions(prompt1);
            ppo1.SetRejectMessage("\nOnly Polyline!");
            ppo1.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per_A = ed.GetEntity(ppo1);
            // Only a Cancel status ends the command here; any other status goes on to the
            // transaction.
            if (per_A.Status == PromptStatus.Cancel)
            {
                return; // Exit if the user presses ESC or cancels
            }
            string prompt2 = $"\nSelect polyline to block{"-"+cableName}";
            var ppo2 = new PromptEntityOptions(prompt2);
            ppo2.SetRejectMessage("\nOnly Polyline!");
            ppo2.AddAllowedClass(typeof(Polyline), true);
            PromptEntityResult per_B = ed.GetEntity(ppo2);
            if (per_B.Status == PromptStatus.Cancel)
            {
                return; // Exit if the user presses ESC or cancels
            }
            using (var tr = doc.TransactionManager.StartTransaction())
            {

                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                Polyline line_A = new Polyline();
                Polyline line_B = new Polyline();
                try
                {
                    line_A = tr.GetObject(per_A.ObjectId, OpenMode.ForRead) as Polyline;
                    line_B = tr.GetObject(per_B.ObjectId, OpenMode.ForRead) as Polyline;
                    
                }
                catch (System.Exception)
                {
                    tr.Commit();
                    return;
                }
                Point3d point_A = new Point3d();
                Point3d point_B = new Point3d();
                string configuration_A = "";
                string configuration_B = "";
                ObjectId brId_A = new ObjectId();
                ObjectId brId_B = new ObjectId();
                // Each call returns the touched block and fills in the touching polyline point and
                // a side letter; with no match the block is null, the point is the origin and the
                // letter is empty.
                var nearestBlockA = GetNearestBlocks(line_A, out  point_A, out configuration_A, out brId_A);
                var nearestBlockB = GetNearestBlocks(line_B, out point_B, out configuration_B, out brId_B);
             
                // Labels sit 2 units above the point; sides A and D (the block's right edge) push
                // them 5 units right, and anything else, including no match, pushes them 13 units
                // left. For example, a point at (100, 50) with side A gives (105, 52, 0), and with
                // side B gives (87, 52, 0).
                int offsetX = 0;
                int offsetY = 2;
                if (configuration_A == "A" || configuration_A == "D")
                {
                    offsetX = 5;
                }
                else
                {
                    offsetX = -13;
                }
                ObjectId mTextId_A = StaticGeometry.AddMText(new Point3d(point_A.X + offsetX,
                    point_A.Y + offsetY, 0), cableName, tr, btr);
                if (configuration_B == "A" || configuration_B == "D")
                {
                    offsetX = 5;
                }
                else
                {
                    offsetX = -13;
                }
                ObjectId mTextId_B = StaticGeometry.AddMText(new Point3d(point_B.X + offsetX, point_B.Y + offsetY, 0),
                    cableName, tr, btr);
                // The returned values supply the Sysname, Connector, Description, Location and
                // Model fields used in the descriptors below.
                var cia = StaticGeometry.GetConnectorInfo(nearestBlockA, point_A);
                var cib = StaticGeometry.GetConnectorInfo(nearestBlockB, point_B);
                ed.WriteMessage("5");
                xDataClass xc = new xDataClass();
                // Each descriptor is pipe-separated with an empty fifth field, e.g.
                // SYS1|J1|Desc||Room2|M100; test describes the first polyline's end and test1 the
                // second's.
                var test = $"{cia.Sysname}|{cia.Connector}|{cia.Description}||{cia.Location}|{cia.Model}";
                var test1 = $"{cib.Sysname}|{cib.Connector}|{cib.Description}||{cib.Location}|{cib.Model}";
                // Both labels carry the same cable name and the same two descriptors, so either
                // label holds the information for both ends.
                xc.AttachXDataToSelectionSetObjects(cableName, test, test1, mTextId_A); //what is neded to be xdated
                xc.AttachXDataToSelectionSetObjects(cableName, test, test1, mTextId_B); //what is neded to be xdated
                tr.Commit();
            }
        }
        /// <summary>
        /// Scans every block reference in model space that passes the attribute check and returns
        /// one whose exploded lines have a left or right X bound within 2 units of the polyline's
        /// start or end point, with that point inside the block's Y extents. The loop never stops
        /// early, so if several blocks match, the last one reached in model-space order is kept
        /// along with its point and side letter.
        /// </summary>
        private static BlockReference GetNearestBlocks(Polyline pl, out Point3d point, out string configuration, out ObjectId brId)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            BlockReference nearestBlock = null;
            point = new Point3d();
            brId = new ObjectId();
            configuration = "";
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                foreach (ObjectId obj in btr)
                {
                    // Only objects whose class name is exactly AcDbBlockReference are checked.
                    if (obj.ObjectClass.Name == "AcDbBlockReference")
                    {
                        BlockReference br = (BlockReference)tr.GetObject(obj, OpenMode.ForRead);

                        /*The following line check if the attribures of the block are what we need*/
                        if (!GetBlockReferenceProperties(obj))
                        {
                            continue;
                        }
                        var wcs = ed.CurrentUserCoordinateSystem;
                        var ucs = wcs.Inverse();


                        /*Here we first explode the block to get get the block geometry*/
                        DBObjectCollection objs = new DBObjectCollection();
                        // Explode fills objs with separate entities representing the block's
                        // geometry; only the Line entities among them are used to find the block's
                        // side edges.
                        br.Explode(objs);
                        List<Line> lines = new List<Line>();
                        foreach (Entity obj2 in objs)
                        {
                            if (obj2 is Line)
                            {
                                Line line = (Line)obj2;
                                lines.Add(line);

                            }

                        }

                        /*
                         * Here we're first looking for the block side of the block that the polyline will be connected with
                         * after that we're making sure that this is the correct line by chekcing the line y coordinates
                         */
                        if (lines.Count > 0)
                        {
                            // The right edge is the largest MaxPoint.X among the lines and the
                            // left edge the smallest MinPoint.X; for lines spanning X 10 to 30
                            // these are 30 and 10.
                            double maxLineX = lines.Select(x => x.GeometricExtents.MaxPoint.X).ToList().OrderByDescending(x => x).ToList().ElementAt(0);
                            double minLineX = lines.Select(x => x.GeometricExtents.MinPoint.X).ToList().OrderBy(x => x).ToList().ElementAt(0);
                            int offset = 2; //that mean that the line is in the range between +2 / -2
                            // Checks run in the order start-right (A), start-left (B), end-left
                            // (C), end-right (D), and the first that holds sets the result for
                            // this block. Both comparisons are strict: with the right edge at 30,
                            // a start X of 29.5 gives A, while an X of 32 or a Y equal to the
                            // block's top fails.
                            if (Math.Abs(pl.StartPoint.X - maxLineX) < offset && (pl.StartPoint.Y < br.GeometricExtents.MaxPoint.Y && pl.StartPoint.Y > br.GeometricExtents.MinPoint.Y))
                            {

                                nearestBlock = br;
                                brId = br.ObjectId;
                                point = pl.StartPoint;
                                configuration = "A";
                            }
                            else if (Math.Abs(pl.StartPoint.X - minLineX) < offset && (pl.StartPoint.Y < br.GeometricExtents.MaxPoint.Y && pl.StartPoint.Y > br.GeometricExtents.MinPoint.Y))
                            {
                                nearestBlock = br;
                                brId = br.ObjectId;
                                point = pl.StartPoint;
                                configuration = "B";
                            }
                            else if (Math.Abs(pl.EndPoint.X - minLineX) < offset && (pl.EndPoint.Y < br.GeometricExtents.MaxPoint.Y && pl.EndPoint.Y > br.GeometricExtents.MinPoint.Y))
                            {
                                nearestBlock = br;
                                brId = br.ObjectId;
                                point = pl.EndPoint;
                                configuration = "C";
                            }
                            else if (Math.Abs(pl.EndPoint.X - maxLineX) < offset && (pl.EndPoint.Y < br.GeometricExtents.MaxPoint.Y && pl.EndPoint.Y > br.GeometricExtents.MinPoint.Y))
                            {
                                nearestBlock = br;
                                brId = br.ObjectId;
                                point = pl.EndPoint;
                                configuration = "D";
                            }
                        }
                    }
                }
                tr.Commit();
            }
            return nearestBlock;
        }
        /// <summary>
        /// Returns true when the last of the tags SYSNAME, PATCHNAME, TERMNAME or BL_UNIQUE_ID met
        /// in attribute order is one of the first three. It returns false when that last tag is
        /// BL_UNIQUE_ID or when the block has none of these attributes.
        /// </summary>
        private static bool GetBlockReferenceProperties(ObjectId obj)
        {
            Document doc = AcadApp.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            bool res = false;
            using (var tr = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                BlockReference br = (BlockReference)tr.GetObject(obj, OpenMode.ForRead);
                AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId arId in attCol)
                {
                    AttributeReference attRef = (AttributeReference)tr.GetObject(arId, OpenMode.ForRead);
                    if (attRef.Tag == "BL_UNIQUE_ID") res = false;
                    if (attRef.Tag == "SYSNAME" || attRef.Tag == "PATCHNAME" || attRef.Tag == "TERMNAME") res = true;
                }
                tr.Commit();
            }
            return res;
        }




    }

}
