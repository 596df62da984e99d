// Stand-in for DiversityWorkbench.ServerConnection of the host program: the agents database
// (an SQLite file made from stubs/DiversityAgents.sql) and the base of its agents' URIs.
namespace DiversityWorkbench
{
    public class ServerConnection
    {
        public string ConnectionString { get; private set; }

        /// <summary>
        /// An agent's URI is this base followed by its AgentID.
        /// </summary>
        public string BaseURL { get; private set; }

        public ServerConnection(string ConnectionString, string BaseURL)
        {
            this.ConnectionString = ConnectionString;
            this.BaseURL = BaseURL;
        }
    }
}
