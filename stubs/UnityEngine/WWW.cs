// Part of the stand-in for the Unity engine: WWW as a real HTTP GET on a background task.
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private volatile bool done;
        private string body = "";
        private string failure;

        // Starts the download; a coroutine that yields this resumes once it is done.
        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Download(url));
        }

        public string url { get; }

        public bool isDone => done;

        // The body; "" until done, and if the request failed.
        public string text => done ? body : "";

        // null on success; the status ("404 Not Found") or the exception's message on failure.
        public string error => done ? failure : null;

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s ?? "");
        }

        private async Task Download(string url)
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    if (response.IsSuccessStatusCode)
                        body = await response.Content.ReadAsStringAsync();
                    else
                        failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            done = true;
        }
    }
}
