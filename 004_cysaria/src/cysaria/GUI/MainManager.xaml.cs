/*
 * Lists the drawing's structural groups in a WPF grid and lets the user zoom to, delete, replace,
 * rename and export them in the active ZwCAD drawing. A Structural view model is the grid's data
 * context, and UpdateStructural is called on it after each drawing change and when Scan is
 * clicked. Each group's ID points at an image in model space. MText labels are tied to an image
 * through xdata under GALRIRIORasterId that holds the image's handle. Every drawing edit locks the
 * active document and runs in its own transaction. BeginningEdit must run before CellEditEnding,
 * because it records the name that CellEditEnding compares against. PercentConverter scales bound
 * numbers to 80 % and back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SpreadsheetLight;
using ZwApp = ZwSoft.ZwCAD.ApplicationServices.Application;
using ZwSoft.ZwCAD.ApplicationServices;
using cysaria.VM;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.EditorInput;
using System.Windows.Data;


namespace cysaria.GUI
{
    public partial class MainManager : Window
    {
        /// <summary>
        /// View model shared by all handlers. It is bound to the grid, and UpdateStructural is
        /// called on it after every drawing change.
        /// </summary>
        private Structural sgvm;
        /// <summary>
        /// Sysname captured when a cell edit starts. CellEditEnding does nothing when the committed
        /// text equals it. If capture fails, it keeps its last value.
        /// </summary>
        private string _oldSysname;

        public MainManager()
        {
            InitializeComponent();
            sgvm = new Structural();
            StructuralDataGrid.DataContext = sgvm;
        }

        private void StructuralDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var selectedGroups = StructuralDataGrid.SelectedItems;

            List<StructuralGroup> assigns = new List<StructuralGroup>();

            // The foreach casts each selected item, so every row must be a StructuralGroup.
            foreach (StructuralGroup selectedGroup in selectedGroups )
            {
                assigns.Add(selectedGroup);
            }
            
            // Any exception from the zoom is discarded here, including the one thrown for an empty
            // selection.
            try
            {                
                GoToGroup(assigns);
            }
            catch (Exception ex)
            {
                string msg = ex.Message;
            }
        }

        public static void GoToGroup(List<StructuralGroup> assigns)
        {
            // Works on whichever drawing is active at call time, so every ID in assigns must
            // belong to that drawing's database.
            ZwSoft.ZwCAD.ApplicationServices.Document doc = ZwApp.DocumentManager.MdiActiveDocument;
            ZwSoft.ZwCAD.DatabaseServices.Database database = doc.Database;
            ZwSoft.ZwCAD.EditorInput.Editor edit = doc.Editor;

            List<ObjectId> ids = new List<ObjectId>();
            List<Extents3d> allExtents = new List<Extents3d>();

            // The using blocks nest, so the lock is held until the transaction has been disposed.
            using (DocumentLock dc = doc.LockDocument())
            {
                using (Transaction t = database.TransactionManager.StartTransaction())
                {
                    foreach (StructuralGroup assign in assigns)
                    {
                        Entity ent = t.GetObject(assign.ID,
                        ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as Entity;

                        // GeometricExtents are in world coordinates. They are collected so a
                        // single box covering all groups can be built below.
                        Extents3d extents = ent.GeometricExtents;
                        allExtents.Add(extents);
                        ids.Add(assign.ID);
                    }

                    // The union box is taken per axis. For example, boxes (0,0)-(10,5) and
                    // (4,2)-(20,8) give (0,0)-(20,8). If assigns is empty, First throws and
                    // nothing changes on screen.
                    var minX = allExtents.OrderBy(x => x.MinPoint.X).First().MinPoint.X;
                    var minY = allExtents.OrderBy(x => x.MinPoint.Y).First().MinPoint.Y;
                    var maxX = allExtents.OrderByDescending(x => x.MaxPoint.X).First().MaxPoint.X;
                    var maxY = allExtents.OrderByDescending(x => x.MaxPoint.Y).First().MaxPoint.Y;

                    // Z is set to 0, so the box lies flat in the world XY plane before it is moved
                    // into view coordinates.
                    Point3d min = new Point3d(minX, minY, 0);
                    Point3d max = new Point3d(maxX, maxY, 0);

                    Extents3d extentsAll = new Extents3d(min, max);

                    using (ZwSoft.ZwCAD.DatabaseServices.ViewTableRecord view = edit.GetCurrentView())
                    {
                        // Builds the view's display-to-world transform from its direction, target
                        // and twist, then inverts it. The world box can then be expressed in the
                        // 2D coordinates where Width, Height and CenterPoint are measured.
                        Matrix3d matrix = (Matrix3d.Rotation(-view.ViewTwist,
                                        view.ViewDirection,
                                        view.Target)
                            * Matrix3d.Displacement(view.Target - Point3d.Origin)
                            * Matrix3d.PlaneToWorld(view.ViewDirection)).Inverse();

                        extentsAll.TransformBy(matrix);

                        // Doubling the size leaves a margin. A box 10 wide and 4 high centred at
                        // (5,2) gives a view 20 by 8 about the same centre, so the groups fill
                        // half of each dimension.
                        view.Width = (extentsAll.MaxPoint.X - extentsAll.MinPoint.X) * 2;
                        view.Height = (extentsAll.MaxPoint.Y - extentsAll.MinPoint.Y) * 2;
                        view.CenterPoint =
                            new Point2d(
                                (extentsAll.MaxPoint.X + extentsAll.MinPoint.X) /
                                2.0,
                                (extentsAll.MaxPoint.Y + extentsAll.MinPoint.Y) /
                                2.0);

                        edit.SetCurrentView(view);
                    }

                    // Sets the images as the editor's implied selection, so they appear selected
                    // along with the zoom.
                    SelectionSet ss = SelectionSet.FromObjectIds(ids.ToArray());
                    edit.SetImpliedSelection(ss);

                    // Only read access was used, so committing writes no changes to the database.
                    t.Commit();
                }
            }

        }

        private void DeleteAssignment_Click(object sender, RoutedEventArgs e)
        {
            Document doc = ZwApp.DocumentManager.MdiActiveDocument;

            // With no active drawing, the handler returns and leaves the grid as it is.
            if (doc == null) return;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            IList rastersToDelete = StructuralDataGrid.SelectedItems;

            try
            {
                foreach (StructuralGroup raster in rastersToDelete)
                {
                    // Labels go first, because RemoveText opens the image to read its handle, and
                    // that has to happen before DeleteImage erases it. Each call has its own lock
                    // and transaction, so rows handled before a failure stay changed.
                    RemoveText(raster.ID);
                    DeleteImage(raster);
                }

                sgvm.UpdateStructural();
                editor.UpdateScreen();

            }
            catch (System.Exception ex)
            {
                string msg = ex.Message;
                sgvm.UpdateStructural();
                editor.UpdateScreen();
            }
        }        

        /// <summary>
        /// Erases one image in its own transaction. The ID must refer to a RasterImage, because the
        /// cast result is used without a check.
        /// </summary>
        private void DeleteImage(StructuralGroup raster)
        {

            Document doc = ZwApp.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            using (DocumentLock dc = doc.LockDocument())
            {
                using (Transaction t = database.TransactionManager.StartTransaction())
                {
                    RasterImage ri = t.GetObject(raster.ID, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite)
                        as RasterImage;

                    ri.Erase();
                    t.Commit();
                }
            }
        }

        private void ReplaceElements_Click(object sender, RoutedEventArgs e)
        {
            Document doc = ZwApp.DocumentManager.MdiActiveDocument;

            if (doc == null) return;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            IList rastersToReplace = StructuralDataGrid.SelectedItems;                                               

            // DrawingChange is shown modally. The rest runs only after it closes, and any result
            // other than true leaves the drawing untouched.
            DrawingChange dc = new DrawingChange();
            dc.ShowDialog();

            string drwToAttachPath;
            string fullmodelToAttachPath;
            if (dc.DialogResult == true)
            {
                drwToAttachPath = dc.ReturnFilePath();
                fullmodelToAttachPath = dc.ReturnFullModel();

                // For each row, the old labels are removed first. Then AttachRasterImage receives
                // both chosen paths, the row's Sysname and Quantity, the two numbers from Size,
                // and the old image's ID.
                foreach (StructuralGroup selectedRaster in rastersToReplace)
                {
                    RemoveText(selectedRaster.ID);
                    // Size is split on 'x' and both parts are parsed with the invariant culture.
                    // For example, "1200x800" gives 1200.0 and 800.0. A Size without 'x' makes
                    // ElementAt(1) throw, and that exception leaves the click handler.
                    InsertImage.AttachRasterImage(
                            drwToAttachPath,
                            fullmodelToAttachPath,
                            selectedRaster.Sysname,
                            selectedRaster.Quantity,
                            Convert.ToDouble(selectedRaster.Size.Split(new char[] { 'x' }).ElementAt(0),
                            CultureInfo.InvariantCulture),
                            Convert.ToDouble(selectedRaster.Size.Split(new char[] { 'x' }).ElementAt(1), CultureInfo.InvariantCulture),
                            selectedRaster.ID);
                }

                // The grid and screen are refreshed once, after all rows are processed.
                sgvm.UpdateStructural();
                editor.UpdateScreen();

            }
            else
            {
                return;
            }                                    
        }

        /// <summary>
        /// Erases every model-space MText whose GALRIRIORasterId xdata holds the image's handle.
        /// This scans all of model space, so the cost grows with the size of the drawing.
        /// </summary>
        private void RemoveText(ObjectId objectId)
        {

            Document doc = ZwApp.DocumentManager.MdiActiveDocument;
            Database database = doc.Database;
            Editor editor = doc.Editor;

            using (DocumentLock dc = doc.LockDocument())
            {
                using (Transaction t = database.TransactionManager.StartTransaction())
                {

                    BlockTable blockTable = t.GetObject(database.BlockTableId,
                        ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead
                        ) as BlockTable;
                    BlockTableRecord blockTableRecord = t.GetObject(blockTable[BlockTableRecord.ModelSpace],
                            ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite
                            ) as BlockTableRecord;

                    // The image is opened only to read its handle, which is the value the labels
                    // store in their xdata.
                    RasterImage ri = t.GetObject(objectId,
                            ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead
                            ) as RasterImage;

                    foreach (ObjectId objRefObjectId in blockTableRecord)
                    {
                        // Comparing the DXF class name on the ObjectId skips entities that are not
                        // MText without opening them.
                        if (objRefObjectId.ObjectClass.Name != "AcDbMText")
                        {
                            continue;
                        }
                        MText mText = t.GetObject(objRefObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as MText;

                        ResultBuffer resultBuffer = mText.GetXDataForApplication("GALRIRIORasterId");

                        // A null buffer means the MText has no xdata for that application, so it
                        // is not a label of any image.
                        if (resultBuffer == null)
                        {
                            continue;
                        }

                        // Every value in the buffer is compared, including the application-name
                        // entry. The first match erases the text and stops scanning that buffer.
                        foreach (TypedValue typedValue in resultBuffer)
                        {
                            string value = objectId.ToString();

                            // Handles are compared as text, so the stored value must match the hex
                            // string that Handle.ToString produces.
                            if (typedValue.Value.ToString() == ri.Handle.ToString())
                            {
                                mText.Erase();
                                break;
                            }

                        }
                    }

                    t.Commit();
                }
            }
        }

        private void ExcelBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                using (SLDocument sl = new SLDocument())
                {
                    // The header style uses a solid pattern fill with SkyBlue as the foreground
                    // colour, plus thin borders on all four sides.
                    SLStyle boldStyle = sl.CreateStyle();
                    boldStyle.Fill.SetPattern(DocumentFormat.OpenXml.Spreadsheet.PatternValues.Solid, System.Drawing.Color.SkyBlue, System.Drawing.Color.DarkSalmon);
                    boldStyle.Border.LeftBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    boldStyle.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    boldStyle.Border.TopBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    boldStyle.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;

                    // Row 1 holds the headers, and cells are 1-based. Item i goes to row i + 2, so
                    // the first item lands on row 2.
                    sl.SetCellValue(1, 1, "Sysname");
                    sl.SetCellValue(1, 2, "Description");
                    sl.SetCellValue(1, 3, "Quantity");

                    sl.SetCellStyle(1, 1, boldStyle);
                    sl.SetCellStyle(1, 2, boldStyle);
                    sl.SetCellStyle(1, 3, boldStyle);

                    SLStyle dataStyle = sl.CreateStyle();
                    dataStyle.Border.LeftBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    dataStyle.Border.RightBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    dataStyle.Border.TopBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;
                    dataStyle.Border.BottomBorder.BorderStyle = DocumentFormat.OpenXml.Spreadsheet.BorderStyleValues.Thin;


                    // Items are read by index with ElementAt in list order, so the sheet's row
                    // order follows StructuralItems.
                    for (int i = 0; i < sgvm.StructuralItems.Count; i++)
                    {
                        var element = sgvm.StructuralItems.ElementAt(i);
                        sl.SetCellValue(i + 2, 1, element.Sysname);
                        sl.SetCellValue(i + 2, 2, element.Description);
                        sl.SetCellValue(i + 2, 3, element.Quantity);

                        sl.SetCellStyle(i + 2, 1, dataStyle);
                        sl.SetCellStyle(i + 2, 2, dataStyle);
                        sl.SetCellStyle(i + 2, 3, dataStyle);
                    }

                    // Column widths are fitted after every cell is written, so the longest value
                    // in each column is taken into account.
                    sl.AutoFitColumn(1, 3);

                    // The save dialog opens only after the sheet is built. Cancelling returns, and
                    // the using block disposes the unsaved document.
                    Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
                    dlg.Filter = "Excel file (*.xlsx)|*.xlsx";
                    if (dlg.ShowDialog() == true)
                    {
                        sl.SaveAs(dlg.FileName);
                        MessageBox.Show("File saved");
                    }
                    else
                        return;

                }
            }
            catch (Exception ex)
            {
                // Errors from building or saving the sheet are shown to the user.
                MessageBox.Show(ex.Message);
            }
        }

        private void StructuralDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // With no selected row the cast yields null and reading Sysname throws. The
                // exception is ignored and _oldSysname keeps its previous value.
                StructuralGroup item = (StructuralGroup)StructuralDataGrid.SelectedItem;
                _oldSysname = item.Sysname;
            }
            catch (Exception)
            {
                // ignored
            }
        }


        /// <summary>
        /// Renames a group. It updates the sysname label linked to the image, then rewrites the
        /// image's CysaRiaGroups xdata and rescans. Errors are swallowed, so a failed rename shows
        /// up only as the old name returning after the next scan.
        /// </summary>
        private void StructuralDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // If the editing element is not a TextBox, the cast gives null, reading Text
                // throws, and the outer catch ignores it.
                TextBox editText = e.EditingElement as TextBox;
                string sysnameText = editText.Text;

                // Only a committed edit whose text differs from the captured name continues.
                // Cancelled or unchanged edits return without touching the drawing.
                if (e.EditAction == DataGridEditAction.Commit && _oldSysname != sysnameText)
                {
                    StructuralGroup structuralGroup = (StructuralGroup)StructuralDataGrid.SelectedItem;
                    var structuralID = structuralGroup.ID;
                    Document doc = ZwApp.DocumentManager.MdiActiveDocument;
                    Database database = doc.Database;
                    Editor editor = doc.Editor;


                    using (DocumentLock dc = doc.LockDocument())
                    {
                        using (Transaction t = database.TransactionManager.StartTransaction())
                        {

                            BlockTable blockTable = t.GetObject(database.BlockTableId,
                                ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead
                                ) as BlockTable;
                            BlockTableRecord blockTableRecord = t.GetObject(blockTable[BlockTableRecord.ModelSpace],
                                ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite
                                ) as BlockTableRecord;

                            RasterImage ri = t.GetObject(structuralID,
                                    ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead
                                    ) as RasterImage;

                            // Walks every model-space MText, just as RemoveText does, but looks
                            // for the name label rather than any label of the image.
                            foreach (ObjectId objRefObjectId in blockTableRecord)
                            {
                                if (objRefObjectId.ObjectClass.Name != "AcDbMText")
                                {
                                    continue;
                                }

                                MText mText = t.GetObject(objRefObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as MText;

                                ResultBuffer resultBuffer = mText.GetXDataForApplication("GALRIRIORasterId");

                                if (resultBuffer == null)
                                {
                                    continue;
                                }

                                foreach (TypedValue typedValue in resultBuffer)
                                {
                                    string value = structuralID.ToString();

                                    // Name labels are matched on a fixed prefix followed by the
                                    // image handle, unlike the bare handle RemoveText matches.
                                    // Only the text's contents change; its xdata stays.
                                    if (typedValue.Value.ToString() ==
                                        "Sysname for GALRIRIO Structure " + ri.Handle.ToString())
                                    {
                                        mText.Contents = sysnameText;
                                        break;
                                    }

                                }
                            }

                            // CysaRiaGroups layout: index 0 is the application name, followed by
                            // blocks of four values: Sysname, Description, Quantity and Size.
                            ResultBuffer resultBuffer2 = ri.GetXDataForApplication("CysaRiaGroups");

                            StructuralGroup structuralGroup2 = new StructuralGroup();
                            if (resultBuffer2 != null)
                            {
                                TypedValue[] typedValue = resultBuffer2.AsArray();

                                // With five entries, 5 / 4 = 1 block is read, from indices 1 to 4.
                                // If there are several blocks, each overwrites structuralGroup2,
                                // so the last block read supplies the kept values.
                                int arrayLenght = typedValue.Length / 4;
                                var j = 1;

                                for (int i = 0; i < arrayLenght; i++)
                                {
                                    structuralGroup2.Sysname = typedValue[j].Value.ToString();
                                    structuralGroup2.Description = typedValue[j + 1].Value.ToString();
                                    structuralGroup2.Quantity = typedValue[j + 2].Value.ToString();
                                    structuralGroup2.Size = typedValue[j + 3].Value.ToString();

                                    j = j + 4;
                                }
                            }


                            var index = 0;

                            // The new xdata holds one block: the application name (code 1001),
                            // then the new Sysname and the old Description, Quantity and Size as
                            // strings (code 1000).
                            using (ResultBuffer rb = new ResultBuffer())
                            {
                                rb.Add(new TypedValue(1001, "CysaRiaGroups"));
                                rb.Add(new TypedValue(1000, sysnameText));
                                rb.Add(new TypedValue(1000, structuralGroup2.Description));
                                rb.Add(new TypedValue(1000, structuralGroup2.Quantity));
                                rb.Add(new TypedValue(1000, structuralGroup2.Size));


                                // The image was opened for read, so it must be upgraded to write
                                // before XData can be assigned.
                                ri.UpgradeOpen();
                                ri.XData = rb;
                            }


                            t.Commit();
                        }

                        // The screen is updated after the commit while the lock is still held. The
                        // grid refresh follows outside the lock.
                        editor.UpdateScreen();
                    }

                    sgvm.UpdateStructural();
                }
                else
                {
                    return;
                }

            }
            catch (Exception ex)
            {
                // ignored
            }
        }

        private void ScanBTN_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rescans on demand. Any failure is ignored.
                sgvm.UpdateStructural();
            }
            catch (Exception ex)
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// Binding converter that turns a number into 80 % of its integer value, and turns it back by
    /// dividing by 0.8.
    /// </summary>
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null source value yields 0.
            if (value == null) return 0;
            var heightToConvert = value.ToString();
            double number;
            int attachHeight = 0;
            try
            {

                // The first parse uses the current culture, and Convert.ToInt32 rounds to the
                // nearest integer. If parsing throws, dots are replaced with commas and the parse
                // is retried. An exception from that retry leaves Convert.
                number = System.Convert.ToDouble(heightToConvert);
                attachHeight = System.Convert.ToInt32(number);
            }
            catch
            {
                heightToConvert = heightToConvert.Replace(".", ",");
                number = System.Convert.ToDouble(heightToConvert);
                attachHeight = System.Convert.ToInt32(number);
            }

            // The cast truncates toward zero. For example, 99 becomes 79.2 and is returned as 79.
            var percentHeight = (int)(attachHeight * 0.8);
            return percentHeight;

        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects an integer string and truncates the quotient. For example, 79 gives about
            // 98.75, returned as 98, so the round trip 99 to 79 to 98 does not restore the
            // original value.
            var convertback = (int)(int.Parse(value.ToString(), CultureInfo.InvariantCulture)/0.8);
            return convertback;
        }
    }
}
