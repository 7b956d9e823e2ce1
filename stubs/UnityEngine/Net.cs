// Stand-in for Unity's WWW and WWWForm: real HTTP (GET, or POST for a form); the standard HTTP_PROXY setting applies.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW
    {
        /// <summary>
        /// Requests give up after 20 seconds. Unity's WWW sets no such timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };

        readonly Task task;
        readonly string url;
        public byte[] bytes = new byte[0];
        public string error;

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage resp = form == null
                        ? await client.GetAsync(url)
                        : await client.PostAsync(url, new FormUrlEncodedContent(form.fields));
                    bytes = await resp.Content.ReadAsByteArrayAsync();
                    if (!resp.IsSuccessStatusCode) error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

        public Texture2D texture
        {
            get { Texture2D t = new Texture2D(8, 8) { name = url }; t.LoadImage(bytes); return t; }
        }

        public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? string.Empty); }
    }
}
