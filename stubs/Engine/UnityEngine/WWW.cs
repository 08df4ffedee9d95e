// Stands in for UnityEngine.WWW: file:// read from disk, http(s):// fetched with HttpClient, in the background.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's WWW with a background task; unlike Unity, progress jumps from 0 to 1 and
    /// Dispose does not abort the download.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        Task task;
        byte[] data;
        string err;
        AssetBundle bundle;

        public WWW(string url) { task = Task.Run(() => load(url)); }

        async Task load(string url)
        {
            try
            {
                if (url.StartsWith("file://")) { data = File.ReadAllBytes(url.Substring(7)); return; }
                using (HttpResponseMessage r = await http.GetAsync(url))
                {
                    data = await r.Content.ReadAsByteArrayAsync();
                    if (!r.IsSuccessStatusCode) err = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e.Message; }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public float progress { get { return isDone ? 1 : 0; } }
        public string error { get { return err; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return data == null ? "" : Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }

        public AssetBundle assetBundle
        {
            get { if (bundle is null && data != null) bundle = AssetBundle.LoadFromMemory(data); return bundle; }
        }

        public void Dispose() { }
    }
}
