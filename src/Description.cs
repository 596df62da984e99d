/*
 * Declares record classes for an issue document, whose RootObject carries a Fields bag with a
 * nested Comment list, and a Project importer that writes a list of DorriLixValue rows into one
 * project's database tables. Project.ImportData drives the import in a fixed order. It first
 * checks through IdentifierTypeAvailable that every identifier type named in the values exists,
 * then gathers the agent rows into numbered AgentValue entries and merges and links them in
 * ImportAgents, and only then routes the remaining rows to InsertValue, InsertSetting or
 * InsertIdentifier. One Project instance shares its target ProjectID, the agents connection and a
 * cached root setting ID across these steps, and every step reports problems as text in a single
 * ref string. SettingsDorriLix is a user-scoped settings store from which the import reads the
 * license holder and IPR URIs.
 */
using System;
using System.Collections.Generic;
using DiversityWorkbench;
using System.Windows.Forms;
using System.Data;

namespace DiversityProjects.DorriLix
{
    /// https://developer.atlassian.com/cloud/jira/platform/rest/v3/?_ga=2.58758710.1478764531.1523910573-748330942.1492183745#api-rest-api-3-issue-put
    /// https://jira.atlassian.com/browse/JRASERVER-42772
    /// https://stackoverflow.com/questions/37226464/jira-rest-api-how-to-update-custom-field-progress

    public class Author2
    {
        /// <summary>
        /// Author2 and UpdateAuthor declare the same members and differ only in the avatarUrls
        /// type.
        /// </summary>
        public string self { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public string emailAddress { get; set; }
        /// <summary>
        /// AvatarUrls6 declares no members, so this property can only hold an empty instance or
        /// null.
        /// </summary>
        public AvatarUrls6 avatarUrls { get; set; }
        public string displayName { get; set; }
        /// <summary>
        /// Typed as object, like the time zone's neighbours in the other record classes, so no
        /// particular value shape is fixed here.
        /// </summary>
        public object active { get; set; }
        public string timeZone { get; set; }
    }

    /// <summary>
    /// Four string properties, used as the avatar type of UpdateAuthor but not of Author2.
    /// </summary>
    public class AvatarUrls7
    {
        public string __invalid_name__48x48 { get; set; }
        public string __invalid_name__24x24 { get; set; }
        public string __invalid_name__16x16 { get; set; }
        public string __invalid_name__32x32 { get; set; }
    }

    /// <summary>
    /// Same members as Author2, with AvatarUrls7 as the avatar type.
    /// </summary>
    public class UpdateAuthor
    {
        public string self { get; set; }
        public string name { get; set; }
        public string key { get; set; }
        public string emailAddress { get; set; }
        public AvatarUrls7 avatarUrls { get; set; }
        public string displayName { get; set; }
        public object active { get; set; }
        public string timeZone { get; set; }
    }

    /// <summary>
    /// One comment entry: its text in body, the writing and the last updating user, and created and
    /// updated typed as object.
    /// </summary>
    public class Comment2
    {
        public string self { get; set; }
        public string id { get; set; }
        /// <summary>
        /// The author uses Author2, while updateAuthor below uses UpdateAuthor, so the two users
        /// carry different avatar types.
        /// </summary>
        public Author2 author { get; set; }
        public string body { get; set; }
        public UpdateAuthor updateAuthor { get; set; }
        public object created { get; set; }
        public object updated { get; set; }
    }

    /// <summary>
    /// Wraps the list of comment entries together with paging values that are all typed as object.
    /// </summary>
    public class Comment
    {
        public List<Comment2> comments { get; set; }
        public object maxResults { get; set; }
        public object total { get; set; }
        public object startAt { get; set; }
    }

    /// <summary>
    /// Flat property bag for one issue; most members are object or List&lt;object&gt;, and only a
    /// few use a named type, most of which declare no members.
    /// </summary>
    public class Fields
    {
        public object customfield_10230 { get; set; }
        public List<object> fixVersions { get; set; }
        public object customfield_10231 { get; set; }
        public object customfield_10232 { get; set; }
        public object resolution { get; set; }
        public object customfield_10233 { get; set; }
        public object customfield_10234 { get; set; }
        public object customfield_10500 { get; set; }
        public object customfield_10225 { get; set; }
        public object customfield_10227 { get; set; }
        public object customfield_10228 { get; set; }
        public object customfield_10900 { get; set; }
        /// <summary>
        /// A list of a class that declares no members, so only the number of entries is kept.
        /// </summary>
        public List<Customfield10229> customfield_10229 { get; set; }
        public List<object> customfield_10901 { get; set; }
        public object customfield_10902 { get; set; }
        public object customfield_10903 { get; set; }
        public object lastViewed { get; set; }
        public object customfield_10220 { get; set; }
        public Priority priority { get; set; }
        public object customfield_10100 { get; set; }
        public object customfield_10221 { get; set; }
        public Customfield10101 customfield_10101 { get; set; }
        public object customfield_10222 { get; set; }
        public object customfield_10223 { get; set; }
        public List<string> labels { get; set; }
        public object customfield_10224 { get; set; }
        public object customfield_10214 { get; set; }
        public object customfield_10215 { get; set; }
        public List<Customfield10216> customfield_10216 { get; set; }
        public object customfield_10217 { get; set; }
        public object customfield_10218 { get; set; }
        public object timeestimate { get; set; }
        public object aggregatetimeoriginalestimate { get; set; }
        public List<object> versions { get; set; }
        public List<object> issuelinks { get; set; }
        public Assignee assignee { get; set; }
        public Status status { get; set; }
        public List<object> components { get; set; }
        public object customfield_10210 { get; set; }
        public object customfield_10203 { get; set; }
        public object customfield_10600 { get; set; }
        public object customfield_10204 { get; set; }
        public object customfield_10205 { get; set; }
        public object customfield_10206 { get; set; }
        public object customfield_10207 { get; set; }
        public object aggregatetimeestimate { get; set; }
        /// <summary>
        /// Several customfield members in this class are typed string rather than object.
        /// </summary>
        public string customfield_10208 { get; set; }
        public object customfield_10209 { get; set; }
        public Creator creator { get; set; }
        public List<object> subtasks { get; set; }
        public Reporter reporter { get; set; }
        public Aggregateprogress aggregateprogress { get; set; }
        public string customfield_10200 { get; set; }
        public string customfield_10201 { get; set; }
        public Customfield10202 customfield_10202 { get; set; }
        public string customfield_10313 { get; set; }
        public object customfield_10314 { get; set; }
        public object customfield_10315 { get; set; }
        public Progress progress { get; set; }
        public Worklog worklog { get; set; }
        public Issuetype issuetype { get; set; }
        public object timespent { get; set; }
        /// <summary>
        /// Typed ImportProject, an empty class, which is separate from the Project importer further
        /// down in this file.
        /// </summary>
        public ImportProject project { get; set; }
        public object aggregatetimespent { get; set; }
        public string customfield_10310 { get; set; }
        public string customfield_10311 { get; set; }
        public object customfield_10312 { get; set; }
        public string customfield_10302 { get; set; }
        public string customfield_10303 { get; set; }
        public object customfield_10700 { get; set; }
        public object customfield_10304 { get; set; }
        public object customfield_10305 { get; set; }
        public object customfield_10306 { get; set; }
        public string customfield_10307 { get; set; }
        /// <summary>
        /// The only customfield typed as a list of strings.
        /// </summary>
        public List<string> customfield_10308 { get; set; }
        public object resolutiondate { get; set; }
        public string customfield_10309 { get; set; }
        public object workratio { get; set; }
        public Watches watches { get; set; }
        public object created { get; set; }
        public object customfield_10300 { get; set; }
        public object customfield_10301 { get; set; }
        public object updated { get; set; }
        public object timeoriginalestimate { get; set; }
        public object description { get; set; }
        public Customfield10010 customfield_10010 { get; set; }
        public List<object> customfield_10011 { get; set; }
        public Timetracking timetracking { get; set; }
        public object customfield_10800 { get; set; }
        public List<Attachment> attachment { get; set; }
        public string summary { get; set; }
        public object customfield_10000 { get; set; }
        public object customfield_10001 { get; set; }
        public object customfield_10236 { get; set; }
        public object environment { get; set; }
        public object duedate { get; set; }
        /// <summary>
        /// Points to the Comment wrapper, so an issue's comments are reached through
        /// fields.comment.comments.
        /// </summary>
        public Comment comment { get; set; }
    }

    /// <summary>
    /// Top-level record: the issue's id, key, self and expand strings plus its Fields bag.
    /// </summary>
    public class RootObject
    {
        public string expand { get; set; }
        public string id { get; set; }
        public string self { get; set; }
        public string key { get; set; }
        public Fields fields { get; set; }
    }

    /// <summary>
    /// Declares no members; the same holds for every class from here through Attachment.
    /// </summary>
    public class AvatarUrls6
    {
    }

    public class Customfield10229
    {
    }

    public class Priority
    {
    }

    public class Customfield10101
    {
    }

    public class Customfield10216
    {
    }

    public class Assignee
    {
    }

    public class Status
    {
    }

    public class Creator
    {
    }

    public class Reporter
    {
    }

    public class Aggregateprogress
    {
    }

    public class Customfield10202
    {
    }

    public class Progress
    {
    }

    public class Worklog
    {
    }

    public class Issuetype
    {
    }

    public class ImportProject
    {
    }

    public class Watches
    {
    }

    public class Customfield10010
    {
    }

    public class Timetracking
    {
    }

    public class Attachment
    {
    }
    #region Import
    /// <summary>
    /// Imports one list of DorriLixValue rows into the project with _ProjectID, and creates agents
    /// in a separate agents database along the way.
    /// </summary>
    public class Project
    {

        #region Properties
        /// <summary>
        /// Supplied by the constructor and read twice by ImportData, first for the agent tables and
        /// then for the rest.
        /// </summary>
        private List<DorriLixValue> _DorriLixValues;
        /// <summary>
        /// The target project; every lookup and every insert below filters on or writes this ID.
        /// </summary>
        private int _ProjectID;
        /// <summary>
        /// Agents database handed to MergeAgent; null unless the caller passes one.
        /// </summary>
        private ServerConnection _SCAgents;
        /// <summary>
        /// Project ID in the agents database; ImportAgents casts it to int, so a null value makes
        /// each agent's merge throw, and that exception is caught per agent.
        /// </summary>
        private int? _AgentsProjectID;
        /// <summary>
        /// Keyed by the agent's order number parsed from Identifier; it stays null until
        /// AddAgentInfo sees a row with a numeric Identifier.
        /// </summary>
        private Dictionary<int, AgentValue> _AgentValues;
        /// <summary>
        /// Cache for SettingIdForDorriLix, so the root setting is looked up at most once per
        /// Project once it has been found.
        /// </summary>
        private int? _SettingIdForDorriLix;
        #endregion

        #region Construction
        /// <summary>
        /// Only stores its arguments; no database work happens until ImportData is called.
        /// </summary>
        public Project(int ProjectID, List<DorriLixValue> Values, ServerConnection AgentsDatabase = null, int? AgentsProjectID = null)
        {
            this._DorriLixValues = Values;
            this._ProjectID = ProjectID;
            // The fields start as null, so these checks only skip assigning null a second time.
            if (AgentsDatabase != null)
                this._SCAgents = AgentsDatabase;
            if (AgentsProjectID.HasValue)
                this._AgentsProjectID = AgentsProjectID;
        }
        #endregion
        #region Parameter


        #endregion

        #region Functions
        /// <summary>
        /// Imports all values for this project. It returns false if an identifier type is missing,
        /// and in that case nothing is written. It also returns false, writing no other value, if the
        /// agent import fails or is cancelled, or if any step leaves text in Error.
        /// </summary>
        public bool ImportData(ref string Error)
        {
            bool OK = true;
            // The check shows its own message boxes, so this branch only sets Error and stops
            // before any row is written.
            if (!IdentifierTypeAvailable(_DorriLixValues))
            {
                Error = "Identifier type is missing";
                return false;
            }
            // Holds a readable description of the current value rather than SQL; the catch block
            // appends it to Error to show which value failed.
            string SQL = "";
            try
            {
                // First pass: collects only the rows for the agent tables into _AgentValues.
                foreach (DorriLixValue Value in _DorriLixValues)
                {
                    if (!(Value.Table == "Agent" ||
                        Value.Table == "AgentContactInformation" ||
                        Value.Table == "ProjectAgentRole"))
                        continue;
                        // Reached only for the three agent tables, because every other table hits
                        // the continue above.
                        this.AddAgentInfo(Value);
                }
                // Agents are written before the remaining values. When their import fails or is
                // cancelled, the import stops here.
                OK = this.ImportAgents(ref Error);
                // A false result here means either a failed agent or a cancelled role dialog, and
                // no non-agent value has been written yet.
                if (!OK) return false;

                // Second pass: every non-agent row, in list order.
                foreach (DorriLixValue Value in _DorriLixValues)
                {
                    if (!(Value.Table == "Agent" ||
                        Value.Table == "AgentContactInformation" ||
                        Value.Table == "ProjectAgentRole"))
                    {
                        // Skips null, blank and literal "null" values in any case; for example "
                        // NULL " trims and lowers to "null" and is skipped, so no empty rows are
                        // written.
                        if ((Value.Value == null) || (Value.Value.Trim().Length == 0) || (Value.Value.Trim().ToLower() == "null")) continue;
                        // Builds a description such as "Table: ProjectLicense; Column: IPR; Value:
                        // x", used only when an exception is caught.
                        SQL = "Table: " + Value.Table + "; ";
                        if (Value.Column != null)
                            SQL += "Column: " + Value.Column + "; ";
                        if (Value.Setting != null)
                            SQL += "Setting: " + Value.Setting + "; ";
                        if (Value.Identifier != null)
                            SQL += "Identifier: " + Value.Identifier + "; ";
                        SQL += "Value: " + Value.Value;
                        if (Value.Setting != null && Value.Setting.Length > 0 && Value.Table == "ProjectAgentRole")
                            InsertValue(Value.Table, Value.Column, Value.Setting, "AgentName", Value.Value, ref Error);
                        else if (Value.Table == "ProjectLicense" && Value.Column == "LicenseHolder")
                        {
                            // The holder's name goes into the LicenseHolder column first, and the
                            // matching URI is written only when the user setting is not empty.
                            InsertValue(Value.Table, Value.Column, Value.Value, ref Error);
                            if (SettingsDorriLix.Default.LicenseHolderURI != null && SettingsDorriLix.Default.LicenseHolderURI.Length > 0)
                                InsertValue(Value.Table, "LicenseHolderAgentURI", SettingsDorriLix.Default.LicenseHolderURI, ref Error);
                        }
                        else if (Value.Table == "ProjectLicense" && Value.Column == "IPR")
                        {
                            // An IPR value is stored in the IPRHolder column, and an IPR URI from
                            // the settings follows in IPRHolderAgentURI when one is set.
                            InsertValue(Value.Table, "IPRHolder", Value.Value, ref Error);
                            if (SettingsDorriLix.Default.IPRURI != null && SettingsDorriLix.Default.IPRURI.Length > 0)
                                InsertValue(Value.Table, "IPRHolderAgentURI", SettingsDorriLix.Default.IPRURI, ref Error);
                        }
                        else if (Value.Setting != null && Value.Setting.Length > 0)
                        {
                            // The Setting check comes before the Identifier check, so a row that
                            // has both is stored as a setting.
                            InsertSetting(Value.Setting, Value.Value, ref Error);
                        }
                        else if (Value.Identifier != null && Value.Identifier.Length > 0)
                        {
                            // Identifier rows write their Column into the ProjectIdentifier row
                            // for that identifier.
                            this.InsertIdentifier(Value.Identifier, Value.Column, Value.Value, ref Error);
                        }

                        else
                            InsertValue(Value.Table, Value.Column, Value.Value, ref Error);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the remaining values; rows already written stay in the
                // database.
                OK = false;
                Error += ex.Message + "\r\nCurrent position: " + SQL;
            }
            // Any text in Error forces false, including text the caller passed in and errors from
            // steps that did not throw; for example, a logged agent exception still lets the other
            // values be written, but the import then reports false.
            if (Error.Length > 0) OK = false;
            return OK;
        }

        /// <summary>
        /// Folds one agent row into the AgentValue with the same order number; for example
        /// Identifier "2" with Column "GivenName" sets _AgentValues[2].GivenName.
        /// </summary>
        private void AddAgentInfo(DorriLixValue Value)
        {
            try
            {
                if (this._AgentValues == null) this._AgentValues = new Dictionary<int, AgentValue>();
                int iOrder = -1;
                // A non-numeric Identifier fails TryParse and the row is ignored without any
                // message.
                if (int.TryParse(Value.Identifier, out iOrder))
                {
                    // The entry is created even when the column below matches no case, so such an
                    // agent is still merged with empty fields.
                    if (!this._AgentValues.ContainsKey(iOrder)) this._AgentValues.Add(iOrder, new AgentValue());
                    switch (Value.Column)
                    {
                        case "GivenName":
                            {
                                // Reading the entry, changing it and storing it back keeps the
                                // change even if AgentValue is a value type.
                                AgentValue av = this._AgentValues[iOrder];
                                // A null Value throws on Trim; the catch below only logs it, so
                                // that field stays unset.
                                av.GivenName = Value.Value.Trim();
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                        case "InheritedName":
                            {
                                AgentValue av = this._AgentValues[iOrder];
                                av.InheritedName = Value.Value.Trim();
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                        case "Email":
                            {
                                AgentValue av = this._AgentValues[iOrder];
                                av.Email = Value.Value.Trim();
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                        case "Institution":
                            {
                                AgentValue av = this._AgentValues[iOrder];
                                // The Institution column is kept in the agent's Address.
                                av.Address = Value.Value.Trim();
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                        case "AgentRole":
                            {
                                AgentValue av = this._AgentValues[iOrder];
                                // Roles build up in a list, so one agent can have several; a
                                // repeated role is added again here, and the count check in
                                // ImportAgents keeps it from being inserted twice.
                                if (av.AgentRoles == null) av.AgentRoles = new List<string>();
                                av.AgentRoles.Add(Value.Value.Trim());
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                        case "AgentType":
                            {
                                AgentValue av = this._AgentValues[iOrder];
                                av.AgentType = Value.Value.Trim();
                                this._AgentValues[iOrder] = av;
                                break;
                            }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors here are logged only and never reach Error, so they do not fail
                // ImportData.
                ExceptionHandling.WriteToErrorLogFile(ex);
            }
        }

        /// <summary>
        /// For each gathered agent, merges it into the agents database, then makes sure that a
        /// ProjectAgent row and one ProjectAgentRole row per role exist for this project.
        /// </summary>
        private bool ImportAgents(ref string Error)
        {
            // With no numeric agent rows there is nothing to merge, and the import counts as
            // successful.
            if (this._AgentValues == null) return true;

            bool OK = true;
            string SQL = "";
            
            DataTable dtRole = new DataTable();
            // The role codes and display texts are loaded once for all agents, and the loader's
            // message is not passed on.
            SQL = "SELECT Code, DisplayText FROM ProjectAgentRole_Enum ORDER BY Code ";
            string Message = "";
            FormFunctions.SqlFillTable(SQL, ref dtRole, ref Message);

            foreach (KeyValuePair<int, AgentValue> val in this._AgentValues)
            {
                try
                {
                    Dictionary<string, string> Values = new Dictionary<string, string>();
                    // A null _AgentsProjectID turns into an empty string here.
                    Values.Add("ProjectID", this._AgentsProjectID.ToString());
                    Values.Add("GivenName", val.Value.GivenName);
                    Values.Add("InheritedName", val.Value.InheritedName);
                    Values.Add("Address", val.Value.Address);
                    Values.Add("Email", val.Value.Email);
                    Values.Add("AgentType", val.Value.AgentType);
                    // Columns passed to MergeAgent next to the values; Person agents also pass
                    // InheritedName and Email, while other types pass only GivenName and
                    // AgentType.
                    List<string> Columns = new List<string>();
                    Columns.Add("GivenName");
                    Columns.Add("AgentType");
                    if (val.Value.AgentType == "Person")
                    {
                        Columns.Add("InheritedName");
                        Columns.Add("Email");
                    }
                    string AgentURI = "";
                    string AgentName = "";
                    // MergeAgent returns the agent's URI and name through the ref arguments, and
                    // those are what the project rows below store.
                    bool OK1 = DiversityWorkbench.Agent.MergeAgent(ref AgentURI, ref AgentName, this._SCAgents, Values, Columns, (int)this._AgentsProjectID);
                    if (OK1)
                    {
                        // Single quotes are doubled so the name, URI and type can sit inside the
                        // SQL string literals below.
                        string AgentNameSql = (AgentName ?? "").Replace("'", "''");
                        string AgentURISql = (AgentURI ?? "").Replace("'", "''");
                        string AgentTypeSql = (val.Value.AgentType ?? "").Replace("'", "''");
                        // An agent counts as already linked when a row with the same project, name
                        // and URI exists, which keeps repeated imports from adding it again.
                        SQL = "SELECT COUNT(*) FROM ProjectAgent " +
                            " WHERE ProjectID = " + this._ProjectID.ToString() +
                            " AND AgentName = '" + AgentNameSql + "'" +
                            " AND AgentURI = '" + AgentURISql + "'";
                        if (DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, false) == "0")
                        {
                            // AgentSequence takes the order number from Identifier; for example
                            // agent rows with Identifier "3" yield AgentSequence 3.
                            SQL = "INSERT INTO ProjectAgent (ProjectID, AgentName, AgentURI, AgentType, AgentSequence) VALUES " +
                            "(" + this._ProjectID.ToString() + ", '" + AgentNameSql + "', '" + AgentURISql + "', '" + AgentTypeSql + "', " + val.Key.ToString() + ") ";
                            if (!DiversityWorkbench.FormFunctions.SqlExecuteNonQuery(SQL, ref Error)) OK1 = false;
                        }
                        if (OK1)
                        {

                            // Reads the ID both for a row just inserted and for one that already
                            // existed; TOP 1 picks one row if several match.
                            SQL = "SELECT TOP 1 ProjectAgentID FROM ProjectAgent WHERE ProjectID = " + this._ProjectID.ToString() +
                            " AND AgentName = '" + AgentNameSql + "'" +
                            " AND AgentURI = '" + AgentURISql + "'";
                            string ProjectAgentID = DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, false);
                            if (val.Value.AgentRoles != null)
                            {
                                foreach (string s in val.Value.AgentRoles)
                                {
                                    string Role = s;
                                    string RoleFilter = Role.Replace("'", "''");
                                    // A role is matched by Code first and then by DisplayText; a
                                    // display text that matches exactly one row is replaced by
                                    // that row's Code.
                                    DataRow[] R = dtRole.Select("Code = '" + RoleFilter + "'");
                                    if (R.Length == 0)
                                    {
                                        R = dtRole.Select("DisplayText = '" + RoleFilter + "'");
                                        // No match, or several rows with that display text, both
                                        // lead to the selection dialog.
                                        if (R.Length == 1) Role = R[0]["Code"].ToString();
                                        else
                                        {
                                            using (DiversityWorkbench.FormGetStringFromList fRole = new DiversityWorkbench.FormGetStringFromList(dtRole, "Code", "Code", "Wrong role", "The role " + Role + " does not exist. Please select a valid role from the list", "", false, true, true, null))
                                            {
                                                // The dialog is modal, so the import waits here for
                                                // the user's choice.
                                                fRole.ShowDialog();
                                                if (fRole.DialogResult == System.Windows.Forms.DialogResult.OK)
                                                    Role = fRole.SelectedString;
                                                else
                                                {
                                                    MessageBox.Show("Import stoped");
                                                    // Cancelling ends the whole agent import at once:
                                                    // later roles and agents are skipped, rows already
                                                    // written stay, and ImportData stops before the
                                                    // other values.
                                                    return false;
                                                }
                                            }
                                        }
                                    }

                                    string RoleSql = (Role ?? "").Replace("'", "''");
                                    SQL = "SELECT COUNT(*) FROM ProjectAgentRole " +
                                        " WHERE ProjectID = " + this._ProjectID.ToString() +
                                        " AND AgentName = '" + AgentNameSql + "'" +
                                        " AND AgentURI = '" + AgentURISql + "'" +
                                        " AND AgentRole = '" + RoleSql + "'";
                                    // The role row is inserted only when this project, agent and
                                    // role are not already recorded.
                                    if (DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false) == "0")
                                    {
                                        SQL = "INSERT INTO ProjectAgentRole (ProjectID, AgentName, AgentURI, AgentRole, ProjectAgentID) VALUES " +
                                            "(" + this._ProjectID.ToString() + ", '" + AgentNameSql + "', '" + AgentURISql + "', '" + RoleSql + "', " + ProjectAgentID + ")";
                                        // A failed role insert marks the import as failed but the
                                        // loop continues with the next role.
                                        if (!DiversityWorkbench.FormFunctions.SqlExecuteNonQuery(SQL, ref Error)) OK = false;
                                    }
                                }
                            }
                        }
                    }
                    // A failed agent fails the agent import, while the later agents are still written.
                    if (!OK1) OK = OK1;
                }
                catch (Exception ex)
                {
                    // An exception affects only the current agent; OK keeps its value, but the
                    // text added to Error makes ImportData return false at its end.
                    ExceptionHandling.WriteToErrorLogFile(ex, SQL);
                    Error += "\r\nError importing agents: " + ex.Message + "\r\nSQL: " + SQL + "\r\n";
                }
            }
            return OK;
        }

        /// <summary>
        /// Adds one ProjectSetting row for the named setting, creating the setting under the
        /// DorriLix root when needed. It always returns true; failures only show up in Error.
        /// </summary>
        private bool InsertSetting(string Setting, string Value, ref string Error)
        {
            bool OK = true;
            // SettingID looks up the setting, or creates it first, so the insert always names a
            // setting row; a lookup that cannot be parsed yields SettingID 0. ImportData filters
            // out null values, so the Replace call always has a string.
            string SQL = "INSERT INTO ProjectSetting (ProjectID, SettingID, Value) " +
                "VALUES (" + this._ProjectID.ToString() + ", " + this.SettingID(Setting, ref Error).ToString() + ", '" + Value.Replace("'", "''") + "')";
            FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
            return OK;
        }


        /// <summary>
        /// Resolves a setting by its display text beneath the DorriLix root, creating it when
        /// absent. Returns 0 when the ID cannot be parsed from the lookup.
        /// </summary>
        private int SettingID(string SettingDisplayText, ref string Error)
        {
            // Stays 0 when the final lookup cannot be parsed, because TryParse sets its out value
            // to 0 on failure.
            int value = 0;
            string DisplayTextSql = (SettingDisplayText ?? "").Replace("'", "''");
            // Only settings directly under the DorriLix root are matched, so the same display text
            // elsewhere in the Setting table is ignored.
            string SQL = "SELECT COUNT(*) FROM Setting S WHERE S.DisplayText = '" + DisplayTextSql + "'" +
                " AND S.ParentSettingID = " + this.SettingIdForDorriLix(ref Error).ToString();
            if (FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false) == "0")
            {
                // The new setting is created as a child of the DorriLix root.
                SQL = "INSERT INTO Setting (DisplayText, ParentSettingID) VALUES ('" + DisplayTextSql + "', " + this.SettingIdForDorriLix(ref Error).ToString() + ")";
                FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
            }
            // MIN picks the lowest ID when several settings share this display text under the
            // root.
            SQL = "SELECT MIN(S.SettingID) FROM Setting S WHERE S.DisplayText = '" + DisplayTextSql + "'" +
                " AND S.ParentSettingID = " + this.SettingIdForDorriLix(ref Error).ToString();
            int.TryParse(FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false), out value);
            return value;
        }

        /// <summary>
        /// Returns the ID of the root setting named DorriLix, creating it on first use and caching
        /// it for the lifetime of this Project. If the ID cannot be parsed, the field stays null
        /// and the cast on return throws InvalidOperationException.
        /// </summary>
        private int SettingIdForDorriLix(ref string Error)
        {
            // The first call does the lookup; later calls return the cached ID without touching
            // the database.
            if (!this._SettingIdForDorriLix.HasValue)
            {
                int value = 0;
                // The root is matched by display text alone, whatever its parent.
                string SQL = "SELECT COUNT(*) FROM Setting S WHERE S.DisplayText = 'DorriLix'";
                if (FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false) == "0")
                {
                    // The root is created without a parent setting.
                    SQL = "INSERT INTO Setting (DisplayText) VALUES ('DorriLix')";
                    FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
                }
                // If several settings are named DorriLix, the lowest SettingID is used.
                SQL = "SELECT MIN(S.SettingID) FROM Setting S WHERE S.DisplayText = 'DorriLix'";
                if (int.TryParse(FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false), out value))
                    this._SettingIdForDorriLix = value;
            }
            // Throws InvalidOperationException when the lookup above could not be parsed and the
            // field is still null.
            return (int)this._SettingIdForDorriLix;
        }

        /// <summary>
        /// Checks every value, without stopping at the first missing type, so all missing
        /// identifier types appear together in one message box.
        /// </summary>
        public static bool IdentifierTypeAvailable(List<DorriLixValue> Values)
        {
            bool OK = true;
            string Error = "";
            string Message = "";
            try
            {
                foreach (DorriLixValue Value in Values)
                {
                    // The per-value overload shows its own new errors, and the errors gathered
                    // here are shown again below.
                    bool OK1 = Project.IdentifierTypeAvailable(Value, ref Error, ref Message);
                    if (!OK1)
                        OK = OK1;
                }
                // Missing types are reported in a single box for all values.
                if (Message.Length > 0)
                    MessageBox.Show(Message, "Missing identifier types", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            catch (Exception ex)
            {
                OK = false;
                Error += ex.Message;
            }
            // Any gathered error fails the check, so ImportData stops before writing anything.
            if (Error.Length > 0)
            {
                MessageBox.Show("Import procuded errors:\r\n" + Error);
                OK = false;
            }
            return OK;
        }
        /// <summary>
        /// Checks one value: only rows with a non-empty Identifier and Column "Type" are checked,
        /// and every other row passes.
        /// </summary>
        public static bool IdentifierTypeAvailable(DorriLixValue Value, ref string Error, ref string Message)
        {
            bool OK = true;
            // Only an error of this value is shown, not the ones Error already holds.
            int ErrorLength = Error.Length;
            try
            {
                if (Value.Identifier != null &&
                    Value.Identifier.Length > 0 &&
                    Value.Column == "Type")
                {
                    // Looks the type up by its own text, with quotes doubled; a null Value throws
                    // here and is reported through the catch below.
                    string StoredType = DiversityWorkbench.FormFunctions.SqlExecuteScalar("SELECT Type FROM ProjectIdentifierType WHERE Type = '" + Value.Value.Replace("'", "''") + "'", ref Error, false, false);
                    // The stored type must equal the value when case is ignored; any other result
                    // counts as a missing type.
                    if (StoredType.ToLower() != Value.Value.ToLower())
                    {
                        OK = false;
                        // Messages for several missing types are separated by a blank line.
                        if (Message.Length > 0) Message += "\r\n\r\n";
                        Message += "An identifier type is missing:\r\n" + Value.Value + "\r\nPlease insert this type to enable the import";
                    }
                }
            }
            catch (Exception ex)
            {
                OK = false;
                Error += ex.Message;
            }
            if (Error.Length > ErrorLength)
            {
                // Shows only the text added during this call; for example, if Error held 10
                // characters before and 25 now, the last 15 are shown.
                MessageBox.Show("Import procuded errors:\r\n" + Error.Substring(ErrorLength));
                OK = false;
            }
            return OK;
        }
        /// <summary>
        /// Writes one column of the ProjectIdentifier row for this project and identifier: it
        /// inserts the row when none exists and otherwise updates that column. It always returns
        /// true, and failures appear only in Error.
        /// </summary>
        private bool InsertIdentifier(string Identifier, string Column, string Value, ref string Error)
        {
            bool OK = true;
            string SQL = "SELECT COUNT(*) FROM ProjectIdentifier P WHERE ProjectID = " + this._ProjectID.ToString() +
                " AND Identifier = '" + Identifier.Replace("'", "''").Trim() + "'";
            if (DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, false) == "0")
            {
                // A new row gets only ProjectID, Identifier and the one named column.
                SQL = "INSERT INTO ProjectIdentifier (ProjectID, Identifier, " + QuoteName(Column) + ") VALUES " +
                    "(" + this._ProjectID.ToString() + ", '" + Identifier.Replace("'", "''").Trim() + "', '" + Value.Replace("'", "''").Trim() + "')";
            }
            else
            {
                // The UPDATE uses the alias P from its FROM clause so that only this project's row
                // with this identifier is changed.
                SQL = "UPDATE P SET " + QuoteName(Column) + " = '" + Value.Replace("'", "''").Trim() + "' FROM ProjectIdentifier P WHERE ProjectID = " + this._ProjectID.ToString() +
                    " AND Identifier = '" + Identifier.Replace("'", "''").Trim() + "'";
            }
            FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
            return OK;
        }

        /// <summary>
        /// Writes one value into a project table: ProjectLabel and ProjectKeyword rows become
        /// ProjectDescriptor rows, and any other table is inserted into or updated by ProjectID. It
        /// always returns true, and failures appear only in Error.
        /// </summary>
        private bool InsertValue(string Table, string Column, string Value, ref string Error)
        {
            bool OK = true;
            string SQL = "";
            try
            {
                if (Table == "ProjectLabel" || Table == "ProjectKeyword")
                {
                    if (Value != null && Value.Length > 0)
                    {
                        // The duplicate check compares only the content, whatever the ElementID,
                        // so a label and a keyword with the same text produce one descriptor.
                        SQL = "SELECT COUNT(*) FROM ProjectDescriptor WHERE ProjectID = " + this._ProjectID.ToString() + " AND Content = '" + Value.Replace("'", "''") + "'";
                        if (DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, false) == "0")
                        {
                            string ElementID = "1"; // Keyword
                            // Labels use ElementID 2 and keywords 1, and both are stored with
                            // language "en" and an empty ContentURI.
                            if (Table == "ProjectLabel") ElementID = "2";
                            SQL = "INSERT INTO ProjectDescriptor (ProjectID, Language, ElementID, [Content], ContentURI) VALUES (" + this._ProjectID.ToString() + ", 'en', " + ElementID + ", '" + Value.Replace("'", "''") + "', '')";
                        }
                    }
                }
                else
                {
                    // Reads the table's structure through the configured connection to learn which
                    // columns form its primary key.
                    DiversityWorkbench.Data.Table tab = new DiversityWorkbench.Data.Table(Table, DiversityWorkbench.Settings.ConnectionString);
                    string Where = " WHERE ProjectID = " + this._ProjectID.ToString();
                    // The value joins the lookup only when its column is part of the primary key.
                    // Otherwise the count covers every row of the project: with none, a row is
                    // inserted; with exactly one, the row the lookup found is updated in place.
                    if (tab.PrimaryKeyColumnList.Contains(Column))
                        Where += " AND " + QuoteName(Column) + " = '" + (Value ?? "").Replace("'", "''") + "'";
                    // For example, with ProjectID 5 and a key of ProjectID only, this counts the
                    // rows of project 5: 0 leads to an insert and 1 to an update.
                    SQL = "SELECT COUNT(*) FROM " + QuoteName(Table) + Where;
                    string Exists = DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false);
                    // With two or more matching rows neither branch runs, and no row is inserted
                    // or updated.
                    if (Exists == "0")
                        SQL = "INSERT INTO " + QuoteName(Table) + " (ProjectID, " + QuoteName(Column) + ") VALUES (" + this._ProjectID.ToString() + ", '" + Value.Replace("'", "''") + "')";
                    else if (Exists == "1")
                        SQL = "UPDATE " + QuoteName(Table) + " SET " + QuoteName(Column) + " = '" + Value.Replace("'", "''") + "'" + Where;
                }
                DiversityWorkbench.FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
            }
            catch (Exception ex)
            {
                // The exception is logged with the SQL and also added to Error, so ImportData
                // reports the import as failed.
                ExceptionHandling.WriteToErrorLogFile(ex, SQL);
                Error += "\r\n" + ex.Message + "\r\nSQL: " + SQL;
            }
            return OK;
        }

        /// <summary>
        /// Writes Value into Column of the row identified by the project and KeyValue in KeyColumn;
        /// when no row exists, any other key column without a default gets an empty string so the
        /// insert can supply the full key.
        /// </summary>
        private bool InsertValue(string Table, string Column, string KeyValue, string KeyColumn, string Value, ref string Error)
        {
            bool OK = true;
            string SQL = "";
            try
            {
                DiversityWorkbench.Data.Table tab = new DiversityWorkbench.Data.Table(Table, DiversityWorkbench.Settings.ConnectionString);
                SQL = "SELECT COUNT(*) FROM " + QuoteName(Table) + " WHERE ProjectID = " + this._ProjectID.ToString();
                // Column and KeyColumn narrow the count only when they are part of the primary
                // key; otherwise the count covers every row of the project.
                if (tab.PrimaryKeyColumnList.Contains(Column))
                    SQL += " AND " + QuoteName(Column) + " = '" + (Value ?? "").Replace("'", "''") + "'";
                if (tab.PrimaryKeyColumnList.Contains(KeyColumn))
                    SQL += " AND " + QuoteName(KeyColumn) + " = '" + (KeyValue ?? "").Replace("'", "''") + "'";

                string Exists = DiversityWorkbench.FormFunctions.SqlExecuteScalar(SQL, ref Error, false, false);
                if (Exists == "0")
                {
                    // Get columns to be inserted
                    Dictionary<string, string> PrimaryKeyColumns = new Dictionary<string, string>();
                    // For example, with a key of ProjectID, A, B and C, Column A, KeyColumn B and
                    // no default on C, the insert becomes (ProjectID, [B], [A], [C]) with values
                    // (id, 'key', 'value', '').
                    foreach (string PKC in tab.PrimaryKeyColumnList)
                    {
                        if (PKC != "ProjectID" &&
                            PKC != Column &&
                            PKC != KeyColumn &&
                            tab.Columns[PKC].ColumnDefault == null)
                            PrimaryKeyColumns.Add(PKC, "");
                    }
                    // The column list puts KeyColumn before Column, matching the order of the
                    // VALUES list below.
                    SQL = "INSERT INTO " + QuoteName(Table) + "(ProjectID, " + QuoteName(KeyColumn) + ", " + QuoteName(Column);
                    foreach (KeyValuePair<string, string> val in PrimaryKeyColumns)
                        SQL += ", " + QuoteName(val.Key);
                    SQL += ") VALUES (" + this._ProjectID.ToString() + ", '" + KeyValue.Replace("'", "''") + "', '" + Value.Replace("'", "''") + "'";
                    foreach (KeyValuePair<string, string> val in PrimaryKeyColumns)
                        SQL += ", '" + val.Value + "'";
                    SQL += ")";
                }
                else if (Exists == "1")
                    SQL = "UPDATE " + QuoteName(Table) + " SET " + QuoteName(Column) + " = '" + Value.Replace("'", "''") + "' WHERE ProjectID = " + this._ProjectID.ToString() + " AND " + QuoteName(KeyColumn) + " = '" + (KeyValue ?? "").Replace("'", "''") + "'" +
                        (tab.PrimaryKeyColumnList.Contains(Column) ? " AND " + QuoteName(Column) + " = '" + Value.Replace("'", "''") + "'" : "");
                DiversityWorkbench.FormFunctions.SqlExecuteNonQuery(SQL, ref Error);
            }
            catch (Exception ex)
            {
                // Exceptions here are only logged and never added to Error, so ImportData does not
                // see them.
                ExceptionHandling.WriteToErrorLogFile(ex, SQL);
            }
            return OK;
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it; for example
        /// "a]b" becomes "[a]]b]", and null becomes "[]".
        /// </summary>
        private static string QuoteName(string Name)
        {
            return "[" + (Name ?? "").Replace("]", "]]") + "]";
        }
        #endregion

    }


    #endregion

    #region Settings
    /// <summary>
    /// User-scoped application settings: string values that default to empty and one integer that
    /// defaults to 0; ImportData reads LicenseHolderURI and IPRURI from here.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class SettingsDorriLix : global::System.Configuration.ApplicationSettingsBase
    {

        /// <summary>
        /// One shared instance, wrapped by ApplicationSettingsBase.Synchronized so that access to
        /// it is synchronized.
        /// </summary>
        private static SettingsDorriLix defaultInstance = ((SettingsDorriLix)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new SettingsDorriLix())));

        /// <summary>
        /// Every reader, ImportData included, goes through this single instance.
        /// </summary>
        public static SettingsDorriLix Default
        {
            get
            {
                return defaultInstance;
            }
        }

        public SettingsDorriLix()
        {
        }

        /// <summary>
        /// Each string property reads and writes the settings indexer under its own name and starts
        /// as an empty string until the user saves a value.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string User
        {
            get
            {
                return ((string)(this["User"]));
            }
            set
            {
                this["User"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicenseHolder
        {
            get
            {
                return ((string)(this["LicenseHolder"]));
            }
            set
            {
                this["LicenseHolder"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IPR
        {
            get
            {
                return ((string)(this["IPR"]));
            }
            set
            {
                this["IPR"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Submitter
        {
            get
            {
                return ((string)(this["Submitter"]));
            }
            set
            {
                this["Submitter"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Publisher
        {
            get
            {
                return ((string)(this["Publisher"]));
            }
            set
            {
                this["Publisher"] = value;
            }
        }

        /// <summary>
        /// When this is empty, ImportData writes the license holder name without a
        /// LicenseHolderAgentURI.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string LicenseHolderURI
        {
            get
            {
                return ((string)(this["LicenseHolderURI"]));
            }
            set
            {
                this["LicenseHolderURI"] = value;
            }
        }

        /// <summary>
        /// When this is empty, ImportData writes the IPR holder without an IPRHolderAgentURI.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IPRURI
        {
            get
            {
                return ((string)(this["IPRURI"]));
            }
            set
            {
                this["IPRURI"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SubmitterURI
        {
            get
            {
                return ((string)(this["SubmitterURI"]));
            }
            set
            {
                this["SubmitterURI"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string PublisherURI
        {
            get
            {
                return ((string)(this["PublisherURI"]));
            }
            set
            {
                this["PublisherURI"] = value;
            }
        }
        /// <summary>
        /// The only integer setting; its default text "0" is converted to the int 0.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int ProjectNameGeneration {
            get {
                return ((int)(this["ProjectNameGeneration"]));
            }
            set {
                this["ProjectNameGeneration"] = value;
            }
        }
    }
    #endregion
}
