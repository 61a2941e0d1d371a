// Stands in for UnityEngine.Networking.UnityWebRequest and its download handlers: a GET that
// runs in the background (the same downloads as WWW) and is awaited through the AsyncOperation
// that Send() gives.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string url;
        private readonly DownloadHandler handler;
        private Download download;

        private UnityWebRequest(string uri, DownloadHandler downloadHandler)
        {
            url = uri;
            handler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandler());
        }

        public static UnityWebRequest GetAssetBundle(string uri)
        {
            return new UnityWebRequest(uri, new DownloadHandlerAssetBundle());
        }

        public DownloadHandler downloadHandler
        {
            get { return handler; }
        }

        public AsyncOperation Send()
        {
            if (download == null)
            {
                download = new Download(url);
                handler.source = download;
            }
            Download d = download;
            return new AsyncOperation { done = () => d.isDone, prog = () => d.progress };
        }

        public bool isDone
        {
            get { return download != null && download.isDone; }
        }

        /// <summary>Null while running and on success; a message for a failed request or an HTTP error status.</summary>
        public string error
        {
            get { return isDone ? download.error : null; }
        }
    }

    public class DownloadHandler
    {
        internal Download source;

        /// <summary>The downloaded bytes once the request is done, else null.</summary>
        public byte[] data
        {
            get { return source != null && source.isDone ? source.data : null; }
        }

        public string text
        {
            get { return data == null ? null : AssetFiles.DecodeText(data); }
        }
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        private AssetBundle bundle;
        private bool made;

        /// <summary>The bundle made from the downloaded bytes, or null while running or after an error.</summary>
        public AssetBundle assetBundle
        {
            get
            {
                if (!made && source != null && source.isDone && source.error == null && source.data != null)
                {
                    made = true;
                    bundle = AssetBundle.FromBytes(source.data, source.FileName);
                }
                return bundle;
            }
        }
    }
}
