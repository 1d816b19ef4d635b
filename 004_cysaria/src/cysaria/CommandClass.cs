/*
 * Exposes two ZwCAD commands that open the main form or the manager form only after the licence
 * check passes. It also has a helper that asks the Autodesk App Store entitlement service whether
 * the signed-in user owns the app, and routines that place a picture file as a raster image in
 * model space. Both image routines register a uniquely named image definition, size the image from
 * a millimetre width and height, and tag it with group XData. Unless simple mode is on, they also
 * add a model label below the image and a name label above it, each tied to the image's handle.
 * One overload replaces an existing raster in place; the other lets the user drag a preview
 * rectangle, once per unit when splitting. The shared static _locationPoint carries the chosen
 * corner into the placement code.
 */
using cysaria.GUI;
using System.Globalization;
using System.IO;
using RestSharp;
using System;
using System.Windows.Forms;
using BELDAVIO;
using DrawFree;
using Scheme_Manager;

namespace cysaria
{
    /// <summary>
    /// Each command method builds a fresh LimeLM, so the licence is checked every time a command
    /// runs.
    /// </summary>
    public class CommandClass
    {

        /// <summary>
        /// Registers the method as a ZwCAD command under this name. A failed licence check returns
        /// before any form is created.
        /// </summary>
        [ZwSoft.ZwCAD.Runtime.CommandMethod("GALRIRIO-Pictorial")]
        public void Struct()
        {
            LimeLM limeLm = new LimeLM();
            bool softwareCanBeUsed = limeLm.SoftwareCanBeUsed();
            if (!softwareCanBeUsed) return;
            MainForm mainForm = new MainForm();
            mainForm.Show();
        }

        /// <summary>
        /// Uses the same licence gate as the other command, but opens the manager window.
        /// </summary>
        [ZwSoft.ZwCAD.Runtime.CommandMethod("GALRIRIO-Pictorial-Manager")]
        public void Man()
        {
            LimeLM limeLm = new LimeLM();
            bool softwareCanBeUsed = limeLm.SoftwareCanBeUsed();
            if (!softwareCanBeUsed) return;
            MainManager mainM = new MainManager();
            mainM.Show();
        }

        /// <summary>
        /// Returns an empty string when no user is signed in online, otherwise "Valid" or
        /// "NotValid" from the entitlement service. An empty user id returns before any request is
        /// made.
        /// </summary>
        public static string CheckEntitleAutoCAD()
        {
            string result = "";
            string appId = "YOUR_APP_STORE_APP_ID"; // GALRIRIO AutoCAD's app ID
            // The as-cast gives null when the system variable is not a string, and the next check
            // treats that the same as an empty id.
            string userId = ZwSoft.ZwCAD.ApplicationServices.Application.GetSystemVariable("ONLINEUSERID") as string;
            if (string.IsNullOrEmpty(userId))
            {
                result = "";
                return result;
            }

            // let's check the entitlement
            var client = new RestClient("https://apps.autodesk.com");
            var request = new RestRequest("webservices/checkentitlement");

            // add the parameters
            request.Method = RestSharp.Method.GET;
            request.AddParameter("userid", userId);
            request.AddParameter("appid", appId);

            // execute the request
            IRestResponse<EntitlementResult> response = client.Execute<EntitlementResult>(request);
            // A response whose Data is null is reported as "NotValid", the same as an explicit
            // invalid answer.
            if (response.Data != null && response.Data.IsValid)
            {
                result = "Valid";
                return result;
            }
            else
            {
                result = "NotValid";
                return result;
            }
        }
    }
    //класс добавления рисунка
    public static class InsertImage
    {
        //Добавление ssi-изображения в обычном режиме
        public static void AttachRasterImage(string pathToFile, string fullModel, string sysname, string quantity, double _width, double _height, ZwSoft.ZwCAD.DatabaseServices.ObjectId obj)
        {
            //Доступ к ZwCAD
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // All work targets the active document's database, so the image lands in whichever
            // drawing is current when this runs.
            var db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var ed = doc.Editor;
            // Sizes are given in millimetres; an imperial drawing takes them in inches, the labels and the drag rectangle as the image.
            // The group data's "WxH" keeps the millimetres, as the manager's Replace hands it back here as the size.
            var unit = db.Measurement == ZwSoft.ZwCAD.DatabaseServices.MeasurementValue.English ? 25.4 : 1;

            // The document stays locked for the whole edit, so erasing the old image and inserting
            // the new one happen inside one transaction.
            using (doc.LockDocument())
            {
                using (var tr = db.TransactionManager.StartTransaction())
                {
                    var bt = (ZwSoft.ZwCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                    var dict = (ZwSoft.ZwCAD.DatabaseServices.DBDictionary)tr.GetObject(db.GroupDictionaryId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

                    // obj is expected to be an existing RasterImage. The replacement takes the
                    // lower-left corner of its extents, and the old image is erased before the new
                    // one is added.
                    var rasterOld = tr.GetObject(obj, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.RasterImage;
                    _locationPoint = rasterOld.GeometricExtents.MinPoint;
                    rasterOld.Erase();
                    // Names start at suffix _1, and the loop below raises the number until the
                    // image dictionary has no entry of that name.
                    var imageName = System.IO.Path.GetFileNameWithoutExtension(pathToFile) + "_1";
                    string filename = pathToFile;

                    ZwSoft.ZwCAD.DatabaseServices.RasterImageDef rasterImageDef;
                    var imageCreated = false;
                    ZwSoft.ZwCAD.DatabaseServices.ObjectId imageId;
                    // The image dictionary is created on first use when the drawing has none.
                    var imageDictionaryId = ZwSoft.ZwCAD.DatabaseServices.RasterImageDef.GetImageDictionary(db);
                    //если словарь изображений еще не создан - создаем новый
                    if (imageDictionaryId.IsNull)
                    {
                        imageDictionaryId = ZwSoft.ZwCAD.DatabaseServices.RasterImageDef.CreateImageDictionary(db);
                    }
                    var imgDict = tr.GetObject(imageDictionaryId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.DBDictionary;
                    //проверка существования в словаре образа с заданным именем
                    while (imgDict.Contains(imageName))
                    {
                        var imageArr = imageName.Split('_');
                        var checkInt = Convert.ToInt32(imageArr[imageArr.Length - 1]);
                        checkInt++;
                        var temp = "";

                        for (var i = 0; i < imageArr.Length - 1; i++)
                        {
                            temp += imageArr[i];
                        }
                        imageName = temp + "_" + checkInt;
                    }

                    // The dictionary is reopened for write only after the name is settled, since
                    // SetAt adds the new definition under that name.
                    imgDict.UpgradeOpen();
                    var imgDef = new ZwSoft.ZwCAD.DatabaseServices.RasterImageDef();
                    imgDef.SourceFileName = filename;
                    imageId = imgDict.SetAt(imageName, imgDef);
                    imgDef.Load();
                    tr.AddNewlyCreatedDBObject(imgDef, true);
                    // загрузка образа в память
                    rasterImageDef = imgDef;
                    imageCreated = true;
                    var ms = tr.GetObject(bt[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace], ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord;
                    using (var image = new ZwSoft.ZwCAD.DatabaseServices.RasterImage())
                    {
                        image.ImageDefId = imageId;
                        ZwSoft.ZwCAD.Geometry.Vector3d _evx;
                        ZwSoft.ZwCAD.Geometry.Vector3d _evy;
                        // The vector lengths set the image size in drawing units. With width 200
                        // and height 100, a metric drawing gets 200 by 100 and an imperial one
                        // about 7.87 by 3.94.
                        if (db.Measurement == ZwSoft.ZwCAD.DatabaseServices.MeasurementValue.English)
                        {
                            _evx = new ZwSoft.ZwCAD.Geometry.Vector3d(_width / 25.4, 0, 0); // so many pixels per inch
                            _evy = new ZwSoft.ZwCAD.Geometry.Vector3d(0, _height / 25.4, 0); // so many pixels per inch
                        }
                        else
                        {
                            _evx = new ZwSoft.ZwCAD.Geometry.Vector3d(_width, 0, 0); // so many pixels per mm
                            _evy = new ZwSoft.ZwCAD.Geometry.Vector3d(0, _height, 0); // so many pixels per mm
                        }
                        ZwSoft.ZwCAD.Geometry.Point3d _origin = _locationPoint;
                        var _cs = new ZwSoft.ZwCAD.Geometry.CoordinateSystem3d(_origin, _evx, _evy);
                        cs = _cs;
                        image.Orientation = _cs;
                        var socket = fullModel;
                        image.Rotation = 0;
                        image.ImageTransparency = true;
                        //вставка изоражения в блок-рекорд
                        ms.AppendEntity(image);
                        tr.AddNewlyCreatedDBObject(image, true);
                        // освобождение памяти
                        if (imageCreated)
                        {
                            rasterImageDef.Dispose();
                        }

                        // The group XData records the model, name, quantity and the size rounded
                        // to one decimal in invariant culture, e.g. 200x100. A decimal comma from
                        // the user's locale therefore never appears in it.
                        xDataClass.AttachXDataToSelectionSetObjects("CysaRiaGroups", socket, sysname, quantity, Math.Round(_width, 1).ToString(CultureInfo.InvariantCulture) + "x" + Math.Round(_height, 1).ToString(CultureInfo.InvariantCulture), image.ObjectId);
                        // Labels are skipped in simple mode. Here the mode is read from the saved
                        // settings, while the other overload takes it as a parameter.
                        if (!Properties.Settings.Default.IsSimple)
                        {
                            // The model label is centred horizontally below the image. For a 200
                            // by 100 mm image at (x, y) in a metric drawing, it lands at (x+100,
                            // y-11) with a text height of 10.
                            var locPoint = new ZwSoft.ZwCAD.Geometry.Point3d(_locationPoint.X + _width / 2 / unit, _locationPoint.Y - (_height / 10 + 1) / unit, 0);
                            // The quantity suffix is added only when the quantity is not 1, so
                            // Pump with quantity 3 becomes Pump(3). Convert.ToInt32 throws on a
                            // non-numeric quantity.
                            fullModel = Convert.ToInt32(quantity) == 1 ? fullModel : fullModel + "(" + quantity + ")";
                            //вставка текста модели
                            SetText(fullModel, locPoint, _height / 10 / unit, tr, ms, image.Handle, false);
                            // The name label mirrors the model label above the top edge: at y+111
                            // in the same example, with the same text height.
                            locPoint = new ZwSoft.ZwCAD.Geometry.Point3d(_locationPoint.X + _width / 2 / unit, _locationPoint.Y + (_height + _height / 10 + 1) / unit, 0);
                            //вставка текста обозначения
                            SetText(sysname, locPoint, _height / 10 / unit, tr, ms, image.Handle, true);
                        }
                    }
                    // One commit covers the erase of the old image, the new definition, the image
                    // and both labels.
                    tr.Commit();
                }
            }
        }
        //Добавление ssi-изображения в режиме дробления на равные части
        public static void AttachRasterImage(string pathToFile, string fullModel, string sysname, string quantity, bool split, double _width, double _height, bool isSimple)
        {
            //Доступ к ZwCAD
            var doc = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            // With no open drawing there is nothing to place, and the method returns without
            // error.
            if (doc == null) return;
            var db = ZwSoft.ZwCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument.Database;
            var ed = doc.Editor;
            // Sizes are given in millimetres; an imperial drawing takes them in inches, the labels and the drag rectangle as the image.
            var unit = db.Measurement == ZwSoft.ZwCAD.DatabaseServices.MeasurementValue.English ? 25.4 : 1;

            using (doc.LockDocument())
            {
                // Splitting places one image per unit. Quantity 3 with split gives three drags,
                // each tagged with quantity 1; without split, one image carries the full quantity.
                var count = split ? Convert.ToInt32(quantity) : 1;
                for (var i = 0; i < count; i++)
                {
                    // Each pass has its own transaction, so images placed before a later cancel
                    // stay committed.
                    using (var tr = db.TransactionManager.StartTransaction())
                    {
                        var bt = (ZwSoft.ZwCAD.DatabaseServices.BlockTable)tr.GetObject(db.BlockTableId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                        var dict = (ZwSoft.ZwCAD.DatabaseServices.DBDictionary)tr.GetObject(db.GroupDictionaryId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);
                        var ids = new ZwSoft.ZwCAD.DatabaseServices.ObjectIdCollection();

                        //создание блок-рекорда, который будет временным
                        var btr = new ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord();
                        // The preview is built as a block table record so the jig can drag it as
                        // one unit. It is erased again whether the drag succeeds or not.
                        btr.Name = "Preview Rectangle";

                        bt.UpgradeOpen();
                        ZwSoft.ZwCAD.ApplicationServices.Application.UpdateScreen();
                        // The block must be in the block table, opened for write just above,
                        // before entities can be appended to it.
                        var id = bt.Add(btr);
                        tr.AddNewlyCreatedDBObject(btr, true);
                        //рисуем прямоугольник не сохраняя его в модель
                        var rect = new ZwSoft.ZwCAD.DatabaseServices.DBObjectCollection();
                        // Corner points are in drawing units, with the lower-left corner at the
                        // block origin, so the dragged point becomes the image's lower-left
                        // corner. For example, 200 by 100 mm in an imperial drawing gives a 7.87
                        // by 3.94 rectangle.
                        var colinf = new ZwSoft.ZwCAD.Geometry.Point3d[] { new ZwSoft.ZwCAD.Geometry.Point3d(0, 0, 0), new ZwSoft.ZwCAD.Geometry.Point3d(0, _height / unit, 0), new ZwSoft.ZwCAD.Geometry.Point3d(_width / unit, _height / unit, 0), new ZwSoft.ZwCAD.Geometry.Point3d(_width / unit, 0, 0) };
                        int last = colinf.GetUpperBound(0);

                        // Each point joins the next, and the last wraps back to index 0, giving
                        // four closed sides.
                        for (var index = 0; index <= last; ++index)
                        {
                            //проверка, не конечный ли индекс ломаной
                            var next = index == last ? 0 : index + 1;
                            //создание и добавление сегмента ломаной
                            var pLine = new ZwSoft.ZwCAD.DatabaseServices.Line(colinf[index], colinf[next]);
                            pLine.LineWeight = ZwSoft.ZwCAD.DatabaseServices.LineWeight.ByLayer;
                            rect.Add(pLine);
                        }
                        // добавление объектов в блок-рекорд
                        foreach (ZwSoft.ZwCAD.DatabaseServices.Entity entity in rect)
                        {
                            btr.AppendEntity(entity);
                            btr.Explodable = true;
                            tr.AddNewlyCreatedDBObject(entity, true);
                        }

                        // перемещаем прямоугольник вручную, получив сдвиг курсора
                        var myblockJig = new MyBlockJig();
                        // DragMe writes the picked point straight into the shared _locationPoint,
                        // which the placement code below reads as the image origin.
                        var result = myblockJig.DragMe(btr.ObjectId, out _locationPoint);

                        //если нажали Esc - удаляем прямоуголный блок из памяти
                        if (result.Status != ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                        {
                            // On Esc or any other non-OK status, the preview is erased, the
                            // transaction is committed and the method returns. The remaining
                            // splits are skipped, and the final screen update does not run.
                            btr.Erase();
                            tr.Commit();
                            return;
                        }

                        // After a successful drag, the preview is removed in the same transaction
                        // before the image is added.
                        btr.Erase();

                        // импортим изображение в автокад
                        var imageName = System.IO.Path.GetFileNameWithoutExtension(pathToFile) + "_1";
                        string filename = pathToFile;

                        ZwSoft.ZwCAD.DatabaseServices.RasterImageDef rasterImageDef;
                        var imageCreated = false;
                        var imageDictionaryId = ZwSoft.ZwCAD.DatabaseServices.RasterImageDef.GetImageDictionary(db);
                        //если словарь изображений еще не создан - создаем новый
                        if (imageDictionaryId.IsNull)
                        {
                            imageDictionaryId = ZwSoft.ZwCAD.DatabaseServices.RasterImageDef.CreateImageDictionary(db);
                        }
                        ZwSoft.ZwCAD.DatabaseServices.ObjectId imageId;
                        // Numbering works as in the replacement overload: names run base_1, base_2
                        // and so on until one is free. With split, each pass takes the next free
                        // number.
                        var imgDict = tr.GetObject(imageDictionaryId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead) as ZwSoft.ZwCAD.DatabaseServices.DBDictionary;
                        //проверка существования в словаре образа с заданным именем
                        while (imgDict.Contains(imageName))
                        {
                            var imageArr = imageName.Split('_');
                            var checkInt = Convert.ToInt32(imageArr[imageArr.Length - 1]);
                            checkInt++;
                            var temp = "";

                            for (var index = 0; index < imageArr.Length - 1; index++)
                            {
                                temp += imageArr[index];
                            }
                            imageName = temp + "_" + checkInt;
                        }

                        imgDict.UpgradeOpen();
                        var imgDef = new ZwSoft.ZwCAD.DatabaseServices.RasterImageDef();
                        imgDef.SourceFileName = filename;
                        imageId = imgDict.SetAt(imageName, imgDef);
                        imgDef.Load();
                        tr.AddNewlyCreatedDBObject(imgDef, true);
                        // загрузка образа в память
                        rasterImageDef = imgDef;
                        imageCreated = true;
                        var ms = tr.GetObject(bt[ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord.ModelSpace], ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord;
                        using (var image = new ZwSoft.ZwCAD.DatabaseServices.RasterImage())
                        {
                            image.ImageDefId = imageId;
                            ZwSoft.ZwCAD.Geometry.Vector3d _evx;
                            ZwSoft.ZwCAD.Geometry.Vector3d _evy;
                            // The size conversion is the same as in the other overload: only the
                            // lengths of these vectors set the drawn size.
                            if (db.Measurement == ZwSoft.ZwCAD.DatabaseServices.MeasurementValue.English)
                            {
                                _evx = new ZwSoft.ZwCAD.Geometry.Vector3d(_width / 25.4, 0, 0); // so many pixels per inch
                                _evy = new ZwSoft.ZwCAD.Geometry.Vector3d(0, _height / 25.4, 0); // so many pixels per inch
                            }
                            else
                            {
                                _evx = new ZwSoft.ZwCAD.Geometry.Vector3d(_width, 0, 0); // so many pixels per mm
                                _evy = new ZwSoft.ZwCAD.Geometry.Vector3d(0, _height, 0); // so many pixels per mm
                            }
                            ZwSoft.ZwCAD.Geometry.Point3d _origin = _locationPoint;
                            var _cs = new ZwSoft.ZwCAD.Geometry.CoordinateSystem3d(_origin, _evx, _evy);
                            stP = _origin;
                            var width = image.Width;
                            var imgW = image.ImageWidth;
                            image.Orientation = _cs;
                            var socket = fullModel;
                            image.Rotation = 0;
                            image.ImageTransparency = true;
                            //вставка изоражения в блок-рекорд
                            ms.AppendEntity(image);
                            tr.AddNewlyCreatedDBObject(image, true);
                            ids.Add(image.ObjectId);
                            // The ObjectId of the latest image is kept in a static field. With
                            // split, it is overwritten on each pass.
                            rasterBlock = image.ObjectId;
                            // освобождение памяти
                            if (imageCreated)
                            {
                                rasterImageDef.Dispose();
                            }
                            // The size string uses the same one-decimal invariant format as the
                            // other overload, so both write matching group data.
                            xDataClass.AttachXDataToSelectionSetObjects("CysaRiaGroups", socket, sysname, split ? "1" : quantity, Math.Round(_width, 1).ToString(CultureInfo.InvariantCulture) + "x" + Math.Round(_height, 1).ToString(CultureInfo.InvariantCulture), image.ObjectId);
                            // Simple mode comes from the caller here, not from the saved settings.
                            if (!isSimple)
                            {
                                var locPoint = new ZwSoft.ZwCAD.Geometry.Point3d(_locationPoint.X + _width / 2 / unit, _locationPoint.Y - (_height / 10 + 1) / unit, 0);
                                // Without split, the quantity is appended even when it is 1, so
                                // Pump with quantity 1 becomes Pump(1). With split, every copy
                                // keeps the plain model name.
                                fullModel = split ? fullModel : fullModel + "(" + quantity + ")";
                                //вставка текста модели
                                SetText(fullModel, locPoint, _height / 10 / unit, tr, ms, image.Handle, false);
                                locPoint = new ZwSoft.ZwCAD.Geometry.Point3d(_locationPoint.X + _width / 2 / unit, _locationPoint.Y + (_height + _height / 10 + 1) / unit, 0);
                                //вставка текста обозначения
                                SetText(sysname, locPoint, _height / 10 / unit, tr, ms, image.Handle, true);
                            }
                        }
                        tr.Commit();
                    }
                }
                // The screen is refreshed once after all passes finish.
                ed.UpdateScreen();
            }
        }
        /// <summary>
        /// Shared by both overloads across calls. It is set from the erased raster's extents or
        /// from the drag, then read as the new image's origin and as the anchor for the labels.
        /// </summary>
        private static ZwSoft.ZwCAD.Geometry.Point3d _locationPoint = new ZwSoft.ZwCAD.Geometry.Point3d();
        private static ZwSoft.ZwCAD.DatabaseServices.ObjectId rasterBlock = new ZwSoft.ZwCAD.DatabaseServices.ObjectId();
        private static ZwSoft.ZwCAD.Geometry.Point3d stP = new ZwSoft.ZwCAD.Geometry.Point3d();
        private static ZwSoft.ZwCAD.Geometry.CoordinateSystem3d cs= new ZwSoft.ZwCAD.Geometry.CoordinateSystem3d();
        
        //установка текста
        private static ZwSoft.ZwCAD.DatabaseServices.ObjectId SetText(string text, ZwSoft.ZwCAD.Geometry.Point3d startPoint, double textSize, ZwSoft.ZwCAD.DatabaseServices.Transaction tr, ZwSoft.ZwCAD.DatabaseServices.BlockTableRecord ms, ZwSoft.ZwCAD.DatabaseServices.Handle rasterObjId, bool sysname)
        {
            //создание мтекста с заданными параметрами
            ZwSoft.ZwCAD.DatabaseServices.MText txt = new ZwSoft.ZwCAD.DatabaseServices.MText();
            txt.Contents = text;
            txt.TextHeight = textSize;
            txt.Location = startPoint;
            // MiddleCenter attachment makes Location the centre of the text, which is why callers
            // pass the image's horizontal midpoint.
            txt.Attachment = ZwSoft.ZwCAD.DatabaseServices.AttachmentPoint.MiddleCenter;
            ms.AppendEntity(txt);
            tr.AddNewlyCreatedDBObject(txt, true);
            //добавляе данные в xdata, для привязкии временного текста
            xDataClass.AttachXDataToSelectionSetObjects("GALRIRIORasterId", rasterObjId.ToString(), txt.ObjectId, sysname);
            return txt.ObjectId;
        }
    }
}
