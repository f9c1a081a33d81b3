/*
 * Finds a free loopback port by binding to port 0 and releasing it, runs example/start under bash
 * on that port, and polls Default.aspx every 500 ms, 240 times, giving about two minutes before
 * timing out. Get and Post block on HttpClient and turn a failing status into an
 * HttpRequestException carrying the status and body. Post replays the inputs found in a page so
 * that its hidden state returns with the form. Dispose kills the started process together with its
 * children.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;

// Starts example/start on a spare port and talks to the page as a browser would.
public class ExampleHost : IDisposable
{
    private readonly Process start;
    private readonly HttpClient http;

    public ExampleHost()
    {
        TcpListener spare = new TcpListener(IPAddress.Loopback, 0);
        spare.Start();
        int port = ((IPEndPoint)spare.LocalEndpoint).Port;
        spare.Stop();
        // Goes up four folders from the test build output to the folder that holds example/start.
        string root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
        start = Process.Start("bash", new[] { Path.Combine(root, "example/start"), port.ToString() });
        http = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port + "/") };
        for (int i = 0; i < 240; i++)
        {
            try { if (http.GetAsync("Default.aspx").Result.IsSuccessStatusCode) return; }
            catch (AggregateException) { }
            Thread.Sleep(500);
        }
        throw new TimeoutException("example/start did not answer");
    }

    public string Get(string url)
    {
        return Read(http.GetAsync(url).Result);
    }

    private static string Read(HttpResponseMessage response)
    {
        string body = response.Content.ReadAsStringAsync().Result;
        if (!response.IsSuccessStatusCode) throw new HttpRequestException(response.StatusCode + ": " + body);
        return body;
    }

    // Posts the page's form back with its hidden fields and text box, and the given fields on top.
    public string Post(string url, string page, params string[] fields)
    {
        Dictionary<string, string> form = new Dictionary<string, string>();
        // Only inputs whose name comes before a value in the tag are picked up; an input with no
        // value attribute is not sent.
        foreach (Match m in Regex.Matches(page, "<input [^>]*name=\"([^\"]+)\"[^>]*value=\"([^\"]*)\""))
            form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        // The arguments come as name, value pairs and overwrite any scraped field of the same
        // name.
        for (int i = 0; i < fields.Length; i += 2) form[fields[i]] = fields[i + 1];
        return Read(http.PostAsync(url, new FormUrlEncodedContent(form)).Result);
    }

    public void Dispose()
    {
        start.Kill(true);
        http.Dispose();
    }
}
