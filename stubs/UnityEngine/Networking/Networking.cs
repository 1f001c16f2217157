// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking) and WWW. The phone is offline:
// nothing is sent; every request finishes on the next frame with a connection error and empty data.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking
{
    internal static class Offline
    {
        public const string Error = "Cannot connect to destination host";
    }

    public class DownloadHandler : IDisposable
    {
        public virtual string text => "";
        public virtual byte[] data => new byte[0];
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class DownloadHandlerBuffer : DownloadHandler { }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public void Dispose() { }
    }

    // Yielded by a coroutine; done on the frame after SendWebRequest.
    public class UnityWebRequestAsyncOperation : CustomYieldInstruction
    {
        internal int m_StartFrame;

        public bool isDone => Time.frameCount > m_StartFrame;
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";

        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest() { }
        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url; this.method = method; this.downloadHandler = downloadHandler; this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }

        public bool isDone => m_Operation != null && m_Operation.isDone;
        /// <summary>
        /// Once the operation is done, this is always the fixed offline message, whatever the URL.
        /// In Unity, error stays null when a request succeeds.
        /// </summary>
        public string error => isDone ? Offline.Error : null;

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call returns the first operation and keeps its start frame. Unity throws
            // InvalidOperationException because the request has already been sent.
            if (m_Operation == null)
                m_Operation = new UnityWebRequestAsyncOperation { m_StartFrame = Time.frameCount };
            return m_Operation;
        }

        public void Dispose()
        {
            downloadHandler?.Dispose();
            uploadHandler?.Dispose();
        }
    }
}

namespace UnityEngine
{
    // Stand-in for Unity's old WWW: yieldable, done on the frame after it is made, always with an error.
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly int m_StartFrame;
        Texture2D m_Texture;

        public WWW(string url) { this.url = url; m_StartFrame = Time.frameCount; }
        /// <summary>
        /// postData and headers are dropped and nothing is sent. In Unity this overload sends a
        /// POST.
        /// </summary>
        public WWW(string url, byte[] postData) : this(url) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url) { }

        public string url { get; }
        public bool isDone => Time.frameCount > m_StartFrame;
        public float progress => isDone ? 1f : 0f;
        public override bool keepWaiting => !isDone;
        public string error => isDone ? "Cannot connect to destination host" : null;
        public string text => "";
        public byte[] bytes => new byte[0];
        public Texture2D texture => m_Texture ?? (m_Texture = new Texture2D(8, 8));

        public void Dispose() { }
    }
}
