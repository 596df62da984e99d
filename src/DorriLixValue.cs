namespace DiversityProjects.DorriLix
{
    /// <summary>
    /// One imported value: the Table and Column it is written to, or the Setting or Identifier it
    /// belongs to.
    /// </summary>
    public class DorriLixValue
    {
        public string Table { get; set; }
        public string Column { get; set; }
        public string Setting { get; set; }
        public string Identifier { get; set; }
        public string Value { get; set; }
    }
}
