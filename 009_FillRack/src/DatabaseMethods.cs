/*
 * Runs a caller-supplied SQL text command against a SQLite database in the public shared library
 * folder and returns the first column of the first row as a string. It returns null when the
 * database file is missing or the query yields no row.
 */
using System;

namespace FillRack
{
    public static class DatabaseMethods
    {
        /// <summary>
        /// Database is the file name without extension, and ".xml" is appended. A new connection is
        /// opened and closed on every call.
        /// </summary>
        public static string getInfoSQLite(string Database, string commandText)
        {
            if (System.IO.File.Exists(@"C:\Users\Public\\SharedLibrary\" + Database + ".xml"))
            {
                var scalarValue = "";
                using (var connection = new System.Data.SQLite.SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + Database + ".xml;Version=3"))
                {
                    connection.Open();

                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.CommandType = System.Data.CommandType.Text;
                        var result = command.ExecuteScalar();
                        // ExecuteScalar gives null when there are no rows. A database NULL comes
                        // back as DBNull, whose ToString is an empty string.
                        scalarValue = result == null ? null : result.ToString();
                    }
                    connection.Close();
                }
                return scalarValue;
            }
            else
                return null;
        }
    }
}
