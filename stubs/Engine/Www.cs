// Stand-in for UnityEngine.WWW and WWWForm: real HTTP (GET without a form, POST of the form's
// fields), done in the background; isDone turns true when the reply (or the failure) is in.
// On the simulated clock a reply arrives by the next frame: the player loop waits for it.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value ?? "")); }
        public void AddField(string name, int value) { AddField(name, value.ToString()); }
    }

    public class AssetBundle : Object { }

    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(20) };
        static readonly List<Task> pending = new List<Task>();
        readonly Task task;
        byte[] body = new byte[0];
        string failure;
        public readonly string url;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            task = Fetch(form);
            lock (pending) pending.Add(task);
        }

        /// Waits for every request sent so far to be answered or to fail.
        internal static void Settle()
        {
            Task[] all;
            lock (pending) { all = pending.ToArray(); pending.Clear(); }
            Task.WaitAll(all);
        }

        async Task Fetch(WWWForm form)
        {
            try
            {
                HttpResponseMessage reply = form == null
                    ? await client.GetAsync(url).ConfigureAwait(false)
                    : await client.PostAsync(url, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
                body = await reply.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!reply.IsSuccessStatusCode) failure = (int)reply.StatusCode + " " + reply.ReasonPhrase;
            }
            catch (Exception e) { failure = e.GetBaseException().Message; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? body : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public string data { get { return text; } }
        /// Art and sound arrive as blank placeholders named after the url's file.
        public MovieTexture movie { get { return new MovieTexture { name = System.IO.Path.GetFileNameWithoutExtension(url) }; } }
        public AudioClip GetAudioClip(bool threeD, bool stream) { return new AudioClip { name = System.IO.Path.GetFileNameWithoutExtension(url) }; }
        public void LoadImageIntoTexture(Texture2D t) { if (t != null && bytes.Length > 0) t.name = System.IO.Path.GetFileNameWithoutExtension(url); }
        /// Asset bundles are not built for this player: the download fails as a missing file does.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public AssetBundle assetBundle { get { return null; } }
        public void Dispose() { }
    }
}
