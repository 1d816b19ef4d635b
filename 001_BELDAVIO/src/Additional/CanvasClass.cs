/*
 * Draws a device icon on a WPF Canvas: a white rectangle with one short line per input pin on the
 * left and one per output pin on the right. Each pin is labelled with its connector info and
 * description, and the icon also shows the system name, manufacturer, model and power. CanvasDraw
 * parses the device's INs and OUTs strings through BlockCalculations, sizes everything from the
 * larger pin count, and places every label through the Text helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BELDAVIO.Additional
{
   public static class CanvasClass
   {
      /// <summary>
      /// Vertical pitch between pin rows; each row Y and both heights are multiples of it.
      /// </summary>
      static private int _betweenLines=15;

      /// <summary>
      /// Метод, отрисовывающий иконку DI
      /// </summary>
      /// <param name="dv">устройство</param>
      /// <param name="BlockCanvas">грид для вставки</param>
      /// <param name="typesOfSignal">коллекция типов сигналов (для фильтрации). Если пустая - отрисовываются все сигналы</param>
      public static void CanvasDraw(Device dv, Canvas BlockCanvas, List<string> typesOfSignal)
      {
         BlockCanvas.Children.Clear();

         int leftBlock = 0;
         int widthBlock = 130;

         var listIns = BlockCalculations.GetConnectors(dv.INs, typesOfSignal);
         var listOuts = BlockCalculations.GetConnectors(dv.OUTs, typesOfSignal);
         // With the true overload this is the larger total pin count of the inputs or the outputs,
         // not a size in mm. Example: 3 inputs and 2 outputs give 3, so the rectangle is 75 high
         // and the canvas 90.
         var BlockHeight = BlockCalculations.BlockHeight(listIns, listOuts,true);

         BlockCanvas.Height = BlockHeight * _betweenLines + 3 * _betweenLines;

         Rectangle BlockRectangle = new Rectangle();
         BlockRectangle.Stroke = Brushes.Black;
         BlockRectangle.Fill = Brushes.White;
         BlockRectangle.Width = widthBlock; //специальное число для красивой отрисовки
         BlockRectangle.Height = BlockHeight * _betweenLines + 2 * _betweenLines;
         BlockCanvas.Children.Add(BlockRectangle);
         // The rectangle spans x 100 to 230, which puts the pin lines at 85–100 and 230–245 on its
         // edges.
         Canvas.SetLeft(BlockRectangle, 100);
         Canvas.SetTop(BlockRectangle, 20);

         Text(105, 5, dv.Sysname, BlockCanvas, "Center");

         int k = 0;
         // k counts pins across all input connectors, so rows continue from one connector to the
         // next, and pin row k lies at y 41 + 15k.
         for (int i = 0; i < listIns.Count; i++)
         {
            for (int j = 0; j < Convert.ToInt32(listIns.ElementAt(i).Quantity); j++)
            {
               Line myLine = new Line();
               myLine.Stroke = Brushes.Black;
               myLine.X1 = 85;
               myLine.X2 = 100;
               myLine.Y1 = 41 + k * _betweenLines;
               myLine.Y2 = 41 + k * _betweenLines;
               myLine.StrokeThickness = 1;
               BlockCanvas.Children.Add(myLine);
               k++;
            }
         }

         int kk = 0;
         for (int i = 0; i < listOuts.Count; i++)
         {
            for (int j = 0; j < Convert.ToInt32(listOuts.ElementAt(i).Quantity); j++)
            {
               Line myLine = new Line();
               myLine.Stroke = Brushes.Black;
               myLine.X1 = 230;
               myLine.X2 = 245;
               myLine.Y1 = 41 + kk * _betweenLines;
               myLine.Y2 = 41 + kk * _betweenLines;
               myLine.StrokeThickness = 1;
               BlockCanvas.Children.Add(myLine);
               kk++;
            }
         }

         Text(105, 17, dv.Manufacturer, BlockCanvas, "Center");
         Text(105, 25, dv.Model, BlockCanvas, "Center");

         Text(105, BlockHeight * _betweenLines + 2 * _betweenLines + 5, dv.Power.ToString() + " W", BlockCanvas, "Center");

         // k is reset so this pass walks the same rows as the lines above. When Quantity is above
         // 1, a two-digit index is appended, so Description "AI" with Quantity 3 gives "AI 01",
         // "AI 02" and "AI 03".
         k = 0;
         for (int i = 0; i < listIns.Count; i++)
         {
            for (int j = Convert.ToInt32(listIns.ElementAt(i).Quantity), w = 0; w < j; w++)
            {
               // A 120-wide right-aligned block that starts at x -25 ends at 95, just left of the
               // pin line.
               Text(-25, 27 + k * _betweenLines, listIns.ElementAt(i).ConnectorInfo, BlockCanvas, "Right");
               Text(105, 33 + k * _betweenLines, (j > 1) ? listIns.ElementAt(i).Description + " " + (w + 1).ToString("D2") : listIns.ElementAt(i).Description, BlockCanvas,
                  "Left");
               k++;
            }
         }

         kk = 0;
         for (int i = 0; i < listOuts.Count; i++)
         {
            for (int j = Convert.ToInt32(listOuts.ElementAt(i).Quantity), w = 0; w < j; w++)
            {
               // Outputs mirror the inputs: the info starts right of the rectangle at 235, and the
               // description is right-aligned so it ends at 225, inside the rectangle.
               Text(235, 27 + kk * _betweenLines, listOuts.ElementAt(i).ConnectorInfo, BlockCanvas, "Left");
               Text(105, 33 + kk * _betweenLines, j > 1 ? listOuts.ElementAt(i).Description + " " + (w + 1).ToString("D2") : listOuts.ElementAt(i).Description, BlockCanvas,
                  "Right");
               kk++;
            }
         }
      }

      /// <summary>
      /// Частный метод для записи текста
      /// </summary>
      /// <param name="x">кордината х</param>
      /// <param name="y">кордината y</param>
      /// <param name="text">текст для вписывания</param>
      /// <param name="BlockCanvas">грид в котором выпоняется отрисовка</param>
      /// <param name="Alignment">выравнивание по Left, Right или Center</param>
      private static void Text(double x, double y, string text, Canvas BlockCanvas, string Alignment)
      {
         // Each block is 120 wide, so Center text at x 105 is centred on 165, the middle of the
         // rectangle. Alignment is compared exactly, and any other string keeps the default
         // alignment.
         TextBlock textBlock = new TextBlock(new Run());
         textBlock.Width = 120; //специальное число для красивой отрисовки
         textBlock.FontSize = 10;
         textBlock.Text = text;
         if (Alignment.Equals("Right"))
         {
            textBlock.TextAlignment = System.Windows.TextAlignment.Right;
         }

         if (Alignment.Equals("Left"))
         {
            textBlock.TextAlignment = System.Windows.TextAlignment.Left;
         }

         if (Alignment.Equals("Center"))
         {
            textBlock.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            textBlock.TextAlignment = System.Windows.TextAlignment.Center;
         }

         textBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0, 0, 0));
         Canvas.SetLeft(textBlock, x);
         Canvas.SetTop(textBlock, y);
         BlockCanvas.Children.Add(textBlock);
      }
   }
}
