/*
 * Imports a person and an organization with their roles into fresh databases, answering each
 * dialog the import opens through AnswerDialogs. The tests then check the Agent rows in the agents
 * database, the ProjectAgent and ProjectAgentRole rows in the project database, and the titles of
 * the dialogs that were shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DiversityWorkbench;
using Xunit;

namespace DiversityProjects.DorriLix.Tests
{
    public class AgentImportTests : DatabaseTest
    {
        /// <summary>
        /// Titles of the forms answered during an import, in order; it stays empty when the import
        /// opens none.
        /// </summary>
        private readonly List<string> Titles = new List<string>();

        public AgentImportTests()
        {
            // A role in the values may name either a Code or a DisplayText: the import below
            // passes "Author" and "Contact person" and expects the codes Author and Contact.
            Execute("INSERT INTO ProjectAgentRole_Enum (Code, DisplayText) VALUES ('Author', 'Author of the project'), ('Contact', 'Contact person'), ('Editor', 'Editor of the project')");
        }

        /// <summary>
        /// Imports a Person and an Organization with the given role. Choice is chosen in the role
        /// chooser, which is cancelled where it is null; any other form is closed.
        /// </summary>
        private bool ImportAgents(ref string Error, string OrganizationRole = "Editor of the project", string Choice = null)
        {
            // Values that share an Identifier describe one agent: "1" is a Person with contact
            // data and two roles, "2" an Organization whose role comes from the parameter, so a
            // test can pass a role the enum lacks.
            using (AnswerDialogs(Form =>
            {
                // Only the role chooser gets a choice, picked by its displayed item, with
                // DialogResult OK closing the modal dialog; a null Choice or any other form is
                // closed, which a modal dialog reports as Cancel.
                if (Form is FormGetStringFromList && Choice != null)
                {
                    Form.Controls.OfType<ListBox>().Single().SelectedItem = Choice;
                    Form.DialogResult = DialogResult.OK;
                }
                else Form.Close();
            }, this.Titles))
                return this.Import(ref Error,
                    Value("Project", "Project", null, null, "Birds"),
                    Value("Agent", "GivenName", null, "1", "Jane"),
                    Value("Agent", "InheritedName", null, "1", "Doe"),
                    Value("AgentContactInformation", "Email", null, "1", "jane@example.org"),
                    Value("AgentContactInformation", "Institution", null, "1", "SNSB"),
                    Value("Agent", "AgentType", null, "1", "Person"),
                    Value("ProjectAgentRole", "AgentRole", null, "1", "Author"),
                    Value("ProjectAgentRole", "AgentRole", null, "1", "Contact person"),
                    Value("Agent", "GivenName", null, "2", "Zoological Society"),
                    Value("Agent", "AgentType", null, "2", "Organization"),
                    Value("ProjectAgentRole", "AgentRole", null, "2", OrganizationRole));
        }

        [Fact]
        public void ImportsAgentsWithTheirRoles()
        {
            string Error = "";
            Assert.True(this.ImportAgents(ref Error), Error);
            Assert.Empty(this.Titles);
            // The last field, 7, is the agents project id that Import passes to Project; fields
            // the values leave out are empty, as in the organization's row.
            Assert.Equal(new[] { "1|Jane|Doe|Person|jane@example.org|SNSB|7", "2|Zoological Society||Organization|||7" }, Rows("SELECT * FROM Agent", this.Agents));
            // Names follow MergeAgent: "Doe, Jane" for a Person and the GivenName alone otherwise,
            // and each URI is the agents base URL followed by the AgentID.
            Assert.Equal(new[] { "1|1|Doe, Jane|http://localhost/Agents/1|Person|1", "2|1|Zoological Society|http://localhost/Agents/2|Organization|2" }, Rows("SELECT * FROM ProjectAgent"));
            Assert.Equal(new[] { "1|Doe, Jane|http://localhost/Agents/1|Author|1", "1|Doe, Jane|http://localhost/Agents/1|Contact|1", "1|Zoological Society|http://localhost/Agents/2|Editor|2" },
                Rows("SELECT * FROM ProjectAgentRole ORDER BY ProjectAgentID, AgentRole"));
        }

        [Fact]
        public void ASecondRunAddsNothing()
        {
            string Error = "";
            Assert.True(this.ImportAgents(ref Error), Error);
            Assert.True(this.ImportAgents(ref Error), Error);
            // A rerun with the same values must find the existing agents and roles, so every count
            // equals that of the first run.
            Assert.Equal(2, Rows("SELECT * FROM Agent", this.Agents).Length);
            Assert.Equal(2, Rows("SELECT * FROM ProjectAgent").Length);
            Assert.Equal(3, Rows("SELECT * FROM ProjectAgentRole").Length);
        }

        [Fact]
        public void AnUnknownRoleIsChosenOrStopsTheImport()
        {
            string Error = "";
            // "Reviewer" is neither a code nor a display text, so a "Wrong role" dialog opens;
            // choosing Contact lets the import go on with that role.
            Assert.True(this.ImportAgents(ref Error, "Reviewer", "Contact"), Error);
            Assert.Equal(new[] { "Wrong role" }, this.Titles);
            Assert.Equal(new[] { "Zoological Society|Contact" }, Rows("SELECT AgentName, AgentRole FROM ProjectAgentRole WHERE ProjectAgentID = 2"));

            // With the organization's roles and the project removed, cancelling the chooser is
            // expected to bring a second dialog with an empty title and a failed import that
            // leaves no role row and no Project row.
            Execute("DELETE FROM ProjectAgentRole WHERE ProjectAgentID = 2; DELETE FROM Project");
            this.Titles.Clear();
            Assert.False(this.ImportAgents(ref Error, "Reviewer"));
            Assert.Equal(new[] { "Wrong role", "" }, this.Titles);
            Assert.Empty(Rows("SELECT * FROM ProjectAgentRole WHERE ProjectAgentID = 2"));
            Assert.Empty(Rows("SELECT * FROM Project"));
        }

        [Fact]
        public void AFailedMergeFailsTheImport()
        {
            string Error = "";
            // Execute runs on Settings.ConnectionString, so it is pointed at the agents database
            // for the trigger and then restored.
            string Projects = Settings.ConnectionString;
            Settings.ConnectionString = this.Agents.ConnectionString;
            // The trigger makes inserting Jane fail inside MergeAgent; the organization still gets
            // its ProjectAgent row, but ImportData returns false and no Project row remains.
            Execute("CREATE TRIGGER RefuseJane BEFORE INSERT ON Agent WHEN NEW.GivenName = 'Jane' BEGIN SELECT RAISE(ABORT, 'refused'); END");
            Settings.ConnectionString = Projects;
            Assert.False(this.ImportAgents(ref Error));
            Assert.Equal(new[] { "Zoological Society" }, Rows("SELECT AgentName FROM ProjectAgent"));
            Assert.Empty(Rows("SELECT * FROM Project"));
        }
    }
}
