/*
 * Tests that an identifier type missing from ProjectIdentifierType stops the import before
 * anything is written. They also check that Project.IdentifierTypeAvailable adds a message for
 * each missing type and matches types without regard to case.
 */
using System.Collections.Generic;
using Xunit;

namespace DiversityProjects.DorriLix.Tests
{
    public class IdentifierTypeTests : DatabaseTest
    {
        [Fact]
        public void AMissingIdentifierTypeStopsTheImport()
        {
            string Error = "";
            List<string> Titles = new List<string>();
            // The message form is answered by closing it, and its title is recorded.
            using (AnswerDialogs(Form => Form.Close(), Titles))
                Assert.False(this.Import(ref Error,
                    Value("Project", "Project", null, null, "Birds"),
                    Value("ProjectIdentifier", "Type", null, "ID1", "DOI"),
                    Value("ProjectIdentifier", "Type", null, "ID2", "ISBN")));
            // Only DOI is seeded, so ISBN is missing: Error gets the short text, and no Project or
            // ProjectIdentifier row is written.
            Assert.Equal("Identifier type is missing", Error);
            Assert.Equal(new[] { "Missing identifier types" }, Titles);
            Assert.Empty(Rows("SELECT * FROM Project"));
            Assert.Empty(Rows("SELECT * FROM ProjectIdentifier"));
        }

        [Fact]
        public void EveryMissingTypeIsNamedAndCaseIsIgnored()
        {
            string Error = "";
            string Message = "";
            Assert.True(Project.IdentifierTypeAvailable(Value("ProjectIdentifier", "Type", null, "ID1", "doi"), ref Error, ref Message));
            // Only values for the Type column are checked, so ISBN passes for the Notes column.
            Assert.True(Project.IdentifierTypeAvailable(Value("ProjectIdentifier", "Notes", null, "ID1", "ISBN"), ref Error, ref Message));
            Assert.False(Project.IdentifierTypeAvailable(Value("ProjectIdentifier", "Type", null, "ID2", "ISBN"), ref Error, ref Message));
            Assert.False(Project.IdentifierTypeAvailable(Value("ProjectIdentifier", "Type", null, "ID3", "ISSN"), ref Error, ref Message));
            Assert.Equal("", Error);
            // Messages for ISBN and ISSN are joined by a blank line, while Error stays empty.
            Assert.Equal("An identifier type is missing:\r\nISBN\r\nPlease insert this type to enable the import\r\n\r\nAn identifier type is missing:\r\nISSN\r\nPlease insert this type to enable the import", Message);
        }
    }
}
