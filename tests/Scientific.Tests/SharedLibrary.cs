using System.Data.SQLite;
using System.Linq;

namespace Scientific.Tests
{
    /// <summary>
    /// The parts' catalogues, C:\Users\Public\SharedLibrary\&lt;Maker&gt;.xml (SQLite). Under Mono
    /// SQLite opens that path natively, as a file of that literal name in the current folder, so
    /// the catalogue is made through SQLite under the same name.
    /// </summary>
    static class SharedLibrary
    {
        /// <summary>Runs the statements on the maker's catalogue (for tables of other layouts).</summary>
        public static void Sql(string maker, params string[] statements)
        {
            using (var connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + maker + ".xml;Version=3"))
            {
                connection.Open();
                foreach (string statement in statements)
                    using (var command = new SQLiteCommand(statement, connection))
                        command.ExecuteNonQuery();
            }
        }

        public static void Catalogue(string maker, params (string model, double width, double height, double depth, string power)[] devices)
        {
            using (var connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + maker + ".xml;Version=3"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = "DROP TABLE IF EXISTS Full_Table";
                    command.ExecuteNonQuery();
                    command.CommandText = "CREATE TABLE Full_Table (Manufacturer TEXT, Model TEXT, Width REAL, Height REAL, Depth REAL, Power TEXT)";
                    command.ExecuteNonQuery();
                    command.CommandText = "INSERT INTO Full_Table VALUES (@maker, @model, @width, @height, @depth, @power)";
                    foreach (var d in devices)
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@maker", maker);
                        command.Parameters.AddWithValue("@model", d.model);
                        command.Parameters.AddWithValue("@width", d.width);
                        command.Parameters.AddWithValue("@height", d.height);
                        command.Parameters.AddWithValue("@depth", d.depth);
                        command.Parameters.AddWithValue("@power", d.power);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>Makes a table of the maker's catalogue anew ("Name (columns)" as CREATE TABLE takes it) with the given rows.</summary>
        public static void Table(string maker, string table, params object[][] rows)
        {
            using (var connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + maker + ".xml;Version=3"))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    string name = table.Split(' ')[0];
                    command.CommandText = "DROP TABLE IF EXISTS " + name;
                    command.ExecuteNonQuery();
                    command.CommandText = "CREATE TABLE " + table;
                    command.ExecuteNonQuery();
                    foreach (object[] row in rows)
                    {
                        command.CommandText = "INSERT INTO " + name + " VALUES (" + string.Join(", ", row.Select((v, i) => "@p" + i)) + ")";
                        command.Parameters.Clear();
                        for (int i = 0; i < row.Length; i++) command.Parameters.AddWithValue("@p" + i, row[i]);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }
    }
}
