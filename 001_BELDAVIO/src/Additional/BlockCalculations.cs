using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BELDAVIO.Additional
{
   
   /// <summary>
   /// Класс,описывающий работу с иконками. Вычисление свойств блоков и тд.
   /// </summary>
   public static class BlockCalculations
   {
      /// <summary>
      /// Matches items shaped like LAYER:COUNT_INFO(DESCRIPTION, each ending at a backslash. Group
      /// 2 is the layer, group 4 the count, group 6 the info and group 10 the description.
      /// </summary>
      private static Regex _connectorsRegex = new Regex(
         "((.[^:]+)(:)(\\d+)(_)((^$)|([^(]*))?([(])(.[^\\\\]*)?([\\\\])?)");
      /// <summary>
      /// Метод, возвращающий коллекцию соединителей блока.
      /// </summary>
      /// <param name="connectors">строка из дб</param>
      /// <param name="typesOfSignal">тип коннектора (AI, BI, DI всл. A0020)</param>
      /// <returns></returns>
      public static List<Connector> GetConnectors(string connectors, List<string> typesOfSignal)
      {
         // An empty or null string gives an empty list, not an error.
         var cons = new List<Connector>();
         if (string.IsNullOrEmpty(connectors)) return cons;
         if (_connectorsRegex.IsMatch(connectors))
         {
            var matchCollection = _connectorsRegex.Matches(connectors);
            foreach (Match matchConnectors in matchCollection)
            {
               // Matching each value again gives the groups for that single item.
               var connector = _connectorsRegex.Match(matchConnectors.Value);
               var myConnector = new Connector();
               myConnector.Layer = connector.Groups[2].Value;
               myConnector.Quantity = connector.Groups[4].Value;
               myConnector.ConnectorInfo = connector.Groups[6].Value;
               myConnector.Description = connector.Groups[10].Value;
               // An empty filter list keeps every connector. Otherwise only layers in the list are
               // kept, compared exactly.
               if (typesOfSignal.Count == 0)
               {
                  cons.Add(myConnector);
                  
               }
               else
               {
                  if(typesOfSignal.Contains(myConnector.Layer)) cons.Add(myConnector);
               }
            }
         }

         return cons;
      }

      /// <summary>
      /// Метод, вычисляющий высоту иконки
      /// </summary>
      /// <param name="listIns">Входы</param>
      /// <param name="listOuts">Выходы</param>
      /// <returns>Высоту мм</returns>
      public static double BlockHeight(List<Connector> listIns,List<Connector> listOuts)
      {
         // Quantity must be a valid integer string, or Convert throws. A null Quantity counts as
         // 0.
         var inputs = listIns.Sum(x => Convert.ToInt32(x.Quantity));
         var outputs = listOuts.Sum(x => Convert.ToInt32(x.Quantity));
         // The larger side sets the height: 4 per connector plus 8. For example, 3 inputs and 5
         // outputs give 5*4+8 = 28.
         return inputs < outputs ? outputs * 4 + 8 : inputs * 4 + 8;
      }

      /// <summary>
      /// Метод, вычисляющий высоту иконки
      /// </summary>
      /// <param name="listIns">Входы</param>
      /// <param name="listOuts">Выходы</param>
      /// <param name="Quantity">перегрузка </param>
      /// <returns>Высоту мм</returns>
      public static double BlockHeight(List<Connector> listIns, List<Connector> listOuts,bool Quantity)
        {
            
            var inputs = listIns.Sum(x => Convert.ToInt32(x.Quantity));
            var outputs = listOuts.Sum(x => Convert.ToInt32(x.Quantity));
            // The flag is only used to select this overload. It returns the larger connector count
            // without scaling, for the caller to multiply.
            return inputs < outputs ? outputs  : inputs ;
        }
   }
}
