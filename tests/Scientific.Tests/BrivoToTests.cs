/*
 * Checks the bill of materials that BrivoTo builds from picked drawing objects. A drawing written
 * as text is opened, and three lookup tables are filled with descriptions. The selection is then
 * answered by handle, and the view-model's rows are compared as
 * Type|Sysname|Model|Description|Quantity strings. The expected list fixes the order: rack, then
 * devices by sysname with each device's soft and then hard option after it, then the termination
 * panel, then the assignments.
 */
using System.IO;
using System.Linq;
using Xunit;
using Application = ZwSoft.ZwCAD.ApplicationServices.Application;

namespace Scientific.Tests
{
    /// <summary>
    /// 010. GetInfo opens the WPF window GetRackInfo_wpf, which can't run under Mono; its content is
    /// the view-model BrivoTo, which the test creates as the window does.
    /// </summary>
    public class BrivoToTests
    {
        const string Drawing = @"
RegAppTableRecord Name=GALRIRIOEquipmentAssignment
BlockTableRecord Name=SYMBOL
End
BlockTableRecord Name=*Model_Space
  BlockReference Handle=20 Block=SYMBOL
    AttributeReference Tag=RACKNAME TextString=R1
    AttributeReference Tag=SIZE TextString=42
    AttributeReference Tag=DEPTH TextString=600
  BlockReference Handle=30 Block=SYMBOL
    XData 1001 GALRIRIOEquipmentAssignment
    XData 1000 Cable
    XData 1000 ""Cat6 patch cord""
    XData 1000 2
    XData 1000 Tool
    XData 1000 ""Rack screws""
    XData 1000 1
    AttributeReference Tag=SYSNAME TextString=SW01
    AttributeReference Tag=MODEL TextString=""Acme Switch 24""
    AttributeReference Tag=LOCATION TextString=""R1, Unit 12, FRONT""
    AttributeReference Tag=""HARD OPTION1"" TextString=PSU
    AttributeReference Tag=OPTION1 TextString=L3
  BlockReference Handle=40 Block=SYMBOL
    AttributeReference Tag=SYSNAME TextString=RT01
    AttributeReference Tag=MODEL TextString=""Acme Router 2""
    AttributeReference Tag=LOCATION TextString=""R1, Unit 3, FRONT""
  BlockReference Handle=50 Block=SYMBOL
    AttributeReference Tag=TERMNAME TextString=T01
    AttributeReference Tag=LOCATION TextString=""R1, Unit 7, FRONT""
    AttributeReference Tag=TERMHEIGHT TextString=2
    AttributeReference Tag=TERMWIDTH TextString=483
    AttributeReference Tag=""FULL DESCRIPTION"" TextString=""24 x RJ45;""
    AttributeReference Tag=TERMDEPTH TextString=100
  BlockReference Handle=60 Block=SYMBOL
    AttributeReference Tag=SYSNAME TextString=SW02
    AttributeReference Tag=MODEL TextString=""Acme Switch 24""
    AttributeReference Tag=LOCATION TextString=""R2, Unit 1, FRONT""
  BlockReference Handle=80 Block=SYMBOL
    AttributeReference Tag=SYSNAME TextString=SW01
    AttributeReference Tag=MODEL TextString=""Acme Switch 24""
    AttributeReference Tag=LOCATION TextString=""R1, Unit 12, REAR""
    AttributeReference Tag=""HARD OPTION1"" TextString=PSU
    AttributeReference Tag=OPTION1 TextString=L3
  BlockReference Handle=90 Block=SYMBOL
    AttributeReference Tag=SYSNAME TextString=GW01
    AttributeReference Tag=MODEL TextString=Gateway
  BlockReference Handle=A0 Block=SYMBOL
    AttributeReference Tag=SYSNAME TextString=PC01
  Line Handle=70 EndPoint=10,0,0
    XData 1001 GALRIRIOEquipmentAssignment
    XData 1000 Cable
    XData 1000 ""Cat6 patch cord""
    XData 1000 3
End";

        /// <summary>
        /// Writes the drawing text to a fresh temporary file and opens it through the document
        /// manager, so the view-model reads it.
        /// </summary>
        static void Open()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, Drawing);
            Application.DocumentManager.Open(file);
        }

        [Fact]
        public void BrivoTo_ListsTheSelectionsBillOfMaterials_OptionsAfterTheirDevice_AssignmentsMergedByDescription()
        {
            // The MODEL attribute Acme Switch 24 must find this row, manufacturer Acme and model
            // Switch 24, for SW01 to show Access switch.
            SharedLibrary.Table("Acme", "Full_Table (Manufacturer TEXT, Model TEXT, Comment TEXT)",
                new object[] { "Acme", "Switch 24", "Access switch" }, new object[] { "Acme", "Router 2", "Edge router" });
            // The HARD OPTION1 value PSU takes its description from this table, and the OPTION1
            // value L3 from the Options table below.
            SharedLibrary.Table("Acme", "Options_Hard (Manufacturer TEXT, Model TEXT, OptName TEXT, Comment TEXT)",
                new object[] { "Acme", "Switch 24", "PSU", "Spare power supply" });
            SharedLibrary.Table("Acme", "Options (Manufacturer TEXT, Model TEXT, OptName TEXT, Comment TEXT)",
                new object[] { "Acme", "Switch 24", "L3", "Layer 3 licence" });
            Open();
            // SW01 is selected in its front and rear views (30, 80): it and its options are listed once.
            // GW01's model is one word and PC01 has none: both get the placeholder description.
            Cad.Answers("20 30 40 50 70 80 90 A0");

            // Each row is flattened into one pipe-joined string, so the whole list, order
            // included, is compared in one assertion.
            var items = new BrivoTo.BrivoTo().GalririoItems
                .Select(i => string.Join("|", i.Type, i.Sysname, i.Model, i.Description, i.Quantity)).ToArray();

            // The rack's model and description are built from SIZE 42 and DEPTH 600. T01's model
            // is built from its width, height and depth, and its description is FULL DESCRIPTION
            // without the trailing semicolon. The option rows are named after their device.
            Assert.Equal(new[]
            {
                "Rack|R1|Rack, Height is 42 units, Depth is 600|Rack, Height is 42 units, Depth is 600|1",
                "Device|GW01|Gateway|Description|1",
                "Device|PC01||Description|1",
                "Device|RT01|Acme Router 2|Edge router|1",
                "Device|SW01|Acme Switch 24|Access switch|1",
                "Soft Option|SW01 Soft Option|L3|Layer 3 licence|1",
                "Hard Option|SW01 Hard Option|PSU|Spare power supply|1",
                "Termination Panel|T01|Termination Panel, Width is 483, Height is 2, Depth is 100|24 x RJ45|1",
                "Cable||Cat6 patch cord||5",
                "Tool||Rack screws||1",
            }, items);
        }
    }
}
