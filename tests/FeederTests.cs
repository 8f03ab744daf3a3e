/*
 * Exercises the site's equipment history and feeder endpoints against fixed rows from system.sql.
 * HTML tables are read through Cells, JSON lists through Ids, and exported workbooks through Xlsx
 * as lists of rows whose first entry is the header. The constructor reloads the data before each
 * test, so fixed keys such as 8011 or unikey 300 hold. Most feeder calls run without logging in;
 * the equipment history pages, FeederManage and filter unlocking use a session.
 */
using System.Linq;
using System.Net;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;
using static Site;

// Equipment history and the feeder pages, state estimation, filters, alert settings and alerts,
// on tests/data/system.sql.
public class FeederTests
{
    public FeederTests() { TestData.Load("system.sql"); }

    /// <summary>
    /// Splits on "&lt;tr&gt;", skips the text before the first row and the header row, then joins
    /// each row's &lt;td&gt; texts with "|". For example,
    /// "&lt;table&gt;&lt;tr&gt;&lt;th&gt;A&lt;/th&gt;&lt;tr&gt;&lt;td&gt;1&lt;/td&gt;&lt;td&gt;2&lt;/td&gt;&lt;/tr&gt;"
    /// gives ["1|2"]. A table with only a header gives an empty array.
    /// </summary>
    static string[] Cells(string html) =>
        html.Split("<tr>").Skip(2).Select(r => string.Join("|", r.Split("<td>").Skip(1).Select(t => t.Split("</td>")[0]))).ToArray();

    /// <summary>
    /// Reads the named integer field of each element in the order the server sent them, so
    /// Assert.Equal on the result also checks the order.
    /// </summary>
    static int[] Ids(JsonElement list, string name) => list.EnumerateArray().Select(x => x.GetProperty(name).GetInt32()).ToArray();

    [Fact]
    public async Task EquipmentHistoryPointsRecordsAndExport()
    {
        var c = await LoggedIn();
        // Feeder and type together return only the two Di points of HF01.
        Assert.Equal(new[] { "HF01|H0001|300|站H|H0001|開關|投入|Di", "HF01|H0001|301|站H|H0001|接地|復歸|Di" },
            Cells(await c.GetStringAsync("/System/EquipHistoryPartialView?feedName=HF01&equipType=Di")));
        Assert.Equal(new[] { "HF01|H0001|400|站H|H0001|A相電流|42.5|Ai" },
            Cells(await c.GetStringAsync("/System/EquipHistoryPartialView?coordinate=H0001&equipType=Ai")));
        // All mixes Di and Ai rows. Skip(6) keeps just the value and type columns of each row.
        Assert.Equal(new[] { "投入|Di", "復歸|Di", "42.5|Ai" },
            Cells(await c.GetStringAsync("/System/EquipHistoryPartialView?feedName=HF01&equipType=All")).Select(r => string.Join("|", r.Split('|').Skip(6))));
        // A type alone, with no feeder or coordinate, returns no rows.
        Assert.Empty(Cells(await c.GetStringAsync("/System/EquipHistoryPartialView?equipType=Di")));
        Assert.Contains("<h1>設備歷史資料</h1>", await c.GetStringAsync("/System/EquipHistory"));

        // History of unikey 300 within January: one row per reading, shown as date|value.
        Assert.Equal(new[] { "2026-01-01 08:00:00|投入", "2026-01-02 08:00:00|切開" },
            Cells(await c.GetStringAsync("/System/HistoryDetailPartialView/1?unikey=300&equipType=Di&_startdate=2026-01-01&_enddate=2026-01-31")));
        // The Ai export has a date and value header plus two data rows, and the first value reads
        // "40".
        var xlsx = await Xlsx(c, "/System/HistoryDetailExport?unikey=400&equipType=Ai");
        Assert.Equal(new[] { "日期", "數值" }, xlsx[0]);
        Assert.Equal(3, xlsx.Count);
        Assert.Equal("40", xlsx[1][1]);
        // With no matching history the export answers a JSON message instead of a workbook.
        Assert.Equal("無查詢資料", (await GetJson(c, "/System/HistoryDetailExport?unikey=999&equipType=Ai")).GetProperty("message").GetString());
    }

    [Fact]
    public async Task FeederPagesOpen()
    {
        // Index and ESTManage open without a session; FeederManage redirects until the client logs
        // in.
        var c = Client();
        Assert.Contains("頻繁變位", await c.GetStringAsync("/Feeder/Index"));
        Assert.Contains("<title>狀態估測訊息管理</title>", await c.GetStringAsync("/Feeder/ESTManage"));
        Assert.Equal(HttpStatusCode.Found, (await c.GetAsync("/Feeder/FeederManage")).StatusCode);
        Assert.Contains("<title>饋線管理</title>", await (await LoggedIn()).GetStringAsync("/Feeder/FeederManage"));
    }

    [Fact]
    public async Task StateEstimationBySwitchTypeAndTimeWithExport()
    {
        var c = Client();
        // Returns the Coor of each row for feeder SEF1, with the extra query text appended.
        async Task<string[]> Coors(string q) => (await GetJson(c, "/Feeder/GetEstData?FeedName=SEF1" + q)).EnumerateArray().Select(x => x.GetProperty("Coor").GetString()).ToArray();
        Assert.Equal(new[] { "SE01", "SE02" }, await Coors(""));
        // Type 1 matches the unfiltered list, while 2 and 3 split it into SE01 and SE02.
        Assert.Equal(new[] { "SE01", "SE02" }, await Coors("&Type=1"));
        Assert.Equal(new[] { "SE01" }, await Coors("&Type=2"));
        Assert.Equal(new[] { "SE02" }, await Coors("&Type=3"));
        // SE03 appears only once StartTime reaches back to 2000, so the default time range leaves
        // it out.
        Assert.Equal(new[] { "SE01", "SE02", "SE03" }, await Coors("&StartTime=2000-01-01"));
        Assert.Equal(new[] { "SE03" }, await Coors("&Coor=SE03&StartTime=2000-01-01"));
        var measured = (await GetJson(c, "/Feeder/GetEstData?FeedName=SEF1&Type=3"))[0];
        Assert.Equal("自動化", measured.GetProperty("spsType").GetString());
        // VR joins a value and its percentage, as in "11.5(1.5%)".
        Assert.Equal("11.5(1.5%)", measured.GetProperty("VR").GetString());

        var xlsx = await Xlsx(c, "/Feeder/ESTExport?FeedName=SEF1&Type=2");
        Assert.Equal(new[] { "序號", "饋線編號", "圖標座號", "迴路別", "開關類別", "估測時間", "V_R(%)", "V_S(%)", "V_T(%)", "I_R(%)", "I_S(%)", "I_T(%)" }, xlsx[0]);
        // Skip(1) drops the serial number, leaving feeder, coordinate, loop and switch type.
        Assert.Equal(new[] { "SEF1", "SE01", "S01", "一般" }, xlsx[1].Skip(1).Take(4));
        // The export's V_R column (index 6) holds a bare "11.4", not the joined text the JSON
        // gives.
        Assert.Equal("11.4", xlsx[1][6]);
        Assert.Equal("無查詢資料", (await GetJson(c, "/Feeder/ESTExport?FeedName=NONE")).GetProperty("message").GetString());
    }

    [Fact]
    public async Task TelemetryFiltersListedAndUnlockedWithRightSix()
    {
        var c = Client();
        var list = await GetJson(c, "/Feeder/GetFilterData?DeviceName=" + WebUtility.UrlEncode("設備"));
        Assert.Equal(new[] { 8011, 8012 }, Ids(list, "KEY"));
        Assert.Equal("頻繁變位", list[0].GetProperty("LOGICDES").GetString());
        // Logic, or Level with StartTime, each combined with DeviceNo 801, narrows the list to
        // 8012 alone.
        Assert.Equal(new[] { 8012 }, Ids(await GetJson(c, "/Feeder/GetFilterData?Logic=802&DeviceNo=801"), "KEY"));
        Assert.Equal(new[] { 8012 }, Ids(await GetJson(c, "/Feeder/GetFilterData?Level=3&DeviceNo=801&StartTime=2026-03-01T12:00"), "KEY"));

        var id = list[0].GetProperty("ID").GetInt32();
        // sys_none is refused with "not power". Admin's PUT then succeeds and sets filter_status
        // to false.
        var none = await Send(await LoggedIn("sys_none", "x"), "PUT", "/Feeder/UpdateFilterData/" + id);
        Assert.Equal("not power", none.GetProperty("message").GetString());
        Assert.True((await Send(await LoggedIn(), "PUT", "/Feeder/UpdateFilterData/" + id)).GetProperty("flag").GetBoolean());
        Assert.Equal(false, Scalar("select filter_status from filterlist where filter_id=$1", id));
        // Reactivates sys-f1 after the check.
        Sql("update filterlist set filter_status=true where filter_sname='sys-f1'");
    }

    [Fact]
    public async Task AlertSettingsAddChangeDeleteAndDevicePickers()
    {
        var c = Client();
        // The setting is added without a session. The aset_id from the answer drives the get,
        // update and delete that follow.
        var added = await PostJson(c, "/Feeder/InsertASetData", Form("FeedName", "HF01", "DeviceCoor", "H0001", "DeviceType", "Ai", "DeviceKey", "400",
            "DevicePointName", "A相電流", "Con", ">", "Para", "50", "Level", "2", "Obj", "值班", "Estab", "sys", "Status", "true"));
        var id = added.GetProperty("aset_id").GetInt32();
        var found = (await GetJson(c, "/Feeder/GetASetData?ASetID=" + id + "&FeedName=HF01&Estab=sys"))[0];
        Assert.Equal(400, found.GetProperty("device_key").GetInt32());
        // The PUT sends only some fields, and aset_para comes back as the string "60".
        await Send(c, "PUT", "/Feeder/UpdateAlertSetData/" + id, Form("FeedName", "HF02", "DeviceCoor", "H0001", "Para", "60", "Level", "3", "Status", "false"));
        var changed = (await GetJson(c, "/Feeder/GetASetData?ASetID=" + id))[0];
        Assert.Equal("HF02", changed.GetProperty("feedname").GetString());
        Assert.Equal("60", changed.GetProperty("aset_para").GetString());
        await Send(c, "DELETE", "/Feeder/DeleteASetData/" + id);
        // After the DELETE, the same ASetID query returns an empty array.
        Assert.Empty((await GetJson(c, "/Feeder/GetASetData?ASetID=" + id)).EnumerateArray());

        var di = (await GetJson(c, "/Feeder/GetCastinfoFtu?DAType=Di&Coor=H0001"))[0];
        // For H0001 the Di points start at 300 with NextDi 323, and the Ai points start at 400
        // with NextAi 414.
        Assert.Equal((300, 323), (di.GetProperty("BeginDi").GetInt32(), di.GetProperty("NextDi").GetInt32()));
        var ai = (await GetJson(c, "/Feeder/GetCastinfoFtu?DAType=Ai&Coor=H0001"))[0];
        Assert.Equal((400, 414), (ai.GetProperty("BeginAi").GetInt32(), ai.GetProperty("NextAi").GetInt32()));
        Assert.Equal("投入", (await GetJson(c, "/Feeder/GetConfigData?DAType=Di&Unikey=300"))[0].GetProperty("StatusOn").GetString());
        Assert.Equal("A", (await GetJson(c, "/Feeder/GetConfigData?DAType=Ai&Unikey=400"))[0].GetProperty("PointUnit").GetString());
    }

    [Fact]
    public async Task AlertsUnlockedAndMessageLogFilteredWithExport()
    {
        var c = Client();
        // Makes both test alerts active, so both start in the list.
        Sql("update alertlist set alert_status=true where alert_sname in ('sys-a1','sys-a2')");
        Assert.Equal(new[] { 8021, 8022 }, Ids(await GetJson(c, "/Feeder/GetAlertData?DeviceName=sys-"), "alert_key"));
        // Res=2 together with Level=3 leaves only 8022.
        var a2 = await GetJson(c, "/Feeder/GetAlertData?DeviceName=sys-&Res=2&Level=3");
        Assert.Equal(new[] { 8022 }, Ids(a2, "alert_key"));
        // Unlocking 8022 drops it from the list, leaving 8021.
        await Send(c, "PUT", "/Feeder/UpdateAlertListData/" + a2[0].GetProperty("alert_id").GetInt32());
        Assert.Equal(new[] { 8021 }, Ids(await GetJson(c, "/Feeder/GetAlertData?DeviceName=sys-"), "alert_key"));

        Assert.Equal(new[] { 300, 301 }, Ids(await GetJson(c, "/Feeder/GetMSGLogData?EquipName=sysmsg-H0001"), "unikey"));
        // StartTime on the message log keeps only the later 301.
        Assert.Equal(new[] { 301 }, Ids(await GetJson(c, "/Feeder/GetMSGLogData?EquipName=sysmsg-H0001&StartTime=2026-04-01T12:00"), "unikey"));
        var xlsx = await Xlsx(c, "/Feeder/HistoryDetailExport?EquipName=sysmsg-H0001");
        Assert.Equal(new[] { "編號", "警報時間", "設備編號", "設備名稱", "設備點", "警報訊息" }, xlsx[0]);
        // Skip(2) drops the number and alarm time. The first data row is unikey 300's switch
        // message.
        Assert.Equal(new[] { "300", "站H", "開關", "投入" }, xlsx[1].Skip(2));
        Assert.Equal(3, xlsx.Count);
        // An unknown equipment name answers a JSON message instead of a workbook.
        Assert.Equal("無查詢資料", (await GetJson(c, "/Feeder/HistoryDetailExport?EquipName=none")).GetProperty("message").GetString());
    }
}
