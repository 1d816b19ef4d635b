 /*
  * Plain data holder grouping an object id, a MyCircle record and a second object id.
  */
 using ZwSoft.ZwCAD.DatabaseServices;

namespace BELDAVIO
{
    public class AllObjectIds
    {
        public ObjectId ObjId { get; set; }
        public MyCircle MyCircle { get; set; }
        public ObjectId BR { get; set; }
    }
}
