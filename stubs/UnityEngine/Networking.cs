// Stand-in for the Unity engine (not the real engine): UnityWebRequest reading local files, and UnityAction.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }
        string url;
        public bool isDone { get; private set; }
        public Result result { get; private set; }
        public DownloadHandler downloadHandler { get; } = new();

        public static UnityWebRequest Get(string uri) => new() { url = uri };

        // Reads the file at once, so the request is done when this returns.
        public AsyncOperation SendWebRequest()
        {
            try
            {
                downloadHandler.data = File.ReadAllBytes(url.StartsWith("file:") ? new Uri(url).LocalPath : url);
                result = Result.Success;
            }
            catch (Exception) { result = Result.ConnectionError; }
            isDone = true;
            return new AsyncOperation { isDone = true };
        }

        public void Dispose() => downloadHandler.data = null;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
