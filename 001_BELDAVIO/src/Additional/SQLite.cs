/*
 * Reads device and option data from SQLite databases stored as files in a fixed shared folder, one
 * file per name, each with an .xml extension. Each method opens its own connection for the call
 * and keeps no state between calls. GetDeviceInfo turns one row into a Device and uses GetDouble
 * for the power value. GetHardOptions, GetHardOption and GetSoftOptions read option rows from the
 * file named after the manufacturer. GetInfoSQLite and ReturnList run query text supplied by the
 * caller and return one value or one column.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;

namespace BELDAVIO.Additional
{
   /// <summary>
   /// Класс, описывающий работу с базами данных
   /// </summary>
   public static class SQLite
   {
      /// <summary>
      /// метод, возвращающий объект - устройство
      /// </summary>
      /// <param name="database">имя базы данных</param>
      /// <param name="table">имя таблицы</param>
      /// <param name="manufacturer">производитель</param>
      /// <param name="model">тип устройства</param>
      /// <returns>Устройство</returns>
      public static Device GetDeviceInfo(string database, string table, string manufacturer, string model)
      {
          //главной функционал - запросы из базы
          //при запросах возвращаемые значения разделены знаком "?"

          //создадим устройство
          Device dv = new Device();
         
         // Without the file, the Device comes back with null strings and Power 0, the same result
         // as when no row matches.
         if (System.IO.File.Exists("C:\\Users\\Public\\SharedLibrary\\" + database + ".xml"))
         {
            using (var con = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + database + ".xml;Version=3"))
            {
               con.Open();
               using (var command = con.CreateCommand())
               {
                  // All columns are joined into one string with "?" between them. A "?" inside a
                  // value would shift the fields. A NULL column is read as an empty string.
                  command.CommandText = @"SELECT ifnull(Manuf, '') || '?' || ifnull(Mod, '') || '?' || ifnull(Sysname, '') || '?' || ifnull(INs, '') || '?' || ifnull(OUTs, '') || '?' || ifnull(Power, '') || '?' || ifnull(Options, '') || '?' || ifnull(Type, '') || '?' ||
                  ifnull(Options_Hard, '') || '?' || ifnull(User, '') || '?' || ifnull(Comment, '') FROM '"+ table.Replace("'", "''") + "' WHERE upper(Model) = @model";
                  // Only the model can be bound, and the table name is spliced into the text with
                  // any single quotes doubled. The model is upper-cased on both sides, so "ab-1"
                  // finds a row stored as "AB-1".
                  command.Parameters.AddWithValue("@model", model.ToUpper());
                  command.CommandType = CommandType.Text;
                  // ExecuteScalar takes the first matching row only. When no row matches, an
                  // empty Device is returned, as for a missing file.
                  var scalar = command.ExecuteScalar();
                  if (scalar == null)
                     return dv;
                  var strDevInf = scalar.ToString();

                     //на выходе строка со значениями через "?"

                     //присваиваем полям устройства соответсвующие значения из строки
                     string[] devInfo = strDevInf.Split(new char[] {'?'});
                  // Fields come back in SELECT order, eleven in all, at indexes 0 to 10. Power
                  // goes through GetDouble, so "12,5" becomes 12.5, and an empty or non-numeric
                  // value becomes 0.
                  dv.Manufacturer = devInfo[0];
                  dv.Model = devInfo[1];
                  dv.Sysname = devInfo[2];
                  dv.INs = devInfo[3];
                  dv.OUTs = devInfo[4];
                  dv.Power = GetDouble(devInfo[5], 0);
                  dv.SoftOptions = devInfo[6];
                  dv.BlockForm = devInfo[7];
                  dv.HardOptions = devInfo[8];
                  // FullName uses the caller's arguments and BlockName uses the stored values, so
                  // the two differ when the spelling differs. Manufacturer "acme" with model "x1"
                  // gives "acmex1_1", while stored "ACME" and "X1" give "ACMEX1_1". The database
                  // argument only selects the file.
                  dv.FullName = manufacturer + model + "_1";
                  dv.BlockName = dv.Manufacturer + dv.Model + "_1";
                  dv.User = devInfo[9];
                  dv.Comment = devInfo[10];
               }
               con.Close();
            }
         }
         return dv;
      }

      /// <summary>
      /// Accepts a comma or a point as the decimal mark by turning every comma into a point before
      /// parsing with "." as the separator. So "1,5" and "1.5" both give 1.5, while "1.234,5"
      /// becomes "1.234.5" and yields defaultValue. NumberStyles.Any also allows surrounding
      /// spaces, a sign or an exponent.
      /// </summary>
      public static double GetDouble(string value, double defaultValue)
      {
         value = value.Replace(",", ".");
         if (!double.TryParse(value, NumberStyles.Any, new NumberFormatInfo { NumberDecimalSeparator = "." }, out double
            result))
            return defaultValue;
         return result;
      }

      /// <summary>
      /// Метод, возвращающий значение из базы sqlite
      /// </summary>
      /// <param name="Database">база данных</param>
      /// <param name="commandText">запрос</param>
      /// <returns>Строку</returns>
      public static string GetInfoSQLite(string Database, string commandText)
      {
         //метод использует простейший sql запрос. его результат строка.
         string dbstr;
         // Returns "" when the file is missing, when the query yields no row, or when execution
         // raises a SQLiteException. With no row, ExecuteScalar returns null, so ToString throws
         // the caught NullReferenceException; a DBNull value also becomes "". Only execution is
         // guarded, so an error while opening the connection propagates.
         if (System.IO.File.Exists("C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml"))
         {
            using (var con = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + Database + ".xml;Version=3"))
            {
               con.Open();
               using (var command = con.CreateCommand())
               {
                  // The text runs exactly as passed, so the caller must build and escape it.
                  command.CommandText = commandText;
                  command.CommandType = CommandType.Text;
                  try
                  {
                     dbstr = command.ExecuteScalar().ToString();
                  }
                  catch (SQLiteException)
                  {
                     dbstr = "";
                  }
                  catch (NullReferenceException)
                  {
                     dbstr = "";
                  }
               }
               con.Close();
            }
         }
         else
         {
            dbstr = "";
         }

         return dbstr;
      }

      /// <summary>
      /// Метод, возвращающий коллекцию строк из результата запроса
      /// </summary>
      /// <param name="connection">строка подключения</param>
      /// <param name="command">запрос</param>
      ///  <param name="whatToParse">поле для извлечения</param>
      /// <returns>Коллекцию строк</returns>
      public static List<string> ReturnList(string connection, string command, string whatToParse)
      {
         // Unlike the other methods, this takes a full connection string rather than a file name.
         // Each row adds its whatToParse column as a string, with NULL becoming "", and no rows
         // give an empty list.
         var strList = new List<string>();
         using (var con = new SQLiteConnection(connection))
         {
            con.Open();
            using (var comm = con.CreateCommand())
            {
               comm.CommandText = command;
               comm.CommandType = CommandType.Text;
               SQLiteDataReader reader = comm.ExecuteReader();

               while (reader.Read())
               {
                  strList.Add(Convert.ToString(reader[whatToParse]));
               }
               con.Close();
            }

            return strList;
         }
      }

      /// <summary>
      /// Метод, возвращающий коллекцию жёстких опций устройства
      /// </summary>
      /// <param name="manufacturer">производитель</param>
      /// <param name="model">тип устройства</param>
      /// <returns>Коллекцию типа HardOption</returns>
      public static List<HardOption> GetHardOptions(string manufacturer, string model)
      {
         // Opens the file named after the manufacturer and matches Options_Hard rows
         // case-insensitively on both Manufacturer and Model. Each row becomes a HardOption, with
         // NULL columns read as empty strings.
         var HardOptions = new List<HardOption>();

         using (var con = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3"))
         {
            con.Open();
            using (var command = con.CreateCommand())
            {
               command.CommandText = "select * from Options_Hard WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
               command.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
               command.Parameters.AddWithValue("@model", model.ToUpper());
               command.CommandType = CommandType.Text;
               SQLiteDataReader reader = command.ExecuteReader();
               while (reader.Read())
               {
                  var tempOpt = new HardOption
                  {
                     Manufacturer = reader["Manufacturer"].ToString(),
                     Model = reader["Model"].ToString(),
                     INs = reader["INs"].ToString(),
                     OUTs = reader["OUTs"].ToString(),
                     Comment = reader["Comment"].ToString(),
                     Power = reader["Power"].ToString(),
                     OptName = reader["OptName"].ToString(),
                     Mod = reader["Mod"].ToString()
                  };
                  HardOptions.Add(tempOpt);
               }
            }
            con.Close();
         }

         return HardOptions;
      }

      /// <summary>
      /// The model argument is matched against OptName case-insensitively, with no filter on
      /// manufacturer or model inside the file. Every matching row overwrites the same object, so
      /// the last row read wins, and no match returns a HardOption with null properties.
      /// </summary>
      public static HardOption GetHardOption(string manufacturer, string model)
      {
         var HardOption = new HardOption();

         using (var con = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3"))
         {
            con.Open();
            using (var command = con.CreateCommand())
            {
               command.CommandText = "select * from Options_Hard WHERE upper(OptName) = @optName";
               command.Parameters.AddWithValue("@optName", model.ToUpper());
               command.CommandType = CommandType.Text;
               SQLiteDataReader reader = command.ExecuteReader();
               while (reader.Read())
               {
                  HardOption.Manufacturer = reader["Manufacturer"].ToString();
                  HardOption.Model = reader["Model"].ToString();
                  HardOption.INs = reader["INs"].ToString();
                  HardOption.OUTs = reader["OUTs"].ToString();
                  HardOption.Comment = reader["Comment"].ToString();
                  HardOption.Power = reader["Power"].ToString();
                  HardOption.OptName = reader["OptName"].ToString();
               }
            }
            con.Close();
         }

         return HardOption;
      }

      /// <summary>
      /// Метод, возвращающий коллекцию мягких опций устройства
      /// </summary>
      /// <param name="manufacturer">производитель</param>
      /// <param name="model">тип устройства</param>
      /// <returns>Коллекцию типа SoftOption</returns>
      public static List<SoftOption> GetSoftOptions(string manufacturer, string model)
      {
         // Follows the same pattern as GetHardOptions over the Options table, but copies only
         // manufacturer, model, comment and option name.
         var softOptions = new List<SoftOption>();

         using (var con = new SQLiteConnection("Data Source=C:\\Users\\Public\\SharedLibrary\\" + manufacturer + ".xml;Version=3"))
         {
            con.Open();
            using (var command = con.CreateCommand())
            {
               command.CommandText = "select * from Options WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
               command.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
               command.Parameters.AddWithValue("@model", model.ToUpper());
               command.CommandType = CommandType.Text;
               SQLiteDataReader reader = command.ExecuteReader();
               while (reader.Read())
               {
                  var tempOpt = new SoftOption
                  {
                     Manufacturer = reader["Manufacturer"].ToString(),
                     Model = reader["Model"].ToString(),
                     Comment = reader["Comment"].ToString(),
                     OptName = reader["OptName"].ToString()
                  };
                  softOptions.Add(tempOpt);
               }
            }
            con.Close();
         }

         return softOptions;
      }
   }
}
