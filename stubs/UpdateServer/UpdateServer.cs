// Stand-in for the maker's update web API, which can't be had here. It answers
// GET .../latest-version?major=N with the newest version of major N listed in a releases file
// (one version a line), and 404 when that major has none.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UpdateServer
{
    public sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _releasesFilePath;

        public UpdateServer(string releasesFilePath, string prefix)
        {
            _releasesFilePath = releasesFilePath;
            _listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: UpdateServer RELEASES_FILE [PREFIX, default http://127.0.0.1:5080/]");
                Environment.Exit(2);
            }
            using var server = new UpdateServer(args[0], args.Length > 1 ? args[1] : "http://127.0.0.1:5080/");
            server.Start();
            Console.WriteLine("Update server listening; Ctrl-C stops it.");
            Task.Delay(-1).Wait();
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }
                Answer(context);
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var latest = request.Url.AbsolutePath.TrimEnd('/').EndsWith("/latest-version") &&
                int.TryParse(request.QueryString["major"], out var major)
                ? File.ReadAllLines(_releasesFilePath)
                    .Select(line => Version.TryParse(line.Trim(), out var version) ? version : null)
                    .Where(version => version != null && version.Major == major)
                    .Max()
                : null;
            var body = Encoding.UTF8.GetBytes(latest?.ToString() ?? "not found");
            context.Response.StatusCode = latest == null ? 404 : 200;
            context.Response.ContentType = "text/plain";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
