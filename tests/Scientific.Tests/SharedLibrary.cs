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
        /// <summary>The maker's Full_Table, the devices' sizes and power.</summary>
        public static void Catalogue(string maker, params (string model, double width, double height, double depth, string power)[] devices) =>
            Table(maker, "Full_Table (Manufacturer TEXT, Model TEXT, Width REAL, Height REAL, Depth REAL, Power TEXT)",
                devices.Select(d => new object[] { maker, d.model, d.width, d.height, d.depth, d.power }).ToArray());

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
