// Stand-in for UnityEngine.WWW (the Unity engine is not on this machine): a yieldable download of a file:// or loopback URL; other hosts fail as a network error.
using System;
using System.Net;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        WebTransfer transfer;
        byte[] received = new byte[0];

        public WWW(string url)
        {
            this.url = url;
            transfer = WebFetch.Start(url, r =>
            {
                transfer = null;
                received = r.data ?? new byte[0];
                error = r.networkError ? r.error : r.statusLine != null && r.error != null ? r.statusLine : null;
                isDone = true;
            });
        }

        public string url { get; }
        public bool isDone { get; private set; }
        public override bool keepWaiting => !isDone;

        // Null when the download worked.
        public string error { get; private set; }
        public byte[] bytes => received;
        public string text => WebText.Decode(received);

        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                tex.LoadImage(received);
                return tex;
            }
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(received);

        // Form encoding: "Fish & Chips" gives "Fish+%26+Chips".
        public static string EscapeURL(string s) => s == null ? null : WebUtility.UrlEncode(s);

        public void Dispose()
        {
            if (transfer != null) WebFetch.Cancel(transfer);
            transfer = null;
        }
    }
}
