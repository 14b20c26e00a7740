// The engine stand-in (UnityEngine): WWW and WWWForm: file:// addresses are read from disk; http:// requests are performed
// (a GET, or a POST with its data, form and headers); any other address finishes at once with an error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        public const string NoNetworkError = "Cannot connect to destination host";
        private static readonly HttpClient Http = new HttpClient(new HttpClientHandler { UseProxy = false });
        private byte[] _bytes = new byte[0];
        private volatile bool _isDone;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            if (url != null && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                Send(postData, headers);
            else
                Fetch();
        }

        public string url { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return _isDone; } private set { _isDone = value; } }
        /// <summary>
        /// Progress jumps from 0 straight to 1. Unity's WWW reports the download progress in
        /// between.
        /// </summary>
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get { return _bytes; } }
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }

        private void Fetch()
        {
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                try
                {
                    _bytes = File.ReadAllBytes(path);
                }
                catch (Exception e)
                {
                    error = "Couldn't open file " + path + ": " + e.Message;
                }
            }
            else
                error = NoNetworkError;
            isDone = true;
        }

        // Runs in the background; isDone turns true once the answer (or the failure) is in.
        private async void Send(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                var request = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                    request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> header in headers)
                        if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                using (HttpResponseMessage response = await Http.SendAsync(request).ConfigureAwait(false))
                {
                    _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception)
            {
                error = NoNetworkError;
            }
            isDone = true;
        }

        /// <summary>
        /// The version is ignored and nothing is cached, so every call downloads again. Unity keeps
        /// the download in its cache under that version.
        /// </summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        /// <summary>
        /// This does nothing, so a request already under way still runs to its end. Unity's Dispose
        /// aborts the request and frees it.
        /// </summary>
        public void Dispose() { }
    }

    // A form for a POST, built as multipart/form-data.
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, byte[]>> _fields = new List<KeyValuePair<string, byte[]>>();
        private readonly List<string> _fileNames = new List<string>();
        private readonly List<string> _mimeTypes = new List<string>();
        private readonly string _boundary = "----" + Guid.NewGuid().ToString("N");

        /// <summary>
        /// The Content-Type is always multipart, even when only AddField was called. Unity's
        /// WWWForm sends plain fields as application/x-www-form-urlencoded and switches to
        /// multipart only once binary data is added.
        /// </summary>
        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "multipart/form-data; boundary=" + _boundary } }; }
        }

        public void AddField(string fieldName, string value) { Add(fieldName, Encoding.UTF8.GetBytes(value ?? string.Empty), null, null); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { Add(fieldName, contents, "file.dat", "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { Add(fieldName, contents, fileName, "application/octet-stream"); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType) { Add(fieldName, contents, fileName, mimeType ?? "application/octet-stream"); }

        private void Add(string name, byte[] contents, string fileName, string mimeType)
        {
            _fields.Add(new KeyValuePair<string, byte[]>(name, contents ?? new byte[0]));
            _fileNames.Add(fileName);
            _mimeTypes.Add(mimeType);
        }

        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < _fields.Count; i++)
                {
                    string head = "--" + _boundary + "\r\nContent-Disposition: form-data; name=\"" + _fields[i].Key + "\"";
                    if (_fileNames[i] != null)
                        head += "; filename=\"" + _fileNames[i] + "\"\r\nContent-Type: " + _mimeTypes[i];
                    byte[] h = Encoding.UTF8.GetBytes(head + "\r\n\r\n");
                    ms.Write(h, 0, h.Length);
                    ms.Write(_fields[i].Value, 0, _fields[i].Value.Length);
                    ms.Write(new byte[] { 13, 10 }, 0, 2);
                }
                byte[] end = Encoding.UTF8.GetBytes("--" + _boundary + "--\r\n");
                ms.Write(end, 0, end.Length);
                return ms.ToArray();
            }
        }
    }
}
