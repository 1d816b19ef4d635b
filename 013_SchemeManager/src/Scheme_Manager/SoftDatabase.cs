/*
 * Reads device and option records from per-manufacturer SQLite database files, which are kept in a
 * shared library folder with the .xml extension. The option lookups pick the file from the
 * manufacturer name and compare text case-insensitively by upper-casing both the column and the
 * parameter. The generic helpers take a caller-built connection string and SQL text. Every call
 * opens its own connection and closes it before returning, and the parameter and attribute readers
 * open a second connection per row through ReturnValue while their own reader is still open.
 * GetDatabaseCache walks every file to build flat in-memory device and option lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Scheme_Manager.BELDAVIOLight.Additional;
using System.Data.SQLite;
using System.Data.OleDb;
using Scheme_Manager.Attributes.Classes;

namespace Scheme_Manager
{
    public static class SoftDatabase
    {
        /// <summary>
        /// Returns every Options_Hard row whose manufacturer and model match, ignoring case, or an
        /// empty list when none match. The manufacturer string both names the file and filters the
        /// rows, so passing abc opens abc.xml and compares against ABC.
        /// </summary>
        public static List<HardOption> GetHardOptions(string manufacturer, string model)
        {
            List<HardOption> list = new List<HardOption>();
            using (SQLiteConnection Conn = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + manufacturer + ".xml" + ";Version=3"))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    // ORDER BY only matters when stored manufacturer spellings differ in case,
                    // because the WHERE clause already makes all returned rows equal after
                    // upper-casing.
                    cmd.CommandText = "select * from Options_Hard" + " WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
                    cmd.Parameters.AddWithValue("@model", model.ToUpper());
                    cmd.CommandType = CommandType.Text;

                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        HardOption hardOption = new HardOption();
                        hardOption.Manufacturer = dr["Manufacturer"].ToString();
                        hardOption.Model = dr["Model"].ToString();
                        hardOption.INs = dr["INs"].ToString();
                        hardOption.OUTs = dr["OUTs"].ToString();
                        hardOption.Comment = dr["Comment"].ToString();
                        hardOption.Power = dr["Power"].ToString();
                        hardOption.OptName = dr["OptName"].ToString();
                        list.Add(hardOption);
                    }
                }
                Conn.Close();
            }
            return list;
        }

        /// <summary>
        /// Matches the model argument against OptName rather than Model; the manufacturer only
        /// selects the file. Each row read overwrites the same object, so with several matches the
        /// last row's values are returned. With no match, the freshly constructed HardOption comes
        /// back unchanged.
        /// </summary>
        public static HardOption GetHardOption(string manufacturer, string model)
        {
            HardOption hardOption = new HardOption() ;
            using (SQLiteConnection Conn = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + manufacturer + ".xml" + ";Version=3"))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = "select * from Options_Hard" + " WHERE upper(OptName) = @model";
                    cmd.Parameters.AddWithValue("@model", model.ToUpper());
                    cmd.CommandType = CommandType.Text;

                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        
                        hardOption.Manufacturer = dr["Manufacturer"].ToString();
                        hardOption.Model = dr["Model"].ToString();
                        hardOption.INs = dr["INs"].ToString();
                        hardOption.OUTs = dr["OUTs"].ToString();
                        hardOption.Comment = dr["Comment"].ToString();
                        hardOption.Power = dr["Power"].ToString();
                        hardOption.OptName = dr["OptName"].ToString();

                    }
                }
                Conn.Close();
            }
            return hardOption;
        }

        /// <summary>
        /// Does the same lookup as GetHardOptions but against the Options table, and fills only
        /// manufacturer, model, comment and option name.
        /// </summary>
        public static List<SoftOption> GetSoftOptions(string manufacturer, string model)
        {
            List<SoftOption> list = new List<SoftOption>();
            using (SQLiteConnection Conn = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + manufacturer + ".xml" + ";Version=3"))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = "select * from Options" + " WHERE upper(Manufacturer) = @manufacturer AND upper(Model) = @model ORDER BY Manufacturer";
                    cmd.Parameters.AddWithValue("@manufacturer", manufacturer.ToUpper());
                    cmd.Parameters.AddWithValue("@model", model.ToUpper());
                    cmd.CommandType = CommandType.Text;

                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        SoftOption softOption = new SoftOption();
                        softOption.Manufacturer = dr["Manufacturer"].ToString();
                        softOption.Model = dr["Model"].ToString();
                        softOption.Comment = dr["Comment"].ToString();
                        softOption.OptName = dr["OptName"].ToString();
                        list.Add(softOption);
                    }
                }
                Conn.Close();
            }
            return list;
        }

        /// <summary>
        /// Executes the command text verbatim with no parameters, so callers must build and escape
        /// any literals themselves. Exceptions from opening or executing propagate to the caller.
        /// </summary>
        public static void RunQuery(string connection, string command)
        {
            using (SQLiteConnection Conn = new SQLiteConnection(connection))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                Conn.Close();
            }
        }

        /// <summary>
        /// Returns the first column of the first row as text. ExecuteScalar yields null when there
        /// are no rows, and the ToString call then throws. That case and any other failure,
        /// including a bad connection string, is caught and turned into an empty string, so callers
        /// cannot tell a missing row from an error. A DBNull result also becomes an empty string.
        /// </summary>
        public static string ReturnValue(string connection, string command)
        {
            string value = "";
            try
            {
                using (SQLiteConnection Conn = new SQLiteConnection(connection))
                {
                    Conn.Open();
                    using (SQLiteCommand cmd = Conn.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        value = cmd.ExecuteScalar().ToString();
                    }
                    Conn.Close();
                }
                return value;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Does the same scalar read as ReturnValue, but falls back to the literal Description
        /// instead of an empty string when there is no row or any failure occurs.
        /// </summary>
        public static string GetSecription(string connection, string command)
        {
            string value = "Description";
            try
            {
                using (SQLiteConnection Conn = new SQLiteConnection(connection))
                {
                    Conn.Open();
                    using (SQLiteCommand cmd = Conn.CreateCommand())
                    {
                        cmd.CommandText = command;
                        cmd.CommandType = CommandType.Text;
                        value = cmd.ExecuteScalar().ToString();
                    }
                    Conn.Close();
                }
                return value;
            }
            catch (Exception)
            {
                return "Description";
            }
        }

        /// <summary>
        /// Collects the single column named by whatToParse from every row, in query order. Unlike
        /// the scalar helpers, nothing here is caught, so a missing column makes the reader's
        /// indexer throw to the caller.
        /// </summary>
        public static List<string> ReturnList(string connection, string command, string whatToParse)
        {
            List<string> list = new List<string>();
            using (SQLiteConnection Conn = new SQLiteConnection(connection))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        // Convert.ToString turns a database null into an empty string rather than
                        // throwing.
                        list.Add(Convert.ToString(dr[whatToParse]));
                    }
                }
                Conn.Close();
                return list;
            }
        }

        /// <summary>
        /// Each row's parameter column holds a key into the Parameters table. A separate
        /// ReturnValue call per row resolves that key to the row's parameter text, which is empty
        /// when the key has no match or the lookup fails.
        /// </summary>
        public static List<Parameter> ReturnParameters(string connection, string command)
        {
            List<Parameter> param = new List<Parameter>();
            using (SQLiteConnection Conn = new SQLiteConnection(connection))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        Parameter parameter = new Parameter();
                        parameter.Manufacturer = dr["manufacturer"].ToString();
                        parameter.Model = dr["model"].ToString();
                        parameter.Value = dr["value"].ToString();
                        // Doubling single quotes keeps the id inside the quoted SQL literal: an id
                        // of a'b becomes WHERE id='a''b'.
                        parameter.ParameterForeign = ReturnValue(connection, string.Format("SELECT parameter FROM Parameters WHERE id='{0}'", dr["parameter"].ToString().Replace("'", "''")));
                        param.Add(parameter);
                    }
                }
                Conn.Close();
                return param;
            }
        }

        /// <summary>
        /// Resolves the parameter key per row in the same way as ReturnParameters, and adds the
        /// sysname column.
        /// </summary>
        public static List<ProjectAttribute> ReturnProjectAttributes(string connection, string command)
        {
            List<ProjectAttribute> attributes = new List<ProjectAttribute>();
            using (SQLiteConnection Conn = new SQLiteConnection(connection))
            {
                Conn.Open();
                using (SQLiteCommand cmd = Conn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = CommandType.Text;
                    SQLiteDataReader dr = cmd.ExecuteReader();
                    while (dr.Read())
                    {
                        ProjectAttribute attribute = new ProjectAttribute();
                        attribute.Sysname = dr["sysname"].ToString();
                        attribute.Manufacturer = dr["manufacturer"].ToString();
                        attribute.Model = dr["model"].ToString();
                        attribute.Value = dr["value"].ToString();
                        attribute.ParameterForeign = ReturnValue(connection, string.Format("SELECT parameter FROM Parameters WHERE id='{0}'", dr["parameter"].ToString().Replace("'", "''")));
                        attributes.Add(attribute);
                    }
                }
                Conn.Close();
                return attributes;
            }
        }

        

        /// <summary>
        /// Reads three tables from every .xml file in the shared folder. Devices come from
        /// Full_Table, with Comment used as the description. Rows from Options and Options_Hard are
        /// appended to the same option list, so the two kinds cannot be told apart afterwards.
        /// </summary>
        public static void GetDatabaseCache(out List<DeviceCache> devicesCache, out List<OptionCache> optionsCache)
        {
            // Directory.GetFiles runs outside the per-file try, so a missing folder throws before
            // the out lists are assigned.
            string[] files = Directory.GetFiles(@"C:\\Users\Public\SharedLibrary", "*.xml");
            devicesCache = new List<DeviceCache>();
            optionsCache = new List<OptionCache>();
            foreach (string file in files)
            {
                // A failure on one file is swallowed and the loop moves on to the next file. Rows
                // that file already added stay in the lists, and its remaining tables are skipped.
                try
                {
                    string connString = string.Format("Data Source={0}", file);
                    string strCommand = ("SELECT * FROM Full_Table");
                    using (SQLiteConnection Conn = new SQLiteConnection(connString))
                    {
                        Conn.Open();
                        using (SQLiteCommand cmd = Conn.CreateCommand())
                        {
                            cmd.CommandText = strCommand;
                            cmd.CommandType = CommandType.Text;
                            SQLiteDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                DeviceCache device = new DeviceCache();
                                device.Manufacturer = dr["Manufacturer"].ToString();
                                device.Model = dr["Model"].ToString();
                                device.Description = dr["Comment"].ToString();
                                devicesCache.Add(device);
                            }
                        }
                        Conn.Close();
                    }
                    // Each table gets a fresh connection to the same file, opened from the same
                    // connString.
                    strCommand = ("SELECT * FROM Options");
                    using (SQLiteConnection Conn = new SQLiteConnection(connString))
                    {
                        Conn.Open();
                        using (SQLiteCommand cmd = Conn.CreateCommand())
                        {
                            cmd.CommandText = strCommand;
                            cmd.CommandType = CommandType.Text;
                            SQLiteDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                OptionCache option = new OptionCache();
                                option.Manufacturer = dr["Manufacturer"].ToString();
                                option.Model = dr["Model"].ToString();
                                option.OptName = dr["OptName"].ToString();
                                option.Description = dr["Comment"].ToString();
                                optionsCache.Add(option);
                            }
                        }
                        Conn.Close();
                    }
                    strCommand = ("SELECT * FROM Options_Hard");
                    using (SQLiteConnection Conn = new SQLiteConnection(connString))
                    {
                        Conn.Open();
                        using (SQLiteCommand cmd = Conn.CreateCommand())
                        {
                            cmd.CommandText = strCommand;
                            cmd.CommandType = CommandType.Text;
                            SQLiteDataReader dr = cmd.ExecuteReader();

                            while (dr.Read())
                            {
                                OptionCache option = new OptionCache();
                                option.Manufacturer = dr["Manufacturer"].ToString();
                                option.Model = dr["Model"].ToString();
                                option.OptName = dr["OptName"].ToString();
                                option.Description = dr["Comment"].ToString();
                                optionsCache.Add(option);
                            }
                        }
                        Conn.Close();
                    }
                }
                catch(Exception)
                {

                }
            }
        }
    }
}
