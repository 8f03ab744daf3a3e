/*
 * Gives the tests a cookie-keeping HTTP client for the running site, plus login, form and JSON
 * helpers, an xlsx reader and direct database access. Clients never follow redirects, so tests can
 * check status codes and Location headers. TestData loads fixture files into PostgreSQL or MariaDB
 * and keeps a set of names so each file runs once per process.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Npgsql;

// Helpers of the tests: a browser-like client against the running site and the site's databases.
public static class Site
{
    public const string Address = "http://127.0.0.1:8080";
    const string Pg = "Host=127.0.0.1;Database=sadms;Username=dalbera;Password=dalbera";

    /// <summary>
    /// Each call gives a new client with its own cookie jar, so no two clients share a session.
    /// </summary>
    public static HttpClient Client() =>
        new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new System.Uri(Address) };

    /// <summary>
    /// Posts the login form and expects 302 Found, since redirects are not followed. The UDP
    /// address and port are sent only when an address is given.
    /// </summary>
    public static async Task<HttpClient> LoggedIn(string user = "admin", string password = "admin", string udpIp = null, string udpPort = null)
    {
        var c = Client();
        var form = new Dictionary<string, string> { ["UserID"] = user, ["UserPassword"] = password };
        if (udpIp != null) { form["UDPIp"] = udpIp; form["UDPPort"] = udpPort; }
        var r = await c.PostAsync("/Home/LogIn", new FormUrlEncodedContent(form));
        Xunit.Assert.Equal(HttpStatusCode.Found, r.StatusCode);
        return c;
    }

    public static async Task<JsonElement> PostJson(HttpClient c, string path, Dictionary<string, string> form = null)
    {
        var r = await c.PostAsync(path, new FormUrlEncodedContent(form ?? new Dictionary<string, string>()));
        return JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;
    }

    public static async Task<JsonElement> Send(HttpClient c, string method, string path, Dictionary<string, string> form = null)
    {
        var r = await c.SendAsync(new HttpRequestMessage(new HttpMethod(method), path) { Content = new FormUrlEncodedContent(form ?? new Dictionary<string, string>()) });
        return JsonDocument.Parse(await r.Content.ReadAsStringAsync()).RootElement;
    }

    /// <summary>
    /// Arguments alternate key and value: Form("a","1","b","2") gives {a:1, b:2}. A trailing key
    /// without a value is dropped, and a repeated key throws.
    /// </summary>
    public static Dictionary<string, string> Form(params string[] kv) =>
        Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => kv[2 * i + 1]);

    // The cells of the first sheet of an xlsx download, row by row.
    public static async Task<List<List<string>>> Xlsx(HttpClient c, string path)
    {
        var bytes = await c.GetByteArrayAsync(path);
        using var wb = new ClosedXML.Excel.XLWorkbook(new MemoryStream(bytes));
        // Each used row is read from column 1 to its own last used cell, so rows can differ in
        // length and gaps inside a row come back as empty strings.
        return wb.Worksheet(1).RowsUsed().Select(r => r.Cells(1, r.LastCellUsed().Address.ColumnNumber).Select(x => x.GetFormattedString()).ToList()).ToList();
    }

    public static async Task<JsonElement> GetJson(HttpClient c, string path)
    {
        return JsonDocument.Parse(await c.GetStringAsync(path)).RootElement;
    }

    /// <summary>
    /// Opens a new connection for every call and binds the values as positional parameters $1, $2
    /// and so on, in order. Returns the first column of the first row, or null when there are no
    /// rows.
    /// </summary>
    public static object Scalar(string sql, params object[] values)
    {
        using var cn = new NpgsqlConnection(Pg);
        cn.Open();
        using var cmd = new NpgsqlCommand(sql, cn);
        foreach (var v in values) cmd.Parameters.Add(new NpgsqlParameter { Value = v });
        return cmd.ExecuteScalar();
    }

    /// <summary>
    /// Runs a statement through Scalar and discards its result.
    /// </summary>
    public static void Sql(string sql) => Scalar(sql);
}

// Loads a test data file of tests/data once: .sql into PostgreSQL, -maria.sql into MariaDB.
public static class TestData
{
    /// <summary>
    /// Shared by all test classes; the lock in Load keeps test classes running in parallel from
    /// loading the same file twice.
    /// </summary>
    static readonly HashSet<string> Loaded = new HashSet<string>();

    public static void Load(string name)
    {
        lock (Loaded)
        {
            // HashSet.Add returns false for a name that is already present, so a repeated load
            // returns at once.
            if (!Loaded.Add(name)) return;
            string sql = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", name));
            // A file ending in -maria.sql runs as one command on MariaDB; any other file goes to
            // PostgreSQL through Site.Sql.
            if (name.EndsWith("-maria.sql"))
            {
                using var cn = new MySql.Data.MySqlClient.MySqlConnection("Server=127.0.0.1;Uid=dalbera;Pwd=dalbera;SslMode=None");
                cn.Open();
                new MySql.Data.MySqlClient.MySqlCommand(sql, cn).ExecuteNonQuery();
            }
            else Site.Sql(sql);
        }
    }
}
