/*
 * Base class of the database tests: its constructor builds an agents database and a project
 * database as SQLite temp files from the schema scripts beside the test assembly, and its helpers
 * run SQL, read rows and run imports. Settings.ConnectionString is static state that Create, Rows
 * and some tests switch and restore, so parallel test runs are disabled for the assembly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DiversityWorkbench;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DiversityProjects.DorriLix.Tests
{
    /// <summary>
    /// Each test gets fresh project and agents databases made from the shipped schemas.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected ServerConnection Agents;

        protected DatabaseTest()
        {
            // Create leaves Settings.ConnectionString on the database it built, so the agents
            // database is made first and the project database last, leaving the project database
            // current for Execute.
            this.Agents = new ServerConnection(Create("DiversityAgents.sql"), "http://localhost/Agents/");
            Settings.ConnectionString = Create("DiversityProjects.sql");
            // Every test starts with DOI as its only identifier type.
            Execute("INSERT INTO ProjectIdentifierType (Type) VALUES ('DOI')");
        }

        private static string Create(string Script)
        {
            // A new Guid file name for each call keeps every test's databases apart.
            Settings.ConnectionString = "Data Source=" + Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Script)));
            return Settings.ConnectionString;
        }

        protected static void Execute(string SQL)
        {
            string Error = "";
            Assert.True(FormFunctions.SqlExecuteNonQuery(SQL, ref Error), Error);
        }

        /// <summary>
        /// The rows of the query, each with its columns joined by "|", from the project database
        /// or the one given.
        /// </summary>
        protected static string[] Rows(string SQL, ServerConnection Database = null)
        {
            DataTable Table = new DataTable();
            string Message = "";
            string Projects = Settings.ConnectionString;
            // The given database is used only for this read, and the project database is restored
            // afterwards.
            if (Database != null) Settings.ConnectionString = Database.ConnectionString;
            FormFunctions.SqlFillTable(SQL, ref Table, ref Message);
            Settings.ConnectionString = Projects;
            // A failed query leaves Message non-empty and fails the test here.
            Assert.Equal("", Message);
            // DBNull gives an empty string, so NULL shows as an empty field: "2|Zoological
            // Society||Organization|||7".
            return Table.Rows.Cast<DataRow>().Select(Row => string.Join("|", Row.ItemArray)).ToArray();
        }

        protected static DorriLixValue Value(string Table, string Column, string Setting, string Identifier, string Value)
        {
            return new DorriLixValue { Table = Table, Column = Column, Setting = Setting, Identifier = Identifier, Value = Value };
        }

        protected bool Import(ref string Error, params DorriLixValue[] Values)
        {
            // Every test uses project id 1 and agents project id 7.
            return new Project(1, new List<DorriLixValue>(Values), this.Agents, 7).ImportData(ref Error);
        }

        /// <summary>
        /// Answers every form that opens while the returned timer lives, and lists their titles.
        /// </summary>
        protected static IDisposable AnswerDialogs(Action<Form> Answer, List<string> Titles)
        {
            // A WinForms Timer ticks through the thread's message loop, which keeps running while
            // a modal dialog is shown, so it can answer dialogs that the import opens on the same
            // thread.
            Timer Timer = new Timer { Interval = 100 };
            Timer.Tick += (Sender, Args) =>
            {
                foreach (Form Form in Application.OpenForms)
                {
                    // Each tick records and answers only the first visible form; any other form
                    // waits for a later tick 100 ms on.
                    if (!Form.Visible) continue;
                    Titles.Add(Form.Text);
                    Answer(Form);
                    break;
                }
            };
            Timer.Start();
            // Disposing the returned Timer stops the answering.
            return Timer;
        }
    }
}
