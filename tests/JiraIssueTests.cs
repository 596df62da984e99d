/*
 * Checks that an issue in JSON deserializes with Json.NET into RootObject, with the key, summary,
 * labels, progress, attachment and the first comment's body and author reaching their properties.
 */
using Newtonsoft.Json;
using Xunit;

namespace DiversityProjects.DorriLix.Tests
{
    public class JiraIssueTests
    {
        [Fact]
        public void AnIssueDeserializesIntoRootObject()
        {
            string Json = @"{ ""expand"": ""renderedFields"", ""id"": ""10001"", ""key"": ""DL-7"",
                ""fields"": { ""summary"": ""Bird survey"", ""labels"": [ ""birds"", ""survey"" ], ""customfield_10308"": [ ""a"" ],
                    ""priority"": { ""name"": ""Major"" }, ""progress"": { ""progress"": 0 }, ""attachment"": [ { ""filename"": ""a.txt"" } ], ""resolution"": null,
                    ""comment"": { ""total"": 1, ""comments"": [ { ""id"": ""5"", ""body"": ""Looks good"",
                        ""author"": { ""name"": ""jdoe"", ""displayName"": ""Jane Doe"", ""active"": true } } ] } } }";
            // Json.NET by default ignores JSON members that have no matching property, so only the
            // asserted values prove a mapping.
            RootObject Issue = JsonConvert.DeserializeObject<RootObject>(Json);
            Assert.Equal("DL-7", Issue.key);
            Assert.Equal("Bird survey", Issue.fields.summary);
            Assert.Equal(new[] { "birds", "survey" }, Issue.fields.labels);
            // A progress value of 0 still yields an object, so the test checks only that it is not
            // null.
            Assert.NotNull(Issue.fields.progress);
            Assert.Single(Issue.fields.attachment);
            Assert.Equal("Looks good", Issue.fields.comment.comments[0].body);
            Assert.Equal("Jane Doe", Issue.fields.comment.comments[0].author.displayName);
        }
    }
}
