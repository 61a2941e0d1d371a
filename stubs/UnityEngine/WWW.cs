// Stands in for UnityEngine.WWW: reads file:// and jar:file://<package>!/assets/<name> at once, http:// in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Download d;

        public WWW(string url) => d = new Download(url);

        public override bool keepWaiting => !d.isDone;
        public bool isDone => d.isDone;
        public float progress => d.progress;
        public string error => d.error;
        public byte[] bytes => d.data ?? new byte[0];
        public string text => AssetFiles.Text(d.data);
        public int bytesDownloaded => d.received;
        public AssetBundle assetBundle => d.bundle;

        public void Dispose() => d.cancel.Cancel();
    }

    // One download, shared by WWW and UnityWebRequest.
    internal sealed class Download
    {
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false });
        internal readonly CancellationTokenSource cancel = new CancellationTokenSource();
        internal volatile bool done;
        internal byte[] data;
        internal string error;
        internal int received;
        private int total;
        private int frame0 = -1;
        private const int Steps = 4;
        private AssetBundle made;

        internal Download(string url)
        {
            if (url.StartsWith("http"))
            {
                EngineHost.BeginBackground();
                frame0 = Time.frameCount;
                Task.Run(() => Http(url));
                return;
            }
            string path = url.Substring(url.IndexOf("://") + 3).Replace("!/", "/");
            if (File.Exists(path))
            {
                data = File.ReadAllBytes(path);
                received = total = data.Length;
            }
            else
            {
                error = "Couldn't open file " + path;
            }
            done = true;
        }

        // A web download shows its progress over at least Steps frames of game time, whatever the real time it takes.
        internal bool isDone => done && (frame0 < 0 || Time.frameCount - frame0 >= Steps);
        internal float progress => isDone ? 1 : total > 0 ? Math.Min(received / (float)total, (Time.frameCount - frame0) / (float)Steps) : 0;

        internal AssetBundle bundle => isDone && error == null ? made ??= AssetBundle.FromBytes(data) : null;

        private async Task Http(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    total = (int)(response.Content.Headers.ContentLength ?? 0);
                    Stream s = await response.Content.ReadAsStreamAsync(cancel.Token);
                    MemoryStream ms = new MemoryStream();
                    byte[] buffer = new byte[16384];
                    for (int n; (n = await s.ReadAsync(buffer, cancel.Token)) > 0; received += n)
                    {
                        ms.Write(buffer, 0, n);
                    }
                    data = ms.ToArray();
                    if (!response.IsSuccessStatusCode)
                    {
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
            EngineHost.EndBackground();
        }
    }
}
