using Xunit;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace Scientific.Tests
{
    public class LocationChangerTests
    {
        [Fact]
        public void SetXData_RegistersItsRegAppAndWritesUnderIt()
        {
            var doc = Cad.NewDrawing();
            ObjectId cardId;
            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                cardId = Cad.Insert(tr, "CARD", 0, 0).ObjectId;
                tr.Commit();
            }

            // No RegApp is registered beforehand; SetXData has to do it.
            LocationChanger.XData.SetXData("GALRIRIOFrameCard", "FR01,Input,Slot.001", cardId);

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                Assert.True(((RegAppTable)tr.GetObject(doc.Database.RegAppTableId, OpenMode.ForRead)).Has("GALRIRIOFrameCard"));
                TypedValue[] data = tr.GetObject(cardId, OpenMode.ForRead).GetXDataForApplication("GALRIRIOFrameCard").AsArray();
                // The commas stay inside one string value; nothing is split.
                Assert.Equal(new object[] { "GALRIRIOFrameCard", "FR01,Input,Slot.001" }, new[] { data[0].Value, data[1].Value });
            }
        }
    }
}
