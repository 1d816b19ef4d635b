using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    public class DrawFreeTests
    {
        [Fact]
        public void DrawFree_DrawsThePickedDeviceFromTheCatalogueAtTheDraggedPoint()
        {
            // Catalogue sizes are divided by 10 when drawn: 482.6 wide gives 48.26, and 44 high
            // gives 4.4.
            SharedLibrary.Catalogue("Acme", ("Switch 24", 482.6, 44, 300, "150"));
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                // Answers are the picked symbol's handle, then the drop point; MODEL is the maker
                // and the catalogue model joined by a space.
                Cad.Answers(Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "SW01", "MODEL", "Acme Switch 24").Handle.ToString(), "100,200");
                tr.Commit();
            }

            new DrawFree.DrawFree();

            // The device is the one reference that is not the picked SYMBOL.
            var (drawn, attributes) = Cad.References().Single(r => r.reference.Name != "SYMBOL");
            // The drop point is the device's top-left corner: 200 - 4.4 = 195.6 at the bottom and
            // 100 + 48.26 = 148.26 at the right.
            Assert.True(drawn.GeometricExtents.MinPoint.IsEqualTo(new Point3d(100, 195.6, 0)));
            Assert.True(drawn.GeometricExtents.MaxPoint.IsEqualTo(new Point3d(148.26, 200, 0)));
            // The catalogue's power "150" is written with a " W" unit.
            Assert.Equal(("SW01", "Acme Switch 24", "150 W"), (attributes["SYSNAME"].TextString, attributes["MODEL"].TextString, attributes["POWER"].TextString));
        }

        [Fact]
        public void DrawFree_DrawsNothingForADeviceMissingFromTheCatalogue()
        {
            // The maker exists in the catalogue but has no devices.
            SharedLibrary.Catalogue("Acme");
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Answers(Cad.Insert(tr, "SYMBOL", 0, 0, "SYSNAME", "SW01", "MODEL", "Acme Router 9").Handle.ToString(), "100,200");
                tr.Commit();
            }

            new DrawFree.DrawFree();

            // Only the picked SYMBOL is left; no device was drawn.
            Assert.Single(Cad.References());
        }
    }
}
