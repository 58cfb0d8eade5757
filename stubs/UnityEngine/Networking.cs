// Stand-in for the Unity engine: web requests. Paths and file:// are read from disk, http(s) goes through HttpClient.
// The setting UNITY_URL_REWRITE ("from=to;from2=to2") rewrites URL prefixes, so fixed server addresses reach this machine.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        public static AudioClip GetContent(UnityWebRequest www) => AudioClip.FromData(www.downloadHandler.data ?? Array.Empty<byte>());
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        /// <summary>Width and height from a PNG header; other images are 1x1.</summary>
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var data = www.downloadHandler.data ?? Array.Empty<byte>();
            bool png = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            return png ? new Texture2D(ReadBigEndian(data, 16), ReadBigEndian(data, 20)) : new Texture2D(1, 1);
        }

        private static int ReadBigEndian(byte[] data, int offset) =>
            data[offset] << 24 | data[offset + 1] << 16 | data[offset + 2] << 8 | data[offset + 3];
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        /// <summary>
        /// The 30-second timeout differs from Unity, where the default timeout of 0 means no limit.
        /// A request that runs out ends here as ConnectionError.
        /// </summary>
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string url { get; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public bool isDone { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public DownloadHandler downloadHandler { get; }

        protected UnityWebRequest(string url, DownloadHandler handler)
        {
            this.url = Rewrite(url);
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, new DownloadHandler());

        private static string Rewrite(string url)
        {
            foreach (var rule in (Environment.GetEnvironmentVariable("UNITY_URL_REWRITE") ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = rule.Split('=', 2);
                if (parts.Length == 2 && url.StartsWith(parts[0], StringComparison.Ordinal))
                    return parts[1] + url.Substring(parts[0].Length);
            }
            return url;
        }

        /// <summary>Completes before it returns: the frame loop never waits on the network.</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            try
            {
                if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    using (var response = Task.Run(() => client.GetAsync(url)).GetAwaiter().GetResult())
                    {
                        downloadHandler.data = Task.Run(() => response.Content.ReadAsByteArrayAsync()).GetAwaiter().GetResult();
                        if (!response.IsSuccessStatusCode)
                            Fail(Result.ProtocolError, $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}");
                    }
                }
                else
                {
                    var path = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(url).LocalPath : url;
                    downloadHandler.data = File.ReadAllBytes(path);
                }
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException || e is IOException || e is UnauthorizedAccessException || e is UriFormatException)
            {
                Fail(Result.ConnectionError, "Cannot connect to destination host");
            }
            if (result == Result.InProgress)
                result = Result.Success;
            downloadedBytes = (ulong)(downloadHandler.data?.Length ?? 0);
            isDone = true;
            return new UnityWebRequestAsyncOperation { isDone = true };
        }

        private void Fail(Result failure, string message)
        {
            result = failure;
            error = message;
        }

        /// <summary>
        /// This stub's Dispose is empty, while Unity's Dispose frees the native request and
        /// disposes its download handler.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestMultimedia
    {
        /// <summary>
        /// audioType is ignored here, while Unity uses it to choose the decoder for the clip.
        /// </summary>
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType) => UnityWebRequest.Get(uri);
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Get(uri);
    }
}
