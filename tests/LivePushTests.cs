/*
 * Checks that a page request leads the site to open one database listener for alert notifications,
 * and that a map action still answers.
 */
using System.Threading.Tasks;
using Xunit;

// Live push: what can run on Mono (no websocket support in its System.Web).
public class LivePushTests
{
    [Fact]
    public async Task SiteListensForAlertNotificationsAndMapActionsStillAnswer()
    {
        var c = Site.Client();
        await c.GetAsync("/Home/Index");
        long listening = 0;
        // Polls pg_stat_activity up to 50 times, 100 ms apart (about five seconds), for a sadms
        // session running that LISTEN.
        for (int i = 0; i < 50 && listening == 0; i++, await Task.Delay(100))
            listening = (long)Site.Scalar("select count(*) from pg_stat_activity where datname='sadms' and query like 'LISTEN ftlalertgruopinfonotification%'");
        Assert.Equal(1, listening);

        var interval = await Site.PostJson(c, "/GisMap/GetUpdateInterval");
        Assert.True(interval.GetProperty("ProcessFlag").GetBoolean());
        Assert.Equal("10", interval.GetProperty("ProcessMessage").GetString());
    }
}
