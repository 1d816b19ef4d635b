using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    public class DrawFreeTests
    {
        [Fact]
        public void AttributeAdd_DefinesTheAttributeAndPlacesItsReferenceWithTheInsert()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                BlockReference reference = Cad.Insert(tr, "DEVICE", 100, 50);
                var block = (BlockTableRecord)tr.GetObject(reference.BlockTableRecord, OpenMode.ForWrite);
                new DrawFree.AttributeAdd(new AttributeDefinition(), 2.5, "SYSNAME", "SW01", "0", new Point3d(10, 5, 0), false, block, tr, reference);
                Assert.Equal("SYSNAME", block.Cast<ObjectId>().Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().Single().Tag);
                tr.Commit();
            }

            var attribute = Cad.References().Single().attributes["SYSNAME"];
            Assert.Equal("SW01", attribute.TextString);
            Assert.Equal(new Point3d(110, 55, 0), attribute.AlignmentPoint);
        }

        [Fact]
        public void DrawFree_DrawsThePickedDeviceFromTheCatalogueAtTheDraggedPoint()
        {
            SharedLibrary.Catalogue("Acme", ("Switch 24", 482.6, 44, 300, "150"));
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Answers(Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "SW01", "MODEL", "Acme Switch 24").Handle.ToString(), "100,200");
                tr.Commit();
            }

            new DrawFree.DrawFree();

            var (drawn, attributes) = Cad.References().Single(r => r.reference.Name != "SYMBOL");
            Assert.True(drawn.GeometricExtents.MinPoint.IsEqualTo(new Point3d(100, 195.6, 0)));
            Assert.True(drawn.GeometricExtents.MaxPoint.IsEqualTo(new Point3d(148.26, 200, 0)));
            Assert.Equal(("SW01", "Acme Switch 24", "150 W"), (attributes["SYSNAME"].TextString, attributes["MODEL"].TextString, attributes["POWER"].TextString));
        }

        [Fact]
        public void DrawFree_DrawsNothingForADeviceMissingFromTheCatalogue()
        {
            SharedLibrary.Catalogue("Acme");
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Answers(Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "SW01", "MODEL", "Acme Router 9").Handle.ToString(), "100,200");
                tr.Commit();
            }

            new DrawFree.DrawFree();

            Assert.Single(Cad.References());
        }
    }
}
