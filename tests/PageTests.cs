/*
 * Loads the error page from the shared running site and checks that the err text comes back
 * HTML-encoded and that the administrator contact line is shown.
 */
using Xunit;

namespace galtaVan.Tests
{
    [Collection("site")]
    public class PageTests
    {
        private readonly SiteFixture site;
        public PageTests(SiteFixture site) { this.site = site; }

        [Fact]
        public void ErrorPageEncodesTheMessageAndNamesTheAdministrator()
        {
            // The query value %20%26%20 decodes to " & ", so the page must show the ampersand as
            // &amp;.
            string page = new Browser(site).Get("error.aspx?err=Tom%20%26%20Jerry");
            Assert.Contains("Tom &amp; Jerry", page);
            Assert.Contains("Please email administrator admin@localhost", page);
        }
    }
}
