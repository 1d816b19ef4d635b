/*
 * Static helpers that run one SQL text command against a SQLite database named by a connection
 * string, opening and disposing a new connection on every call. RunQuery discards any result,
 * ReturnValue returns the first column of the first row as text, and ReturnList gathers one named
 * column from every row.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
namespace cysaria
{
    public static class SoftDatabase
    {
        public static void RunQuery(String connection, String command)
        {
            using (var cnn = new SQLiteConnection(connection))
            {
                cnn.Open();
                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                cnn.Close();
            }
        }

        public static string ReturnValue(string connection, string command)
        {
            string result;
            using (SQLiteConnection cnn = new SQLiteConnection(connection))
            {
                cnn.Open();
                using (SQLiteCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = System.Data.CommandType.Text;
                    // ExecuteScalar returns null when the query yields no rows, and calling
                    // ToString on that throws NullReferenceException.
                    result = cmd.ExecuteScalar().ToString();

                }
                cnn.Close();
            }
            return result;
        }

        public static List<string> ReturnList(string connection, string command, string whatToParse)
        {
            var names = new List<string>();
            using (var cnn = new SQLiteConnection(connection))
            {
                cnn.Open();
                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = command;
                    cmd.CommandType = System.Data.CommandType.Text;
                    var rd = cmd.ExecuteReader();
                    while (rd.Read())
                    {
                        // Values are looked up by column name, so whatToParse must match a column
                        // in the query.
                        names.Add(Convert.ToString(rd[whatToParse]));
                    }
                    cnn.Close();
                }
                return names;
            }

        }
    }

}
