using System.Linq;
using cysaria;
using cysaria.VM;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    /// <summary>
    /// 004 cysaria. Both commands stop at the licence check and open WPF windows (MainForm,
    /// MainManager), which can't run under Mono; the tests run what those windows call:
    /// InsertImage.AttachRasterImage and Structural.GetAssignments. The manager's rename, delete and
    /// label removal are methods of the window itself, so they are checked by reading.
    /// </summary>
    public class CysariaTests
    {
        /// <summary>
        /// XData for one app starts with its name (code 1001), so Skip(1) leaves only the app's own
        /// values, each cast to a string.
        /// </summary>
        static string[] Values(DBObject o, string app) => o.GetXDataForApplication(app).AsArray().Skip(1).Select(v => (string)v.Value).ToArray();

        [Fact]
        public void AttachRasterImage_DrawsThePictureWithItsGroupDataAndTwoLabelsLinkedByItsHandle()
        {
            Cad.NewDrawing();
            // The one answer is the drag point, which becomes the picture's lower-left corner.
            Cad.Answers("10,20");

            InsertImage.AttachRasterImage("pump.png", "Acme Pump", "P01", "2", false, 40, 30, false);

            RasterImage image = Cad.Entities<RasterImage>().Single();
            // A 40 by 30 picture at 10,20 reaches 10 + 40 = 50 and 20 + 30 = 50.
            Assert.Equal((new Point3d(10, 20, 0), new Point3d(50, 50, 0)), (image.GeometricExtents.MinPoint, image.GeometricExtents.MaxPoint));
            Assert.Equal(new[] { "P01", "Acme Pump", "2", "40x30" }, Values(image, "CysaRiaGroups"));
            var labels = Cad.Entities<MText>().OrderBy(t => t.Location.Y).ToList();
            // Ordered by height: the description with the quantity in brackets sits below the
            // picture, and the sysname sits above it.
            Assert.Equal(new[] { "Acme Pump(2)", "P01" }, labels.Select(t => t.Contents));
            // Both labels are centred on X = 10 + 40 / 2 = 30, one 4 below the bottom (20 - 4 =
            // 16) and one 4 above the top (50 + 4 = 54).
            Assert.Equal(new[] { new Point3d(30, 16, 0), new Point3d(30, 54, 0) }, labels.Select(t => t.Location));
            // The first string marks which label this is; the sysname label also carries the
            // picture's handle.
            Assert.Equal(new[] { "Text", "Sysname for GALRIRIO Structure " + image.Handle }, labels.Select(t => Values(t, "GALRIRIORasterId")[0]));
            // The second string is the picture's handle, which ties each label to its picture.
            Assert.All(labels, t => Assert.Equal(image.Handle.ToString(), Values(t, "GALRIRIORasterId")[1]));
            Assert.False(Cad.Entities<BlockReference>().Any());
        }

        [Fact]
        public void AttachRasterImage_SplitsTheQuantityIntoPicturesOfOneAndTheQuickFormDrawsNoLabels()
        {
            var doc = Cad.NewDrawing();
            // A quantity of 3 is drawn as three pictures of one, so there is one drag answer for
            // each.
            Cad.Answers("0,0", "100,0", "200,0");

            // With both flags true the pictures are drawn without labels.
            InsertImage.AttachRasterImage("pump.png", "pumps", "", "3", true, 40, 30, true);

            var images = Cad.Entities<RasterImage>();
            Assert.Equal(new[] { 0.0, 100, 200 }, images.Select(i => i.GeometricExtents.MinPoint.X));
            Assert.All(images, i => Assert.Equal("1", Values(i, "CysaRiaGroups")[2]));
            Assert.Empty(Cad.Entities<MText>());
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Each picture gets its own image definition, named from the file stem and a
                // counter starting at 1.
                var dictionary = (DBDictionary)tr.GetObject(RasterImageDef.GetImageDictionary(doc.Database), OpenMode.ForRead);
                Assert.True(dictionary.Contains("pump_1") && dictionary.Contains("pump_2") && dictionary.Contains("pump_3"));
            }
        }

        [Fact]
        public void AttachRasterImage_InsertsNothingWhenTheDragIsCancelled()
        {
            var doc = Cad.NewDrawing();
            // Cancelling the first drag must leave neither an entity nor the block used to draw
            // the drag preview.
            Cad.Answers("*Cancel*");

            InsertImage.AttachRasterImage("pump.png", "Acme Pump", "P01", "1", false, 40, 30, false);

            Assert.Empty(Cad.Entities<Entity>());
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
                Assert.False(((BlockTable)tr.GetObject(doc.Database.BlockTableId, OpenMode.ForRead)).Has("Preview Rectangle"));
        }

        [Fact]
        public void AttachRasterImage_OnAnImperialDrawingPutsTheLabelsAtTheImageAsOnAMetricOne()
        {
            var doc = Cad.NewDrawing();
            doc.Database.Measurement = MeasurementValue.English;
            Cad.Answers("0,0");

            // The sizes are in millimetres: 254 by 127 on an inch drawing is 254 / 25.4 = 10 by
            // 127 / 25.4 = 5.
            InsertImage.AttachRasterImage("pump.png", "Acme Pump", "P01", "1", false, 254, 127, false);

            RasterImage image = Cad.Entities<RasterImage>().Single();
            // IsEqualTo with its tolerance, because dividing by 25.4 does not give exact doubles.
            Assert.True(image.GeometricExtents.MaxPoint.IsEqualTo(new Point3d(10, 5, 0)));
            Assert.Equal("254x127", Values(image, "CysaRiaGroups")[3]); // millimetres, as Replace hands it back
            // On a metric drawing: labels at (127, -13.7) and (127, 140.7), 12.7 high; here the same in inches.
            var labels = Cad.Entities<MText>().OrderBy(t => t.Location.Y).ToList();
            Assert.True(labels[0].Location.IsEqualTo(new Point3d(5, -13.7 / 25.4, 0)));
            Assert.True(labels[1].Location.IsEqualTo(new Point3d(5, 140.7 / 25.4, 0)));
            // A 12.7 mm label height is 12.7 / 25.4 = 0.5 inch; the check compares to 9 decimal
            // places.
            Assert.All(labels, t => Assert.Equal(0.5, t.TextHeight, 9));
        }

        [Fact]
        public void Replace_PutsTheNewPictureInTheOldOnesPlaceAndSizeAndErasesTheOld()
        {
            Cad.NewDrawing();
            Cad.Answers("10,20");
            InsertImage.AttachRasterImage("pump.png", "Acme Pump", "P01", "1", false, 40, 30, false);

            // As the manager's Replace does with the chosen row (its RemoveText, a window method, erases the old labels first).
            StructuralGroup old = Structural.GetAssignments("CysaRiaGroups").Single();
            // Only the first insert used the answered point, so the replacement's place and size
            // must come from the old picture found by old.ID.
            InsertImage.AttachRasterImage("valve.png", "Acme Valve", old.Sysname, old.Quantity, 40, 30, old.ID);

            RasterImage image = Cad.Entities<RasterImage>().Single();
            // The new picture has a new ObjectId, and Single proves the old one was erased.
            Assert.NotEqual(old.ID, image.ObjectId);
            Assert.Equal((new Point3d(10, 20, 0), new Point3d(50, 50, 0)), (image.GeometricExtents.MinPoint, image.GeometricExtents.MaxPoint));
            Assert.Equal(new[] { "P01", "Acme Valve", "1", "40x30" }, Values(image, "CysaRiaGroups"));
        }

        [Fact]
        public void GetAssignments_ListsEachPicturesGroupData()
        {
            Cad.NewDrawing();
            Cad.Answers("0,0", "100,0");
            InsertImage.AttachRasterImage("pump.png", "Acme Pump", "P01", "2", false, 40, 30, false);
            InsertImage.AttachRasterImage("valve.png", "Acme Valve", "V01", "1", false, 20, 20, true);

            var groups = Structural.GetAssignments("CysaRiaGroups");

            // One group per picture, in drawing order, with the size written as width x height.
            Assert.Equal(new[] { ("P01", "Acme Pump", "2", "40x30"), ("V01", "Acme Valve", "1", "20x20") },
                groups.Select(g => (g.Sysname, g.Description, g.Quantity, g.Size)));
            // Each group's ID is the ObjectId of its picture, so the manager can find the picture
            // again.
            Assert.Equal(Cad.Entities<RasterImage>().Select(i => i.ObjectId), groups.Select(g => g.ID));
        }
    }
}
