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
            ObjectId blockId, referenceId;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var (block, reference) = Cad.Insert(tr, doc.Database, "DEVICE", 100, 50);
                new DrawFree.AttributeAdd(new AttributeDefinition(), 2.5, "SYSNAME", "SW01", "Sysname", new Point3d(10, 5, 0), false, block, tr, reference);
                blockId = block.ObjectId;
                referenceId = reference.ObjectId;
                tr.Commit();
            }

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                var definition = ((BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead)).Cast<ObjectId>()
                    .Select(id => tr.GetObject(id, OpenMode.ForRead)).OfType<AttributeDefinition>().Single();
                Assert.Equal("SYSNAME", definition.Tag);
                var reference = (BlockReference)tr.GetObject(referenceId, OpenMode.ForRead);
                var attribute = (AttributeReference)tr.GetObject(reference.AttributeCollection.Cast<ObjectId>().Single(), OpenMode.ForRead);
                Assert.Equal("SYSNAME", attribute.Tag);
                Assert.Equal("SW01", attribute.TextString);
                Assert.Equal(new Point3d(110, 55, 0), attribute.AlignmentPoint);
            }
        }
    }
}
