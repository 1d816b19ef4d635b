 /*
  * Plain data holder pairing a Line entity with a double distance.
  */
 using ZwSoft.ZwCAD.DatabaseServices;

namespace BELDAVIO
{
    public class MyLine
    {
        public Line LN { get; set; }
        public double Distance { get; set; }
    }
}
