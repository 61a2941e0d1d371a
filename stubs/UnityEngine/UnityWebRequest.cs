// Stands in for UnityEngine.Networking.UnityWebRequest and its download handlers: a GET run as WWW's downloads are.
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private readonly string url;

        private UnityWebRequest(string uri, DownloadHandler handler)
        {
            url = uri;
            downloadHandler = handler;
        }

        public DownloadHandler downloadHandler { get; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        public static UnityWebRequest GetAssetBundle(string uri) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());

        /// <summary>
        /// Each call starts a new download, unlike Unity, which throws if the same request is sent
        /// a second time.
        /// </summary>
        public AsyncOperation Send()
        {
            Download d = downloadHandler.source = new Download(url);
            return new AsyncOperation { done = () => d.isDone, prog = () => d.progress };
        }
    }

    public class DownloadHandler
    {
        internal Download source;

        public byte[] data => source != null && source.isDone ? source.data : null;
    }

    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle => source?.bundle;
    }
}
