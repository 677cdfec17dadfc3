// Stand-in for the Unity engine (UnityEngine.WWW): real HTTP through HttpClient, to loopback addresses only; any other
// address fails at once with an error. Poll isDone, or yield the WWW in a coroutine.
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        volatile bool done;
        string _text = "", _error;

        public WWW(string url, byte[] postData)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback)
            {
                _error = "Cannot resolve destination host";
                done = true;
                return;
            }
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, uri);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
            }
            Task.Run(() => Send(request));
        }

        async Task Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await client.SendAsync(request))
                {
                    _text = Encoding.UTF8.GetString(await response.Content.ReadAsByteArrayAsync());
                    if (!response.IsSuccessStatusCode)
                    {
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            done = true;
        }

        public bool isDone { get { return done; } }
        public string error { get { return done ? _error : null; } }
        public string text { get { return done ? _text : ""; } }
    }
}
