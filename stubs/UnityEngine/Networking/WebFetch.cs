// Stand-in for the transfer under Unity's web requests (not part of Unity's API): file:// from disk, loopback hosts through System.Net.Http, any other host fails as a network error (no internet here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    internal sealed class WebResult
    {
        internal byte[] data = new byte[0];
        internal string error;              // null when the transfer worked
        internal bool networkError;         // true: no answer at all; false with an error: an HTTP error status
        internal string statusLine;
    }

    internal sealed class WebTransfer
    {
        internal readonly string url;
        internal readonly int frame = Time.frameCount;
        internal Task<WebResult> task;
        internal Action<WebResult> done;
        internal WebTransfer(string url) { this.url = url; }
    }

    // Each request ends on the frame after the one it started on, in the stand-in's Update hook.
    internal static class WebFetch
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(15) };
        static readonly List<WebTransfer> pending = new List<WebTransfer>();

        static WebFetch()
        {
            Engine.OnUpdate(Tick);
            Engine.OnReset(() => pending.Clear());
        }

        internal static WebTransfer Start(string url, Action<WebResult> done)
        {
            var t = new WebTransfer(url) { done = done };
            if (Uri.TryCreate(url ?? "", UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps) && uri.IsLoopback)
                t.task = Http(uri);
            pending.Add(t);
            return t;
        }

        internal static void Cancel(WebTransfer t) => pending.Remove(t);

        static void Tick()
        {
            int now = Time.frameCount;
            foreach (WebTransfer t in pending.ToArray())
            {
                if (t.frame >= now) continue;
                pending.Remove(t);
                // Frames here run faster than real time, so the frame after the start waits for the loopback answer
                // (bounded by the client's timeout) and the request always ends on that frame.
                WebResult r = t.task != null ? t.task.GetAwaiter().GetResult() : Local(t.url);
                try { t.done(r); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static WebResult Local(string url)
        {
            if (url != null && url.StartsWith("file:", StringComparison.OrdinalIgnoreCase))
            {
                string path = FilePath(url);
                try { return new WebResult { data = File.ReadAllBytes(path) }; }
                catch (Exception) { return new WebResult { error = "Cannot connect to destination host", networkError = true }; }
            }
            if (Uri.TryCreate(url ?? "", UriKind.Absolute, out Uri uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                return new WebResult { error = "Cannot resolve destination host", networkError = true };
            return new WebResult { error = "Unsupported Protocol", networkError = true };
        }

        // "file://" + an absolute path, as the game builds it; "file:///C:/x" and %-escapes are read too.
        static string FilePath(string url)
        {
            string path = url.Substring(5);
            if (path.StartsWith("//")) path = path.Substring(2);
            if (path.StartsWith("localhost/", StringComparison.OrdinalIgnoreCase)) path = path.Substring(9);
            if (path.Length > 2 && path[0] == '/' && path[2] == ':') path = path.Substring(1);
            if (!File.Exists(path) && path.Contains("%")) path = Uri.UnescapeDataString(path);
            return path;
        }

        static async Task<WebResult> Http(Uri uri)
        {
            try
            {
                using (HttpResponseMessage response = await http.GetAsync(uri).ConfigureAwait(false))
                {
                    var r = new WebResult
                    {
                        data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false),
                        statusLine = (int)response.StatusCode + " " + response.ReasonPhrase,
                    };
                    if (!response.IsSuccessStatusCode) r.error = "HTTP/1.1 " + r.statusLine;
                    return r;
                }
            }
            catch (Exception)
            {
                return new WebResult { error = "Cannot connect to destination host", networkError = true };
            }
        }
    }
}
