// Stand-in for DiversityWorkbench.Settings of the host program: only the connection string
// of the project database, which the import reads.
namespace DiversityWorkbench
{
    public static class Settings
    {
        /// <summary>
        /// The project database, as an SQLite connection string ("Data Source=...").
        /// </summary>
        public static string ConnectionString { get; set; }
    }
}
