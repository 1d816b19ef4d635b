namespace BELDAVIO.Additional
{
   /// <summary>
   /// Класс, представялющий мягкие опции
   /// </summary>
   public class SoftOption
   {
      /// <summary>
      /// One row of the Options table.
      /// </summary>
      public string Manufacturer { get; set; }
      public string Model { get; set; }
      public string OptName { get; set; }
      public string Comment { get; set; }
   }
}
