// Engine stand-in: WWW, WWWForm and UnityWebRequest over real HTTP(S) with .NET's HttpClient
// (normal certificate checks).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    /// <summary>Form fields for a POST.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<Action<MultipartFormDataContent>> files = new List<Action<MultipartFormDataContent>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            files.Add(form =>
            {
                var part = new ByteArrayContent(contents);
                part.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(mimeType ?? "application/octet-stream");
                form.Add(part, fieldName, fileName ?? "file.dat");
            });
        }

        /// <summary>URL-encoded fields, or multipart once binary data is added.</summary>
        internal HttpContent Content()
        {
            if (files.Count == 0)
            {
                return new FormUrlEncodedContent(fields);
            }
            var form = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> field in fields)
            {
                form.Add(new StringContent(field.Value ?? ""), field.Key);
            }
            files.ForEach(add => add(form));
            return form;
        }
    }

    /// <summary>A GET (or a form POST) started at construction; yield it to wait for the answer.</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly Http.Exchange exchange;

        public WWW(string url)
        {
            exchange = Http.Send(new HttpRequestMessage(HttpMethod.Get, url));
        }

        public WWW(string url, WWWForm form)
        {
            exchange = Http.Send(new HttpRequestMessage(HttpMethod.Post, url) { Content = form.Content() });
        }

        public override bool keepWaiting => !exchange.done;

        public string text => exchange.done && exchange.body != null ? Encoding.UTF8.GetString(exchange.body) : "";

        public byte[] bytes => exchange.done && exchange.body != null ? exchange.body : new byte[0];

        public string error => exchange.done ? exchange.error : null;
    }

    /// <summary>The one HttpClient and the state of a request in flight.</summary>
    static class Http
    {
        static readonly HttpClient client = new HttpClient();

        internal sealed class Exchange
        {
            internal volatile bool done;
            internal byte[] body;
            internal string error;
            internal float progress;
        }

        internal static Exchange Send(HttpRequestMessage request)
        {
            var exchange = new Exchange();
            Task.Run(async () =>
            {
                try
                {
                    using (HttpResponseMessage response = await client.SendAsync(request))
                    {
                        exchange.body = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            exchange.error = $"HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}";
                        }
                    }
                }
                catch (Exception e)
                {
                    exchange.error = e.GetBaseException().Message;
                }
                exchange.progress = 1;
                exchange.done = true;
            });
            return exchange;
        }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A web request; Send starts it and gives an operation to wait on.</summary>
    public class UnityWebRequest
    {
        readonly string uri;
        Http.Exchange exchange;

        UnityWebRequest(string uri, DownloadHandler handler)
        {
            this.uri = uri;
            downloadHandler = handler;
        }

        public DownloadHandler downloadHandler { get; }

        public bool isDone => exchange != null && exchange.done;

        /// <summary>
        /// Progress stays at 0 until the whole body has arrived and then jumps to 1, because only
        /// the completion step sets it, unlike Unity, which reports it as data arrives.
        /// </summary>
        public float downloadProgress => exchange == null ? 0 : exchange.progress;

        public string error => isDone ? exchange.error : null;

        /// <summary>
        /// The version and crc arguments are ignored in this stub, while Unity uses version for its
        /// bundle cache and checks the downloaded bundle against crc.
        /// </summary>
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc) => new UnityWebRequest(uri, new DownloadHandlerAssetBundle());

        public AsyncOperation Send()
        {
            exchange = Http.Send(new HttpRequestMessage(HttpMethod.Get, uri));
            downloadHandler.exchange = exchange;
            return new AsyncOperation { done = () => exchange.done };
        }

        /// <summary>Releases the request; nothing native is held here.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>What a request does with the bytes it receives.</summary>
    public class DownloadHandler
    {
        internal Http.Exchange exchange;
    }

    /// <summary>Reads the downloaded bytes as an asset bundle (a listing of asset names).</summary>
    public class DownloadHandlerAssetBundle : DownloadHandler
    {
        AssetBundle bundle;

        public AssetBundle assetBundle
        {
            get
            {
                if (bundle == null && exchange != null && exchange.done && exchange.error == null)
                {
                    bundle = new AssetBundle(Encoding.UTF8.GetString(exchange.body));
                }
                return bundle;
            }
        }
    }
}
