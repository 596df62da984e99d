/*
 * Tests Project.ImportData on the project database alone. They cover the rows each kind of value
 * produces, later values replacing earlier ones, settings nested under a DorriLix root, licence
 * URIs taken from the user's settings, values that are skipped, and a database error being passed
 * back.
 */
using DiversityProjects.DorriLix;
using Xunit;

namespace DiversityProjects.DorriLix.Tests
{
    public class ImportDataTests : DatabaseTest
    {
        [Fact]
        public void ImportsTheProjectsValues()
        {
            string Error = "";
            Assert.True(this.Import(ref Error,
                Value("Project", "Project", null, null, "Birds of Bavaria"),
                Value("ProjectKeyword", null, null, null, "birds"),
                Value("ProjectLabel", null, null, null, "Bavaria"),
                Value("ProjectIdentifier", "Type", null, "10.1234/birds", "DOI"),
                Value("ProjectSetting", null, "Colour", null, "red"),
                Value("ProjectLicense", "LicenseHolder", null, null, "SNSB")), Error);
            Assert.Equal("", Error);
            Assert.Equal(new[] { "1|Birds of Bavaria" }, Rows("SELECT ProjectID, Project FROM Project"));
            // Keywords and labels both go to ProjectDescriptor with language en; the keyword gets
            // 1 and the label 2 in the third column.
            Assert.Equal(new[] { "1|en|1|birds|", "1|en|2|Bavaria|" }, Rows("SELECT * FROM ProjectDescriptor ORDER BY ElementID"));
            Assert.Equal(new[] { "1|10.1234/birds|DOI" }, Rows("SELECT * FROM ProjectIdentifier"));
            // The setting Colour is created under a parent setting whose DisplayText is DorriLix.
            Assert.Equal(new[] { "1|red|Colour|DorriLix" }, Rows("SELECT PS.ProjectID, PS.Value, S.DisplayText, P.DisplayText FROM ProjectSetting PS JOIN Setting S ON S.SettingID = PS.SettingID JOIN Setting P ON P.SettingID = S.ParentSettingID"));
            // Only LicenseHolder is given, so the other licence columns stay empty.
            Assert.Equal(new[] { "1|SNSB|||" }, Rows("SELECT * FROM ProjectLicense"));
        }

        [Fact]
        public void LaterValuesUpdateAndRepeatedTextsAreStoredOnce()
        {
            string Error = "";
            // ISBN is added so that both identifier types pass the check.
            Execute("INSERT INTO ProjectIdentifierType (Type) VALUES ('ISBN')");
            Assert.True(this.Import(ref Error,
                Value("Project", "Project", null, null, "Draft"),
                Value("Project", "Project", null, null, "Final"),
                Value("ProjectKeyword", null, null, null, "birds"),
                Value("ProjectLabel", null, null, null, "birds"),
                Value("ProjectIdentifier", "Type", null, " ID1 ", "DOI"),
                Value("ProjectIdentifier", "Type", null, "ID1", "ISBN"),
                Value("ProjectIdentifier", "Type", null, "ID2", "DOI"),
                Value("ProjectIdentifier", "Identifier", null, null, "ID1")), Error);
            // Of two values for one column the later one wins, so the title is Final.
            Assert.Equal(new[] { "1|Final" }, Rows("SELECT * FROM Project"));
            // The same text given as keyword and as label gives one ProjectDescriptor row.
            Assert.Equal(new[] { "1|en|1|birds|" }, Rows("SELECT * FROM ProjectDescriptor"));
            // " ID1 " matches "ID1" once trimmed, so ID1 ends with ISBN; the Identifier value
            // "ID1", which has no Identifier of its own, adds no further row.
            Assert.Equal(new[] { "1|ID1|ISBN", "1|ID2|DOI" }, Rows("SELECT * FROM ProjectIdentifier"));
        }

        [Fact]
        public void SettingsShareOneDorriLixRoot()
        {
            string Error = "";
            // Both imports go to project 1: the DorriLix root gets id 1 once, Colour and Size get
            // ids 2 and 3, and the second Colour value reuses id 2.
            Assert.True(this.Import(ref Error, Value("ProjectSetting", null, "Colour", null, "red"), Value("ProjectSetting", null, "Size", null, "big")), Error);
            Assert.True(this.Import(ref Error, Value("ProjectSetting", null, "Colour", null, "blue")), Error);
            Assert.Equal(new[] { "1|DorriLix|", "2|Colour|1", "3|Size|1" }, Rows("SELECT * FROM Setting ORDER BY SettingID"));
            // Ordered by rowid, blue is added after red rather than replacing it.
            Assert.Equal(new[] { "2|red", "3|big", "2|blue" }, Rows("SELECT SettingID, Value FROM ProjectSetting ORDER BY rowid"));
        }

        [Fact]
        public void LicenceUrisComeFromTheUsersSettingsWhenSet()
        {
            string Error = "";
            Assert.True(this.Import(ref Error, Value("ProjectLicense", "LicenseHolder", null, null, "SNSB"), Value("ProjectLicense", "IPR", null, null, "ZSM")), Error);
            Assert.Equal(new[] { "1|SNSB||ZSM|" }, Rows("SELECT * FROM ProjectLicense"));
            try
            {
                // SettingsDorriLix.Default is global, so the finally block clears both URIs for
                // the other tests.
                SettingsDorriLix.Default.LicenseHolderURI = "http://localhost/Agents/1";
                SettingsDorriLix.Default.IPRURI = "http://localhost/Agents/2";
                Assert.True(this.Import(ref Error, Value("ProjectLicense", "LicenseHolder", null, null, "SNSB"), Value("ProjectLicense", "IPR", null, null, "ZSM")), Error);
            }
            finally
            {
                SettingsDorriLix.Default.LicenseHolderURI = "";
                SettingsDorriLix.Default.IPRURI = "";
            }
            // The second import fills the URI columns of the existing licence row and adds no row.
            Assert.Equal(new[] { "1|SNSB|http://localhost/Agents/1|ZSM|http://localhost/Agents/2" }, Rows("SELECT * FROM ProjectLicense"));
        }

        [Fact]
        public void BlankAndNullValuesAreSkipped()
        {
            string Error = "";
            Assert.True(this.Import(ref Error,
                Value("Project", "Project", null, null, "Birds"),
                Value("Project", "Project", null, null, null),
                Value("Project", "Project", null, null, "  "),
                Value("Project", "Project", null, null, " NULL ")), Error);
            // The null, whitespace-only and " NULL " values are skipped, so Birds is kept.
            Assert.Equal(new[] { "1|Birds" }, Rows("SELECT * FROM Project"));
        }

        [Fact]
        public void ADatabaseErrorReturnsFalseWithItsText()
        {
            string Error = "";
            // Project has no column Colour, so ImportData returns false and passes SQLite's error
            // text back in Error.
            Assert.False(this.Import(ref Error, Value("Project", "Colour", null, null, "red")));
            Assert.Contains("no column named Colour", Error);
        }
    }
}
