/*
 * Checks that the conversion, chart and message pages render, by searching their HTML for fixed
 * markers. The Convert index redirects anonymous users. Once a user is logged in, it shows the
 * SCADA address and port and whether the Method value is valid.
 */
using System.Net;
using System.Threading.Tasks;
using Xunit;

// Conversion pages, chart and message pages.
public class PageTests
{
    [Fact]
    public async Task ConvertIndexShowsScadaSideAndMethodValidity()
    {
        // The client does not follow redirects, so the target is read from the Location header.
        var none = await Site.Client().GetAsync("/Convert/Index?Method=feederName&Value=AB12");
        Assert.Equal("/Home/Index", none.Headers.Location.OriginalString);

        var c = await Site.LoggedIn();
        var valid = await c.GetStringAsync("/Convert/Index?Method=Coordinate&Value=A1234");
        Assert.Contains("<span id=\"scadaip\">127.0.0.1</span>:<span id=\"scadaport\">5020</span>", valid);
        Assert.Contains("<span id=\"validity\">是</span>", valid);
        // This request differs from the valid one only in the case of Method, which shows that the
        // validity check is case-sensitive.
        var invalid = await c.GetStringAsync("/Convert/Index?Method=coordinate&Value=A1234");
        Assert.Contains("<span id=\"validity\">否</span>", invalid);
    }

    [Theory]
    [InlineData("/Convert/CommPosCompare", "通訊位置比對")]
    [InlineData("/Convert/FeederLineDiagram", "饋線接線圖顯示")]
    [InlineData("/Convert/SetConvert", "轉饋所設定")]
    [InlineData("/ChartSys/Index", "圖表")]
    [InlineData("/MsgMa/Index", "訊息管理")]
    public async Task PageOpens(string path, string title)
    {
        // Opened without login, so these pages need no session.
        var r = await Site.Client().GetAsync(path);
        Assert.Equal(HttpStatusCode.OK, r.StatusCode);
        Assert.Contains("<title>" + title + "</title>", await r.Content.ReadAsStringAsync());
    }
}
