/*
 * Checks how QueryString turns request parameters into a feed format and a folder id, using
 * requests built in memory.
 */
using System;
using System.Web;
using JalraNo.Feedsource.Model.Enums;
using JalraNo.Feedsource.Web.Utils;
using Xunit;

namespace JalraNo.Feedsource.Tests
{
    public class QueryStringTests
    {
        private static HttpRequest Request(string query)
        {
            // This constructor takes a file name, a URL and a raw query string, so no web server
            // is needed.
            return new HttpRequest("Folder.aspx", "http://localhost/Folder.aspx", query);
        }

        [Fact]
        public void SyndicationTypeIsParsedByNameInAnyCaseElseNotSet()
        {
            // The mixed case shows that matching ignores case.
            Assert.Equal(SyndicationType.Atom, QueryString.GetSyndicationTypeParameter(Request("type=aTOm"), "type"));
            Assert.Equal(SyndicationType.Rss, QueryString.GetSyndicationTypeParameter(Request("type=rss"), "type"));
            Assert.Equal(SyndicationType.NotSet, QueryString.GetSyndicationTypeParameter(Request("id=1"), "type"));
            // An unknown format name yields NotSet instead of throwing.
            Assert.Equal(SyndicationType.NotSet, QueryString.GetSyndicationTypeParameter(Request("type=json"), "type"));
        }

        [Fact]
        public void GuidIsParsedElseEmpty()
        {
            var id = Guid.NewGuid();

            Assert.Equal(id, QueryString.GetGuidParameter(Request("id=" + id + "&type=Rss"), "id"));
            // A missing id yields Guid.Empty.
            Assert.Equal(Guid.Empty, QueryString.GetGuidParameter(Request("type=Rss"), "id"));
        }
    }
}
