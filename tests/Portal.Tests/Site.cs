/*
 * Starts the site once for every test class in the "site" collection and gives the tests blocking
 * HTTP helpers. The Site constructor runs the repository's start.sh with PORT set and polls the
 * default page until it answers; Dispose stops the process when the collection is done. The static
 * helpers are called directly by all tests and work only while that process is up.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using Xunit;

namespace Portal.Tests
{
    /// <summary>The site, started once for all tests with the repository's start.sh on its own port.</summary>
    public class Site : IDisposable
    {
        public const int Port = 18080;
        public static readonly string Url = "http://127.0.0.1:" + Port;
        /// <summary>
        /// FindRepo runs at type initialisation, so a missing start.sh surfaces as a
        /// TypeInitializationException on first use of Site.
        /// </summary>
        public static readonly string Repo = FindRepo();
        /// <summary>
        /// Tests write and read files here, such as Help/PM and the upload folders, and the running
        /// site sees them directly.
        /// </summary>
        public static readonly string WebRoot = Path.Combine(Repo, "src/Portal/Web.Portal.Web/Portal.Web");
        /// <summary>
        /// One client serves all requests; relative paths resolve against Url.
        /// </summary>
        public static readonly HttpClient Http = new HttpClient { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromSeconds(60) };
        private readonly Process process;

        public Site()
        {
            var start = new ProcessStartInfo("bash", "start.sh") { WorkingDirectory = Repo, UseShellExecute = false };
            start.EnvironmentVariables["PORT"] = Port.ToString();
            process = Process.Start(start);
            // Up to 120 polls, 500 ms apart, make about a minute. A refused connection surfaces
            // through .Result as an AggregateException and counts as not ready, as does any
            // non-success status.
            for (int i = 0; i < 120; i++)
            {
                try
                {
                    if (Http.GetAsync("/Default.aspx").Result.IsSuccessStatusCode)
                        return;
                }
                catch (AggregateException)
                {
                }
                Thread.Sleep(500);
            }
            // A constructor that throws yields no object for xUnit to dispose, so the process is
            // stopped here before the exception.
            Dispose();
            throw new Exception("the site did not start on port " + Port);
        }

        public void Dispose()
        {
            // Sends SIGTERM to the started process and gives it 20 seconds; WaitForExit(int)
            // returns after that time even if the process is still running.
            Process.Start("kill", "-TERM " + process.Id).WaitForExit();
            process.WaitForExit(20000);
        }

        private static string FindRepo()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // TrimEnd removes the trailing slash of BaseDirectory, so each pass climbs one level;
            // the walk has no other stop, so a tree without start.sh ends in an exception at the
            // root.
            while (!File.Exists(Path.Combine(dir, "start.sh")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            return dir;
        }

        public static string Get(string path, string cookie = null)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            // Sent as a raw header, for example "UserID=1", the cookie the site's sign-in reads.
            if (cookie != null)
                request.Headers.Add("Cookie", cookie);
            // The body is returned whatever the status code, so error pages reach the assertions
            // as text.
            return Http.SendAsync(request).Result.Content.ReadAsStringAsync().Result;
        }

        public static string Post(string path, HttpContent content)
        {
            return Http.PostAsync(path, content).Result.Content.ReadAsStringAsync().Result;
        }

        /// <summary>calls the module service as a SOAP 1.1 client; body is the method's parameter elements</summary>
        public static string Soap(string method, string body)
        {
            // The body element is named after the method, and body is pasted in unescaped; a SOAP
            // fault comes back as ordinary response text for the callers to search.
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><"
                + method + " xmlns=\"http://platform.example/\">" + body + "</" + method + "></soap:Body></soap:Envelope>";
            var content = new StringContent(envelope, System.Text.Encoding.UTF8, "text/xml");
            // The SOAPAction header is the method qualified by the service namespace, in quotes.
            content.Headers.Add("SOAPAction", "\"http://platform.example/" + method + "\"");
            return Post("/WebServices/ModuleService.asmx", content);
        }
    }

    /// <summary>
    /// Ties Site to the "site" collection: one instance serves all its classes, which xUnit runs
    /// one after another rather than in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    [Collection("site")]
    public class DefaultPageTests
    {
        [Fact]
        public void DefaultPageAnswers()
        {
            // A status of 200 together with the page's head element shows that the page rendered,
            // not only that the server answered.
            HttpResponseMessage response = Site.Http.GetAsync("/Default.aspx").Result;
            Assert.Equal(200, (int)response.StatusCode);
            Assert.Contains("<head id=\"Head1\">", response.Content.ReadAsStringAsync().Result);
        }
    }
}
