// Stand-in for the Unity engine (UnityEngine): only the members the project uses.
// A real HTTP request on a background task; the coroutine that yields it waits for isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IYieldDone
    {
        private static readonly HttpClient _client = new HttpClient();

        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;
        private Texture2D _texture;

        public WWW(string url) : this(url, (WWWForm)null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            Task.Run(() => Load(url, form));
        }

        public string url { get; private set; }
        public bool isDone { get { return _isDone; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the request ends, while Unity reports the share
        /// downloaded so far.
        /// </summary>
        public float progress { get { return _isDone ? 1f : 0f; } }
        public string error { get { return _isDone ? _error : null; } }
        public byte[] bytes { get { return _isDone ? _bytes : new byte[0]; } }
        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
        public override bool keepWaiting { get { return !_isDone; } }

        /// <summary>
        /// This stub makes one texture on the first read and returns it on every later read, while
        /// Unity makes a new Texture2D on each read.
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(bytes);
                }
                return _texture;
            }
        }

        /// <summary>
        /// Dispose does nothing in this stub, so the request keeps running, while Unity's Dispose
        /// aborts a download in progress.
        /// </summary>
        public void Dispose() { }

        private async Task Load(string address, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null
                    ? await _client.GetAsync(address)
                    : await _client.PostAsync(address, form.ToContent());
                _bytes = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode)
                    _error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _isDone = true;
        }
    }

    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        private readonly List<KeyValuePair<string, ByteArrayContent>> _files = new List<KeyValuePair<string, ByteArrayContent>>();
        private readonly List<string> _fileNames = new List<string>();

        public void AddField(string fieldName, string value)
        {
            _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? string.Empty));
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            var content = new ByteArrayContent(contents ?? new byte[0]);
            content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(
                string.IsNullOrEmpty(mimeType) ? "application/octet-stream" : mimeType);
            _files.Add(new KeyValuePair<string, ByteArrayContent>(fieldName, content));
            _fileNames.Add(string.IsNullOrEmpty(fileName) ? fieldName + ".dat" : fileName);
        }

        internal HttpContent ToContent()
        {
            // This stub always sends a form as multipart, while Unity sends a form with no binary
            // data URL-encoded.
            var content = new MultipartFormDataContent();
            foreach (var field in _fields) content.Add(new StringContent(field.Value), field.Key);
            for (int i = 0; i < _files.Count; i++) content.Add(_files[i].Value, _files[i].Key, _fileNames[i]);
            return content;
        }
    }
}
