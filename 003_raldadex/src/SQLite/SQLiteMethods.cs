/*
 * Runs single SQL text commands against SQLite, each on its own connection opened from the given
 * connection string and closed before returning. RunQuery runs statements that return no rows.
 * ReturnValue gives the scalar result as a string, and ReturnList gives one named column from
 * every row. No state is shared between calls. The command text is run exactly as passed in.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace raldadex.SQLite
{
    public static class SQLiteMethods
    {
        public static void RunQuery(string connection, string command)
        {
            // The using block disposes the connection even if the command throws; on the normal
            // path the explicit Close comes first.
            using (SQLiteConnection dbConnection = new SQLiteConnection(connection)) //выполнить команду
            {
                dbConnection.Open();
                using (SQLiteCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = command;
                    dbCommand.CommandType = CommandType.Text;
                    // The affected-row count that ExecuteNonQuery returns is discarded.
                    dbCommand.ExecuteNonQuery();
                }
                dbConnection.Close();
            }
        }

        public static string ReturnValue(string connection, string command) //если надо вернуть значение
        {
            string result;
            using (SQLiteConnection dbConnection = new SQLiteConnection(connection))
            {
                dbConnection.Open();
                using (SQLiteCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = command;
                    dbCommand.CommandType = CommandType.Text;
                    // ExecuteScalar yields the first column of the first row, which is then turned
                    // into its string form.
                    result = dbCommand.ExecuteScalar().ToString();
                }
                dbConnection.Close();
            }
            return result;
        }

        public static List<string> ReturnList(string connection, string command, string whatToParse) //если надо вернуть выборку из базы данных
        {
            List<string> list = new List<string>();
            using (SQLiteConnection dbConnection = new SQLiteConnection(connection))
            {
                dbConnection.Open();
                using (SQLiteCommand dbCommand = dbConnection.CreateCommand())
                {
                    dbCommand.CommandText = command;
                    dbCommand.CommandType = CommandType.Text;
                    // whatToParse is a column name in the result; for "SELECT name FROM t" with
                    // whatToParse "name", the list gets one string per row, in reader order.
                    SQLiteDataReader dbReader = dbCommand.ExecuteReader();
                    while (dbReader.Read())
                    {
                        // Convert.ToString turns a DBNull column value into an empty string.
                        list.Add(System.Convert.ToString(dbReader[whatToParse]));
                    }
                    dbConnection.Close();
                }
                return list;
            }
        }
    }
}
