using Xunit;

namespace GWA.Tests
{
    /// <summary>
    /// Generator.aspx served by the host's web server from the built application folder (003_GWACassiniHost/bin/app).
    /// </summary>
    public class GeneratorPageTests : IClassFixture<WebSite>
    {
        private readonly WebSite site;

        public GeneratorPageTests(WebSite site) => this.site = site;

        [Fact]
        public void NewFormKeepsAPostedFieldInTheSession()
        {
            Browser b = new Browser(site);
            string page = b.Page;
            Assert.Contains("class=\"wersja\">4.3<", page);
            Assert.Contains("id=\"divTableTitle\"", page);
            string field = b.Field("Tytuł projektu");
            Assert.Contains("Instytucja, w której wniosek zostanie złożony", page);

            // the page posts its form back: view state, event validation, sequence id and the field $N
            string afterPost = b.Post("hfActiveDiv", field, "Szkolenia dla osób z Łodzi & okolic");
            Assert.Contains("name=\"" + field + "\" id=\"" + field + "\" value=\"Szkolenia dla osób z Łodzi &amp; okolic\"", afterPost);

            string nextView = b.Open("Generator.aspx");
            Assert.Contains("Przywrócono wniosek", nextView);
            Assert.Equal(field, b.Field("Tytuł projektu"));
            Assert.Contains("value=\"Szkolenia dla osób z Łodzi &amp; okolic\"", nextView);
        }
    }
}
