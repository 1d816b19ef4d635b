/*
 * Value converter that shows a number at 80 percent of its value and turns an edited value back by
 * dividing by 0.8.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Scheme_Manager
{
    public class PercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return 0;
            string s = value.ToString();
            double fromdouble;
            int toInt = 0;
            try
            {
                fromdouble = System.Convert.ToDouble(s);
                toInt = System.Convert.ToInt32(fromdouble);
            }
            catch
            {
                // If parsing under the current culture fails, the text is retried with a comma as
                // the decimal separator; a second failure throws to the caller.
                s = s.Replace(".", ",");
                fromdouble = System.Convert.ToDouble(s);
                toInt = System.Convert.ToInt32(fromdouble);
            }
            // Example: "125.6" rounds to 126, then 126 * 0.8 = 100.8 truncates to 100.
            int result = (int)(toInt * 0.8);

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The input must be an integer string. Example: 100 / 0.8 = 125, cast to int.
            int result = (int)(int.Parse(value.ToString(), CultureInfo.InvariantCulture) / (0.8));
            return result;
        }
    }
}
