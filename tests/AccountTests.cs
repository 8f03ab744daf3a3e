/*
 * Drives the site's account pages over HTTP as an anonymous client, as admin and as the rightless
 * sys_none, then checks the JSON, HTML and database rows that come back. xUnit builds a new
 * instance for each test, so the constructor reloads system.sql before every test. Tests that add
 * rows also delete them first, so the only duplicate each test meets is its own second add. Sql
 * and Scalar set up or check state directly in the database, and Hash mirrors the password form
 * the site is expected to store.
 */
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using static Site;

// UserAuthorize, the user action log, accounts and group rights, on tests/data/system.sql.
public class AccountTests
{
    public AccountTests() { TestData.Load("system.sql"); }

    /// <summary>
    /// Base64 of the SHA-256 of the UTF-8 bytes. The account test compares the stored user_pwd
    /// against Hash("pw"), so this must match the site's scheme exactly.
    /// </summary>
    static string Hash(string s) => System.Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(s)));

    [Fact]
    public async Task UserAuthorizeSendsNoSessionUnknownAndDisabledAccountsToLogin()
    {
        // Control case: a valid admin session reaches the page, which shows the redirects below
        // come from the session and not from the route.
        Assert.Equal(HttpStatusCode.OK, (await (await LoggedIn()).GetAsync("/System/Authority")).StatusCode);
        // sys_gone logs in first and its row is deleted afterwards, which leaves a live session
        // for a user that no longer exists.
        var gone = await LoggedIn("sys_gone", "x");
        Sql("delete from userlist where user_id='sys_gone'");
        // Three cases: no session, that orphaned session, and the sys_off account. Each must get a
        // 302 to /Home/Index instead of the page.
        foreach (var c in new[] { Client(), gone, await LoggedIn("sys_off", "x") })
        {
            var r = await c.GetAsync("/System/Authority/2");
            Assert.Equal(HttpStatusCode.Found, r.StatusCode);
            Assert.Equal("/Home/Index", r.Headers.Location.OriginalString);
        }
    }

    [Fact]
    public async Task UserLogIsWrittenListedFilteredAndPaged()
    {
        // Without a session the write answers ProcessMessage "Not Login".
        Assert.Equal("Not Login", (await PostJson(Client(), "/GisMap/WriteUserLog", Form("FunctionID", "3"))).GetProperty("ProcessMessage").GetString());
        // Clearing sys_none's log first makes the counts below exact, because the login itself
        // adds one record.
        Sql("delete from userlog where user_id='sys_none'");
        var c = await LoggedIn("sys_none", "x");
        // Nine writes use FunctionID 3 and the last uses 99. Each must still report ProcessFlag
        // true, so an unlisted function id is accepted.
        for (int i = 0; i < 10; i++)
            Assert.True((await PostJson(c, "/GisMap/WriteUserLog", Form("FunctionID", i < 9 ? "3" : "99"))).GetProperty("ProcessFlag").GetBoolean());
        // 11 records: the login and ten map functions.
        var page1 = await c.GetStringAsync("/System/LogPartialView?user_name=" + WebUtility.UrlEncode("無權限者"));
        Assert.Contains("<span class=\"count\">11</span>", page1);
        Assert.Contains("<td>登入</td>", page1);
        Assert.Contains("<td>圖台定位</td>", page1);
        // With 11 records, page 2 holds exactly one row of the user, which means ten rows per page
        // (11 = 10 + 1). Splitting on the cell text and subtracting one counts its occurrences.
        var page2 = await c.GetStringAsync("/System/LogPartialView/2?user_name=" + WebUtility.UrlEncode("無權限者"));
        Assert.Contains("<span class=\"current\">2</span>", page2);
        Assert.Equal(1, page2.Split("<td>無權限者</td>").Length - 1);
        // A date range with no records gives a count of 0, not the unfiltered list.
        var past = await c.GetStringAsync("/System/LogPartialView?user_name=" + WebUtility.UrlEncode("無權限者") + "&_startdate=2000-01-01&_enddate=2000-12-31");
        Assert.Contains("<span class=\"count\">0</span>", past);
        Assert.Contains("<h1>帳號操作紀錄</h1>", await c.GetStringAsync("/System/Log"));
    }

    [Fact]
    public async Task AccountsAreListedAddedEditedAndGuarded()
    {
        // Removes any leftover sys_new, so the first add succeeds and the second one hits the
        // duplicate check.
        Sql("delete from userlist where user_id='sys_new'");
        var admin = await LoggedIn();
        Assert.Contains("<td>admin</td>", await admin.GetStringAsync("/System/Authority"));
        // group_id filters the account list: sys_none belongs to sys_norights and admin does not.
        var group = Scalar("select group_id from grouplist where group_name='sys_norights'").ToString();
        var filtered = await admin.GetStringAsync("/System/AccountMa?group_id=" + group);
        Assert.Contains("<td>sys_none</td>", filtered);
        Assert.DoesNotContain("<td>admin</td>", filtered);

        var add = Form("user_id", "sys_new", "user_name", "新帳號", "user_pwd", "pw", "group_id", group, "user_status", "1", "type", "新增帳號");
        Assert.True((await PostJson(admin, "/System/ModifyAccountDetail", add)).GetProperty("flag").GetBoolean());
        // The posted plain password is stored hashed.
        Assert.Equal(Hash("pw"), Scalar("select user_pwd from userlist where user_id='sys_new'"));
        Assert.Equal("帳號已存在", (await PostJson(admin, "/System/ModifyAccountDetail", add)).GetProperty("message").GetString());

        // The edit posts the stored hash back as user_pwd. The detail check below expects it
        // unchanged, not hashed a second time.
        var edit = Form("user_id", "sys_new", "user_name", "改名", "user_pwd", Hash("pw"), "group_id", group, "user_status", "0", "type", "編輯帳號");
        Assert.True((await PostJson(admin, "/System/ModifyAccountDetail", edit)).GetProperty("flag").GetBoolean());
        // GetAccountDetail answers an array of rows. A refused call answers an object with a
        // message instead, as sys_none's check shows.
        var detail = (await GetJson(admin, "/System/GetAccountDetail/sys_new"))[0];
        Assert.Equal("改名", detail.GetProperty("user_name").GetString());
        Assert.Equal(0, detail.GetProperty("user_status").GetInt32());
        Assert.Equal(Hash("pw"), detail.GetProperty("user_pwd").GetString());

        // sys_none lacks the right, so both the change and the read are refused even though its
        // session is valid.
        var none = await LoggedIn("sys_none", "x");
        Assert.Equal("權限不足", (await PostJson(none, "/System/ModifyAccountDetail", edit)).GetProperty("message").GetString());
        Assert.Equal("權限不足", (await GetJson(none, "/System/GetAccountDetail/admin")).GetProperty("message").GetString());
    }

    [Fact]
    public async Task GroupsAreAddedEditedDeletedAndGuarded()
    {
        Sql("delete from grouplist where group_name='sys_g1'");
        var admin = await LoggedIn();
        // Indexed form keys bind as a list. Two rows with the same group_name create one group
        // holding rights 1 and 4.
        var add = Form("authgroup[0].group_name", "sys_g1", "authgroup[0].permit_id", "1", "authgroup[1].group_name", "sys_g1", "authgroup[1].permit_id", "4", "type", "新增群組");
        Assert.True((await PostJson(admin, "/System/ModifyAuthGroupDetail", add)).GetProperty("flag").GetBoolean());
        Assert.Equal("新增群組失敗，群組名稱不可重複!", (await PostJson(admin, "/System/ModifyAuthGroupDetail", add)).GetProperty("message").GetString());
        Assert.Contains("<td>sys_g1</td>", await admin.GetStringAsync("/System/AuthGroupMa"));

        var id = Scalar("select group_id from grouplist where group_name='sys_g1'").ToString();
        var rights = (await GetJson(admin, "/System/GetAuthDetail/" + id)).GetProperty("permit_list").EnumerateArray().ToList();
        Assert.Equal(new[] { 1, 4 }, rights.Select(r => r.GetProperty("permit_id").GetInt32()).OrderBy(x => x));
        // permitsno identifies a single groupright row. Taking the one for right 4 lets the edit
        // replace exactly that row.
        var sno = rights.First(r => r.GetProperty("permit_id").GetInt32() == 4).GetProperty("permitsno").ToString();
        // Only the row for right 4 is sent, now with permit_id 2. Right 1 must survive, which
        // gives 1 and 2.
        var edit = Form("authgroup[0].group_id", id, "authgroup[0].group_name", "sys_g1", "authgroup[0].permitsno", sno, "authgroup[0].permit_id", "2", "type", "編輯群組");
        Assert.True((await PostJson(admin, "/System/ModifyAuthGroupDetail", edit)).GetProperty("flag").GetBoolean());
        Assert.Equal(new[] { 1, 2 }, (await GetJson(admin, "/System/GetAuthDetail/" + id)).GetProperty("permit_list").EnumerateArray().Select(r => r.GetProperty("permit_id").GetInt32()).OrderBy(x => x));

        var none = await LoggedIn("sys_none", "x");
        Assert.Equal("權限不足", (await PostJson(none, "/System/ModifyAuthGroupDetail", edit)).GetProperty("message").GetString());
        Assert.Equal("權限不足", (await PostJson(none, "/System/DeleteAuthGroup/" + id)).GetProperty("message").GetString());
        // A GET on the delete route returns 404, so deleting needs POST.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/System/DeleteAuthGroup/" + id)).StatusCode);
        Assert.True((await PostJson(admin, "/System/DeleteAuthGroup/" + id)).GetProperty("flag").GetBoolean());
        // count(*) comes back as bigint, hence 0L. Deleting the group also removes its rights.
        Assert.Equal(0L, Scalar("select count(*) from groupright where group_id=" + id));
        // A deleted group still answers GetAuthDetail, with an empty group_name rather than an
        // error.
        Assert.Equal("", (await GetJson(admin, "/System/GetAuthDetail/" + id)).GetProperty("group_name").GetString());
    }
}
