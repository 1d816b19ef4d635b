/*
 * Stores cable data as extended data (XData) on drawing entities and exports it to a spreadsheet.
 * Each AttachXDataToSelectionSetObjects overload registers its application name in the drawing
 * when missing, then writes a buffer of strings onto one entity in its own transaction: one stores
 * a cable number and two direction strings, the other stores a number alone under a different
 * name. ViewXData fills the AllXData field through getAllXdata, which gathers the first overload's
 * strings from model-space MText as '|'-joined records. It then sorts them, writes one row per
 * record into the first sheet of a chosen workbook, and clears the field at the end.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using System;
using CSharpJExcel.Jxl;
using CSharpJExcel.Jxl.Format;
using CSharpJExcel.Jxl.Write;
using System.IO;
using System.Linq;
using CSharpJExcel.Jxl.Write.Biff;
using System.Collections.Generic;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AdvancedBunch
{
    public class xDataClass
    {
        public void AttachXDataToSelectionSetObjects(string number, string dataIN, string dataOUT, ObjectId obj)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;

            string regAppName = "BELDAVIOMarkCablesReport";
            string cableNumber = number;
            string dataDirectionINFO = dataIN;
            string dataDirectionEndOUT = dataOUT;

            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                // The application name must be present in the RegAppTable before XData tagged with
                // it can be attached; the table is opened for read and only upgraded when a record
                // has to be added.
                var regTable = (RegAppTable)trans.GetObject(db.RegAppTableId,
                                                OpenMode.ForRead);
                if (!regTable.Has(regAppName))
                {
                    using (RegAppTableRecord regRec = new RegAppTableRecord())
                    {
                        regRec.Name = regAppName;
                        regTable.UpgradeOpen();
                        regTable.Add(regRec);
                        trans.AddNewlyCreatedDBObject(regRec, true);
                    }
                }
                using (ResultBuffer rb = new ResultBuffer())
                {
                    // Set the app name
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName));

                    // Set the string values for the cable data
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, cableNumber));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, dataDirectionINFO));
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, dataDirectionEndOUT));

                    // obj must refer to an Entity, otherwise the cast yields null and the XData
                    // assignment throws; setting XData replaces this application's earlier values
                    // on the entity.
                    Entity ent = trans.GetObject(obj, OpenMode.ForWrite) as Entity;
                    ent.XData = rb;
                }
                trans.Commit();
            }
        }
        /// <summary>
        /// Cuts the XData of every application found on the entity down to its bare name, one reset
        /// per name entry; the entity must be open for write for the setter to succeed.
        /// </summary>
        private void removeXdata(Entity ent)
        {
            // if the pass around is null throw exception
            if (ent == null)
                throw new ArgumentNullException("dbObj");

            // get the database and transaction
            Transaction trans = ent.Database.TransactionManager.TopTransaction;

            // get the Xdata for the passed entity
            ResultBuffer rb = ent.XData;
            // if the result buffer is not null
            if (rb != null)
            {
                // loop through the values
                foreach (TypedValue tv in rb)
                {
                    // if the typed value's code represents the application name ...
                    if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                        // reset the Xdata for the passed entity so that only the application name remains
                        ent.XData = new ResultBuffer(tv);
                }
            }
        }
        
        /// <summary>
        /// Exports the report records to a spreadsheet; nothing is written when the save dialog
        /// returns an empty path.
        /// </summary>
        public void ViewXData()
        {
            AllXData = getAllXdata();

            GetReport gr = new GetReport();
            string filePath = gr.SaveFileAs();
            if (filePath.Equals("")) return;

            Workbook InitialWorkbook;
            WritableWorkbook WorkBook;
            WritableSheet ExcelSheet;

            if (File.Exists(filePath))
            {
                // An existing file is opened and rewritten through a writable copy of itself, so
                // its other sheets and the cells beside the written ones are kept.
                InitialWorkbook = Workbook.getWorkbook(new FileInfo(filePath));
                // The writable workbook is a copy of InitialWorkbook targeting the same file, so
                // the read-only original has to stay open until the copy has been written.
                WorkBook = Workbook.createWorkbook(new FileInfo(filePath), InitialWorkbook);
                ExcelSheet = WorkBook.getSheet(0) as WritableSheet;

                // Row 0 gets 13 pale-blue bordered headers; data rows start at row 1, so record k
                // lands in row k+1.
                WritableCellFormat style = new WritableCellFormat();
                style.setBorder(Border.ALL, BorderLineStyle.THIN);
                style.setShrinkToFit(true);
                style.setBackground(Colour.PALE_BLUE);
                ExcelSheet.addCell(new Label(0, 0, "Cable Number", style));
                ExcelSheet.addCell(new Label(1, 0, "System Name", style));
                ExcelSheet.addCell(new Label(2, 0, "Connector", style));
                ExcelSheet.addCell(new Label(3, 0, "Port", style));
                ExcelSheet.addCell(new Label(4, 0, "Location", style));
                ExcelSheet.addCell(new Label(5, 0, "Model", style));
                ExcelSheet.addCell(new Label(6, 0, "System Name", style));
                ExcelSheet.addCell(new Label(7, 0, "Connector", style));
                ExcelSheet.addCell(new Label(8, 0, "Port", style));
                ExcelSheet.addCell(new Label(9, 0, "Location", style));
                ExcelSheet.addCell(new Label(10, 0, "Model", style));
                ExcelSheet.addCell(new Label(11, 0, "Cable Type", style));
                ExcelSheet.addCell(new Label(12, 0, "Cable Length", style));
            }
            else
            {
                // A new file is first saved with one empty sheet named List1 and closed, so it can
                // be reopened through the same copy path as an existing file.
                var createdWorkbook = Workbook.createWorkbook(new FileInfo(filePath));
                createdWorkbook.createSheet("List1", 0);
                createdWorkbook.write();
                createdWorkbook.close();

                InitialWorkbook = Workbook.getWorkbook(new FileInfo(filePath));
                WorkBook = Workbook.createWorkbook(new FileInfo(filePath), InitialWorkbook);
                ExcelSheet = WorkBook.getSheet(0) as WritableSheet;

                WritableCellFormat style = new WritableCellFormat();
                style.setBorder(Border.ALL, BorderLineStyle.THIN);
                style.setShrinkToFit(true);
                style.setBackground(Colour.PALE_BLUE);
                ExcelSheet.addCell(new Label(0, 0, "Cable Number", style));
                ExcelSheet.addCell(new Label(1, 0, "System Name", style));
                ExcelSheet.addCell(new Label(2, 0, "Connector", style));
                ExcelSheet.addCell(new Label(3, 0, "Port", style));
                ExcelSheet.addCell(new Label(4, 0, "Location", style));
                ExcelSheet.addCell(new Label(5, 0, "Model", style));
                ExcelSheet.addCell(new Label(6, 0, "System Name", style));
                ExcelSheet.addCell(new Label(7, 0, "Connector", style));
                ExcelSheet.addCell(new Label(8, 0, "Port", style));
                ExcelSheet.addCell(new Label(9, 0, "Location", style));
                ExcelSheet.addCell(new Label(10, 0, "Model", style));
                ExcelSheet.addCell(new Label(11, 0, "Cable Type", style));
                ExcelSheet.addCell(new Label(12, 0, "Cable Length", style));
            }

            // Records start with the cable number, so the default string sort orders rows by that
            // text, e.g. "10" before "9".
            AllXData.Sort();
            for (int xdata = 0; xdata < AllXData.Count(); xdata++)
            {
                var item = AllXData.ElementAt(xdata);
                string[] results = item.Split('|');

                // The second removal counts on the list already shortened by one, so index 9 there
                // is original field 10.
                int one = 4;
                int two = 9; // location

                List<string> ll = new List<string>(results);
                ll.RemoveAt(one);
                ll.RemoveAt(two);
                results = ll.ToArray();
                ll.Clear();

                // Two columns beyond the values are written: their out-of-range index throws, and
                // the catch puts an empty bordered cell there instead. A 13-field record loses
                // fields 4 and 10, fills columns 0–10 with its 11 values, and gets blanks in 11
                // and 12, matching the 13 headers.
                for (int loop = 0; loop < (results.Count() + 2); loop++)
                {
                    WritableCellFormat style = new WritableCellFormat();
                    style.setBorder(Border.ALL, BorderLineStyle.THIN);
                    style.setShrinkToFit(true);
                    try
                    {
                        ExcelSheet.addCell(new Label(loop, xdata + 1, results[loop], style));
                    }
                    catch (Exception)
                    {
                        ExcelSheet.addCell(new Label(loop, xdata + 1, "", style));
                    }
                }
            }

            // Rows left below the new ones by an earlier, longer report are removed.
            while (ExcelSheet.getRows() > AllXData.Count + 1)
                ExcelSheet.removeRow(AllXData.Count + 1);

            // The 13 header columns are autosized after all rows exist, so widths follow the
            // longest entry.
            for (int z = 0; z < 13; z++)
            {
                CellView cell = ExcelSheet.getColumnView(z);
                cell.setAutosize(true);
                ExcelSheet.setColumnView(z, cell);
            }

            // Only write() stores the sheet in the file; the copy is closed before the original it
            // was made from.
            WorkBook.write();
            WorkBook.close();

            InitialWorkbook.close();
            // Clearing the field leaves no records behind for the next export.
            AllXData.Clear();
        }
        /// <summary>
        /// Builds one "number|in|out" record per model-space MText carrying the report
        /// application's XData, in model-space order.
        /// </summary>
        private List<string> getAllXdata()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;
            var hostApplicationServices = HostApplicationServices.Current;

            List<string> ar = new List<string>();
            List<string> prettyXD = new List<string>();

            prettyXD.Clear();

            string regAppName = "BELDAVIOMarkCablesReport";

            // Cable numbers already emitted; a later MText repeating a number is skipped entirely,
            // so only the first one counts.
            List<string> doForOnece = new List<string>();
            using (Transaction trans = doc.TransactionManager.StartTransaction())
            {
                var blockTable = (BlockTable)trans.GetObject(db.BlockTableId, OpenMode.ForRead);
                var blockSpace = (BlockTableRecord)trans.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForRead);
                foreach (ObjectId Id in blockSpace)
                {
                    string nicexdata = "";
                    Entity en = (Entity)trans.GetObject(Id, OpenMode.ForRead);
                    if (en is MText)
                    {
                        ResultBuffer resxdata = en.GetXDataForApplication(regAppName);
                        if (resxdata != null)
                        {
                            string stringData = "";
                            bool foundIncorrectData = false;
                            // GetXDataForApplication returns the application name at index 0, so
                            // the cable number, in and out strings sit at 1, 2 and 3. A buffer
                            // with fewer than four entries adds no record, and entries past index
                            // 3 are ignored.
                            for (int y = 0; y < resxdata.AsArray().Length; y++)
                            {
                                if (y != 0)
                                {
                                    if (y == 1)
                                    {
                                        // A repeated number sets foundIncorrectData, which makes
                                        // the y == 2 and y == 3 steps skip their part of the
                                        // record as well.
                                        if (doForOnece.Contains((string)resxdata.AsArray()[1].Value))
                                        {
                                            foundIncorrectData = true;
                                            continue;
                                        }
                                        else
                                            doForOnece.Add((string)resxdata.AsArray()[1].Value);

                                        stringData += (string)resxdata.AsArray()[1].Value + "|";
                                    }
                                    if (y == 2)
                                    {
                                        if (foundIncorrectData)
                                            continue;
                                        stringData += (string)resxdata.AsArray()[2].Value + "|";
                                    }
                                    if (y == 3)
                                    {
                                        if (foundIncorrectData)
                                            continue;
                                        // The record is only completed and added at the third
                                        // string, so the out value carries no trailing separator.
                                        stringData += (string)resxdata.AsArray()[3].Value;
                                        prettyXD.Add(stringData);
                                        stringData = "";
                                    }

                                }
                            }
                        }
                        nicexdata = "";
                    }
                }
                doForOnece.Clear();
            }
            return prettyXD;
        }

        /// <summary>
        /// Filled by ViewXData from getAllXdata and emptied again when the export finishes.
        /// </summary>
        private List<string> AllXData = new List<string>();





        /// <summary>
        /// Tags one entity with just a cable number under its own application name.
        /// </summary>
        public void AttachXDataToSelectionSetObjects(string number, ObjectId obj)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            if (doc == null) return;

            // getAllXdata reads only the report application name, so values written here never
            // reach the spreadsheet export.
            string regAppName = "BELDAVIOAdvancedCabling";
            string cableNumber = number;
            using (Transaction trans = db.TransactionManager.StartTransaction())
            {
                var regTable = (RegAppTable)trans.GetObject(db.RegAppTableId,
                                                OpenMode.ForRead);
                if (!regTable.Has(regAppName))
                {
                    using (RegAppTableRecord regRec = new RegAppTableRecord())
                    {
                        regRec.Name = regAppName;
                        regTable.UpgradeOpen();
                        regTable.Add(regRec);
                        trans.AddNewlyCreatedDBObject(regRec, true);
                    }
                }
                using (ResultBuffer rb = new ResultBuffer())
                {
                    // Set the app name
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataRegAppName, regAppName));

                    // Set the string value for the cable number
                    rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, cableNumber));

                    // As in the other overload, obj must be an Entity; only this application's
                    // XData on it is replaced.
                    Entity ent = trans.GetObject(obj, OpenMode.ForWrite) as Entity;
                    ent.XData = rb;
                }
                trans.Commit();
            }
        }
    }
}
