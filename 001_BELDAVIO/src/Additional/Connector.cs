/*
 * Holds one parsed connector: signal layer, pin count as text, info and description.
 */
namespace BELDAVIO.Additional
{
   /// <summary>
   /// Класс, описывающий соединитель
   /// </summary>
   public class Connector
   {
      public string Layer { get; set; }
      public string Quantity { get; set; }
      public string ConnectorInfo { get; set; }
      public string Description { get; set; }
   }
}
