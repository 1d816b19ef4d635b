using System.Data.SQLite;

namespace Scientific.Tests
{
    /// <summary>
    /// The parts' catalogues, C:\Users\Public\SharedLibrary\&lt;Maker&gt;.xml (SQLite). Under Mono
    /// SQLite opens that path natively, as a file of that literal name in the current folder, so
    /// the catalogue is made through SQLite under the same name.
    /// </summary>
    static class SharedLibrary
    {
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
    }
}
