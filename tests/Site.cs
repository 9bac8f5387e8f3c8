/*
 * A test fixture that copies the repository's site folder into a new temporary directory, starts
 * it with start-site.sh on a free loopback port, and waits until the page answers. WriteRecords
 * replaces the copy's auditing file with records built by Audit. Dispose kills the server's
 * process tree and deletes the copy. Visitor stands in for one browser: it keeps cookies and
 * rebuilds the page's form for each postback.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;

// A temporary copy of site/, served by start-site.sh as README starts it, on a free port.
public sealed class Site : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly string emptyData;
    private readonly Process server;
    public readonly string Url;

    public Site()
    {
        string repo = AppContext.BaseDirectory;
        // The search walks up from the test binary's folder. If no parent holds the script,
        // GetDirectoryName reaches null at the root and Path.Combine throws.
        while (!File.Exists(Path.Combine(repo, "start-site.sh")))
            repo = Path.GetDirectoryName(repo)!;
        foreach (string file in Directory.GetFiles(Path.Combine(repo, "site"), "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, Path.GetRelativePath(Path.Combine(repo, "site"), file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy)!);
            File.Copy(file, copy);
        }
        // The site's own auditing file is kept so that each WriteRecords starts from it, instead
        // of adding to records written earlier.
        emptyData = File.ReadAllText(Path.Combine(folder, "App_Data", "Auditing.xml"));
        // Port 0 lets the system pick a free port. The listener is stopped at once so the server
        // can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        Url = $"http://127.0.0.1:{port}/passwords/Shared/viewpasswords.aspx";
        server = Process.Start("bash", new[] { Path.Combine(repo, "start-site.sh"), port.ToString(), folder });
        using var client = new HttpClient();
        // The loop polls every half second and gives up after two minutes.
        for (var waited = Stopwatch.StartNew(); !Responds(client); Thread.Sleep(500))
        {
            if (waited.Elapsed > TimeSpan.FromMinutes(2))
                throw new TimeoutException("The site did not start at " + Url);
        }
    }

    private bool Responds(HttpClient client)
    {
        try
        {
            // Because .Result wraps a refused connection in an AggregateException, that case
            // counts as not yet started, just as a non-success status does.
            return client.GetAsync(Url).Result.IsSuccessStatusCode;
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    public static string Audit(double hoursAgo, string activity, string more = "") =>
        $"<Audit><AuditDate>{DateTime.Now.AddHours(-hoursAgo):s}</AuditDate><Activity>{activity}</Activity>{more}</Audit>";

    public void WriteRecords(params string[] audits) =>
        File.WriteAllText(Path.Combine(folder, "App_Data", "Auditing.xml"), emptyData.Replace("</Auditing>", string.Concat(audits) + "</Auditing>"));

    public void Dispose()
    {
        // The whole tree is killed because the server runs under the bash process that started the
        // script.
        server.Kill(entireProcessTree: true);
        server.WaitForExit();
        Directory.Delete(folder, true);
    }
}

// One browser's session with the page: its cookies, and the form it posts back as __doPostBack does.
public sealed class Visitor(string url)
{
    private readonly HttpClient client = new(new HttpClientHandler { CookieContainer = new CookieContainer() });
    public string Page = "";

    /// <summary>
    /// Rows takes the text of the cell right after each 150px-wide cell; the tests compare these
    /// with Activity values.
    /// </summary>
    public string[] Rows => Regex.Matches(Page, "<td style=\"width:150px;\">[^<]*</td><td>([^<]*)</td>").Select(m => m.Groups[1].Value).ToArray();

    public void Open() => Page = client.GetStringAsync(url).Result;

    public void Choose(string comboBox, string value) => PostBack(comboBox, "", comboBox, value);

    public void PostBack(string target, string argument = "", string? field = null, string? value = null)
    {
        // Hidden fields such as the view state are HTML-encoded in their attributes and must be
        // decoded before they are posted again.
        var form = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]+\" value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // Each select posts the value of the first option marked as selected after it.
        foreach (Match select in Regex.Matches(Page, "<select id=\"[^\"]+\" name=\"([^\"]+)\"[\\s\\S]*?<option value=\"([^\"]*)\" selected"))
            form[select.Groups[1].Value] = select.Groups[2].Value;
        form["__EVENTTARGET"] = target;
        form["__EVENTARGUMENT"] = argument;
        // Choose passes the combo box's name as both the target and the field, so the combo box
        // sees a changed value and raises its event.
        if (field != null)
            form[field] = value!;
        HttpResponseMessage response = client.PostAsync(url, new FormUrlEncodedContent(form)).Result;
        // A non-success status throws, which fails the test.
        response.EnsureSuccessStatusCode();
        Page = response.Content.ReadAsStringAsync().Result;
    }
}
