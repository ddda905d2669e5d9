// Stand-in of the Unity engine: UnityWebRequest and WWW doing real HTTP (and file://) with HttpClient on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    // One transfer: read fully in the background; the frame loop looks at it through isDone.
    internal sealed class WebTransfer
    {
        /// <summary>
        /// Every transfer gives up after 30 seconds and then reports "Cannot connect to destination
        /// host", while a UnityWebRequest in Unity has no timeout unless its timeout property is
        /// set.
        /// </summary>
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly Task m_Task;
        public long m_Code;
        public byte[] m_Data = new byte[0];
        public string m_NetworkError;
        public string m_Reason;

        public WebTransfer(string url)
        {
            m_Task = Task.Run(() => Fetch(url));
            EngineHost.s_Requests.Add(m_Task);
        }

        public bool Done { get { return m_Task.IsCompleted; } }

        public void Abort()
        {
            m_Cancel.Cancel();
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://") || !url.Contains("://"))
                {
                    string path = url.StartsWith("file://") ? new Uri(url).LocalPath : url;
                    m_Data = File.ReadAllBytes(path);
                    return;
                }
                using (HttpResponseMessage response = await s_Client.GetAsync(url, m_Cancel.Token))
                {
                    m_Code = (long)response.StatusCode;
                    m_Reason = response.ReasonPhrase;
                    m_Data = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                }
            }
            catch (Exception)
            {
                m_Code = 0;
                m_Data = new byte[0];
                m_NetworkError = m_Cancel.IsCancellationRequested ? "Request aborted" : "Cannot connect to destination host";
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal WebTransfer m_Transfer;

        public byte[] data { get { return m_Transfer != null && m_Transfer.Done ? m_Transfer.m_Data : null; } }
        public string text { get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); } }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest m_Request;

        public override bool isDone { get { return m_Request.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        WebTransfer m_Transfer;

        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_Transfer = new WebTransfer(url);
            if (downloadHandler != null)
            {
                downloadHandler.m_Transfer = m_Transfer;
            }
            return new UnityWebRequestAsyncOperation { m_Request = this };
        }

        public bool isDone { get { return m_Transfer != null && m_Transfer.Done; } }
        // 0 when no answer came (the connection failed).
        public long responseCode { get { return isDone ? m_Transfer.m_Code : 0; } }

        /// <summary>
        /// The body is empty, so disposing a request leaves its transfer running and frees nothing,
        /// while Unity's Dispose releases the request's resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly WebTransfer m_Transfer;

        public WWW(string url)
        {
            this.url = url;
            m_Transfer = new WebTransfer(url);
        }

        public string url { get; private set; }
        public override bool keepWaiting { get { return !m_Transfer.Done; } }

        public string error
        {
            get
            {
                if (!m_Transfer.Done)
                {
                    return null;
                }
                return m_Transfer.m_NetworkError ?? (m_Transfer.m_Code >= 400 ? m_Transfer.m_Code + " " + m_Transfer.m_Reason : null);
            }
        }

        // The downloaded bundle file (a text file naming its prefabs).
        public AssetBundle assetBundle
        {
            get { return m_Transfer.Done && error == null ? AssetBundle.FromText(Path.GetFileName(url), System.Text.Encoding.UTF8.GetString(m_Transfer.m_Data)) : null; }
        }

        public void Dispose()
        {
            m_Transfer.Abort();
        }
    }
}
