// Stand-in for DiversityWorkbench.Agent of the host program: merges an agent into the agents
// database made from stubs/DiversityAgents.sql.
using System;
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace DiversityWorkbench
{
    public static class Agent
    {
        /// <summary>
        /// Finds the agent whose Columns equal Values (a null value matches an empty field), else
        /// inserts one from Values (ProjectID among them, so the ProjectID argument adds nothing
        /// here). Sets AgentURI to the base of the connection followed by the AgentID and
        /// AgentName to "InheritedName, GivenName" for a Person, else GivenName. False on a
        /// database error.
        /// </summary>
        public static bool MergeAgent(ref string AgentURI, ref string AgentName, ServerConnection Connection, Dictionary<string, string> Values, List<string> Columns, int ProjectID)
        {
            try
            {
                using (SqliteConnection Database = FormFunctions.Open(Connection.ConnectionString))
                {
                    SqliteCommand Find = new SqliteCommand("SELECT MIN(AgentID) FROM Agent WHERE 1 = 1", Database);
                    foreach (string Column in Columns)
                    {
                        string Parameter = "@p" + Find.Parameters.Count;
                        Find.CommandText += " AND IFNULL(" + QuoteName(Column) + ", '') = IFNULL(" + Parameter + ", '')";
                        Find.Parameters.AddWithValue(Parameter, (object)Values[Column] ?? DBNull.Value);
                    }
                    object AgentID = Find.ExecuteScalar();
                    if (AgentID == null || AgentID == DBNull.Value)
                    {
                        List<string> Names = new List<string>();
                        List<string> Parameters = new List<string>();
                        SqliteCommand Insert = new SqliteCommand("", Database);
                        foreach (KeyValuePair<string, string> Value in Values)
                        {
                            string Parameter = "@p" + Insert.Parameters.Count;
                            Names.Add(QuoteName(Value.Key));
                            Parameters.Add(Parameter);
                            Insert.Parameters.AddWithValue(Parameter, (object)Value.Value ?? DBNull.Value);
                        }
                        Insert.CommandText = "INSERT INTO Agent (" + string.Join(", ", Names) + ") VALUES (" + string.Join(", ", Parameters) + "); SELECT last_insert_rowid()";
                        AgentID = Insert.ExecuteScalar();
                    }
                    SqliteCommand Read = new SqliteCommand("SELECT GivenName, InheritedName, AgentType FROM Agent WHERE AgentID = @AgentID", Database);
                    Read.Parameters.AddWithValue("@AgentID", AgentID);
                    using (SqliteDataReader Reader = Read.ExecuteReader())
                    {
                        Reader.Read();
                        string GivenName = Reader.IsDBNull(0) ? "" : Reader.GetString(0);
                        AgentName = !Reader.IsDBNull(2) && Reader.GetString(2) == "Person" ? (Reader.IsDBNull(1) ? "" : Reader.GetString(1)) + ", " + GivenName : GivenName;
                    }
                    AgentURI = Connection.BaseURL + AgentID.ToString();
                }
                return true;
            }
            catch (Exception ex)
            {
                ExceptionHandling.WriteToErrorLogFile(ex);
                return false;
            }
        }

        private static string QuoteName(string Name)
        {
            return "[" + Name.Replace("]", "]]") + "]";
        }
    }
}
