// Plain stand-in for Unity's legacy WWW and WWWForm: real HTTP (GET without a body, POST with one) on a background task; yielding the WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly StringBuilder m_Data = new StringBuilder();

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        public byte[] data
        {
            get { return Encoding.UTF8.GetBytes(m_Data.ToString()); }
        }

        public void AddField(string fieldName, string value)
        {
            if (m_Data.Length > 0)
                m_Data.Append('&');
            m_Data.Append(WebUtility.UrlEncode(fieldName)).Append('=').Append(WebUtility.UrlEncode(value ?? string.Empty));
        }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly HttpExchange m_Exchange;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null)
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            m_Exchange = new HttpExchange(postData == null ? "GET" : "POST", url, postData, headers, null);
        }

        public override bool keepWaiting
        {
            get { return !m_Exchange.done; }
        }

        // null on success; "404 Not Found" style on an HTTP error; the failure's message when no answer came.
        public string error
        {
            get
            {
                if (!m_Exchange.done)
                    return null;
                if (m_Exchange.failure != null)
                    return m_Exchange.failure;
                if (m_Exchange.status >= 200 && m_Exchange.status < 300)
                    return null;
                return m_Exchange.status + " " + m_Exchange.reason;
            }
        }

        public byte[] bytes
        {
            get { return m_Exchange.done ? m_Exchange.bytes : new byte[0]; }
        }

        public int bytesDownloaded
        {
            get { return bytes.Length; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        // Aborts the request if it is still running.
        public void Dispose()
        {
            m_Exchange.Abort();
        }
    }

    // One HTTP request/response run on a background task that the frame loop waits for.
    internal sealed class HttpExchange
    {
        static readonly HttpClient s_Client = new HttpClient();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();

        public byte[] bytes = new byte[0];
        public int status;          // 0 while no answer came
        public string reason;
        public string failure;      // set when no answer came
        public volatile bool done;

        public HttpExchange(string method, string url, byte[] body, Dictionary<string, string> headers, Action<HttpExchange> onDone)
        {
            HttpRequestMessage request;
            try
            {
                request = new HttpRequestMessage(new HttpMethod(method), url);
                string contentType = "application/x-www-form-urlencoded";
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> h in headers)
                    {
                        if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                            contentType = h.Value;
                        else
                            request.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    }
                }
                if (body != null)
                {
                    request.Content = new ByteArrayContent(body);
                    request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
                done = true;
                if (onDone != null)
                    onDone(this);
                return;
            }
            EngineLoop.TrackBackgroundWork(Task.Run(() => Run(request, onDone)));
        }

        async Task Run(HttpRequestMessage request, Action<HttpExchange> onDone)
        {
            try
            {
                using (HttpResponseMessage response = await s_Client.SendAsync(request, m_Cancel.Token))
                {
                    bytes = await response.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                    reason = response.ReasonPhrase;
                    status = (int)response.StatusCode;
                }
            }
            catch (Exception e)
            {
                failure = e.GetBaseException().Message;
            }
            finally
            {
                request.Dispose();
                done = true;
            }
            if (onDone != null)
                onDone(this);
        }

        public void Abort()
        {
            if (!done)
                m_Cancel.Cancel();
        }
    }
}
