/*
 * Logs in and out through the Home and GisMap routes. The class reloads no data, so login and
 * logout records are compared before and after each step rather than against fixed totals.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xunit;

// Login/logout and the map page.
public class LoginTests
{
    /// <summary>
    /// Counts userlog rows for one user and record id; record 1 is a login and record 2 a logout.
    /// </summary>
    static long Records(string user, int record) =>
        (long)Site.Scalar("select count(*) from userlog where user_id=$1 and record_id=$2", user, record);

    [Fact]
    public async Task LoginWritesRecordOneAndLogoutRecordTwo()
    {
        var c = Site.Client();
        // An empty password and a wrong one both return the page with the same error.
        var empty = await c.PostAsync("/Home/LogIn", new FormUrlEncodedContent(new Dictionary<string, string> { ["UserID"] = "admin", ["UserPassword"] = "" }));
        Assert.Contains("帳號或密碼錯誤", await empty.Content.ReadAsStringAsync());
        var wrong = await c.PostAsync("/Home/LogIn", new FormUrlEncodedContent(new Dictionary<string, string> { ["UserID"] = "admin", ["UserPassword"] = "nope" }));
        Assert.Contains("帳號或密碼錯誤", await wrong.Content.ReadAsStringAsync());

        long ins = Records("admin", 1), outs = Records("admin", 2);
        c = await Site.LoggedIn();
        Assert.Equal(ins + 1, Records("admin", 1));
        Assert.Contains("系統管理者", await c.GetStringAsync("/GisMap/Map"));

        // Logout redirects to /Home/Index, writes a record 2 and ends the session, so the map
        // redirects again afterwards.
        var logout = await c.PostAsync("/GisMap/LogOut", null);
        Assert.Equal("/Home/Index", logout.Headers.Location.OriginalString);
        Assert.Equal(outs + 1, Records("admin", 2));
        Assert.Equal(HttpStatusCode.Found, (await c.GetAsync("/GisMap/Map")).StatusCode);
    }

    [Fact]
    public async Task MapNeedsSessionAndShowsMethodAndValue()
    {
        var none = await Site.Client().GetAsync("/GisMap/Map?Method=feederName&Value=AB12");
        Assert.Equal("/Home/Index", none.Headers.Location.OriginalString);

        // With or without udpIp and udpPort at login, the map echoes Method and Value into the
        // page.
        foreach (var c in new[] { await Site.LoggedIn(), await Site.LoggedIn(udpIp: "127.0.0.1", udpPort: "7777") })
        {
            var page = await c.GetStringAsync("/GisMap/Map?Method=feederName&Value=AB12");
            Assert.Contains("feederName", page);
            Assert.Contains("AB12", page);
        }
    }
}
