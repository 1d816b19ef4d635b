/*
 * Builds the geometry and constant attributes for a device block, collecting each new entity in a
 * DBObjectCollection passed in by the caller rather than adding it to a database. BordersSquare
 * draws a closed frame centered on x = 0. The ConnectorsLines overloads add 6-unit stubs on the
 * frame's left (IN) or right (OUT) edge, and ModManufAttribute adds centered manufacturer and
 * model texts. NamesAndSymbols strips a name to letters, digits, '.' and '_' and finds a name not
 * yet in the block table.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Security.AccessControl;
using Microsoft.Win32;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.GraphicsInterface;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.GraphicsSystem;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.Windows;
using SpreadsheetLight;
using ZwSoft.ZwCAD.Internal;
using System.Windows.Interop;
using BELDAVIO;
using FontStyle = ZwSoft.ZwCAD.DatabaseServices.FontStyle;
using RestSharp;
using System.Data.OleDb;
using System.Management;

namespace ChangeFilters
{
    public static class LinesAndText
    {
        /// <summary>
        /// Adds one horizontal 6-unit stub for connector row j, with rows spaced 4 units downward
        /// from y = -6, so j = 2 gives y = -14. IN runs leftward from x = -length and OUT runs
        /// rightward from x = length, which are the border's side edges.
        /// </summary>
        public static void ConnectorsLines(DBObjectCollection ents, int j, string side, string Layer, double length)
        {
            Line line1 = null;
            Point3d p1, p2;
            switch (side)
            {
                case "IN":
                    p1 = new Point3d(-1 * length, -6 - j * 4, 0);
                    p2 = new Point3d(-1 * length - 6, -6 - j * 4, 0);
                    line1 = new Line(p1, p2);
                    break;
                case "OUT":
                    p1 = new Point3d(length, -6 - j * 4, 0);
                    p2 = new Point3d(length + 6, -6 - j * 4, 0);
                    line1 = new Line(p1, p2);
                    break;
            }
            try
            {
                // A ZwCAD exception while setting the layer is ignored, and the line is still
                // added with whatever layer it already had.
                line1.Layer = Layer + "_Conn";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            { }
            ents.Add(line1);
        }

        public static void BordersSquare(DBObjectCollection ents, double length, double height)
        {
            // Corners run counter-clockwise from bottom-left. x spans -length to length and y
            // spans 2 down to 2 - height, so height 20 puts the bottom edge at y = -18.
            Point3d[] myPoints = new Point3d[] {
        new Point3d(-1 * length, -height + 2, 0), new Point3d(length, -height + 2, 0),
        new Point3d(length, 2, 0), new Point3d(-1 * length, 2, 0)};
            for (int i = 0; i <= myPoints.GetUpperBound(0); i++)

            {
                // The last corner wraps to index 0, so the four lines close the frame.
                int j = (i == myPoints.GetUpperBound(0)) ? 0 : i + 1;
                var ln = new Line(myPoints[i], myPoints[j]);
                ln.LineWeight = LineWeight.ByLayer;
                try
                {
                    ln.Layer = "Device_Border";
                }
                catch (ZwSoft.ZwCAD.Runtime.Exception)
                { }
                ents.Add(ln);
            }
        }
        /// <summary>
        /// Draws the same stub as the other overload, shifted a further d units down, so j = 1 with
        /// d = 2 gives y = -12.
        /// </summary>
        public static void ConnectorsLines(DBObjectCollection ents, int j, int d, string side, string Layer, double length)
        {
            Line line1 = null;
            Point3d p1, p2;
            switch (side)
            {
                case "IN":
                    p1 = new Point3d(-1 * length, -6 - j * 4 - d, 0);
                    p2 = new Point3d(-1 * length - 6, -6 - j * 4 - d, 0);
                    line1 = new Line(p1, p2);
                    break;
                case "OUT":
                    p1 = new Point3d(length, -6 - j * 4 - d, 0);
                    p2 = new Point3d(length + 6, -6 - j * 4 - d, 0);
                    line1 = new Line(p1, p2);
                    break;
            }
            try
            {
                line1.Layer = Layer + "_Conn";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            { }
            ents.Add(line1);
        }

        public static void ModManufAttribute(DBObjectCollection ents, Database db, string mod, string manuf)
        {
            var aDef2 = new AttributeDefinition();
            aDef2.Tag = "MANUFACTURER";
            try
            {
                aDef2.Layer = "Device_Manuf";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            { }
            Point3d ap2 = new Point3d(0, -0.7999999999999998, 0);
            aDef2.HorizontalMode = TextHorizontalMode.TextCenter;
            aDef2.AlignmentPoint = ap2;
            aDef2.TextString = manuf;
            // Constant attributes keep their text in the block definition, and LockPositionInBlock
            // stops the text from being moved within an insert.
            aDef2.Constant = true;
            aDef2.LockPositionInBlock = true;
            aDef2.Height = 2;
            // Texts over 15 characters shrink from height 2 to 1.5, and the model text below
            // follows the same rule.
            if( manuf.Length>15) aDef2.Height = 1.5;
            ents.Add(aDef2);

            // The literal "No" means the model text comes from ChangeVariable: the value is read
            // first, and purgeValueString is called right after.
            if (mod.Equals("No"))
            {
                mod = ChangeVariable.getValueString();
                ChangeVariable.purgeValueString();
            }

            var aDef1 = new AttributeDefinition();

            aDef1.Tag = "MODEL";
            try
            {
                aDef1.Layer = "Device_Model";
            }
            catch (ZwSoft.ZwCAD.Runtime.Exception)
            { }
            aDef1.TextString = mod;
            Point3d ap1 = new Point3d(0, -3.5, 0);
            aDef1.HorizontalMode = TextHorizontalMode.TextCenter;
            aDef1.AlignmentPoint = ap1;
            // Only the model text is given the database's current text style, while the
            // manufacturer text keeps its default style.
            aDef1.TextStyleId = db.Textstyle;
            aDef1.LockPositionInBlock = true;
            aDef1.Constant = true;
            aDef1.Height = 2;
            if( mod.Length>15) aDef1.Height = 1.5;
            ents.Add(aDef1);
        }
    }

    public static class NamesAndSymbols
    {
        /// <summary>
        /// Keeps only ASCII digits, letters, '.' and '_', so "Pump-1 (A)" becomes "Pump1A", and an
        /// empty string returns empty.
        /// </summary>
        public static string RemoveSpecialCharacters(string str)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in str)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c == '.') || (c == '_'))
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// While the cleaned name is already in the block table, the number after the last '_' is
        /// raised by one. For example, "Pump_1" becomes "Pump_2". A name that does not end in '_'
        /// and an integer gets "_1" appended. Middle parts are dropped, so "A_B_3" becomes "A_4".
        /// </summary>
        public static string GetBlockNameForInserting(BlockTable bt, string blockName)
        {           //check here if block exist
            // The lookup uses the cleaned form, while the name that is built and returned keeps
            // any characters the cleaning would remove.
            while (bt.Has(RemoveSpecialCharacters(blockName)))
            {
                string resultName = RemoveSpecialCharacters(blockName);
                if (bt.Has(resultName))
                {
                    var split = blockName.Split('_');
                    int lastIndex;
                    if (int.TryParse(split[split.Count() - 1], out lastIndex))
                    {
                        lastIndex++;
                        blockName = split[0] + "_" + lastIndex.ToString();
                    }
                    else blockName = blockName + "_1";
                }
                else return blockName;
            }
            return blockName;
        }

    }



}
