/*
 * Checks that a signed-in session can open the bonus and split adjustment page and that the page
 * shows its adjustment factor box.
 */
using Xunit;

public class FrameTests
{
    [Fact]
    public void SignedInPersonOpensPage()
    {
        Site site = Site.Start();
        site.Get("/management/CorporateActionAdjChangeBonusSplit.aspx");
        Assert.True(site.Response.IsSuccessStatusCode, site.Html);
        Assert.Contains("txtAdjFact", site.Html);
    }
}
