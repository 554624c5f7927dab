// Stand-in for Unity's web requests (UnityEngine.Networking) over one HttpClient, which honours the HTTP_PROXY setting.
using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private readonly string _url;
        private UnityWebRequestAsyncOperation _operation;
        private volatile bool _isDone;

        public UnityWebRequest(string url)
        {
            _url = url;
        }

        public DownloadHandler downloadHandler { get; set; }
        public bool isDone => _isDone;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>
        /// A second call returns the same operation, where Unity throws for a request that was
        /// already sent.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (_operation == null)
            {
                _operation = new UnityWebRequestAsyncOperation();
                Task.Run(Run);
            }
            return _operation;
        }

        private async Task Run()
        {
            try
            {
                using var response = await Client.GetAsync(_url, _cancel.Token);
                var data = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
                downloadHandler?.Receive(data);
                isHttpError = (int)response.StatusCode >= 400;
                Debug.Log($"[Web] GET {_url} -> {(int)response.StatusCode}");
            }
            catch (Exception e)
            {
                isNetworkError = true;
                Debug.Log($"[Web] GET {_url} -> {e.GetBaseException().Message}");
            }
            _isDone = true;
            _operation.Complete();
        }

        public void Dispose()
        {
            if (!_isDone)
            {
                _cancel.Cancel();
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
    }

    public abstract class DownloadHandler
    {
        private byte[] _data = new byte[0];

        public string text => Encoding.UTF8.GetString(_data);
        protected byte[] data => _data;

        internal void Receive(byte[] received)
        {
            _data = received;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D _texture;

        public static Texture2D GetContent(UnityWebRequest www)
        {
            var handler = (DownloadHandlerTexture)www.downloadHandler;
            if (handler._texture == null)
            {
                handler._texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                // Only the image size is taken from the header bytes, and no pixels are decoded,
                // unlike Unity.
                handler._texture.LoadImage(handler.data);
            }
            return handler._texture;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerTexture() };
        }
    }
}
