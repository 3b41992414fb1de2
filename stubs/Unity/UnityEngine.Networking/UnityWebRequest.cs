// Plain stand-in for Unity's UnityEngine.Networking.UnityWebRequest: real HTTP on a background task; yielding SendWebRequest() waits until it is done.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;
        public string text { get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        byte[] m_Body;
        HttpExchange m_Exchange;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest request = new UnityWebRequest(uri, "POST");
            request.m_Body = formData.data;
            foreach (KeyValuePair<string, string> h in formData.headers)
                request.m_Headers[h.Key] = h.Value;
            return request;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (m_Exchange != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request headers cannot be modified");
            m_Headers[name] = value;
        }

        /// <summary>
        /// Each call here starts a new exchange and a new operation, where Unity throws
        /// InvalidOperationException when a request is sent a second time.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation { webRequest = this };
            m_Exchange = new HttpExchange(method, url, m_Body, m_Headers, exchange =>
            {
                downloadHandler.m_Data = exchange.bytes;
                op.Complete();
            });
            return op;
        }

        public bool isDone { get { return m_Exchange != null && m_Exchange.done; } }
        public bool isNetworkError { get { return isDone && m_Exchange.failure != null; } }
        public bool isHttpError { get { return isDone && m_Exchange.failure == null && m_Exchange.status >= 400; } }

        public string error
        {
            get
            {
                if (isNetworkError)
                    return m_Exchange.failure;
                if (isHttpError)
                    return "HTTP/1.1 " + m_Exchange.status + " " + m_Exchange.reason;
                return null;
            }
        }

        public void Dispose()
        {
            if (m_Exchange != null)
                m_Exchange.Abort();
        }
    }
}
