/*
 * Command-line example that reads a tab-separated values file into DorriLixValue objects, hands
 * them with the agents database and both project ids to Project.ImportData, and reports the
 * outcome as its exit code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DiversityProjects.DorriLix;
using DiversityWorkbench;

namespace ImportExample
{
    /// <summary>
    /// Plays the caller's part: reads the values from a tab-separated file (Table, Column, Setting,
    /// Identifier, Value; an empty field is null) and imports them into the project.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            // Exit code 2 marks wrong usage, 1 a failed import and 0 success.
            if (args.Length != 5)
            {
                Console.WriteLine("Usage: ImportExample PROJECTS_DB AGENTS_DB PROJECT_ID AGENTS_PROJECT_ID VALUES_FILE");
                return 2;
            }
            // The project database goes to no constructor; FormFunctions reads it from the static
            // Settings.ConnectionString, so it is set before the import runs.
            Settings.ConnectionString = "Data Source=" + args[0];
            ServerConnection Agents = new ServerConnection("Data Source=" + args[1], "http://localhost/DiversityAgents/");
            List<DorriLixValue> Values = new List<DorriLixValue>();
            foreach (string Line in File.ReadAllLines(args[4]))
            {
                if (Line.Trim().Length == 0) continue;
                string[] Fields = Line.Split('\t');
                // A missing trailing field and an empty one both become null, while a field of
                // spaces is kept; for "Project\tProject\t\t\tBirds" Setting and Identifier are
                // null.
                Func<int, string> Field = i => i < Fields.Length && Fields[i].Length > 0 ? Fields[i] : null;
                Values.Add(new DorriLixValue { Table = Field(0), Column = Field(1), Setting = Field(2), Identifier = Field(3), Value = Field(4) });
            }
            string Error = "";
            // int.Parse throws FormatException on a non-numeric id, which ends the program with no
            // exit code chosen here.
            Project Project = new Project(int.Parse(args[2]), Values, Agents, int.Parse(args[3]));
            if (Project.ImportData(ref Error))
            {
                Console.WriteLine("Import succeeded");
                return 0;
            }
            Console.WriteLine("Import failed: " + Error);
            return 1;
        }
    }
}
