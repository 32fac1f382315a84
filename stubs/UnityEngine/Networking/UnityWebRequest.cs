// Stand-in for UnityEngine.Networking's UnityWebRequest and download handlers (the Unity engine is not on this machine): file:// and loopback requests really read, other hosts fail as a network error.
using System;
using System.Text;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        WebTransfer transfer;

        internal UnityWebRequest(string url, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => isDone && !isNetworkError && error != null;
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandlerBuffer());

        // Yieldable: the operation is done on a later frame, when the answer (or the failure) is in.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (transfer != null || isDone) throw new InvalidOperationException("UnityWebRequest has already been sent.");
            var op = new UnityWebRequestAsyncOperation(this);
            transfer = WebFetch.Start(url, r =>
            {
                transfer = null;
                isDone = true;
                isNetworkError = r.networkError;
                error = r.error;
                downloadHandler?.Receive(r.data);
                op.Complete();
            });
            return op;
        }

        public void Dispose()
        {
            if (transfer != null) WebFetch.Cancel(transfer);
            transfer = null;
            downloadHandler?.Dispose();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }

    public abstract class DownloadHandler : IDisposable
    {
        byte[] received;

        internal virtual void Receive(byte[] bytes) => received = bytes;

        public byte[] data => received;
        public string text => received == null ? null : WebText.Decode(received);
        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        internal override void Receive(byte[] bytes)
        {
            base.Receive(bytes);
            decoded = null;
        }

        public Texture2D texture
        {
            get
            {
                if (decoded == null && data != null)
                {
                    decoded = new Texture2D(2, 2);
                    decoded.LoadImage(data);
                }
                return decoded;
            }
        }

        /// <summary>
        /// A request whose download handler is not a DownloadHandlerTexture gives null in this
        /// stub, whereas Unity's GetContent throws for it.
        /// </summary>
        public static Texture2D GetContent(UnityWebRequest www) => (www.downloadHandler as DownloadHandlerTexture)?.texture;
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, new DownloadHandlerTexture());
    }

    internal static class WebText
    {
        // UTF-8 text without its byte-order mark, as Unity's handlers give it.
        internal static string Decode(byte[] bytes)
        {
            string s = Encoding.UTF8.GetString(bytes);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
        }
    }
}
