namespace BELDAVIO.Additional
{
   /// <summary>
   /// Класс, представялющий жёсткие опции
   /// </summary>
   public class HardOption
   {
      /// <summary>
      /// One row of the Options_Hard table. Power is kept as raw text.
      /// </summary>
      public string Manufacturer { get; set; }
      public string Model { get; set; }
      public string OptName { get; set; }
      public string Comment { get; set; }
      public string INs { get; set; }
      public string OUTs { get; set; }
      public string Power { get; set; }
      /// <summary>The model name the option gives a device whose own Mod is "No".</summary>
      public string Mod { get; set; }
   }
}
