/*
 * Checks the REST settings page and its JSON endpoints, then the life of a filter condition:
 * insert per scenario, query, update and logical delete. Each filter test tags its rows with a
 * random estab value, so counts and lookups see only the rows it made, even when other data is
 * present. The chosen scenario decides whether the yorz value is stored in y, in z or in neither.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static Site;

// REST settings and message filter rules, on tests/data/system.sql.
public class RestTests
{
    /// <summary>
    /// system.sql is loaded once per run through TestData, even though every test builds a new
    /// instance.
    /// </summary>
    public RestTests() { TestData.Load("system.sql"); }

    [Fact]
    public async Task SettingsAndFtuSwitches()
    {
        var c = Client();
        Assert.Contains("<title>REST設定</title>", await c.GetStringAsync("/REST/Index"));
        var settings = (await GetJson(c, "/REST/GetXMLSettings"))[0];
        var export = settings.GetProperty("objectexports")[0];
        // The first object export is compared as one tuple of parameter, text and default value.
        Assert.Equal(("csv", "匯出CSV", true), (export.GetProperty("parameter").GetString(), export.GetProperty("text").GetString(), export.GetProperty("defaultvalue").GetBoolean()));
        // Tree groups become a map from parent text to the comma-joined child parameters, kept in
        // returned order.
        var tree = settings.GetProperty("treeobjects").EnumerateArray().ToDictionary(t => t.GetProperty("parenttext").GetString(),
            t => string.Join(",", t.GetProperty("childrenobjects").EnumerateArray().Select(x => x.GetProperty("parameter").GetString())));
        Assert.Equal("sw1,sw2", tree["開關"]);
        Assert.Equal("ln1", tree["線路"]);
        // The switches of RF01 are sorted before comparison, so their order is not relied on.
        var switches = (await GetJson(c, "/REST/AiDiQuery/RF01"))[0].GetProperty("switchs").EnumerateArray().Select(x => x.GetString());
        Assert.Equal(new[] { "R0001-S01", "R0002-S04" }, switches.OrderBy(x => x));
    }

    [Fact]
    public async Task FilterRulesPerScenarioChangedAndLogicDeleted()
    {
        var c = Client();
        // Eight hex characters of a new GUID give a tag for this run's rows.
        string estab = "sys-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        async Task<JsonElement> Insert(string scenario) => await PostJson(c, "/REST/InsertFilterCondition", Form("scenario", scenario, "t", "T", "x", "X",
            "yorz", "YZ", "description", "d", "estab", estab, "triggeralarm", "true", "status", "true"));
        var message = await Insert("訊息篩選");
        var operation = await Insert("操作對應");
        var control = await Insert("控制失敗");
        // Across the three scenarios, the first stores yorz in neither field, the second in y and
        // the third in z.
        Assert.Equal((JsonValueKind.Null, JsonValueKind.Null), (message.GetProperty("y").ValueKind, message.GetProperty("z").ValueKind));
        Assert.Equal(("YZ", JsonValueKind.Null), (operation.GetProperty("y").GetString(), operation.GetProperty("z").ValueKind));
        Assert.Equal((JsonValueKind.Null, "YZ"), (control.GetProperty("y").ValueKind, control.GetProperty("z").GetString()));
        // An empty yorz filter matches all three rows, while yorz=YZ matches only the two that
        // stored it.
        Assert.Equal(3, (await GetJson(c, "/REST/GetFilterCondition?yorz=&estab=" + estab)).GetArrayLength());
        Assert.Equal(2, (await GetJson(c, "/REST/GetFilterCondition?yorz=YZ&estab=" + estab)).GetArrayLength());

        int logic = operation.GetProperty("logic").GetInt32();
        // Changing the scenario moves the value: the row picked by logic had YZ in y and now keeps
        // Z2 in z with y null.
        var changed = await Send(c, "PATCH", "/REST/UpdateFilterCondition", Form("logic", logic.ToString(), "scenario", "控制失敗", "yorz", "Z2", "description", "d2"));
        Assert.Equal((JsonValueKind.Null, "Z2", "d2"), (changed.GetProperty("y").ValueKind, changed.GetProperty("z").GetString(), changed.GetProperty("description").GetString()));

        // A filterlist row with the same logic makes the effect of logical delete visible as a
        // change of its status.
        Sql($"insert into filterlist (filter_sname, filter_ename, filter_logic, filter_status) values ('{estab}', '{estab}', {logic}, true)");
        await Send(c, "PATCH", "/REST/UpdateFilterCondition", Form("logic", logic.ToString(), "logicdelete", "true"));
        Assert.Equal(false, Scalar("select filter_status from filterlist where filter_sname=$1", estab));
        // A logically deleted condition drops out of queries; sending logicdelete=false then sets
        // the status back to true.
        Assert.DoesNotContain(logic, (await GetJson(c, "/REST/GetFilterCondition?estab=" + estab)).EnumerateArray().Select(x => x.GetProperty("logic").GetInt32()));
        await Send(c, "PATCH", "/REST/UpdateFilterCondition", Form("logic", logic.ToString(), "logicdelete", "false"));
        Assert.Equal(true, Scalar("select filter_status from filterlist where filter_sname=$1", estab));
        Sql($"delete from filterlist where filter_sname='{estab}'");

        // Built by hand rather than with Send, because the response is not JSON. Logic 0 matches
        // no row and yields 404.
        var unknown = new System.Net.Http.HttpRequestMessage(new System.Net.Http.HttpMethod("PATCH"), "/REST/UpdateFilterCondition") { Content = new System.Net.Http.FormUrlEncodedContent(Form("logic", "0", "scenario", "訊息篩選")) };
        Assert.Equal(System.Net.HttpStatusCode.NotFound, (await c.SendAsync(unknown)).StatusCode);
    }
}
