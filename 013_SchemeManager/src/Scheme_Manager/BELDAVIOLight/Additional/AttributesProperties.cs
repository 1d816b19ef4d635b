/*
 * Records and restores the vertical layout of four tagged attributes (SYSNAME, POWER, LOCATION,
 * IP) on a block reference. GetAttributesPropertiesPosition reads a block in its own transaction
 * and returns a snapshot of each matching attribute's Y, visibility, value, layer and tag.
 * SetAttributesPropertiesPosition later takes that snapshot and a block reference, collects the
 * same four attributes there, and reassigns their Y slots so that the snapshot's top-to-bottom
 * order is reproduced. SetNewComm then moves and sizes the attributes. All three share static
 * fields (references, Y slots, X, presence flags, the sorted snapshot), so SetNewComm only works
 * right after SetAttributesPropertiesPosition has filled them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Colors;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

namespace Scheme_Manager.BELDAVIOLight.Additional
{
    public static class AttributesProperties
    {
        private static string _sys = "SYSNAME";
        private static string _pow = "POWER";
        private static string _loc = "LOCATION";
        private static string _ip = "IP-address";

        private static double _opacity = 0.4;
        /// <summary>
        /// Presence flags for the current scan: rvs1 is POWER, rvs2 is LOCATION, rvs3 is IP and
        /// rvs4 is RACK. SYSNAME has no flag; its presence is tested through attRef_SYS instead.
        /// Both public methods reset these flags before scanning.
        /// </summary>
        private static bool rvs1_temp = false,
            rvs2_temp = false,
            rvs3_temp = false,
            rvs4_temp = false;

        /// <summary>
        /// Y slots of the alignment points, filled by index: 0 is SYSNAME, 1 is POWER, 2 is
        /// LOCATION and 3 is IP. SetAttributesPropertiesPosition replaces the array with a copy
        /// sorted highest first, so afterwards index 0 is the top slot rather than SYSNAME.
        /// </summary>
        private static double[] _Ytemp = new double[4];

        /// <summary>
        /// Snapshot list sorted by saved Y, highest first; SetNewComm reads its IsInvisible values
        /// by rank.
        /// </summary>
        private static List<AttributeProperty> _attributes = new List<AttributeProperty>();

        /// <summary>
        /// References to the attributes found by the last scan, handed to SetNewComm in the order
        /// chosen by the branch table.
        /// </summary>
        private static AttributeReference attRef_SYS,
            attRef_POW,
            attRef_LOC,
            attRef_IP;
        /// <summary>
        /// X of the block's insertion point; every repositioned attribute is aligned to it.
        /// </summary>
        private static double _Xtemp;

        /// <summary>
        /// Opens the block under a document lock and a transaction of its own, and builds one
        /// AttributeProperty for each matching tag, in the order the attributes are stored. Tags
        /// are compared case-sensitively, so a tag written as power is not matched. A block without
        /// these tags gives an empty list. The call also overwrites the shared static fields.
        /// </summary>
        public static List<AttributeProperty> GetAttributesPropertiesPosition(ObjectId id)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            List<AttributeProperty> attributes = new List<AttributeProperty>();

            using (doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    // The id must name a BlockReference; for any other entity the as-cast gives
                    // null, and reading Position then throws.
                    BlockReference acBlkRef1 = tr.GetObject(id, OpenMode.ForRead) as BlockReference;

                    _Xtemp = acBlkRef1.Position.X;

                    AttributeCollection attCol = acBlkRef1.AttributeCollection;
                    {
                        rvs1_temp = false;
                        rvs2_temp = false;
                        rvs3_temp = false;
                        rvs4_temp = false;

                        foreach (ObjectId attId in attCol)
                        {
                            DBObject obj = tr.GetObject(attId, OpenMode.ForRead);
                            AttributeReference attRef = obj as AttributeReference;

                            // The Name values set in these branches (pow, loc, ip, sys) are the
                            // keys that SetAttributesPropertiesPosition matches on, so they must
                            // stay in step with its branch table.
                            if (attRef.Tag.Equals("POWER"))
                            {
                                rvs1_temp = true;
                                _Ytemp[1] = attRef.AlignmentPoint.Y;
                                attRef_POW = attRef;

                                AttributeProperty ap = new AttributeProperty();
                                ap.Name = "pow";
                                ap.PositionY = attRef.AlignmentPoint.Y;
                                ap.IsInvisible = attRef.Invisible;
                                ap.Value = attRef.TextString;
                                ap.Layer = attRef.Layer;
                                ap.Tag = attRef.Tag;

                                attributes.Add(ap);
                            }
                            if (attRef.Tag.Equals("LOCATION"))
                            {
                                rvs2_temp = true;
                                _Ytemp[2] = attRef.AlignmentPoint.Y;
                                attRef_LOC = attRef;

                                AttributeProperty ap = new AttributeProperty();
                                ap.Name = "loc";
                                ap.PositionY = attRef.AlignmentPoint.Y;
                                ap.IsInvisible = attRef.Invisible;
                                ap.Value = attRef.TextString;
                                ap.Layer = attRef.Layer;
                                ap.Tag = attRef.Tag;

                                attributes.Add(ap);
                            }
                            if (attRef.Tag.Equals("IP"))
                            {
                                rvs3_temp = true;
                                _Ytemp[3] = attRef.AlignmentPoint.Y;
                                attRef_IP = attRef;

                                AttributeProperty ap = new AttributeProperty();
                                ap.Name = "ip";
                                ap.PositionY = attRef.AlignmentPoint.Y;
                                ap.IsInvisible = attRef.Invisible;
                                ap.Value = attRef.TextString;
                                ap.Layer = attRef.Layer;
                                ap.Tag = attRef.Tag;

                                attributes.Add(ap);
                            }
                            if (attRef.Tag.Equals("SYSNAME"))
                            {
                                _Ytemp[0] = attRef.AlignmentPoint.Y;
                                attRef_SYS = attRef;

                                AttributeProperty ap = new AttributeProperty();
                                ap.Name = "sys";
                                ap.PositionY = attRef.AlignmentPoint.Y;
                                ap.IsInvisible = attRef.Invisible;
                                ap.Value = attRef.TextString;
                                ap.Layer = attRef.Layer;
                                ap.Tag = attRef.Tag;

                                attributes.Add(ap);
                            }
                            // RACK is only flagged, not recorded; when it is present,
                            // SetAttributesPropertiesPosition leaves the block unchanged.
                            if (attRef.Tag.Equals("RACK"))
                            {
                                rvs4_temp = true;
                            }
                        }
                    }

                    // Only reads happen in this transaction; the returned list holds the values
                    // copied into new AttributeProperty objects.
                    tr.Commit();
                }
            }

            return attributes;
        }

        /// <summary>
        /// Works in the caller's transaction and does not commit it, so the caller decides whether
        /// the changes are kept. The attributes argument is expected to be a snapshot from
        /// GetAttributesPropertiesPosition holding the names sys, pow, loc and ip. The branch test
        /// reads its first three entries and SetNewComm reads four.
        /// </summary>
        public static void SetAttributesPropertiesPosition(List<AttributeProperty> attributes, Transaction tr, BlockReference insert)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (doc.LockDocument())
            {
                BlockReference acBlkRef1 = insert;

                _Xtemp = acBlkRef1.Position.X;

                AttributeCollection attCol = acBlkRef1.AttributeCollection;
                {
                    rvs1_temp = false;
                    rvs2_temp = false;
                    rvs3_temp = false;
                    rvs4_temp = false;
                    // Cleared so that a SYSNAME reference left over from an earlier call cannot
                    // pass the presence check below. The other references are not cleared; the rvs
                    // flags guard them instead.
                    attRef_SYS = null;

                    foreach (ObjectId attId in attCol)
                    {
                        DBObject obj = tr.GetObject(attId, OpenMode.ForRead);
                        AttributeReference attRef = obj as AttributeReference;

                        if (attRef.Tag.Equals("POWER"))
                        {
                            rvs1_temp = true;
                            _Ytemp[1] = attRef.AlignmentPoint.Y;
                            attRef_POW = attRef;
                        }
                        if (attRef.Tag.Equals("LOCATION"))
                        {
                            rvs2_temp = true;
                            _Ytemp[2] = attRef.AlignmentPoint.Y;
                            attRef_LOC = attRef;
                        }
                        if (attRef.Tag.Equals("IP"))
                        {
                            rvs3_temp = true;
                            _Ytemp[3] = attRef.AlignmentPoint.Y;
                            attRef_IP = attRef;
                        }
                        if (attRef.Tag.Equals("SYSNAME"))
                        {
                            _Ytemp[0] = attRef.AlignmentPoint.Y;
                            attRef_SYS = attRef;
                        }
                        if (attRef.Tag.Equals("RACK"))
                        {
                            rvs4_temp = true;
                        }
                    }

                    // Runs only when SYSNAME, POWER, LOCATION and IP are all present and there is
                    // no RACK.
                    if (attRef_SYS != null && rvs1_temp && rvs2_temp && rvs3_temp && rvs4_temp == false)
                    {
                        // Sorting the current Y values highest first turns them into ranked slots,
                        // no matter which attribute held each one.
                        _Ytemp = _Ytemp.ToList().OrderByDescending(x => x).ToArray();

                        // Ranks the snapshot the same way. Worked case: saved Y values sys 10, pow
                        // 6, loc 8 and ip 4 sort to sys, loc, pow, ip. If the current slots are
                        // 20, 17, 14 and 11, the sys-loc-pow branch runs and places SYSNAME at 20,
                        // LOCATION at 17, POWER at 14 and IP at 11.
                        List<AttributeProperty> attTemp = attributes.OrderByDescending(x => x.PositionY).ToList();
                        var attNamesTemp = attTemp.Select(x => x.Name).ToList();

                        // Stored so that SetNewComm can take visibility by the same rank.
                        _attributes = attTemp;

                        // Each of the 24 orderings of the four names has its own branch. The first
                        // three names fix the fourth, so with four distinct names exactly one call
                        // runs. Arguments go from the top slot to the bottom slot.
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_SYS, attRef_POW, attRef_LOC, attRef_IP);
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_SYS, attRef_POW, attRef_IP, attRef_LOC);
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_SYS, attRef_LOC, attRef_POW, attRef_IP);
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_SYS, attRef_LOC, attRef_IP, attRef_POW);
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_SYS, attRef_IP, attRef_POW, attRef_LOC);
                        if (attNamesTemp[0] == "sys" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_SYS, attRef_IP, attRef_LOC, attRef_POW);

                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_POW, attRef_SYS, attRef_LOC, attRef_IP);
                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_POW, attRef_SYS, attRef_IP, attRef_LOC);
                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_POW, attRef_LOC, attRef_SYS, attRef_IP);
                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_POW, attRef_LOC, attRef_IP, attRef_SYS);
                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_POW, attRef_IP, attRef_SYS, attRef_LOC);
                        if (attNamesTemp[0] == "pow" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_POW, attRef_IP, attRef_LOC, attRef_SYS);

                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_LOC, attRef_SYS, attRef_POW, attRef_IP);
                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_LOC, attRef_SYS, attRef_IP, attRef_POW);
                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_LOC, attRef_POW, attRef_SYS, attRef_IP);
                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "ip")
                            SetNewComm(attRef_LOC, attRef_POW, attRef_IP, attRef_SYS);
                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_LOC, attRef_IP, attRef_SYS, attRef_POW);
                        if (attNamesTemp[0] == "loc" && attNamesTemp[1] == "ip" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_LOC, attRef_IP, attRef_POW, attRef_SYS);

                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_IP, attRef_SYS, attRef_POW, attRef_LOC);
                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "sys" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_IP, attRef_SYS, attRef_LOC, attRef_POW);
                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "loc")
                            SetNewComm(attRef_IP, attRef_POW, attRef_LOC, attRef_SYS);
                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "pow" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_IP, attRef_POW, attRef_SYS, attRef_LOC);
                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "sys")
                            SetNewComm(attRef_IP, attRef_LOC, attRef_SYS, attRef_POW);
                        if (attNamesTemp[0] == "ip" && attNamesTemp[1] == "loc" && attNamesTemp[2] == "pow")
                            SetNewComm(attRef_IP, attRef_LOC, attRef_POW, attRef_SYS);
                    }
                }
            }
        }

        /// <summary>
        /// Places the four attributes, given top to bottom, at the ranked Y slots, all at the
        /// block's X and at Z 0. The first gets text height 2.5 and the rest get 2. Visibility
        /// comes from the snapshot entry of the same rank, which is the saved state of that same
        /// attribute.
        /// </summary>
        private static void SetNewComm(AttributeReference commREF0, AttributeReference commREF1, AttributeReference commREF2, AttributeReference commREF3)
        {
            commREF0.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[0], 0);
            commREF0.Height = 2.5;
            commREF1.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[1], 0);
            commREF1.Height = 2;
            commREF2.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[2], 0);
            commREF2.Height = 2;
            commREF3.AlignmentPoint = new Point3d(_Xtemp, _Ytemp[3], 0);
            commREF3.Height = 2;

            var isInvs = _attributes.Select(x => x.IsInvisible).ToList();

            if (isInvs[0])
                commREF0.Invisible = true;
            else
                commREF0.Invisible = false;

            if (isInvs[1])
                commREF1.Invisible = true;
            else
                commREF1.Invisible = false;

            if (isInvs[2])
                commREF2.Invisible = true;
            else
                commREF2.Invisible = false;

            if (isInvs[3])
                commREF3.Invisible = true;
            else
                commREF3.Invisible = false;
        }
    }

    /// <summary>
    /// Snapshot of one attribute: Name holds the short key used for matching, and PositionY holds
    /// the alignment Y used for ranking.
    /// </summary>
    public class AttributeProperty
    {
        public string Name { get; set; }
        public string Layer { get; set; }
        public string Value { get; set; }
        public string Tag { get; set; }
        public double PositionY { get; set; }
        public bool IsInvisible { get; set; }
    }
}
