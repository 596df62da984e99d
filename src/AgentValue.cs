using System.Collections.Generic;

namespace DiversityProjects.DorriLix
{
    /// <summary>
    /// The fields of one imported agent, gathered from the values that share its identifier.
    /// </summary>
    public class AgentValue
    {
        public string GivenName { get; set; }
        public string InheritedName { get; set; }
        public string Email { get; set; }
        public string Address { get; set; }
        public string AgentType { get; set; }
        public List<string> AgentRoles { get; set; }
    }
}
