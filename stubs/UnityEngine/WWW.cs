// Stands in for UnityEngine.WWW: downloads file://, http:// and Android's
// jar:file://<package>!/assets/<name> (the app package being a folder) in the background while the
// frames go on.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly Download download;
        private AssetBundle bundle;
        private bool bundleMade;

        public WWW(string url)
        {
            download = new Download(url);
        }

        public override bool keepWaiting
        {
            get { return !isDone; }
        }

        public bool isDone
        {
            get { return download.isDone; }
        }

        public float progress
        {
            get { return download.progress; }
        }

        /// <summary>Null while running and on success; a message for a missing file, an HTTP error status or a failed connection.</summary>
        public string error
        {
            get { return isDone ? download.error : null; }
        }

        public byte[] bytes
        {
            get
            {
                if (!isDone)
                {
                    Debug.LogError("WWW is not ready downloading yet");
                    return new byte[0];
                }
                return download.data ?? new byte[0];
            }
        }

        public string text
        {
            get { return isDone ? AssetFiles.DecodeText(download.data) : ""; }
        }

        public int bytesDownloaded
        {
            get { return (int)Interlocked.Read(ref download.received); }
        }

        /// <summary>The bundle made from the downloaded bytes (once; the same one each time), or null.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!bundleMade && isDone && download.data != null && download.error == null)
                {
                    bundleMade = true;
                    bundle = AssetBundle.FromBytes(download.data, download.FileName);
                }
                return bundle;
            }
        }

        public void Dispose()
        {
            download.Cancel();
        }
    }

    /// <summary>One download running on a background task, shared by WWW and UnityWebRequest.</summary>
    internal sealed class Download
    {
        private const int Chunk = 16 * 1024;
        private static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseProxy = false })
        {
            Timeout = TimeSpan.FromSeconds(30)
        };

        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private volatile bool finished;
        internal byte[] data;
        internal string error;
        internal long received;
        private long total = -1;
        internal readonly string FileName;

        internal Download(string url)
        {
            FileName = Path.GetFileName((url ?? "").Split('?')[0]);
            EngineHost.BeginBackground();
            if (url != null && url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                Task.Run(() => Run(url));
            }
            else
            {
                Run(url).GetAwaiter().GetResult();
            }
        }

        internal bool isDone
        {
            get { return finished; }
        }

        internal float progress
        {
            get
            {
                if (finished)
                {
                    return 1f;
                }
                long length = Interlocked.Read(ref total);
                return length > 0 ? Math.Min(1f, Interlocked.Read(ref received) / (float)length) : 0f;
            }
        }

        internal void Cancel()
        {
            cancel.Cancel();
            data = null;
        }

        private async Task Run(string url)
        {
            try
            {
                if (url == null)
                {
                    error = "no url";
                }
                else if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    await Http(url);
                }
                else if (url.StartsWith("jar:file://", StringComparison.OrdinalIgnoreCase))
                {
                    string inner = url.Substring("jar:file://".Length);
                    int bang = inner.IndexOf("!/", StringComparison.Ordinal);
                    await LocalFile(bang < 0 ? inner : Path.Combine(inner.Substring(0, bang), inner.Substring(bang + 2)));
                }
                else if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    await LocalFile(url.Substring("file://".Length));
                }
                else
                {
                    error = "<url> malformed";
                }
            }
            catch (OperationCanceledException)
            {
                error = cancel.IsCancellationRequested ? "aborted" : "Request timeout";
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            finally
            {
                if (cancel.IsCancellationRequested)
                {
                    data = null;
                }
                finished = true;
                EngineHost.EndBackground();
            }
        }

        private async Task LocalFile(string path)
        {
            if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
                return;
            }
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Interlocked.Exchange(ref total, fs.Length);
                data = await ReadAll(fs);
            }
        }

        private async Task Http(string url)
        {
            using (HttpResponseMessage response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
            {
                Interlocked.Exchange(ref total, response.Content.Headers.ContentLength ?? -1);
                using (Stream s = await response.Content.ReadAsStreamAsync(cancel.Token))
                {
                    data = await ReadAll(s);
                }
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
        }

        private async Task<byte[]> ReadAll(Stream s)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                byte[] buffer = new byte[Chunk];
                int read;
                while ((read = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                {
                    ms.Write(buffer, 0, read);
                    Interlocked.Add(ref received, read);
                }
                return ms.ToArray();
            }
        }
    }
}
