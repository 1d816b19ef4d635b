using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
//В данном файле
//В функции getInfoSQLite к имени базы добавляется формат .xml,
//открывается соединение с базой данных SQLite, создает объект команды и выполняет запрос
//ExecuteScalar() выполняет запрос и возвращает результат в виде одного значения, которое 
//преобразуется в строку и возвращается

namespace DrawRack
{
    /// <summary>
    /// Helper for reading single values from the shared local SQLite parts library.
    /// </summary>
    public static class DatabaseMethods
    {
        /// <summary>
        /// Returns null when the library file is missing, so callers must handle null as "no
        /// library".
        /// </summary>
        public static string getInfoSQLite(string Database, string commandText)
        {
            // The library is a SQLite file despite its .xml extension, so the name is always given
            // without an extension.
            if (File.Exists(@"C:\Users\Public\\SharedLibrary\"+ Database +".xml"))
            {
                string t;
                using (var connection = new SQLiteConnection(@"Data Source=C:\Users\Public\SharedLibrary\" + Database +".xml;Version=3"))
                {
                    connection.Open();
                    using (var command = connection.CreateCommand())
                    {
                        command.CommandText = commandText;
                        command.CommandType = CommandType.Text;
                        // ExecuteScalar reads only the first column of the first row.
                        t = command.ExecuteScalar().ToString();
                    }
                    connection.Close();
                }
                return t;
            }
            else
                return null;
        }
    }
}
