/*
 * Reads device data from SQLite database files kept in a fixed shared folder; each database name
 * passed in is opened as a file with an .xml extension. GetDeviceInfo fetches one row as a
 * '?'-joined string and maps it onto a Device, using GetDouble for the power figure. getInfoSQLite
 * runs a given query and returns its first value as text.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.IO;

namespace Scheme_Manager.BELDAVIOLight.Additional
{
    public static class SQLite
    {
        /// <summary>
        /// The manufacturer argument is used only to build FullName; the model selects the row and
        /// is compared in upper case on both sides.
        /// </summary>
        public static Device GetDeviceInfo(string database, string table, string manufacturer, string model)
        {
            Device device = new Device();

            using (var con = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + database + ".xml;Version=3"))
            {
                con.Open();
                using (var cmd = con.CreateCommand())
                {
                    // Fields are joined with '?' and split apart again, so a value containing '?'
                    // shifts the following fields. A NULL column is read as an empty string. The
                    // table name is quoted with doubled single quotes; the model is bound as a
                    // parameter.
                    cmd.CommandText = @"SELECT ifnull(Manuf, '') || '?' || ifnull(Mod, '') || '?' || ifnull(Sysname, '') || '?' || ifnull(INs, '') || '?' || ifnull(OUTs, '') || '?' || ifnull(Power, '') || '?' || ifnull(Options, '') || '?' || ifnull(Type, '') || '?' || ifnull(Options_Hard, '') || '?' || ifnull(User, '') || '?' || ifnull(Comment, '') FROM '" + table.Replace("'", "''") + "' WHERE upper(Model) = @model";
                    cmd.Parameters.AddWithValue("@model", model.ToUpper());
                    cmd.CommandType = System.Data.CommandType.Text;
                    // With no matching row an empty Device is returned. With several rows only
                    // the first is used.
                    object scalar = cmd.ExecuteScalar();
                    if (scalar == null) return device;
                    string text = scalar.ToString();
                    // Index order follows the SELECT list: 0 Manuf, 1 Mod, 2 Sysname, 3 INs, 4
                    // OUTs, 5 Power, 6 Options, 7 Type, 8 Options_Hard, 9 User, 10 Comment.
                    string[] tempArr = text.Split('?');

                    device.Manufacturer = tempArr[0];
                    device.Model = tempArr[1];
                    device.Sysname = tempArr[2];
                    device.INs = tempArr[3];
                    device.OUTs = tempArr[4];
                    device.Power = GetDouble(tempArr[5], 0.00);
                    device.SoftOptions = tempArr[6];
                    device.BlockForm = tempArr[7];
                    device.HardOptions = tempArr[8];
                    device.FullName = manufacturer + model + "_1";
                    device.BlockName = device.Manufacturer + device.Model + "_1";
                    device.User = tempArr[9];
                    device.Comment = tempArr[10];
                }
                con.Close();
            }

            return device;
        }

        /// <summary>
        /// Accepts either ',' or '.' as the decimal mark by turning commas into dots before
        /// parsing, so 1,5 and 1.5 both give 1.5. When parsing fails, TryParse sets result to 0,
        /// and that value is returned.
        /// </summary>
        public static double GetDouble(string value, double defaultValue)
        {
            value = value.Replace(",", ".");
            double result;
            double.TryParse(value, System.Globalization.NumberStyles.Any, new System.Globalization.NumberFormatInfo { NumberDecimalSeparator = "." }, out result);
            return result;
        }

        /// <summary>
        /// Returns the first column of the first row as text. It returns an empty string when the
        /// file is absent, when the query raises a SQLiteException, or when no row comes back
        /// (ExecuteScalar gives null, and the NullReferenceException from ToString is caught).
        /// </summary>
        public static string getInfoSQLite(string Database, string commandText)
        {
            string text;
            if (File.Exists(@"C:\Users\Public\SharedLibrary\" + Database + ".xml"))
            {
                using (var con = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + Database + ".xml;Version=3"))
                {
                    con.Open();
                    using (var cmd = con.CreateCommand())
                    {
                        cmd.CommandText = @commandText;
                        cmd.CommandType = System.Data.CommandType.Text;
                        try
                        {
                            text = cmd.ExecuteScalar().ToString();
                        }
                        catch (SQLiteException)
                        { 
                            text = "";
                        }
                        catch (NullReferenceException)
                        {
                            text = "";
                        }
                    }
                    con.Close();
                }
            }
            else
            {
                text = "";
            } 
            return text;
        }
    }
}
