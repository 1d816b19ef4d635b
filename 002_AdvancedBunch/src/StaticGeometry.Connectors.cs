/*
 * Reads connector details from AutoCAD block references and provides small plan-geometry helpers.
 * GetConnectorInfo explodes a block and classifies it with CheckTypeOfBlockReference by which name
 * attribute it carries. It then picks the exploded texts nearest a clicked point and fills a
 * ConnectorInfo, taking the block's own attribute values from GetAttributeReferenceValue. Each
 * attribute lookup opens and commits its own transaction on the active document.
 * IsPointInsideExtends3d tests containment by comparing triangle areas from ReturnTriangleArea,
 * GetExtents orders two picked corners into extents, and AddMText and GetDuplicates write and
 * search model-space MText labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
namespace AdvancedBunch
{
    public static partial class StaticGeometry
    {
        /// <summary>
        /// Splits the rectangle into four triangles that share the tested point as their apex.
        /// Inside or on an edge, the four areas add up to the rectangle's area; outside, they add
        /// up to more. Example with extents (0,0)-(10,10): point (5,5) gives four areas of 25,
        /// total 100, difference 0, so true. Point (15,5) gives 75+25+25+25 = 150, difference -50,
        /// so false.
        /// </summary>
        public static bool IsPointInsideExtends3d(Point3d locationPoint, Extents3d rack)
        {
            bool IsPointInside = false;
            Point3d pointA = rack.MinPoint;
            // Corners run A, B, C, D around the rectangle; B and D are built at Z 0.
            Point3d pointB = new Point3d(rack.MinPoint.X, rack.MaxPoint.Y, 0);
            Point3d pointC = rack.MaxPoint;
            Point3d pointD = new Point3d(rack.MaxPoint.X, rack.MinPoint.Y, 0);
            double areaABE = ReturnTriangleArea(pointA, pointB, locationPoint);
            double areaBCE = ReturnTriangleArea(pointB, pointC, locationPoint);
            double areaCDE = ReturnTriangleArea(pointC, pointD, locationPoint);
            double areaDAE = ReturnTriangleArea(pointD, pointA, locationPoint);

            double lengthAB = Math.Sqrt(Math.Pow((pointB.X - pointA.X), 2) + Math.Pow(pointB.Y - pointA.Y, 2) + Math.Pow(pointB.Z - pointA.Z, 2));
            double lengthBC = Math.Sqrt(Math.Pow((pointC.X - pointB.X), 2) + Math.Pow(pointC.Y - pointB.Y, 2) + Math.Pow(pointC.Z - pointB.Z, 2));
            // Rectangle area as the product of the adjacent sides AB and BC.
            double areaOfRack = lengthAB * lengthBC;

            // Rounding to a whole number absorbs floating-point error: any difference with
            // magnitude up to 0.5 square units rounds to 0 and counts as inside.
            double armaOfRackWithLocationPoint = Math.Round(areaOfRack - (areaABE + areaBCE + areaCDE + areaDAE));
            if (armaOfRackWithLocationPoint==0)
                IsPointInside = true;
            return IsPointInside;
        }
        /// <summary>
        /// Heron's formula from the three side lengths, measured in full 3D. Example: sides 3, 4
        /// and 5 give s = 6 and area sqrt(6*3*2*1) = 6.
        /// </summary>
        public static double ReturnTriangleArea(Point3d a, Point3d b, Point3d c)
        {
            double AB = Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2) + Math.Pow(b.Z - a.Z, 2));
            double BC = Math.Sqrt(Math.Pow(c.X - b.X, 2) + Math.Pow(c.Y - b.Y, 2) + Math.Pow(c.Z - b.Z, 2));
            double AC = Math.Sqrt(Math.Pow(a.X - c.X, 2) + Math.Pow(a.Y - c.Y, 2) + Math.Pow(a.Z - c.Z, 2));

            double s = (AB + BC + AC) / 2;
            double Area = Math.Sqrt(s * (s - AB) * (s - BC) * (s - AC));
            return Area;
        }
        /// <summary>
        /// Orders the two corners per axis so MinPoint gets the smaller X and Y and MaxPoint the
        /// larger, whichever corner came first; Z becomes 0. Example: (5,1) and (2,7) give
        /// (2,1)-(5,7).
        /// </summary>
        public static Extents3d GetExtents(Point3d firstPoint, Point3d secondPoint)
        {
            double startX;
            double startY;
            double endX;
            double endY;
            if (firstPoint.X <= secondPoint.X)
            {
                startX = firstPoint.X;
                endX = secondPoint.X;
            }
            else
            {
                startX = secondPoint.X;
                endX = firstPoint.X;
            }
            if (firstPoint.Y <= secondPoint.Y)
            {
                startY = firstPoint.Y;
                endY = secondPoint.Y;
            }
            else
            {
                startY = secondPoint.Y;
                endY = firstPoint.Y;
            }
            return new Extents3d(new Point3d(startX, startY, 0), new Point3d(endX, endY, 0));
        }
        /// <summary>
        /// Works on an exploded copy of the block so its definition's texts can be read as separate
        /// entities. If the block carries none of the three name attributes, no branch runs and
        /// every property of the result stays null.
        /// </summary>
        public static ConnectorInfo GetConnectorInfo(BlockReference br, Point3d circlePoint)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            Matrix3d ucs2wcs = ed.CurrentUserCoordinateSystem;
            Matrix3d wcs2ucs = ed.CurrentUserCoordinateSystem.Inverse();
            DBObjectCollection destCollection = new DBObjectCollection();
            // Explode fills the collection with new entities that are not added to the database.
            br.Explode(destCollection);
            List<AttributeDefinition> lstAd = new List<AttributeDefinition>();
            List<MText> lstMText = new List<MText>();
            foreach (Entity entity in destCollection)
            {
                if (entity is AttributeDefinition)
                {
                    AttributeDefinition ad = (AttributeDefinition)entity;
                    lstAd.Add(ad);
                }
                if (entity is MText)
                {
                    MText mtxt = (MText)entity;
                    lstMText.Add(mtxt);
                }
            }
            ConnectorInfo connectorInfo = new ConnectorInfo();
            string type = CheckTypeOfBlockReference(br);
            if (type == "Device")
            {
                // Exploded positions are already in WCS, so circlePoint is
                // expected in WCS. An empty list throws on ElementAt(0).
                lstAd = lstAd.OrderBy(x => circlePoint.DistanceTo(x.Position)).ToList();
                
                // The attribute definition nearest the clicked point supplies the connector label.
                connectorInfo.Connector = lstAd.ElementAt(0).TextString;
                // The description is the definition whose Y is closest to one unit below the
                // click, regardless of X. With the click at Y 20, a definition at Y 19.2 wins over
                // one at Y 20.5 (0.2 against 1.5 from Y 19).
                Point3d newPoint = new Point3d(circlePoint.X, circlePoint.Y - 1, 0);
                lstAd = lstAd.OrderBy(x => Math.Abs(newPoint.Y - x.Position.Y)).ToList();
                connectorInfo.Description = lstAd.ElementAt(0).TextString;
                // The identity fields come from the block's own attribute references, not from the
                // exploded definitions.
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "SYSNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.Model = GetAttributeReferenceValue(br, "MODEL");
            }
            else if (type == "PP")
            {
                // Panel texts are sorted by distance from the click after each MText location is
                // mapped through the current UCS-to-WCS matrix.
                lstMText = lstMText.OrderBy(x => circlePoint.DistanceTo(x.Location.TransformBy(ucs2wcs))).ToList();                
                connectorInfo.Connector = GetAttributeReferenceValue(br, "TYPE");
                // The description joins the two nearest texts with no separator; ElementAt throws
                // if fewer than two MText were exploded.
                connectorInfo.Description = lstMText.ElementAt(0).Contents + lstMText.ElementAt(1).Contents;
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "PATCHNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.Model = "Panel";
            }
            else if (type == "TP")
            {
                lstMText = lstMText.OrderBy(x => circlePoint.DistanceTo(x.Location.TransformBy(ucs2wcs))).ToList();
                connectorInfo.Connector = GetAttributeReferenceValue(br, "TYPE");
                // A termination panel may have a single text, which alone becomes the description;
                // with no texts ElementAt throws.
                if (lstMText.Count==1)
                    connectorInfo.Description = lstMText.ElementAt(0).Contents;
                else
                    connectorInfo.Description = lstMText.ElementAt(0).Contents + lstMText.ElementAt(1).Contents;
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "TERMNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.Model = "Panel";
            }
            return connectorInfo;
        }
        /// <summary>
        /// Returns the text of the first attribute reference whose tag equals the given tag exactly
        /// (case-sensitive). Returns "" when nothing matches or the block has no attributes. The
        /// ids are opened in a transaction started on the active document.
        /// </summary>
        private static string GetAttributeReferenceValue(BlockReference br, string tag)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string result = "";
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                AttributeCollection acColl = br.AttributeCollection;
                foreach (ObjectId objId in acColl)
                {
                    AttributeReference attRef = acTrans.GetObject(objId, OpenMode.ForRead) as AttributeReference;
                    if (attRef.Tag == tag)
                    {
                        result = attRef.TextString;
                        break;
                    }
                }
                acTrans.Commit();
            }
            return result;
        }
        /// <summary>
        /// The first attribute in collection order whose tag is SYSNAME, PATCHNAME or TERMNAME
        /// decides the result: "Device", "PP" or "TP". Returns "" when none is present.
        /// GetConnectorInfo branches on exactly these strings.
        /// </summary>
        private static string CheckTypeOfBlockReference(BlockReference br)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            string result = "";
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                AttributeCollection acColl = br.AttributeCollection;
                foreach (ObjectId objId in acColl)
                {
                    AttributeReference attRef = acTrans.GetObject(objId, OpenMode.ForRead) as AttributeReference;
                    if (attRef.Tag == "SYSNAME")
                    {
                        result = "Device";
                        break;
                    }
                    if (attRef.Tag == "PATCHNAME")
                    {
                        result = "PP";
                        break;
                    }
                    if (attRef.Tag == "TERMNAME")
                    {
                        result = "TP";
                        break;
                    }
                }
                acTrans.Commit();
            }
            return result;
        }
        /// <summary>
        /// Creates a 1.8-high MText in the given block record and registers it with the caller's
        /// transaction. The caller must have the record open for write and must commit the
        /// transaction for the text to persist. The ObjectId is read inside the using block, after
        /// the entity has been appended.
        /// </summary>
        public static ObjectId AddMText(Point3d location, string content, Transaction tr, BlockTableRecord ms)
        {
            using (MText mText = new MText())
            {
                mText.Location = location;
                mText.Contents = content;
                mText.TextHeight = 1.8;
                ms.AppendEntity(mText);
                tr.AddNewlyCreatedDBObject(mText, true);
                return mText.ObjectId;
            }
        }
        /// <summary>
        /// Builds counter consecutive labels of the form firstPart + number + suffix, padding
        /// numbers below 10 with one leading zero. Returns those that already exist as model-space
        /// MText contents. Example: ("W", 8, "A", 3) checks W08A, W09A and W10A; if W08A and W10A
        /// exist, the result is " W08A,W10A". With no match the result is "".
        /// </summary>
        public static string GetDuplicates(string firstPart, double startNumber, string suffix, int counter)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            String lstResult = " ";
            List<String> lstParams = new List<string>();
            List<String> resultparams = new List<string>();
            for (int i = 0; i < counter; i++)
            {
                string number = ((startNumber + i) > 9) ? $"{(startNumber + i).ToString()}" : $"{"0"}{(startNumber + i).ToString()}";
                lstParams.Add($"{firstPart}{number}{suffix}");
            }
            using (Transaction acTrans = doc.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = acTrans.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord acBlkTblRec = acTrans.GetObject(acBlkTbl[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                foreach (ObjectId id in acBlkTblRec)
                {
                    // The class is checked through the ObjectId, so only MText entities are
                    // opened.
                    if (id.ObjectClass.Name == "AcDbMText")
                    {
                        MText mText = (MText)acTrans.GetObject(id, OpenMode.ForRead);

                        // The match is on the raw Contents, so a text carrying formatting codes
                        // does not equal a plain label.
                        if (lstParams.Contains(mText.Contents))
                        {
                            resultparams.Add(mText.Contents);
                        }
                    }
                }
                acTrans.Commit();
            }
            // A label found on several texts is listed once.
            resultparams = resultparams.Distinct().ToList();
            foreach (var item in resultparams)
            {
                lstResult = lstResult + item + ',';                
            }
            // Drops the trailing comma, or the lone leading space when nothing matched.
            lstResult = lstResult.Remove(lstResult.Length - 1);
            return lstResult;
        }
    }
}
