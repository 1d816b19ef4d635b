/*
 * Reconciles an equipment-list spreadsheet against the block references in the active drawing's
 * model space. Both view models follow the same path: collect SYSNAME and MODEL attribute pairs
 * from every block reference, read the header row of the sheet, then turn each data row into an
 * item whose State tells whether its manufacturer and model are found by the SQLite lookup and how
 * it compares with the drawing. SMExcelItemViewModel needs Sysname and Type columns and matches
 * rows to blocks by Sysname, while ExcelItemViewModel refuses sheets with a Type column and
 * compares each row's Quantity with the number of distinct Sysnames per model. Each view model
 * replaces its whole ExcelItems collection when built with a file or on ExcelItemUpdate. Every
 * read needs an active document.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using System.Data.SQLite;
using BELDAVIO.Additional;
using SpreadsheetLight;
using static BELDAVIO.Properties.Resources;

namespace BELDAVIO.BELDAVIO.Excel
{
    /// <summary>
    /// One row of a plain equipment list: Model holds the Manufacturer and Model cells joined by a
    /// space, Quantity the parsed Quantity cell, and State the result of the checks in
    /// ExcelItemViewModel.GetExcelItems, or null when no check sets it.
    /// </summary>
    public class ExcelItem
    {
        public string Model { get; set; }
        public double Quantity { get; set; }
        public string State { get; set; }
    }
    /// <summary>
    /// One row of a list with Sysname and Type columns, filled by
    /// SMExcelItemViewModel.GetSMExcelItems; State stays null when the row passes the database
    /// lookup but no drawing block carries its Sysname.
    /// </summary>
    public class SMExcelItem
    {
        public string Sysname { get; set; }
        public string Model { get; set; }
        public double Quantity { get; set; }
        public string State { get; set; }
    }
    /// <summary>
    /// SYSNAME and MODEL attribute values read from one block reference in the active drawing; a
    /// block lacking either attribute carries an empty string for it.
    /// </summary>
    public class DrawingDevice
    {
        public string Sysname { get; set; }
        public string Model { get; set; }
    }

    /// <summary>
    /// Exposes the Sysname-based check of a list with Sysname and Type columns as a bindable
    /// collection.
    /// </summary>
    public class SMExcelItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills prop with the calling member's name when no argument is given;
        /// the ExcelItems setter passes the name explicitly.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        /// <summary>
        /// Starts as an empty collection so ExcelItems is never null, even before a constructor
        /// assigns it.
        /// </summary>
        private ObservableCollection<SMExcelItem> excelItems = new ObservableCollection<SMExcelItem>();

        public ObservableCollection<SMExcelItem> ExcelItems
        {
            get
            {
                return excelItems;
            }

            // Replacing the collection raises PropertyChanged so bindings pick up the new
            // instance; changes inside the collection are reported by ObservableCollection itself.
            set
            {
                excelItems = value;
                OnPropertyChanged("ExcelItems");
            }
        }

        /// <summary>
        /// Reads the file and the drawing at once, so an active drawing must be open; a null
        /// MdiActiveDocument makes GetSMExcelItems throw when it reads its Database.
        /// </summary>
        public SMExcelItemViewModel(string file)
        {
            ExcelItems = SMExcelItemViewModel.GetSMExcelItems(file);
        }

        public SMExcelItemViewModel()
        {
            ExcelItems = new ObservableCollection<SMExcelItem>();
        }

        /// <summary>
        /// Rebuilds the whole collection from the file and the current drawing instead of editing
        /// the existing items.
        /// </summary>
        public void ExcelItemUpdate(string file)
        {
            ExcelItems = SMExcelItemViewModel.GetSMExcelItems(file);
        }

        /// <summary>
        /// Counts drawing devices per MODEL value, each Sysname once (a device's rack views carry
        /// its SYSNAME too). For example, (A,M1), (B,M1), (B,M1), (C,M2) gives M1=2 and M2=1.
        /// </summary>
        private static Dictionary<string, int> GetQuantityDict(List<DrawingDevice> list)
        {
            // Keys are MODEL attribute values as written in the drawing; values are the count of
            // distinct Sysnames first seen with that model.
            Dictionary<string, int> result = new Dictionary<string, int>();
            // Sysnames already counted under any model: a Sysname first met with one model is not
            // counted again for another, and all blocks without a SYSNAME share the empty string
            // and so count once in total.
            List<string> counted = new List<string>();

            foreach (DrawingDevice row in list)
            {
                // First sighting of a model starts it at 1 and marks the Sysname, which makes the
                // next test false for this same row so it is not counted twice.
                if (!result.ContainsKey(row.Model) && !counted.Contains(row.Sysname))
                {
                    result[row.Model] = 1;
                    counted.Add(row.Sysname);
                }

                // The model is already known and this Sysname is new, so its count grows by one.
                if (result.ContainsKey(row.Model) && !counted.Contains(row.Sysname))
                {
                    result[row.Model] += 1;
                    counted.Add(row.Sysname);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the rows in three stages: scan the drawing, validate the header row, then read
        /// and classify each data row; a missing header shows a message box and yields an empty
        /// collection.
        /// </summary>
        public static ObservableCollection<SMExcelItem> GetSMExcelItems(string filePath)
        {
            ObservableCollection<SMExcelItem> items = new ObservableCollection<SMExcelItem>();

            Document AcDoc = Application.DocumentManager.MdiActiveDocument;
            Database AcDb = AcDoc.Database;

            List<DrawingDevice> list_drw_devices = new List<DrawingDevice>();

            // Read-only pass over model space; GetAttributeFromBlock opens its own transactions
            // nested inside this one.
            using (Transaction AcTr = AcDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = AcTr.GetObject(AcDb.BlockTableId, OpenMode.ForRead) as BlockTable;
                BlockTableRecord mSPblkRec = AcTr.GetObject(
                        (acBlkTbl)[BlockTableRecord.ModelSpace], OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId objid in mSPblkRec)
                {
                    // Only block references are read; other entities such as lines or text are
                    // passed over.
                    if (objid.ObjectClass.Name == "AcDbBlockReference")
                    {
                        try
                        {
                            DrawingDevice br = new DrawingDevice();
                            // Blocks without a SYSNAME or MODEL attribute are still added, with an
                            // empty string for the missing value.
                            br.Sysname = SMExcelItemViewModel.GetAttributeFromBlock(AcDb, objid, "SYSNAME");
                            br.Model = SMExcelItemViewModel.GetAttributeFromBlock(AcDb, objid, "MODEL");

                            list_drw_devices.Add(br);
                        }
                        catch (Exception)
                        {
                            // A block whose attributes cannot be read is left out of the list and
                            // the scan goes on.
                            continue;
                        }
                    }
                }

                AcTr.Commit();
            }

            // Cell reads below use SpreadsheetLight's 1-based row and column indexes.
            SLDocument sl = new SLDocument(filePath);

            Dictionary<string, int> modelQuantityDict = SMExcelItemViewModel.GetQuantityDict(list_drw_devices);


            SLWorksheetStatistics stats = sl.GetWorksheetStatistics();
            List<string> headers = new List<string>();
            // Header names come from row 1, columns 1 to EndColumnIndex; a sheet with no used
            // columns gives no headers.
            for (int i = 1; i <= stats.EndColumnIndex; i++)
            {
                headers.Add(sl.GetCellValueAsString(1, i));
            }
            if (headers.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No headers in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            // Each required header is checked in turn, and the first one missing stops the
            // operation with its own message.
            if (!headers.Contains("Manufacturer"))
            {
                System.Windows.Forms.MessageBox.Show("No Manufacturer header in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            if (!headers.Contains("Model"))
            {
                System.Windows.Forms.MessageBox.Show("No Model header in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            if (!headers.Contains("Quantity"))
            {
                System.Windows.Forms.MessageBox.Show("No Quantity header in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            if (!headers.Contains("Type"))
            {
                System.Windows.Forms.MessageBox.Show("No Type header in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            if (!headers.Contains("Sysname"))
            {
                System.Windows.Forms.MessageBox.Show("No Sysname header in Excel file. Operation stopped");
                return new ObservableCollection<SMExcelItem>();
            }

            // IndexOf gives the 0-based position of the first matching header, so each cell read
            // adds 1; with headers Manufacturer, Model, Quantity, Type, Sysname, sysname_index is
            // 4 and the Sysname cell is read from column 5.
            int manufacturer_index = headers.IndexOf("Manufacturer");
            int sysname_index = headers.IndexOf("Sysname");
            int model_index = headers.IndexOf("Model");
            int quantity_index = headers.IndexOf("Quantity");
            int type_index = headers.IndexOf("Type");

            // Data runs from row 2 to the last used row; each row has its own try, so one bad row
            // does not stop the rest.
            for (int j = 2; j <= stats.EndRowIndex; j++)
            {
                try
                {
                    SMExcelItem li = new SMExcelItem();

                    li.Sysname = sl.GetCellValueAsString(j, sysname_index + 1);
                    // Model is built as Manufacturer, a space, then Model, the form compared with
                    // the drawing's MODEL attribute; cells M and X 100 give M X 100.
                    li.Model = sl.GetCellValueAsString(j, manufacturer_index + 1) + " " + sl.GetCellValueAsString(j, model_index + 1);
                    // Convert.ToInt32 throws on an empty cell or a non-integer such as 2.5, and
                    // the catch below then drops the row without a message.
                    li.Quantity = Convert.ToInt32(sl.GetCellValueAsString(j, quantity_index + 1));


                    if (type_index != -1)
                    {
                        string type = sl.GetCellValueAsString(j, type_index + 1);
                        // Only rows whose Type cell is exactly Device go on; any other value, an
                        // empty cell included, skips the row and it is not added.
                        if (type != "Device")
                        {
                            continue;
                        }
                    }


                    // Splits the joined text back at its first space: M X 100 gives manufacturer M
                    // and model X 100, while a Manufacturer cell that itself contains a space is
                    // split inside that name.
                    string manufacturer = li.Model.Split(' ').ElementAt(0);
                    List<string> sub_models = li.Model.Split(' ').ToList().GetRange(1, li.Model.Split(' ').Length - 1);
                    string model = String.Join(" ", sub_models);
                    // Single quotes are doubled so a value such as X'1 becomes X''1 and stays
                    // inside the SQL string literal.
                    string modelSqlString = string.Format("SELECT COUNT(1) FROM Full_Table WHERE Manufacturer = '{0}' AND Model='{1}'", manufacturer.Replace("'", "''"), model.Replace("'", "''"));
                    string result2 = SQLite.GetInfoSQLite(manufacturer, modelSqlString);
                    // A count of 0 or an empty result marks the row Not In Database; it is still
                    // listed, and the drawing comparison is skipped.
                    if (result2 == "0" || result2 == "")
                    {
                        li.State = "Not In Database";
                        items.Add(li);
                        continue;
                    }

                    // Each block with the same Sysname overwrites State, so the last match in
                    // model-space order decides: blocks (S1, M X1) then (S1, M X2) leave a row S1
                    // with M X1 at Different Model, the reverse order leaves it OK. With no
                    // matching block State stays null.
                    foreach (DrawingDevice drw_device in list_drw_devices)
                    {
                        if (li.Sysname == drw_device.Sysname)
                        {
                            li.State = "OK";
                        }

                        // Models are compared as exact, case-sensitive strings: the joined
                        // Manufacturer and Model text against the block's MODEL attribute.
                        if (li.Sysname == drw_device.Sysname && li.Model != drw_device.Model)
                        {
                            li.State = "Different Model";
                        }
                    }

                    items.Add(li);
                }

                catch (Exception)
                {
                }
            }
            return items;
        }




        /// <summary>
        /// Opens the block reference in its own transaction, nested inside any open one on the same
        /// database, and returns the TextString of the first attribute whose Tag equals tag
        /// exactly, or an empty string when none does; the cast throws if objId is not a block
        /// reference.
        /// </summary>
        public static string GetAttributeFromBlock(Database db, ObjectId objId, string tag)
        {
            string source = "";
            using (Transaction Tr = db.TransactionManager.StartTransaction())
            {

                BlockReference br = (BlockReference)Tr.GetObject(objId, OpenMode.ForRead);
                ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId arId in attCol)
                {
                    AttributeReference ar = (AttributeReference)Tr.GetObject(arId, OpenMode.ForRead);
                    if (ar.Tag == tag)
                    {
                        source = ar.TextString;
                        break;
                    }
                }
                Tr.Commit();
            }
            return source;
        }

    }
    /// <summary>
    /// Checks a plain equipment list by quantity: each row's Quantity is compared with how many
    /// distinct Sysnames the drawing shows for that model.
    /// </summary>
    public class ExcelItemViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged([CallerMemberName] string prop = "")
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(prop));
        }

        private ObservableCollection<ExcelItem> excelItems = new ObservableCollection<ExcelItem>();

        public ObservableCollection<ExcelItem> ExcelItems
        {
            get
            {
                return excelItems;
            }

            // Replacing the collection raises PropertyChanged for ExcelItems so bindings see the
            // new instance.
            set
            {
                excelItems = value;
                OnPropertyChanged("ExcelItems");
            }
        }
        /// <summary>
        /// Needs an active drawing, as GetExcelItems reads its model space before the file.
        /// </summary>
        public ExcelItemViewModel(string file)
        {
            ExcelItems = ExcelItemViewModel.GetExcelItems(file);
        }
        
        public ExcelItemViewModel()
        {
            ExcelItems = new ObservableCollection<ExcelItem>();
        }

        public void ExcelItemUpdate(string file)
        {
            ExcelItems = ExcelItemViewModel.GetExcelItems(file);
        }

        /// <summary>
        /// Counts the same way as SMExcelItemViewModel.GetQuantityDict; here the result feeds the
        /// quantity comparison in GetExcelItems.
        /// </summary>
        private static Dictionary<string, int> GetQuantityDict(List<DrawingDevice> list)
        {
            Dictionary<string, int> result = new Dictionary<string, int>();
            List<string> counted = new List<string>();

            foreach(DrawingDevice row in list)
            {
                if(!result.ContainsKey(row.Model) && !counted.Contains(row.Sysname))
                {
                    result[row.Model] = 1;
                    counted.Add(row.Sysname);
                }

                if (result.ContainsKey(row.Model) && !counted.Contains(row.Sysname))
                {
                    result[row.Model] += 1;
                    counted.Add(row.Sysname);
                }
            }

            return result;

        }

        /// <summary>
        /// Same drawing scan and header reading as GetSMExcelItems, but it needs no Sysname column
        /// and refuses any sheet with a Type column.
        /// </summary>
        public static ObservableCollection<ExcelItem> GetExcelItems(string filePath)
        {
            ObservableCollection<ExcelItem> items = new ObservableCollection<ExcelItem>();

            Document AcDoc = Application.DocumentManager.MdiActiveDocument;
            Database AcDb = AcDoc.Database;

            List<DrawingDevice> list_drw_devices = new List<DrawingDevice>();

            using (Transaction AcTr = AcDb.TransactionManager.StartTransaction())
            {
                BlockTable acBlkTbl = AcTr.GetObject(AcDb.BlockTableId,
                             OpenMode.ForRead) as BlockTable;
                BlockTableRecord mSPblkRec = AcTr.GetObject(
                        (acBlkTbl)[BlockTableRecord.ModelSpace],
                         OpenMode.ForRead) as BlockTableRecord;

                foreach (ObjectId objid in mSPblkRec)
                {
                    // Проверяем не блок ли это
                    if (objid.ObjectClass.Name == "AcDbBlockReference")
                    {
                        try
                        {
                            DrawingDevice br = new DrawingDevice();
                            br.Sysname = ExcelItemViewModel.GetAttributeFromBlock(AcDb, objid, "SYSNAME");
                            br.Model = ExcelItemViewModel.GetAttributeFromBlock(AcDb, objid, "MODEL");

                            list_drw_devices.Add(br);
                        }
                        catch (Exception)
                        {
                            continue;
                        }
                    }
                }

                AcTr.Commit();
            }


            SLDocument sl = new SLDocument(filePath);

            Dictionary<string, int> modelQuantityDict = ExcelItemViewModel.GetQuantityDict(list_drw_devices);


            SLWorksheetStatistics stats = sl.GetWorksheetStatistics();
            List<string> headers = new List<string>();
            for (int i = 1; i <= stats.EndColumnIndex; i++)
            {
                headers.Add(sl.GetCellValueAsString(1, i));
            }
            if(headers.Count == 0)
            {
                System.Windows.Forms.MessageBox.Show("No headers in Excel file. Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if(!headers.Contains("Manufacturer"))
            {
                System.Windows.Forms.MessageBox.Show("No Manufacturer header in Excel file. Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if (!headers.Contains("Model"))
            {
                System.Windows.Forms.MessageBox.Show("No Model header in Excel file. Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            if (!headers.Contains("Quantity"))
            {
                System.Windows.Forms.MessageBox.Show("No Quantity header in Excel file. Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            // A Type header marks the Sysname-based list, so such a sheet is refused here and left
            // to SMExcelItemViewModel.
            if (headers.Contains("Type"))
            {
                System.Windows.Forms.MessageBox.Show("It seems to be a Schemes Manager Equipment List\n" +
                    "Please, choose another tab. Operation stopped");
                return new ObservableCollection<ExcelItem>();
            }

            int manufacturer_index = headers.IndexOf("Manufacturer");
            int model_index = headers.IndexOf("Model");
            int quantity_index = headers.IndexOf("Quantity");
            int type_index = headers.IndexOf("Type");

            for (int j = 2; j <= stats.EndRowIndex; j++)
            {
                try
                {
                    ExcelItem li = new ExcelItem();

                    // Joined as Manufacturer, a space and Model, so it can match the drawing's
                    // MODEL keys in modelQuantityDict.
                    li.Model = sl.GetCellValueAsString(j, manufacturer_index + 1) + " " + sl.GetCellValueAsString(j, model_index + 1);
                    // A blank or non-integer Quantity cell throws here, and the empty catch drops
                    // the row.
                    li.Quantity = Convert.ToInt32(sl.GetCellValueAsString(j, quantity_index + 1));
                    

                    if(type_index != -1)
                    {
                        string type = sl.GetCellValueAsString(j, type_index + 1);
                        if (type != "Device")
                        {
                            continue;
                        }
                    }
                    

                    string manufacturer = li.Model.Split(' ').ElementAt(0);
                    List<string> sub_models = li.Model.Split(' ').ToList().GetRange(1, li.Model.Split(' ').Length - 1);
                    string model = String.Join(" ", sub_models);
                    string modelSqlString = string.Format("SELECT COUNT(1) FROM Full_Table WHERE Manufacturer = '{0}' AND Model='{1}'", manufacturer.Replace("'", "''"), model.Replace("'", "''"));
                    string result2 = SQLite.GetInfoSQLite(manufacturer, modelSqlString);
                    // A count of 0 or an empty result gives Not In Database, and the quantity
                    // comparison is skipped for that row.
                    if (result2 == "0" || result2 == "")
                    {
                        li.State = "Not In Database";
                        items.Add(li);
                        continue;
                    }

                    // Models absent from the drawing keep a null State; otherwise the drawing
                    // count is compared with Quantity: 3 distinct Sysnames against Quantity 2
                    // gives More than in Excel, against 3 gives OK, against 5 gives Less than in
                    // Excel.
                    if (modelQuantityDict.ContainsKey(li.Model))
                    {
                        if (modelQuantityDict[li.Model] == li.Quantity)
                        {
                            li.State = "OK";
                        }

                        if (modelQuantityDict[li.Model] > li.Quantity)
                        {
                            li.State = "More than in Excel";
                        }

                        if (modelQuantityDict[li.Model] < li.Quantity)
                        {
                            li.State = "Less than in Excel";
                        }
                    }

                    items.Add(li);
                }

                catch (Exception)
                {
                }
            }
            return items;
        }




        /// <summary>
        /// Same attribute lookup as SMExcelItemViewModel.GetAttributeFromBlock: exact Tag match,
        /// empty string when absent.
        /// </summary>
        public static string GetAttributeFromBlock(Database db, ObjectId objId, string tag)
        {
            string source = "";
            using (Transaction Tr = db.TransactionManager.StartTransaction())
            {

                BlockReference br = (BlockReference)Tr.GetObject(objId, OpenMode.ForRead);
                ZwSoft.ZwCAD.DatabaseServices.AttributeCollection attCol = br.AttributeCollection;
                foreach (ObjectId arId in attCol)
                {
                    AttributeReference ar = (AttributeReference)Tr.GetObject(arId, OpenMode.ForRead);
                    if (ar.Tag == tag)
                    {
                        source = ar.TextString;
                        break;
                    }
                }
                Tr.Commit();
            }
            return source;
        }

    }
}
