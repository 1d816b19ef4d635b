using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using DrawRack;

namespace Scientific.Tests
{
    /// <summary>
    /// 001's Imports tab (part 2). Its handlers are WPF window methods, which Mono can't run; the
    /// tests go to the classes they call.
    /// </summary>
    public class BeldavioImportsTests
    {
        [Fact]
        public void BlockItself_PlacesASchematicItemIntoItsRackView()
        {
            var doc = Cad.NewDrawing();
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Cad.Insert(tr, "R1_1", 0, 0, "RACKNAME", "R1", "RACKVIEW", "REAR", "SIZE", "42");
                tr.Commit();
            }
            var device = new GalririoItemCoordinates { Type = "Device", Sysname = "SW01", Manufacturer = "Acme", Model = "Switch 24", IP = "10.0.0.1", Power = "150 W", Location = "R1, Unit 11, Rear" };
            var panel = new GalririoItemCoordinates { Type = "Patch Panel", Sysname = "PP01", Manufacturer = "", Model = "Width 480, Depth 50, Height 44", Location = "R1, Unit 20, Rear" };

            new BlockItself(4.4, 48.26, 30, device, "R1", 11, "Rear", "Device", new List<string> { "Licence" }, new List<string> { "PSU" });
            new BlockItself(4.4, 48, 5, panel, "R1", 20, "Rear", panel.Type, new List<string>(), new List<string>());

            var drawn = Cad.References().Where(r => r.attributes.ContainsKey("RACK")).Select(r => r.attributes).ToList();
            Assert.Equal(("SW01", "Acme Switch 24", "150 W", "PSU", "Licence", "R1, Unit 11, REAR"),
                (drawn[0]["SYSNAME"].TextString, drawn[0]["MODEL"].TextString, drawn[0]["POWER"].TextString, drawn[0]["HARD OPTION 1"].TextString, drawn[0]["OPTION 1"].TextString, drawn[0]["LOCATION"].TextString));
            Assert.Equal(("PP01", "R1, Unit 20, REAR"), (drawn[1]["PATCHNAME"].TextString, drawn[1]["LOCATION"].TextString));
        }
    }
}
