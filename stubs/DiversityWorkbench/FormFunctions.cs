// Stand-in for DiversityWorkbench.FormFunctions of the host program: runs SQL on the project
// database (Settings.ConnectionString), an SQLite file in place of SQL Server.
using System;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace DiversityWorkbench
{
    public static class FormFunctions
    {
        #region SQL
        /// <summary>
        /// The first column of the first row as text, "" for no row or NULL. On failure "" and the
        /// message is appended to Error. The stand-in shows no message, whatever ShowMessage says,
        /// and has no cache.
        /// </summary>
        public static string SqlExecuteScalar(string SQL, ref string Error, bool ShowMessage, bool UseCache)
        {
            try
            {
                using (SqliteConnection Connection = Open(Settings.ConnectionString))
                using (SqliteCommand Command = new SqliteCommand(ToSqlite(SQL), Connection))
                {
                    object Result = Command.ExecuteScalar();
                    return Result == null || Result == DBNull.Value ? "" : Result.ToString();
                }
            }
            catch (Exception ex)
            {
                Error += ex.Message;
                return "";
            }
        }

        public static string SqlExecuteScalar(string SQL, bool ShowMessage)
        {
            string Error = "";
            return SqlExecuteScalar(SQL, ref Error, ShowMessage, false);
        }

        /// <summary>
        /// Runs the SQL; false, with the message appended to Error, on failure.
        /// </summary>
        public static bool SqlExecuteNonQuery(string SQL, ref string Error)
        {
            try
            {
                using (SqliteConnection Connection = Open(Settings.ConnectionString))
                using (SqliteCommand Command = new SqliteCommand(ToSqlite(SQL), Connection))
                    Command.ExecuteNonQuery();
                return true;
            }
            catch (Exception ex)
            {
                Error += ex.Message;
                return false;
            }
        }

        public static bool SqlFillTable(string SQL, ref DataTable Table, ref string Message)
        {
            try
            {
                using (SqliteConnection Connection = Open(Settings.ConnectionString))
                using (SqliteDataAdapter Adapter = new SqliteDataAdapter(ToSqlite(SQL), Connection))
                    Adapter.Fill(Table);
                return true;
            }
            catch (Exception ex)
            {
                Message = ex.Message;
                return false;
            }
        }
        #endregion

        #region SQLite
        internal static SqliteConnection Open(string ConnectionString)
        {
            SqliteConnection Connection = new SqliteConnection(ConnectionString);
            Connection.Open();
            return Connection;
        }

        /// <summary>
        /// Rewrites the two T-SQL forms that SQLite lacks: "SELECT TOP n ..." and
        /// "UPDATE alias SET ... FROM Table alias WHERE ...". Everything else runs as it is.
        /// </summary>
        private static string ToSqlite(string SQL)
        {
            Match Top = Regex.Match(SQL, @"^\s*SELECT\s+TOP\s+(\d+)\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (Top.Success)
                return "SELECT " + Top.Groups[2].Value + " LIMIT " + Top.Groups[1].Value;
            Match Update = Regex.Match(SQL, @"^\s*UPDATE\s+(\w+)\s+SET\s+(.*?)\s+FROM\s+(\S+)\s+\1\s+(WHERE\s.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (Update.Success)
                return "UPDATE " + Update.Groups[3].Value + " AS " + Update.Groups[1].Value + " SET " + Update.Groups[2].Value + " " + Update.Groups[4].Value;
            return SQL;
        }
        #endregion
    }
}
