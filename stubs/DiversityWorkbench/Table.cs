// Stand-in for DiversityWorkbench.Data.Table of the host program: a table's primary key and
// column defaults, read from the SQLite database's own schema.
using System.Collections.Generic;
using Mono.Data.Sqlite;

namespace DiversityWorkbench.Data
{
    public class Table
    {
        public List<string> PrimaryKeyColumnList { get; private set; }

        public Dictionary<string, Column> Columns { get; private set; }

        public Table(string TableName, string ConnectionString)
        {
            this.PrimaryKeyColumnList = new List<string>();
            this.Columns = new Dictionary<string, Column>();
            using (SqliteConnection Connection = FormFunctions.Open(ConnectionString))
            using (SqliteCommand Command = new SqliteCommand("SELECT name, dflt_value, pk FROM pragma_table_info(@Table) ORDER BY pk", Connection))
            {
                Command.Parameters.AddWithValue("@Table", TableName);
                using (SqliteDataReader Reader = Command.ExecuteReader())
                {
                    while (Reader.Read())
                    {
                        string Name = Reader.GetString(0);
                        this.Columns.Add(Name, new Column(Reader.IsDBNull(1) ? null : Reader.GetString(1)));
                        if (Reader.GetInt64(2) > 0)
                            this.PrimaryKeyColumnList.Add(Name);
                    }
                }
            }
        }
    }

    public class Column
    {
        /// <summary>
        /// The column's default as the schema writes it, null where it has none.
        /// </summary>
        public string ColumnDefault { get; private set; }

        public Column(string ColumnDefault)
        {
            this.ColumnDefault = ColumnDefault;
        }
    }
}
