/*
 * Geometry and drawing-database helpers for ZwCAD: testing whether a point falls in a rectangle,
 * turning two picked corners into extents, reading a block's connector data, placing MText and
 * checking for existing numbered labels. GetConnectorInfo first classifies a block by its
 * attribute tags. It then combines the positions of the block's exploded texts with its attribute
 * values to fill a ConnectorInfo. The attribute readers and the label search each open and commit
 * their own transaction on the active document, while AddMText works inside a transaction and
 * block table record that the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SQLite;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using Polyline = ZwSoft.ZwCAD.DatabaseServices.Polyline;
using BELDAVIO;

namespace BELDAVIO
{
    public static class StaticGeometry
    {
        /// <summary>
        /// Decides whether a point lies in the rectangle of an extents by comparing the rectangle's
        /// area with the total area of the four triangles the point forms with its sides. The two
        /// match only for points inside the rectangle or on its border. Example: extents
        /// (0,0)-(10,4) has area 40. Point (5,2) gives 10+10+10+10=40, so the result is true. Point
        /// (12,2) gives 24+10+4+10=48, so the result is false.
        /// </summary>
        public static bool IsPointInsideExtends3d(Point3d locationPoint, Extents3d rack)
        {
            bool value = false;
            Point3d A, B, C, D;

            // The corners are taken in order around the rectangle, so AB, BC, CD and DA are its
            // four sides.
            A = rack.MinPoint;
            B = new Point3d(rack.MinPoint.X, rack.MaxPoint.Y, 0);
            C = rack.MaxPoint;
            D = new Point3d(rack.MaxPoint.X, rack.MinPoint.Y, 0);

            double s1, s2, s3, s4, P;
            s1 = ReturnTriangleArea(A, B, locationPoint);
            s2 = ReturnTriangleArea(B, C, locationPoint);
            s3 = ReturnTriangleArea(C, D, locationPoint);
            s4 = ReturnTriangleArea(D, A, locationPoint);

            double x1, x2;

            x1 = Math.Sqrt(Math.Pow(B.X - A.X, 2) + Math.Pow(B.Y - A.Y, 2) + Math.Pow(B.Z - A.Z, 2));
            x2 = Math.Sqrt(Math.Pow(C.X - B.X, 2) + Math.Pow(C.Y - B.Y, 2) + Math.Pow(C.Z - B.Z, 2));
            P = x1 * x2;

            // Rounding to the nearest whole number treats any gap below 0.5 square units as equal,
            // so floating-point error from the square roots does not reject points inside the
            // rectangle or on an edge.
            double z1 = Math.Round((P - (s1 + s2 + s3 + s4)));

            if (z1 == 0)
            {
                value = true;
            }

            return value;
        }

        /// <summary>
        /// Uses Heron's formula on the three side lengths. For sides 3, 4 and 5 the half perimeter
        /// is 6, and the area is sqrt(6*3*2*1) = 6.
        /// </summary>
        public static double ReturnTriangleArea(Point3d a, Point3d b, Point3d c)
        {
            double CA, AB, BC;
            AB = Math.Sqrt(Math.Pow(b.X - a.X, 2) + Math.Pow(b.Y - a.Y, 2) + Math.Pow(b.Z - a.Z, 2));
            BC = Math.Sqrt(Math.Pow(c.X - b.X, 2) + Math.Pow(c.Y - b.Y, 2) + Math.Pow(c.Z - b.Z, 2));
            CA = Math.Sqrt(Math.Pow(a.X - c.X, 2) + Math.Pow(a.Y - c.Y, 2) + Math.Pow(a.Z - c.Z, 2));

            double p = (AB + BC + CA) / 2;
            double S = Math.Sqrt(p * (p - AB) * (p - BC) * (p - CA));

            return S;
        }

        /// <summary>
        /// Orders two corner points into minimum and maximum X and Y, so a rectangle picked in any
        /// direction gives valid extents. Z is set to 0. Example: (5,1) and (2,7) give (2,1) to
        /// (5,7).
        /// </summary>
        public static Extents3d GetExtents(Point3d firstPoint, Point3d secondPoint)
        {
            double xmin, ymin, xmax, ymax;

            if (firstPoint.X <= secondPoint.X)
            { xmin = firstPoint.X; xmax = secondPoint.X; }
            else
            { xmin = secondPoint.X; xmax = firstPoint.X; }

            if (firstPoint.Y <= secondPoint.Y)
            { ymin = firstPoint.Y; ymax = secondPoint.Y; }
            else
            { ymin = secondPoint.Y; ymax = firstPoint.Y; }

            return new Extents3d(new Point3d(xmin, ymin, 0), new Point3d(xmax, ymax, 0));
        }

        /// <summary>
        /// Builds data for the connector nearest circlePoint on a block. Positions come from
        /// exploded copies of the block's attribute definitions and MText, and named values come
        /// from its attribute references. If the block's tags match no known type, the returned
        /// ConnectorInfo has every property null.
        /// </summary>
        public static ConnectorInfo GetConnectorInfo(BlockReference br, Point3d circlePoint)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            Editor ed = doc.Editor;

            Matrix3d ucs2wcs = ed.CurrentUserCoordinateSystem;
            Matrix3d wcs2ucs = ed.CurrentUserCoordinateSystem.Inverse();

            // Exploding copies the block's contents into separate entities, so the loose attribute
            // definitions and MText can be searched by position.
            DBObjectCollection explodeCollection = new DBObjectCollection();
            br.Explode(explodeCollection);

            List<AttributeDefinition> attrDefList = new List<AttributeDefinition>();
            List<MText> mTextList = new List<MText>();
            foreach (Entity item in explodeCollection)
            {
                if (item is AttributeDefinition)
                {
                    AttributeDefinition adf = (AttributeDefinition)item;
                    attrDefList.Add(adf);
                }
                if (item is MText)
                {
                    MText mText = (MText)item;
                    mTextList.Add(mText);
                }
            }

            ConnectorInfo connectorInfo = new ConnectorInfo();

            string type = CheckTypeOfBlockReference(br);

            if (type == "Device")
            {
                // The attribute definition nearest circlePoint names the connector. This sort and
                // the next throw if the block has no attribute definitions.
                attrDefList = attrDefList.OrderBy(x => circlePoint.DistanceTo(x.Position.TransformBy(ucs2wcs))).ToList();
                connectorInfo.Connector = attrDefList.ElementAt(0).TextString;

                // The description is the definition whose Y is closest to one unit below the
                // circle, whatever its X. The part of its layer name before the first underscore
                // also becomes Layer.
                Point3d newPoint = new Point3d(circlePoint.X, circlePoint.Y - 1, 0);
                attrDefList = attrDefList.OrderBy(x => Math.Abs(newPoint.Y - x.Position.TransformBy(ucs2wcs).Y)).ToList();
                connectorInfo.Description = attrDefList.ElementAt(0).TextString;
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "SYSNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.FullModel = GetAttributeReferenceValue(br, "MODEL");
                connectorInfo.Power = GetAttributeReferenceValue(br, "POWER");
                connectorInfo.IP = GetAttributeReferenceValue(br, "IP");
                connectorInfo.Quantity = "1";
                connectorInfo.Layer = attrDefList.ElementAt(0).Layer.Split(new char[] { '_' }).ElementAt(0);
                // The first space-separated word of MODEL is the manufacturer, and the remaining
                // words are joined without spaces. For example, "ABC Foo 12" gives Manufacturer
                // "ABC" and Model "Foo12". A one-word model leaves Model null, because the loop
                // starts at the second word.
                connectorInfo.Manufacturer = connectorInfo.FullModel.Split(new char[] { ' ' }).ElementAt(0);
                for (int i = 1; i < connectorInfo.FullModel.Split(new char[] { ' ' }).Count(); i++)
                {
                    connectorInfo.Model += connectorInfo.FullModel.Split(new char[] { ' ' }).ElementAt(i);
                }
                connectorInfo.HardOptions = GetAttributeReferenceValue(br, true);
                connectorInfo.SoftOptions = GetAttributeReferenceValue(br, false);
            }
            else if (type == "PP")
            {
                // Patch and terminal panels take their description from the two MTexts nearest
                // circlePoint, nearest first, so at least two must exist.
                mTextList = mTextList.OrderBy(x => circlePoint.DistanceTo(x.Location.TransformBy(ucs2wcs))).ToList();
                connectorInfo.Connector = GetAttributeReferenceValue(br, "TYPE");
                connectorInfo.Description = mTextList.ElementAt(0).Contents + mTextList.ElementAt(1).Contents;
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "PATCHNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.Model = "Panel";
            }
            else if (type == "TP")
            {
                mTextList = mTextList.OrderBy(x => circlePoint.DistanceTo(x.Location.TransformBy(ucs2wcs))).ToList();
                connectorInfo.Connector = GetAttributeReferenceValue(br, "TYPE");
                connectorInfo.Description = mTextList.ElementAt(0).Contents + mTextList.ElementAt(1).Contents;
                connectorInfo.Sysname = GetAttributeReferenceValue(br, "TERMNAME");
                connectorInfo.Location = GetAttributeReferenceValue(br, "LOCATION");
                connectorInfo.Model = "Panel";
            }
            return connectorInfo;
        }

        /// <summary>
        /// Returns the text of the first attribute whose tag equals tag exactly, case included, or
        /// an empty string when none matches.
        /// </summary>
        static string GetAttributeReferenceValue(BlockReference br, string tag)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            Editor ed = doc.Editor;
            string value = "";
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                AttributeCollection ac = br.AttributeCollection;
                foreach (ObjectId id in ac)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (ar.Tag == tag)
                    {
                        value = ar.TextString;
                        break;
                    }
                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// Collects option values in attribute order. With hardOptions true it takes tags
        /// containing HARD; otherwise it takes tags containing OPTION but not HARD. A tag such as
        /// HARDOPTION1 therefore goes only to the hard list.
        /// </summary>
        static List<string> GetAttributeReferenceValue(BlockReference br, bool hardOptions)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            Editor ed = doc.Editor;
            List<string> value = new List<string>();
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                AttributeCollection ac = br.AttributeCollection;
                foreach (ObjectId id in ac)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (hardOptions)
                    {
                        if (ar.Tag.Contains("HARD"))
                        {
                            value.Add(ar.TextString);
                        }
                    }
                    else
                    {
                        if (ar.Tag.Contains("OPTION") && !ar.Tag.Contains("HARD"))
                        {
                            value.Add(ar.TextString);
                        }
                    }

                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// Classifies the block by the first of SYSNAME, PATCHNAME or TERMNAME met while walking
        /// its attributes, so collection order decides the type when several are present. An empty
        /// string means none was found.
        /// </summary>
        static string CheckTypeOfBlockReference(BlockReference br)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            Editor ed = doc.Editor;
            string value = "";
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                AttributeCollection ac = br.AttributeCollection;
                foreach (ObjectId id in ac)
                {
                    AttributeReference ar = tr.GetObject(id, OpenMode.ForRead) as AttributeReference;
                    if (ar.Tag == "SYSNAME")
                    {
                        value = "Device";
                        break;
                    }
                    else if (ar.Tag == "PATCHNAME")
                    {
                        value = "PP";
                        break;
                    }
                    else if (ar.Tag == "TERMNAME")
                    {
                        value = "TP";
                        break;
                    }
                }
                tr.Commit();
            }
            return value;
        }

        /// <summary>
        /// Adds a 1.8-high MText to the given block table record within the caller's transaction
        /// and returns its id. The caller must commit tr for the text to be kept.
        /// </summary>
        public static ObjectId AddMText(Point3d location, string content, Transaction tr, BlockTableRecord ms)
        {
            using (MText MT = new MText())
            {
                MT.Location = location;
                MT.Contents = content;
                MT.TextHeight = 1.8;

                ms.AppendEntity(MT);
                tr.AddNewlyCreatedDBObject(MT, true);
                return MT.ObjectId;
            }
        }

        /// <summary>
        /// Reports which of a run of numbered labels already exist as MText in model space. Each
        /// name is firstPart plus startNumber+i, for i from 0 to counter-1, with a leading zero
        /// below 10. For example, firstPart "A", startNumber 9 and counter 3 give A09, A10 and A11.
        /// </summary>
        public static string GetDuplicates(string firstPart, double startNumber, int counter)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database curDb = doc.Database;
            Editor ed = doc.Editor;
            string value = " ";
            List<string> mTextValues = new List<string>();
            List<string> duplicates = new List<string>();

            for (int i = 0; i < counter; i++)
            {
                string number = (startNumber+i) > 9 ? $"{(startNumber + i).ToString()}" : $"{"0"}{(startNumber + i).ToString()}";
                mTextValues.Add($"{firstPart}{number}");
            }
            using (Transaction tr = doc.TransactionManager.StartTransaction())
            {
                BlockTable bt = tr.GetObject(curDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord btr = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                foreach (ObjectId mtextID in btr)
                {
                    // Checking the class name before opening skips each non-MText entity without
                    // loading it.
                    if (mtextID.ObjectClass.Name == "AcDbMText")
                    {
                        MText db = (MText)tr.GetObject(mtextID, OpenMode.ForRead);
                        if (mTextValues.Contains(db.Contents))
                        {
                            duplicates.Add(db.Contents);
                        }
                    }
                }
                tr.Commit();
            }
            // Repeated matches collapse to one, and the final Remove strips the trailing comma. If
            // A09 and A10 are found, the result is " A09,A10" with a leading space. If nothing
            // matches, the lone space is removed and an empty string is returned.
            duplicates = duplicates.Distinct().ToList();
            foreach (var item in duplicates)
            {
                value = value + item + ",";
            }
            value = value.Remove(value.Length - 1);
            return value;
        }
    }
}
