// Stand-in for the crash and save upload backend the client's Server.cs talks to (/register, /crash, /save): HTTP on
// loopback only; it keeps the devices it registered, the crash texts and the save files it received in its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UploadServer
{
    /// <summary>
    /// /register?advId=&amp;vendorId=&amp;device= answers "user\nsecret" (a new pair for a new device, its own pair for a known
    /// one); /crash?user=&amp;datetime= keeps the posted text as crashes/USER/DATETIME.txt; /save?datetime= keeps the form's
    /// file as saves/USER/NAME when its user and secret match. Anything else is refused with an HTTP error.
    /// </summary>
    public sealed class Backend : IDisposable
    {
        private sealed class Device
        {
            public string User;
            public string Secret;
            public string Key;
        }

        private readonly Action<string> _log;
        private readonly string _devicesFile;
        private readonly List<Device> _devices = new List<Device>();
        private readonly object _lock = new object();
        private HttpListener _listener;

        public Backend(string folder, Action<string> log = null)
        {
            Folder = Path.GetFullPath(folder);
            _log = log;
            Directory.CreateDirectory(Folder);
            _devicesFile = Path.Combine(Folder, "devices.txt");
            if (File.Exists(_devicesFile))
                foreach (string line in File.ReadAllLines(_devicesFile))
                {
                    string[] parts = line.Split('\t');
                    if (parts.Length == 3)
                        _devices.Add(new Device { User = parts[0], Secret = parts[1], Key = parts[2] });
                }
        }

        public string Folder { get; private set; }

        /// <summary>The port it listens on (kept after a stop, so a new start listens there again).</summary>
        public int Port { get; private set; }

        /// <summary>The address the client is pointed at.</summary>
        public string Url { get { return "http://127.0.0.1:" + Port; } }

        /// <summary>The users it registered, oldest first.</summary>
        public string[] Users { get { lock (_lock) return _devices.Select(d => d.User).ToArray(); } }

        /// <summary>Listens on 127.0.0.1, on the given port, else on the last one, else on a free one.</summary>
        public void Start(int port = 0)
        {
            if (_listener != null)
                throw new InvalidOperationException("already started");
            if (port == 0)
                port = Port;
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "UploadServer" }.Start(_listener);
            Log("listening on " + Url);
        }

        public void Stop()
        {
            HttpListener listener = _listener;
            _listener = null;
            if (listener != null)
                listener.Close();
        }

        public void Dispose() { Stop(); }

        private void Log(string line)
        {
            if (_log != null)
                _log(line);
        }

        private void Serve(object state)
        {
            var listener = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                int status = 200;
                string answer;
                try
                {
                    lock (_lock)
                        answer = Answer(context.Request, out status);
                }
                catch (Exception e)
                {
                    status = 500;
                    answer = e.Message;
                }
                Log(context.Request.HttpMethod + " " + context.Request.Url.PathAndQuery.Split('?')[0] + " -> " + status + " " + answer.Replace("\n", " "));
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                context.Response.StatusCode = status;
                context.Response.ContentType = "text/plain";
                try
                {
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                }
            }
        }

        private string Answer(HttpListenerRequest request, out int status)
        {
            byte[] body;
            using (var ms = new MemoryStream())
            {
                request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            var query = request.QueryString;
            status = 200;
            switch (request.Url.AbsolutePath)
            {
                case "/register":
                    return Register(query["advId"] ?? "", query["vendorId"] ?? "", query["device"] ?? "");
                case "/crash":
                    if (request.HttpMethod != "POST" || Find(query["user"], null) == null || !IsName(query["datetime"]))
                        break;
                    Keep(Path.Combine("crashes", query["user"], query["datetime"] + ".txt"), body);
                    return "OK";
                case "/save":
                    Dictionary<string, KeyValuePair<string, byte[]>> form = request.HttpMethod == "POST" ? ReadForm(request.ContentType, body) : null;
                    if (form == null || !form.ContainsKey("file") || !form.ContainsKey("user") || !form.ContainsKey("secret"))
                        break;
                    string user = Encoding.UTF8.GetString(form["user"].Value);
                    string name = Path.GetFileName(form["file"].Key ?? "");
                    if (Find(user, Encoding.UTF8.GetString(form["secret"].Value)) == null || !IsName(name))
                    {
                        status = 403;
                        return "Forbidden";
                    }
                    Keep(Path.Combine("saves", user, name), form["file"].Value);
                    return "OK";
                default:
                    status = 404;
                    return "Not Found";
            }
            status = 400;
            return "Bad Request";
        }

        private string Register(string advId, string vendorId, string device)
        {
            string key = advId + "|" + vendorId + "|" + device;
            Device known = _devices.FirstOrDefault(d => d.Key == key);
            if (known == null)
            {
                known = new Device { User = (_devices.Count + 1).ToString(), Secret = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant(), Key = key.Replace('\t', ' ').Replace('\n', ' ') };
                _devices.Add(known);
                File.AppendAllText(_devicesFile, known.User + "\t" + known.Secret + "\t" + known.Key + "\n");
            }
            return known.User + "\n" + known.Secret;
        }

        private Device Find(string user, string secret)
        {
            return _devices.FirstOrDefault(d => d.User == user && (secret == null || d.Secret == secret));
        }

        private static bool IsName(string name)
        {
            return !string.IsNullOrEmpty(name) && name != "." && name != ".." && name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && name.IndexOf('\\') < 0;
        }

        private void Keep(string relativePath, byte[] data)
        {
            string path = Path.Combine(Folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, data);
        }

        // multipart/form-data: each part's name, its file name (null for a plain field) and its bytes.
        private static Dictionary<string, KeyValuePair<string, byte[]>> ReadForm(string contentType, byte[] body)
        {
            Match boundary = Regex.Match(contentType ?? "", "^multipart/form-data;\\s*boundary=\"?([^\";]+)\"?");
            if (!boundary.Success)
                return null;
            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary.Groups[1].Value);
            var parts = new Dictionary<string, KeyValuePair<string, byte[]>>();
            int at = IndexOf(body, delimiter, 0);
            while (at >= 0)
            {
                int start = at + delimiter.Length + 2;
                int next = IndexOf(body, delimiter, start);
                int headEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                if (next < 0 || headEnd < 0 || headEnd > next)
                    break;
                string head = Encoding.UTF8.GetString(body, start, headEnd - start);
                Match name = Regex.Match(head, "\\bname=\"([^\"]*)\"");
                Match fileName = Regex.Match(head, "filename=\"([^\"]*)\"");
                byte[] content = new byte[Math.Max(0, next - 2 - (headEnd + 4))];
                Array.Copy(body, headEnd + 4, content, 0, content.Length);
                if (name.Success)
                    parts[name.Groups[1].Value] = new KeyValuePair<string, byte[]>(fileName.Success ? fileName.Groups[1].Value : null, content);
                at = next;
            }
            return parts;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                    j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }
    }
}
