/*
 * Stores equipment rows as XData on a single entity under a given application name. The name is
 * registered in the RegAppTable first if it is missing. Each row then becomes three ASCII strings
 * after the name marker: family, description, quantity. All work happens in one transaction on the
 * active document's database, which is committed at the end.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;

namespace equipment_assignment
{
    public class XData
    {
        public void SetXData(string appName, List<EquipmentAssignmentClass> list, ObjectId obj)
        {
            Database db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            Document doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;

            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                RegAppTable regAppTbl = tr.GetObject(db.RegAppTableId, OpenMode.ForRead) as RegAppTable;

                // XData can only carry a registered name, so a missing one is added; the table is
                // opened for write only in that case.
                if (!regAppTbl.Has(appName))
                {
                    using (RegAppTableRecord regAppTblRec = new RegAppTableRecord())
                    {
                        regAppTblRec.Name = appName;
                        regAppTbl.UpgradeOpen();
                        regAppTbl.Add(regAppTblRec);
                        // The new record is handed to the transaction, which takes ownership of
                        // it.
                        tr.AddNewlyCreatedDBObject(regAppTblRec, true);
                    }
                }

                // The id must refer to an Entity, or the cast gives null.
                Entity ent = tr.GetObject(obj, OpenMode.ForWrite) as Entity;
                // A null result means the entity has no group for appName, and the group is then
                // built from scratch below.
                if (ent.GetXDataForApplication(appName) != null)
                {
                    // For a group returned by this call, the first value is the name marker
                    // itself.
                    TypedValue[] tvs = ent.GetXDataForApplication(appName).AsArray();
                    // Only this app's group is read. New entries are appended after the existing
                    // ones, so repeated assigns accumulate; other apps' groups stay as they are.
                    if (tvs[0].Value.ToString() == appName)
                    {
                        var x = ent.GetXDataForApplication(appName);
                        foreach (EquipmentAssignmentClass item in list)
                        {
                            x.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Family));
                            x.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Description));
                            x.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Quantity));
                        }
                        // For example, an existing group of the name plus F1, D1, Q1 and one new
                        // row F2, D2, Q2 becomes the name plus F1, D1, Q1, F2, D2, Q2.
                        ent.XData = x;
                    }
                    else
                    {
                        // This branch runs only if the group's first value is not appName, and it
                        // replaces the group with a new one holding only the given rows.
                        using (ResultBuffer rb = new ResultBuffer())
                        {
                            rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                            foreach (EquipmentAssignmentClass item in list)
                            {
                                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Family));
                                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Description));
                                rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Quantity));
                            }
                            ent.XData = rb;
                        }
                    }
                }
                else
                {
                    using (ResultBuffer rb = new ResultBuffer())
                    {
                        // The new group starts with the name marker, which must come before its
                        // strings.
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, appName));
                        foreach(EquipmentAssignmentClass item in list)
                        {
                            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Family));
                            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Description));
                            rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, item.Quantity));
                        }
                        ent.XData = rb;
                    }
                }
                // Because the caller runs this inside its own open transaction, this commit is
                // final only when that outer transaction commits.
                tr.Commit();
            }
        }
    }
}
