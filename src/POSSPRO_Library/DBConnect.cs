/*
 * Wraps the local database behind static calls that each open a fresh connection from Config, run
 * one command and dispose it, so no connection or transaction outlives a call. Query buffers every
 * row into dictionaries keyed by column name, and Execute returns the affected-row count.
 * InsertBatch builds a single multi-row statement by reflection over a model's public properties,
 * sending every value as a parameter. CreateCommand is the one place where parameters are
 * attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MySqlConnector;
using SimpleLogger;

namespace POSSPRO_Library
{
    /// <summary>
    /// The local MariaDB database (Config.db*). Rows are written by property name: each public
    /// property of a model is the column of the same name.
    /// </summary>
    public class DBConnect
    {
        /// <summary>
        /// The caller owns the returned open connection and must dispose it; Open throws when the
        /// server cannot be reached.
        /// </summary>
        public static MySqlConnection OpenConnection()
        {
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder
            {
                Server = Config.dbServer,
                Port = Config.dbPort,
                Database = Config.dbName,
                UserID = Config.dbUser,
                Password = Config.dbPassword
            };
            MySqlConnection connection = new MySqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        public static void TruncateTable(string table)
        {
            // A table name cannot be a SQL parameter, so it goes into the statement literally
            // between backticks.
            Execute("TRUNCATE TABLE `" + table + "`", null);
        }

        /// <summary>
        /// Runs a statement; a non-empty logMessage is written to the log first.
        /// </summary>
        public static int ExecuteQuery(string sql, string logMessage)
        {
            if (!string.IsNullOrEmpty(logMessage))
            {
                SimpleLog.Info(logMessage, true);
            }
            return Execute(sql, null);
        }

        public static int Execute(string sql, Dictionary<string, object> parameters)
        {
            using (MySqlConnection connection = OpenConnection())
            using (MySqlCommand command = CreateCommand(connection, sql, parameters))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static List<Dictionary<string, object>> Query(string sql, Dictionary<string, object> parameters)
        {
            List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
            using (MySqlConnection connection = OpenConnection())
            using (MySqlCommand command = CreateCommand(connection, sql, parameters))
            using (MySqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        // A database NULL becomes null rather than DBNull, so callers can test
                        // values with plain null checks; an empty result gives an empty list.
                        row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Inserts (or, with replace, replaces by primary key) all rows in one statement and returns
        /// the number of affected rows.
        /// </summary>
        public static int InsertBatch<T>(string table, IList<T> rows, bool replace = false)
        {
            if (rows == null || rows.Count == 0)
            {
                return 0;
            }
            // The same property array names both the columns and the placeholders, so the two
            // lists line up whatever order reflection returns.
            PropertyInfo[] properties = typeof(T).GetProperties();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            List<string> values = new List<string>();
            for (int r = 0; r < rows.Count; r++)
            {
                List<string> names = new List<string>();
                foreach (PropertyInfo property in properties)
                {
                    // Placeholders are unique per row and property: two Company rows give
                    // "(@p0_id, @p0_name), (@p1_id, @p1_name)".
                    string name = "@p" + r + "_" + property.Name;
                    parameters[name] = property.GetValue(rows[r]);
                    names.Add(name);
                }
                values.Add("(" + string.Join(", ", names) + ")");
            }
            // With replace, a row whose key already exists is deleted and the new one inserted,
            // which MySQL counts as two affected rows.
            string sql = (replace ? "REPLACE" : "INSERT") + " INTO `" + table + "` ("
                + string.Join(", ", properties.Select(p => "`" + p.Name + "`")) + ") VALUES "
                + string.Join(", ", values);
            return Execute(sql, parameters);
        }

        private static MySqlCommand CreateCommand(MySqlConnection connection, string sql, Dictionary<string, object> parameters)
        {
            MySqlCommand command = new MySqlCommand(sql, connection);
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> parameter in parameters)
                {
                    // A null property value is sent as DBNull.Value, so the column is stored as
                    // NULL.
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }
            return command;
        }
    }
}
