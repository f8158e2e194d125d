/*
 * The host is started lazily through BaseUrl, so the first Site built in a test run pays for the
 * start and every later session reuses the same URL. Each Site has its own cookies and the fields
 * read from its last HTML reply. Send stores Response, Body and Html, and it replaces those fields
 * only for text/html replies, so a CSV download leaves the previous page's form in place. Post and
 * PostFiles both lay the caller's fields over that form. Sql and Query open a new connection for
 * each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Npgsql;

/// <summary>
/// The tests' one helper: starts the site's host once on a free loopback port, signs a person in, gets and posts pages
/// as a browser would (sending back the last page's form fields, __VIEWSTATE and __EVENTVALIDATION among them), and
/// reads and writes the test database.
/// </summary>
public class Site
{
    public const string ConnectionString = "Server=127.0.0.1;Port=5432;Database=broker;User Id=postgres;Password=postgres";
    public static readonly string Root = FindRoot();
    /// <summary>
    /// The default Lazy runs StartHost at most once across threads. If StartHost throws, the
    /// exception is cached and rethrown for every later session.
    /// </summary>
    static readonly Lazy<string> BaseUrl = new Lazy<string>(StartHost);

    readonly HttpClient client;
    readonly CookieContainer cookies = new CookieContainer();
    /// <summary>
    /// Starts empty, so the first request of a session posts only the fields it is given.
    /// </summary>
    Dictionary<string, string> form = new Dictionary<string, string>();
    public HttpResponseMessage Response;
    public byte[] Body;
    public string Html;

    Site()
    {
        // The timeout of three minutes allows for slow page work.
        client = new HttpClient(new HttpClientHandler { CookieContainer = cookies }) { BaseAddress = new Uri(BaseUrl.Value), Timeout = TimeSpan.FromMinutes(3) };
    }

    /// <summary>A new browser session, signed in as user 1.</summary>
    public static Site Start()
    {
        Site site = new Site();
        // The login page is fetched first so that its state fields go back with the sign-in post.
        site.Get("/Login.aspx");
        site.Post("/Login.aspx", new Dictionary<string, string> { { "txtUserId", "1" }, { "btnSignIn", "Sign in" } });
        return site;
    }

    public string Get(string url)
    {
        return Send(new HttpRequestMessage(HttpMethod.Get, url));
    }

    /// <summary>Posts the last page's form with the given fields set (a button's name and text click it).</summary>
    public string Post(string url, IDictionary<string, string> fields)
    {
        return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = new FormUrlEncodedContent(Merge(fields)) });
    }

    /// <summary>Posts the last page's form as multipart with one file per entry of files (field name -> file name, content).</summary>
    public string PostFiles(string url, IDictionary<string, string> fields, IDictionary<string, Tuple<string, string>> files)
    {
        MultipartFormDataContent content = new MultipartFormDataContent();
        foreach (KeyValuePair<string, string> field in Merge(fields))
            content.Add(new StringContent(field.Value), field.Key);
        foreach (KeyValuePair<string, Tuple<string, string>> file in files)
        {
            // the header set by hand, as a browser sends an empty file name for a file box left empty
            ByteArrayContent part = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(file.Value.Item2));
            // Each file's text is sent as its UTF-8 bytes. Name and file name are quoted by hand,
            // so an empty file name arrives as a pair of empty quotes.
            part.Headers.ContentDisposition = new System.Net.Http.Headers.ContentDispositionHeaderValue("form-data") { Name = "\"" + file.Key + "\"", FileName = "\"" + file.Value.Item1 + "\"" };
            content.Add(part);
        }
        return Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = content });
    }

    Dictionary<string, string> Merge(IDictionary<string, string> fields)
    {
        // Works on a copy, so the fields given for one post do not carry over into later posts.
        // Each post starts again from the last HTML reply's form.
        Dictionary<string, string> all = new Dictionary<string, string>(form);
        foreach (KeyValuePair<string, string> field in fields)
            all[field.Key] = field.Value;
        return all;
    }

    string Send(HttpRequestMessage request)
    {
        // Blocks on Result, so a failed request surfaces as AggregateException.
        Response = client.SendAsync(request).Result;
        Body = Response.Content.ReadAsByteArrayAsync().Result;
        // The body is decoded as UTF-8 whatever charset the reply declares.
        Html = System.Text.Encoding.UTF8.GetString(Body);
        if (Response.Content.Headers.ContentType != null && Response.Content.Headers.ContentType.MediaType == "text/html")
            form = ReadForm(Html);
        return Html;
    }

    /// <summary>The fields a browser would send back: inputs (checked ones for boxes and radios), selects, text areas.</summary>
    static Dictionary<string, string> ReadForm(string html)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (Match input in Regex.Matches(html, @"<input\b[^>]*>", RegexOptions.IgnoreCase))
        {
            // An input with no type attribute counts as a text box.
            string type = Attribute(input.Value, "type") ?? "text";
            string name = Attribute(input.Value, "name");
            // Buttons are left out, so a button is sent only when a test names it in its fields,
            // as a click would.
            if (name == null || new[] { "submit", "button", "image", "file", "reset" }.Contains(type.ToLower()))
                continue;
            if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, @"\bchecked\b", RegexOptions.IgnoreCase))
                continue;
            // A checked box with no value sends on. For example, <input type="checkbox" name="a"
            // checked> yields a = on.
            fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
        }
        foreach (Match select in Regex.Matches(html, @"<select\b([^>]*)>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attribute(select.Groups[1].Value, "name");
            MatchCollection options = Regex.Matches(select.Groups[2].Value, @"<option\b[^>]*>", RegexOptions.IgnoreCase);
            // The selected option is used, or the first option when none is selected. A select
            // with no options is left out.
            Match chosen = options.Cast<Match>().FirstOrDefault(o => Regex.IsMatch(o.Value, @"\bselected\b", RegexOptions.IgnoreCase)) ?? options.Cast<Match>().FirstOrDefault();
            if (name != null && chosen != null)
                fields[name] = WebUtility.HtmlDecode(Attribute(chosen.Value, "value") ?? "");
        }
        foreach (Match area in Regex.Matches(html, @"<textarea\b([^>]*)>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            string name = Attribute(area.Groups[1].Value, "name");
            if (name != null)
                fields[name] = WebUtility.HtmlDecode(Regex.Replace(area.Groups[2].Value, "^\r?\n", ""));
        }
        return fields;
    }

    static string Attribute(string tag, string name)
    {
        // Only quoted values match. One of the two groups is empty, so joining them gives the
        // value: name='x' gives an empty group 1 and x in group 2. An unquoted attribute returns
        // null.
        Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(?:""([^""]*)""|'([^']*)')", RegexOptions.IgnoreCase);
        return m.Success ? m.Groups[1].Value + m.Groups[2].Value : null;
    }

    public static void Sql(string sql)
    {
        using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
        {
            con.Open();
            // Several statements separated by semicolons run as one command, which the tests use
            // to delete and reseed in one call.
            new NpgsqlCommand(sql, con).ExecuteNonQuery();
        }
    }

    public static DataTable Query(string sql)
    {
        DataTable table = new DataTable();
        using (NpgsqlConnection con = new NpgsqlConnection(ConnectionString))
            new NpgsqlDataAdapter(sql, con).Fill(table);
        return table;
    }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        // Climbs the parent directories until one holds src/Site.csproj. If the walk reaches the
        // file-system root without finding it, GetDirectoryName returns null and Path.Combine
        // throws.
        while (!File.Exists(Path.Combine(dir, "src", "Site.csproj")))
            dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
        return dir;
    }

    static string StartHost()
    {
        // Binding port 0 makes the OS choose a free loopback port. Stopping the listener releases
        // the port for the host to take.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // Runs bin/WebHost.exe under mono from the src folder, with the port as its argument.
        ProcessStartInfo info = new ProcessStartInfo("mono", "bin/WebHost.exe " + port)
        {
            WorkingDirectory = Path.Combine(Root, "src"),
            UseShellExecute = false,
        };
        // MONO_IOMAP=all makes Mono resolve file paths without regard to case or slash direction.
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        Process host = Process.Start(info);
        // The host is killed when the test process exits, so no server outlives the run.
        AppDomain.CurrentDomain.ProcessExit += delegate { if (!host.HasExited) host.Kill(); };
        string url = "http://127.0.0.1:" + port + "/";
        using (HttpClient probeClient = new HttpClient())
        {
            // Tries up to 300 times, 200 ms apart, for about a minute plus request time, until
            // Login.aspx answers with a success status. A connection refused before the host
            // listens arrives as AggregateException and is ignored.
            for (int i = 0; i < 300; i++)
            {
                try
                {
                    if (probeClient.GetAsync(url + "Login.aspx").Result.IsSuccessStatusCode)
                        return url;
                }
                catch (AggregateException)
                {
                }
                System.Threading.Thread.Sleep(200);
            }
        }
        // Reached only when no try succeeded. Lazy then caches this exception for every later
        // session.
        throw new Exception("The site's host did not start on " + url);
    }
}
