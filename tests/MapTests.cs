/*
 * Exercises the map controller's JSON actions against the running site, after loading a PostgreSQL
 * fixture and a MariaDB fixture. Most actions answer with an envelope: ProcessFlag tells success,
 * and ProcessMessage holds either an error text or a JSON string. Ok and Fails unwrap that
 * envelope, so each test asserts only on the payload or the message. The tests cover equipment
 * class lists, alerts, feeder lookup, info windows, permission checks and power-rate sums, each
 * through a fresh cookie-holding client from Site.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Xunit;

// The map page's JSON actions on the data of tests/data/map.sql and map-maria.sql.
public class MapTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this constructor runs every time; TestData
    /// remembers loaded names, so each fixture is inserted only once per run.
    /// </summary>
    public MapTests() { TestData.Load("map.sql"); TestData.Load("map-maria.sql"); }

    /// <summary>
    /// Posts to /GisMap/{action} and asserts ProcessFlag is true, showing ProcessMessage as the
    /// failure text when it is not. It then parses ProcessMessage as JSON, since the payload
    /// arrives as a string inside the envelope. A null form posts an empty body.
    /// </summary>
    static async Task<JsonElement> Ok(System.Net.Http.HttpClient c, string action, Dictionary<string, string> form = null)
    {
        var r = await Site.PostJson(c, "/GisMap/" + action, form);
        Assert.True(r.GetProperty("ProcessFlag").GetBoolean(), r.GetProperty("ProcessMessage").GetString());
        return JsonDocument.Parse(r.GetProperty("ProcessMessage").GetString()).RootElement;
    }

    /// <summary>
    /// Counterpart of Ok: asserts ProcessFlag is false and returns ProcessMessage unparsed, because
    /// on failure it holds an error text rather than JSON.
    /// </summary>
    static async Task<string> Fails(System.Net.Http.HttpClient c, string action, Dictionary<string, string> form)
    {
        var r = await Site.PostJson(c, "/GisMap/" + action, form);
        Assert.False(r.GetProperty("ProcessFlag").GetBoolean());
        return r.GetProperty("ProcessMessage").GetString();
    }

    [Fact]
    public async Task EquipmentClassesByTopologyAndAll()
    {
        var c = Site.Client();
        // The topology list is read by fsc: class 901 must be in it and 407 must not. The full
        // list is read by DEVICENAME instead.
        var topology = (await Ok(c, "GetEquipmentClassByTopology")).EnumerateArray().Select(x => x.GetProperty("fsc").GetInt32()).ToList();
        Assert.Contains(901, topology);
        Assert.DoesNotContain(407, topology);
        var all = (await Ok(c, "GetEquipmentClasses")).EnumerateArray().Select(x => x.GetProperty("DEVICENAME").GetString()).ToList();
        Assert.Contains("變壓器", all);
    }

    [Fact]
    public async Task ActiveAlertsWithCoordinate()
    {
        // Only active alerts that have a coordinate come back; the fixture's alert without a
        // coordinate and its switched-off alert are both left out.
        var names = (await Ok(Site.Client(), "GetActivatingAlerts")).EnumerateArray().Select(x => x.GetProperty("sname").GetString()).ToList();
        Assert.Contains("map-alert", names);
        Assert.Contains("map-filter", names);
        Assert.DoesNotContain("map-nocoor", names);
        Assert.DoesNotContain("map-off", names);
    }

    [Fact]
    public async Task FeederPositioningAndQuery()
    {
        var c = Site.Client();
        // Not unwrapped by Ok, because on success ProcessMessage is a plain string (the station
        // code for the feeder), not JSON.
        var r = await Site.PostJson(c, "/GisMap/PositioningUsingFeeder", Site.Form("FeederID", "AB12"));
        Assert.Equal("S-AB", r.GetProperty("ProcessMessage").GetString());
        Assert.Equal("No FeederID", await Fails(c, "PositioningUsingFeeder", Site.Form("FeederID", "ZZ99")));

        // The query answers with an array of strings, each itself a JSON object, so every element
        // is parsed a second time.
        var pieces = (await Ok(c, "ExecuteFeederQuery", Site.Form("FeederID", "AB12", "FSC", "901"))).EnumerateArray()
            .Select(x => JsonDocument.Parse(x.GetString()).RootElement).ToList();
        // The order of the returned pieces is not relied on; serials are sorted before comparison.
        Assert.Equal(new[] { 1, 2 }, pieces.Select(p => p.GetProperty("iEquipmentSerial").GetInt32()).OrderBy(i => i));
        Assert.All(pieces, p => Assert.Equal("AB12", p.GetProperty("FeederID").GetString()));
        Assert.Equal("饋線編號錯誤", await Fails(c, "ExecuteFeederQuery", Site.Form("FeederID", "ZZ99", "FSC", "901")));
    }

    [Fact]
    public async Task InfoWindowOfOwnerWithLiveReadingsAndOfOtherOwner()
    {
        var c = Site.Client();
        // The grouped call takes an array of [class, id] pairs and returns one JSON string per
        // pair; only the first one, (901, 1), is inspected here.
        var sw1 = JsonDocument.Parse((await Ok(c, "GetGroupedInfoWindowData", Site.Form("Json2DIntArray", "[[901,1],[901,2]]")))[0].GetString()).RootElement;
        Assert.Equal("開關", sw1.GetProperty("EquipmentClassName").GetString());
        Assert.Equal("AB12", sw1.GetProperty("FeederID").GetString());
        Assert.Equal(300000, sw1.GetProperty("X").GetDouble());
        Assert.Equal("POINT(121 25)", sw1.GetProperty("PositionInformation").GetString());
        Assert.Contains(sw1.GetProperty("BasicInfo").EnumerateArray(), kv => kv.GetProperty("strKey").GetString() == "名稱" && kv.GetProperty("objValue").GetString() == "SW1");
        Assert.Contains(sw1.GetProperty("OwnerInfo").EnumerateArray(), kv => kv.GetProperty("strKey").GetString() == "圖號座標" && kv.GetProperty("objValue").GetString() == "C1234");
        var live = sw1.GetProperty("RealtimeDataTable").EnumerateArray().ToDictionary(x => x.GetProperty("unikey").GetInt32(), x => x.GetProperty("datavalue").GetString());
        // Readings are keyed by unikey. Unikey 102 maps to an empty string, so a reading with no
        // value is returned as "" rather than dropped.
        Assert.Equal(new Dictionary<int, string> { [100] = "12.5", [101] = "0", [102] = "", [200] = "ON", [201] = "OFF" }, live);

        // Equipment 901/2 has no live readings, so RealtimeDataTable comes back as JSON null
        // rather than an empty array.
        var sw2 = JsonDocument.Parse((await Ok(c, "GetInfoWindowData", Site.Form("TID", "901", "OID", "2"))).GetRawText()).RootElement;
        Assert.Equal(JsonValueKind.Null, sw2.GetProperty("RealtimeDataTable").ValueKind);
        Assert.Contains(sw2.GetProperty("OwnerInfo").EnumerateArray(), kv => kv.GetProperty("objValue").GetString() == "P1");

        // Owners that are not found (a pole, a transformer with live readings) or not set: no owner info.
        foreach (var oid in new[] { "5", "6", "7" })
            Assert.Empty((await Ok(c, "GetInfoWindowData", Site.Form("TID", "901", "OID", oid))).GetProperty("OwnerInfo").EnumerateArray());
    }

    [Fact]
    public async Task InfoWindowOfUnknownClassAndClassWithoutTable()
    {
        var c = Site.Client();
        // An unknown class code fails with a message that starts with the code in parentheses;
        // StartsWith allows further text after it.
        Assert.StartsWith("設備類別碼(999)無效。", await Fails(c, "GetInfoWindowData", Site.Form("TID", "999", "OID", "1")));
        // Class 902 has no detail table, yet the call succeeds and returns the class name and
        // feeder with an empty BasicInfo.
        var mark = await Ok(c, "GetInfoWindowData", Site.Form("TID", "902", "OID", "1"));
        Assert.Equal("標示", mark.GetProperty("DEVICENAME").GetString());
        Assert.Equal("AB12", mark.GetProperty("FeederID").GetString());
        Assert.Empty(mark.GetProperty("BasicInfo").EnumerateArray());
    }

    [Fact]
    public async Task RealtimeDataOfUnknownCoordinateIsNull()
    {
        // Ok is not used: an unknown coordinate gives the literal string "null" in ProcessMessage,
        // whatever ProcessFlag says.
        var r = await Site.PostJson(Site.Client(), "/GisMap/GetEquipmentRealtimeData", Site.Form("MelvolioCoordinate", "NOPE"));
        Assert.Equal("null", r.GetProperty("ProcessMessage").GetString());
    }

    [Fact]
    public async Task RightCheckAnswers()
    {
        // Every answer, grant or denial, is read from ProcessMessage without checking ProcessFlag.
        async Task<string> Check(System.Net.Http.HttpClient c, string id) =>
            (await Site.PostJson(c, "/GisMap/RightCheck", Site.Form("PermitID", id))).GetProperty("ProcessMessage").GetString();
        Assert.Equal("未登入", await Check(Site.Client(), "1"));
        var admin = await Site.LoggedIn();
        Assert.Equal("OK", await Check(admin, "1"));
        Assert.Equal("沒有權限", await Check(await Site.LoggedIn("rc_none", "x"), "1"));
        Assert.Equal("帳號已停用", await Check(await Site.LoggedIn("rc_off", "x"), "1"));
        // The user row is deleted after login, so the session still exists while the account does
        // not, which yields the invalid-account answer.
        var gone = await Site.LoggedIn("rc_gone", "x");
        Site.Sql("delete from userlist where user_id='rc_gone'");
        Assert.Equal("帳號無效", await Check(gone, "1"));

        // The IDs are comma separated and answered in the same order, one PERMITFLAG each. A
        // single non-numeric ID fails the whole call.
        var multi = await Ok(admin, "RightCheck_Multi", Site.Form("PermitIDs", "1,5"));
        Assert.Equal("OK", multi[0].GetProperty("PERMITFLAG").GetString());
        Assert.Equal("沒有權限", multi[1].GetProperty("PERMITFLAG").GetString());
        Assert.Equal("權限代碼中混雜有非數字字元。", await Fails(admin, "RightCheck_Multi", Site.Form("PermitIDs", "1,a")));
    }

    [Fact]
    public async Task PowerRateOfBreakersAndFeederLines()
    {
        var c = Site.Client();
        // Each JsonTmp_DVS entry is an array of four numbers whose first value selects a breaker
        // (108) or a feeder line (114). The breaker alone gives MaxLoad 150 and SectionLoad 0.
        var breaker = await Ok(c, "GetPowerRate", Site.Form("JsonTmp_DVS", "[[108,1,99,0]]"));
        Assert.Equal(150, breaker.GetProperty("MaxLoad").GetDouble());
        Assert.Equal(0, breaker.GetProperty("SectionLoad").GetDouble());
        // F0001 carries 30 V x 3 A and F0002 30 V x 1 A over sqrt(3); the section is the difference.
        var both = await Ok(c, "GetPowerRate", Site.Form("JsonTmp_DVS", "[[108,1,99,0],[114,1,99,7],[114,2,-1,7]]"));
        // Worked: 90/sqrt(3) ≈ 51.96, so MaxLoad ≈ 201.96 and SectionLoad = (90 − 30)/sqrt(3) ≈
        // 34.64, both compared to six decimals.
        Assert.Equal(150 + 90 / System.Math.Sqrt(3), both.GetProperty("MaxLoad").GetDouble(), 6);
        Assert.Equal(60 / System.Math.Sqrt(3), both.GetProperty("SectionLoad").GetDouble(), 6);
        // A breaker whose feeder has no CASTINFO_FEED row, and a breaker and a feeder line found nowhere: no load.
        foreach (var dvs in new[] { "[[108,2,99,0]]", "[[108,99,99,0]]", "[[114,99,99,7]]" })
            Assert.Equal(0, (await Ok(c, "GetPowerRate", Site.Form("JsonTmp_DVS", dvs))).GetProperty("MaxLoad").GetDouble());
    }

    [Fact]
    public async Task PowerRateV2FromChangeInfo()
    {
        var c = Site.Client();
        Site.Sql("delete from changeinfo");
        // GetPowerRateV2 is a GET that returns an array. With changeinfo empty, its first element
        // has a total of 0 and no feeders.
        var none = (await Site.GetJson(c, "/GisMap/GetPowerRateV2"))[0];
        Assert.Equal(0, none.GetProperty("totalpowerrate").GetDouble());
        Assert.Empty(none.GetProperty("feederpowerratearray").EnumerateArray());

        // The change rows name one breaker and one FTU loop, which decide which feeders are
        // summed. The loop appears twice, once OFF and once ON.
        Site.Sql("insert into changeinfo values ('CB 1 CD34', 'CB ON/OFF', '偵測:切開'), ('F0003-S01', 'SW', '偵測:OFF'), ('F0003-S01', 'SW', '偵測:ON')");
        var r = (await Site.GetJson(c, "/GisMap/GetPowerRateV2"))[0];
        // The calculation gives its connections back: more calls open no more of them.
        long Open() => (long)Site.Scalar("select count(*) from pg_stat_activity where datname='sadms'");
        long open = Open();
        await Site.GetJson(c, "/GisMap/GetPowerRateV2");
        await Site.GetJson(c, "/GisMap/GetPowerRateV2");
        Assert.Equal(open, Open());
        // changeinfo is cleared again so that other tests see no change rows.
        Site.Sql("delete from changeinfo");
        var feeders = r.GetProperty("feederpowerratearray").EnumerateArray().ToDictionary(x => x.GetProperty("feedername").GetString(), x => x.GetProperty("feederpowerrate").GetDouble());
        // CB CD34: (10 + 20 + 30) A x 2 V; FTU F0003 loop S01: 3 x 10 V x 2 A over sqrt(3).
        Assert.Equal(new Dictionary<string, double> { ["CD34"] = 120, ["EF56"] = 34.64 }, feeders);
        // The EF56 rate compares equal to exactly 34.64, so feeder rates come back rounded to two
        // places. The total is their sum, 120 + 34.64.
        Assert.Equal(154.64, r.GetProperty("totalpowerrate").GetDouble(), 6);
    }
}
