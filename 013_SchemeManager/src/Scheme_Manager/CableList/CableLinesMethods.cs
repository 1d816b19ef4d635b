/*
 * Draws and manages annotation objects around cable labels in the active ZwCAD drawing's model
 * space. Each method that edits the drawing locks the document, creates its target layer if needed
 * and opens model space for write inside one transaction. It then adds MText or polyline entities,
 * tags them with XData through XDataClass.SetXData, commits and refreshes the screen. Labels are
 * found either by XData application name (GetAllCableLabels) or by scanning MText contents.
 * SetBoundingBox passes its own transaction and model space record to DeleteBoundingBoxes, and
 * AddCableTypeToDrawing calls GoToCableLabel for each match.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace Scheme_Manager.CableList
{
    public static class CableLinesMethods
    {
        /// <summary>
        /// Margins in drawing units between a label's extents and the outline drawn around it. The
        /// ANGLE values are the larger horizontal reach used for the slanted corners of the
        /// parallelogram and the side points of the hexagon.
        /// </summary>
        private static double RECTANGLE_OFFSET_VARIABLE = 0.2;
        private static double CUBOID_OFFSET_VARIABLE = 0.2;
        private static double CUBOID_ANGLE = 1.0;
        private static double HEXAGON_OFFSET_VARIABLE = 0.2;
        private static double HEXAGON_ANGLE = 1.0;


        /// <summary>
        /// Получить все подписи кабеля 
        /// </summary>
        /// <param name="application">Приложение XDATA,которое содержит кабели</param>
        /// <returns></returns>
        public static List<ObjectId> GetAllCableLabels(string application)
        {

            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            // Both conditions must hold: only MTEXT entities that carry XData registered under the
            // given application name are matched.
            TypedValue[] typedValue = new TypedValue[2];
            typedValue.SetValue(new TypedValue((int)DxfCode.Start, "MTEXT"), 0);
            typedValue.SetValue(new TypedValue((int)DxfCode.ExtendedDataRegAppName, application), 1);

            SelectionFilter filter = new SelectionFilter(typedValue);
            PromptSelectionResult selection = ed.SelectAll(filter);



            List<ObjectId> objectIds = new List<ObjectId>();

            // If nothing matches, the status is not OK and the method returns an empty list rather
            // than null.
            if (selection.Status == PromptStatus.OK)
            {
                foreach (SelectedObject s in selection.Value)
                {
                    objectIds.Add(s.ObjectId);
                }
            }

            return objectIds;
        }

        /// <summary>
        /// Создать описание подписи к кабелю
        /// </summary>
        /// <param name="cableName">Название кабеля</param>
        /// <param name="obj">Подпись кабеля</param>
        /// <param name="sysname"></param>
        /// <param name="type"></param>
        public static void AddDeviceInfo(string cableName, ObjectId obj, string sysname, string type)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            // All edits happen under a document lock, and both the layer creation and the
            // transaction fall inside it.
            using (DocumentLock docLock = doc.LockDocument())
            {
                //Создание слоя для подписей, при его отсутствии
                Additional.Layers.CreateLayerIfNotExists(db, "GALRIRIODeviceInfo");

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;
                    //Достаем подпись кабеля
                    MText text = (MText)tr.GetObject(obj, OpenMode.ForRead);

                    Extents3d ext = text.GeometricExtents;

                    using (MText MtxtEn = new MText())
                    {
                        //В зависимости от кабеля - запоминаем координату немного сдвинутую влево или вправо
                        if (type == "IN")
                        {
                            // Example: for a label at X = 100, an IN device name goes to X = 87
                            // (left) and any other type goes to X = 106 (right). Y is kept and Z
                            // is set to 0.
                            MtxtEn.Location = new Point3d(text.Location.X - 13, text.Location.Y, 0);
                        }
                        else
                        {
                            MtxtEn.Location = new Point3d(text.Location.X + 6, text.Location.Y, 0);
                        }

                        //Задаем имя устройства
                        MtxtEn.Contents = sysname;
                        //Высоту текста
                        MtxtEn.TextHeight = 1.5;
                        MtxtEn.Layer = "GALRIRIODeviceInfo";

                        // The text is appended and registered with the transaction before
                        // SetXData, because a new entity has no ObjectId until it is in the
                        // database.
                        ms.AppendEntity(MtxtEn);
                        tr.AddNewlyCreatedDBObject(MtxtEn, true);

                        //Привяжем к этой подписи XDATA, имя кабеля
                        XDATA.XDataClass xDataClass = new XDATA.XDataClass();
                        // Tags the device text with the cable name under BELDAVIOAdvancedCabling,
                        // which ties it back to its cable.
                        xDataClass.SetXData("BELDAVIOAdvancedCabling", cableName, MtxtEn.ObjectId);
                    }

                    // Without Commit, disposing the transaction would roll back the new text.
                    tr.Commit();
                }

                ed.UpdateScreen();
            }
        }

        /// <summary>
        /// Установка выбранного кабеля в проекте  - выделенным объектом
        /// </summary>
        /// <param name="boxType">Тип выделения 4 угольником,4 угольником...</param>
        /// <param name="cableName">Название кабеля который мы выделяем</param>
        public static void SetBoundingBox(string boxType, string cableName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            using (DocumentLock docLock = doc.LockDocument())
            {
                //Создание слоя для выделенного объекта, при его отсутствии
                Additional.Layers.CreateLayerIfNotExists(db, "GALRIRIOLabelsBoundingBox");

                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    // Every MText in model space is scanned. A label qualifies only if it has
                    // BELDAVIOMarkCablesReport XData and its Contents equal cableName exactly, so
                    // each qualifying label gets its own outline.
                    foreach (ObjectId obj in ms)
                    {
                        if (obj.ObjectClass.Name != "AcDbMText") continue;

                        MText text = (MText)tr.GetObject(obj, OpenMode.ForRead);

                        //Проверка на то,подпись это или нет
                        if (((DBObject)text).GetXDataForApplication("BELDAVIOMarkCablesReport") == null) continue;
                        //Если не наш кабель - континуе
                        if (text.Contents != cableName) continue;

                        Extents3d ext = text.GeometricExtents;
                        //Если rectangle
                        if (boxType == "Rectangle")
                        {
                            // Before drawing, this cable's outlines of a different box type are
                            // erased, while one of the same type is left in place.
                            DeleteBoundingBoxes(cableName, "GALRIRIOLabelsBoundingBox", boxType, tr, ms);

                            using (Polyline pline = new Polyline())
                            {
                                // Example: extents (10,5)-(20,7) give corners (9.8,4.8),
                                // (9.8,7.2), (20.2,7.2) and (20.2,4.8). The fifth vertex repeats
                                // the first to close the shape.
                                pline.AddVertexAt(0, new Point2d(ext.MinPoint.X - RECTANGLE_OFFSET_VARIABLE, ext.MinPoint.Y - RECTANGLE_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(1, new Point2d(ext.MinPoint.X - RECTANGLE_OFFSET_VARIABLE, ext.MaxPoint.Y + RECTANGLE_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(2, new Point2d(ext.MaxPoint.X + RECTANGLE_OFFSET_VARIABLE, ext.MaxPoint.Y + RECTANGLE_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(3, new Point2d(ext.MaxPoint.X + RECTANGLE_OFFSET_VARIABLE, ext.MinPoint.Y - RECTANGLE_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(4, new Point2d(ext.MinPoint.X - RECTANGLE_OFFSET_VARIABLE, ext.MinPoint.Y - RECTANGLE_OFFSET_VARIABLE), 0, 0, 0);

                                pline.Layer = "GALRIRIOLabelsBoundingBox";

                                ms.AppendEntity(pline);
                                tr.AddNewlyCreatedDBObject(pline, true);

                                //Привяжем к этой подписи XDATA, имя кабеля и тип выделения
                                XDATA.XDataClass xDataClass = new XDATA.XDataClass();
                                // Stores the label text and box type on the polyline so
                                // DeleteBoundingBoxes can later find it by cable and shape.
                                xDataClass.SetXData("GALRIRIOLabelsBoundingBox", text.Contents, boxType, pline.ObjectId);
                            }
                        }

                        //Если cuboid
                        else if (boxType == "Parallelogram")
                        {
                            DeleteBoundingBoxes(cableName, "GALRIRIOLabelsBoundingBox", boxType, tr, ms);

                            using (Polyline pline = new Polyline())
                            {
                                // With extents (10,5)-(20,7) the vertices are (9,4.8), (9.8,7.2),
                                // (21,7.2), (20.2,4.8) and back to (9,4.8). The bottom-left and
                                // top-right corners reach out by CUBOID_ANGLE (1.0), while the
                                // other two use the 0.2 offset.
                                pline.AddVertexAt(0, new Point2d(ext.MinPoint.X - CUBOID_ANGLE, ext.MinPoint.Y - CUBOID_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(1, new Point2d(ext.MinPoint.X - CUBOID_OFFSET_VARIABLE, ext.MaxPoint.Y + CUBOID_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(2, new Point2d(ext.MaxPoint.X + CUBOID_ANGLE, ext.MaxPoint.Y + CUBOID_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(3, new Point2d(ext.MaxPoint.X + CUBOID_OFFSET_VARIABLE, ext.MinPoint.Y - CUBOID_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(4, new Point2d(ext.MinPoint.X - CUBOID_ANGLE, ext.MinPoint.Y - CUBOID_OFFSET_VARIABLE), 0, 0, 0);

                                pline.Layer = "GALRIRIOLabelsBoundingBox";

                                ms.AppendEntity(pline);
                                tr.AddNewlyCreatedDBObject(pline, true);

                                //Привяжем к этой подписи XDATA, имя кабеля и тип выделения
                                XDATA.XDataClass xDataClass = new XDATA.XDataClass();
                                xDataClass.SetXData("GALRIRIOLabelsBoundingBox", text.Contents, boxType, pline.ObjectId);
                            }
                        }
                        //Если hexagon
                        else if (boxType == "Hexagon")
                        {
                            DeleteBoundingBoxes(cableName, "GALRIRIOLabelsBoundingBox", boxType, tr, ms);

                            using (Polyline pline = new Polyline())
                            {
                                // With extents (10,5)-(20,7) the side points sit at mid-height Y =
                                // 6, at (9,6) and (21,6). The four corner points use the 0.2
                                // offset, and the last vertex closes the shape back at (9.8,4.8).
                                pline.AddVertexAt(0, new Point2d(ext.MinPoint.X - HEXAGON_OFFSET_VARIABLE, ext.MinPoint.Y - HEXAGON_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(1, new Point2d(ext.MinPoint.X - HEXAGON_ANGLE, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2), 0, 0, 0);
                                pline.AddVertexAt(2, new Point2d(ext.MinPoint.X - HEXAGON_OFFSET_VARIABLE, ext.MaxPoint.Y + HEXAGON_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(3, new Point2d(ext.MaxPoint.X + HEXAGON_OFFSET_VARIABLE, ext.MaxPoint.Y + HEXAGON_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(4, new Point2d(ext.MaxPoint.X + HEXAGON_ANGLE, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2), 0, 0, 0);
                                pline.AddVertexAt(5, new Point2d(ext.MaxPoint.X + HEXAGON_OFFSET_VARIABLE, ext.MinPoint.Y - HEXAGON_OFFSET_VARIABLE), 0, 0, 0);
                                pline.AddVertexAt(6, new Point2d(ext.MinPoint.X - HEXAGON_OFFSET_VARIABLE, ext.MinPoint.Y - HEXAGON_OFFSET_VARIABLE), 0, 0, 0);

                                pline.Layer = "GALRIRIOLabelsBoundingBox";

                                ms.AppendEntity(pline);
                                tr.AddNewlyCreatedDBObject(pline, true);

                                //Привяжем к этой подписи XDATA, имя кабеля и тип выделения
                                XDATA.XDataClass xDataClass = new XDATA.XDataClass();
                                xDataClass.SetXData("GALRIRIOLabelsBoundingBox", text.Contents, boxType, pline.ObjectId);
                            }
                        }
                        else if (boxType == "None")
                        {
                            DeleteBoundingBoxes(cableName, "GALRIRIOLabelsBoundingBox", boxType, tr, ms);
                        }

                    }

                    tr.Commit();

                }

                ed.UpdateScreen();

            }


        }

        /// <summary>
        /// Erases polylines in ms whose XData under appName has cableName in entry 1. When boxType
        /// is None it erases all of them; otherwise only those whose entry 2 differs from boxType.
        /// It runs in the caller's transaction, so the erasures take effect only when the caller
        /// commits.
        /// </summary>
        public static void DeleteBoundingBoxes(string cableName, string appName, string boxType, Transaction tr, BlockTableRecord ms)
        {
            foreach (ObjectId obj in ms)
            {
                if (obj.ObjectClass.Name != "AcDbPolyline") continue;

                Polyline pline = tr.GetObject(obj, OpenMode.ForRead) as Polyline;

                if (((DBObject)pline).GetXDataForApplication(appName) != null)
                {
                    TypedValue[] typedValues = ((DBObject)pline).GetXDataForApplication(appName).AsArray();
                    //Если boxType == None - выделение удаляем без проверок
                    if (typedValues[1].Value.ToString() == cableName && boxType == "None")
                    {
                        // UpgradeOpen switches the polyline from read to write mode, which Erase
                        // requires.
                        pline.UpgradeOpen();
                        pline.Erase(true);
                    }
                    //Если boxType в xdata полилинии не равен boxType из параметра и имя кабеля подходит - удаляем
                    else if (typedValues[1].Value.ToString() == cableName && typedValues[2].Value.ToString() != boxType)
                    {
                        pline.UpgradeOpen();
                        pline.Erase(true);
                    }
                }
            }
        }

        /// <summary>
        /// Добавление обозначения типа кабеля в текстовый параметр
        /// </summary>
        /// <param name="cable"></param>
        /// <param name="appName"></param>
        public static void AddCableTypeToDrawing(CableListItem cable, string appName)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;

            using (DocumentLock docLock = doc.LockDocument())
            {
                //Создание слоя для текста типа кабеля, при его отсутствии
                Additional.Layers.CreateLayerIfNotExists(db, "GALRIRIOCableTypes");
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    BlockTable bt = tr.GetObject(db.BlockTableId, OpenMode.ForRead) as BlockTable;
                    BlockTableRecord ms = tr.GetObject(bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite) as BlockTableRecord;

                    foreach (ObjectId obj in ms)
                    {
                        if (obj.ObjectClass.Name != "AcDbMText") continue;

                        MText text = (MText)tr.GetObject(obj, OpenMode.ForRead);

                        //Если описание кабеля совпадает
                        if (text.Contents == cable.CableNumber)
                        {

                            //Подъезжаем к нашей подписи кабеля
                            GoToCableLabel(text.Id);

                            using (MText MtxtEn = new MText())
                            {
                                // The origin is only the starting location before ed.Drag runs the
                                // TextPlacementJig on this text.
                                MtxtEn.Location = new Point3d(0, 0, 0);
                                MtxtEn.Contents = cable.CableType;
                                MtxtEn.TextHeight = 1.5;
                                MtxtEn.Layer = "GALRIRIOCableTypes";

                                ms.AppendEntity(MtxtEn);
                                tr.AddNewlyCreatedDBObject(MtxtEn, true);

                                //Наш jig - предпросмотр
                                raldadex.Additional.TextPlacementJig jig = new raldadex.Additional.TextPlacementJig(tr, db, MtxtEn);
                                // The drag is interactive. On Cancel the new text is erased, and
                                // any other status keeps it.
                                PromptResult promptResult = ed.Drag(jig);

                                if (promptResult.Status == PromptStatus.Cancel) MtxtEn.Erase();

                                //Привяжем к этой подписи XDATA, тип кабеля
                                XDATA.XDataClass xDataClass = new XDATA.XDataClass();
                                // Tags the type text with the cable number under the appName
                                // supplied by the caller.
                                xDataClass.SetXData(appName, cable.CableNumber, MtxtEn.ObjectId);
                            }
                        }
                    }

                    tr.Commit();
                }

                ed.UpdateScreen();
            }

        }

        //Подъезд к кабелю на его подпись
        public static void GoToCableLabel(ObjectId cableLabelId)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            Editor ed = doc.Editor;


            using (DocumentLock docLock = doc.LockDocument())
            {
                using (Transaction tr = db.TransactionManager.StartTransaction())
                {
                    Entity ent = tr.GetObject(cableLabelId, OpenMode.ForRead) as Entity;
                    Extents3d ext = ent.GeometricExtents;

                    using (ViewTableRecord view = ed.GetCurrentView())
                    {
                        // Builds the view-to-world transform from the view's twist, target and
                        // direction. Its inverse brings the label's world extents into view
                        // coordinates, where the view's width, height and centre are measured.
                        Matrix3d matrix = Matrix3d.Rotation(-view.ViewTwist, view.ViewDirection, view.Target) * Matrix3d.Displacement(view.Target - Point3d.Origin) * Matrix3d.PlaneToWorld(view.ViewDirection);
                        matrix = matrix.Inverse();
                        ext.TransformBy(matrix);

                        // Example: a label 5 units wide and 1.5 high gives a view 60 by 18 centred
                        // on the label, so the label spans a twelfth of the view in each
                        // direction.
                        view.Width = 12 * (ext.MaxPoint.X - ext.MinPoint.X);
                        view.Height = 12 * (ext.MaxPoint.Y - ext.MinPoint.Y);
                        view.CenterPoint = new Point2d((ext.MaxPoint.X + ext.MinPoint.X) / 2, (ext.MaxPoint.Y + ext.MinPoint.Y) / 2);

                        ed.SetCurrentView(view);
                    }

                    List<ObjectId> ids = new List<ObjectId>();
                    ids.Add(cableLabelId);
                    SelectionSet ss = SelectionSet.FromObjectIds(ids.ToArray());
                    // Makes the label the editor's current selection after the zoom.
                    ed.SetImpliedSelection(ss);

                    tr.Commit();
                }
            }
        }
    }
}
