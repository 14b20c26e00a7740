// Stand-in for the game's server: speaks the client's protocol (length-framed CommonNetwork Packets) on loopback only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using CommonNetwork;

namespace GameServer
{
    /// <summary>
    /// Answers are computed from the requests and from what it recorded. A Response's content is the request id
    /// (u32) and the payload; a Post's content is the op byte and the payload.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public const ushort ProtocolVersion = 6;

        private sealed class Session
        {
            public int Id;
            public TcpClient Client;
            public NetworkStream Stream;
            public uint? UserId;
            public readonly object WriteLock = new object();
        }

        private sealed class GameEvent
        {
            public EventTiming Timing;
            public GameEventType Type;
            public CommonNetwork.ISerializable Config;
        }

        private readonly ServerOptions _options;
        private readonly UserStore _store;
        // Guards the store, the events and the session list.
        private readonly object _lock = new object();
        private readonly List<Session> _sessions = new List<Session>();
        private readonly List<GameEvent> _events = new List<GameEvent>();
        private readonly List<string> _removedEvents = new List<string>();
        private readonly List<TcpListener> _listeners = new List<TcpListener>();
        private int _sessionCounter;

        public Server(ServerOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            _store = new UserStore(options.DataFolder);
        }

        /// <summary>The port it listens on (the one picked when ServerOptions.Port was 0), once started.</summary>
        public int Port { get; private set; }

        public int ConnectionCount { get { lock (_lock) return _sessions.Count; } }

        private DateTime Now => _options.Clock != null ? _options.Clock() : DateTime.Now;

        /// <summary>Listens on 127.0.0.1 and, if this machine has it, on ::1 with the same port.</summary>
        public void Start()
        {
            if (_listeners.Count > 0)
                throw new InvalidOperationException("already started");
            var listener = new TcpListener(IPAddress.Loopback, _options.Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            _listeners.Add(listener);
            if (Socket.OSSupportsIPv6)
            {
                try
                {
                    var listener6 = new TcpListener(IPAddress.IPv6Loopback, Port);
                    listener6.Start();
                    _listeners.Add(listener6);
                }
                catch (SocketException)
                {
                }
            }
            foreach (var l in _listeners)
                new Thread(() => AcceptLoop(l)) { IsBackground = true, Name = "GameServer accept" }.Start();
            Log("listening on 127.0.0.1:" + Port);
        }

        public void Stop()
        {
            foreach (var l in _listeners)
                l.Stop();
            _listeners.Clear();
            lock (_lock)
            {
                foreach (var s in _sessions)
                    s.Client.Close();
                _sessions.Clear();
            }
        }

        public void Dispose() => Stop();

        #region what it recorded

        /// <summary>Copies of every user's records.</summary>
        public IReadOnlyList<UserRecords> Users { get { lock (_lock) return _store.Users.Select(u => u.Copy()).ToList(); } }

        /// <summary>A copy of that user's records, or null.</summary>
        public UserRecords GetUser(uint userId) { lock (_lock) return _store.Find(userId)?.Copy(); }

        public uint? FindUserId(string udid) { lock (_lock) return _store.FindByUdid(udid)?.UserId; }

        /// <summary>What a balance request of that user gets (see UserStore.Balances).</summary>
        public PlayerBalance GetBalance(uint userId) { lock (_lock) return BalanceOf(_store.Find(userId)); }

        /// <summary>What a restore-purchases request of that user gets (see UserStore.PurchasedCrystals).</summary>
        public int GetPurchasedCrystals(uint userId)
        {
            lock (_lock)
            {
                var user = _store.Find(userId);
                return user == null ? 0 : UserStore.PurchasedCrystals(user);
            }
        }

        #endregion

        #region events and pushes

        /// <summary>
        /// Adds or replaces an event (same timing.id). config is one of ShopActionConfigData,
        /// PersonalEventConfigData, DailyMaraphoneConfigData, RateGameActionConfigData; its id should be timing.id.
        /// </summary>
        public void SetEvent(EventTiming timing, CommonNetwork.ISerializable config)
        {
            if (timing == null || string.IsNullOrEmpty(timing.id)) throw new ArgumentException("timing with an id needed", nameof(timing));
            GameEventType type;
            if (config is ShopActionConfigData) type = GameEventType.Shop;
            else if (config is PersonalEventConfigData) type = GameEventType.Personal;
            else if (config is DailyMaraphoneConfigData) type = GameEventType.DailyMaraphone;
            else if (config is RateGameActionConfigData) type = GameEventType.RateGame;
            else throw new ArgumentException("not a game event config: " + config, nameof(config));
            lock (_lock)
            {
                _events.RemoveAll(e => e.Timing.id == timing.id);
                _removedEvents.Remove(timing.id);
                _events.Add(new GameEvent { Timing = timing, Type = type, Config = config });
            }
        }

        public bool RemoveEvent(string id)
        {
            lock (_lock)
            {
                if (_events.RemoveAll(e => e.Timing.id == id) == 0)
                    return false;
                _removedEvents.Add(id);
                return true;
            }
        }

        /// <summary>
        /// Posts the schedule change (op 23) to every logged-in client: the events removed since the last push,
        /// then every current event's timing. Returns the number of clients posted to.
        /// </summary>
        public int PushSchedule()
        {
            byte[] content;
            lock (_lock)
            {
                content = Bytes(w =>
                {
                    w.Write((byte)OperationType.GameEventsSchedule);
                    WriteSchedule(w, _removedEvents);
                });
                _removedEvents.Clear();
            }
            return PostToLoggedIn(s => content);
        }

        /// <summary>Posts each logged-in client its user's balance (op 18), as a balance request gets it.</summary>
        public int PushBalance()
        {
            return PostToLoggedIn(s =>
            {
                var balance = BalanceOf(_store.Find(s.UserId.Value));
                return Bytes(w =>
                {
                    w.Write((byte)OperationType.CurrencyCorrection);
                    balance.Serialize(w);
                    w.Write(true);
                });
            });
        }

        /// <summary>Posts the anti-cheat flags (op 32: premium shop, build/craft) to every logged-in client.</summary>
        public int PushAntiCheat(bool premShop, bool buildCraft)
        {
            var content = Bytes(w =>
            {
                w.Write((byte)OperationType.AntiCheat);
                w.Write(premShop);
                w.Write(buildCraft);
            });
            return PostToLoggedIn(s => content);
        }

        private int PostToLoggedIn(Func<Session, byte[]> content)
        {
            List<(Session session, byte[] content)> posts;
            lock (_lock)
                posts = _sessions.Where(s => s.UserId != null).Select(s => (s, content(s))).ToList();
            foreach (var p in posts)
            {
                Send(p.session, new Packet { type = PacketType.Post, content = p.content });
                Log($"#{p.session.Id} u{p.session.UserId} post {(OperationType)p.content[0]} ({p.content.Length - 1} bytes)");
            }
            return posts.Count;
        }

        private void WriteSchedule(BinaryWriter w, List<string> removed)
        {
            w.Write((ushort)(removed.Count + _events.Count));
            foreach (var id in removed)
            {
                w.Write((byte)EventSchedulingType.ServerState);
                w.Write(id);
            }
            foreach (var e in _events)
            {
                w.Write((byte)EventSchedulingType.Start);
                e.Timing.Serialize(w);
            }
        }

        #endregion

        #region connection

        private void AcceptLoop(TcpListener listener)
        {
            try
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    var session = new Session { Id = Interlocked.Increment(ref _sessionCounter), Client = client, Stream = client.GetStream() };
                    lock (_lock)
                        _sessions.Add(session);
                    Log($"#{session.Id} connected from {client.Client.RemoteEndPoint}");
                    new Thread(() => Receive(session)) { IsBackground = true, Name = "GameServer session " + session.Id }.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Receive(Session session)
        {
            try
            {
                var reader = new BinaryReader(session.Stream);
                while (true)
                {
                    uint length = reader.ReadUInt32();
                    // 0 = keep-alive
                    if (length == 0)
                        continue;
                    var frame = reader.ReadBytes(checked((int)length));
                    if (frame.Length < length)
                        break;
                    Handle(session, new Packet().DeserializeFrom(frame));
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is EndOfStreamException || ex is SocketException)
            {
            }
            finally
            {
                lock (_lock)
                    _sessions.Remove(session);
                session.Client.Close();
                Log($"#{session.Id} disconnected");
            }
        }

        private void Send(Session session, Packet packet)
        {
            var bytes = packet.SerializeToBytes();
            try
            {
                lock (session.WriteLock)
                {
                    session.Stream.Write(BitConverter.GetBytes((uint)bytes.Length), 0, 4);
                    session.Stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException)
            {
                Log($"#{session.Id} send failed: {ex.Message}");
            }
        }

        private void Handle(Session session, Packet packet)
        {
            if (packet.content == null || packet.content.Length == 0 || (packet.type != PacketType.Request && packet.type != PacketType.Post))
            {
                Log($"#{session.Id} ignored {packet.type} packet {packet.id}");
                return;
            }
            var op = (OperationType)packet.content[0];
            string detail;
            byte[] payload;
            try
            {
                using (var reader = new BinaryReader(new MemoryStream(packet.content, 1, packet.content.Length - 1)))
                lock (_lock)
                    payload = packet.type == PacketType.Request ? Answer(session, op, reader, out detail) : Accept(session, op, reader, out detail);
            }
            catch (Exception ex)
            {
                // A request it cannot read or answer gets no reply; the connection stays.
                payload = null;
                detail = "failed: " + ex.GetType().Name + ": " + ex.Message;
            }
            Log($"#{session.Id} {(session.UserId == null ? "-" : "u" + session.UserId)} {packet.type} {op} {detail}");
            if (packet.type == PacketType.Request && payload != null)
                Send(session, new Packet { type = PacketType.Response, content = Bytes(w => { w.Write(packet.id); w.Write(payload); }) });
        }

        #endregion

        #region operations

        /// <summary>The reply payload for a request, or null for no reply.</summary>
        private byte[] Answer(Session session, OperationType op, BinaryReader reader, out string detail)
        {
            detail = "";
            if (op == OperationType.Login || op == OperationType.AskLogin)
                return Login(session, reader, out detail);
            if (op == OperationType.ServerTime)
            {
                var now = Now;
                detail = now.ToString("o");
                return BitConverter.GetBytes(now.Ticks);
            }
            if (op == OperationType.CfgFilesList)
                return ConfigList(reader, out detail);
            if (op == OperationType.UpdateFiles)
                return ConfigFiles(reader, out detail);
            if (op == OperationType.GameEventsSchedule)
            {
                detail = _events.Count + " events";
                return Bytes(w => WriteSchedule(w, new List<string>()));
            }
            if (op == OperationType.GameEventCfg)
            {
                var id = reader.ReadString();
                var e = _events.FirstOrDefault(x => x.Timing.id == id);
                detail = id + (e == null ? ": unknown, no reply" : ": " + e.Type);
                return e == null ? null : Bytes(w => { w.Write((byte)e.Type); e.Config.Serialize(w); });
            }
            if (op == OperationType.CustomFile)
                return CustomFile(reader, out detail);
            if (op == OperationType.Iap)
                return IapShop(reader, out detail);

            var user = session.UserId == null ? null : _store.Find(session.UserId.Value);
            if (user == null)
            {
                detail = "no logged-in user, no reply";
                return null;
            }
            switch (op)
            {
                case OperationType.PurchaseStatistics:
                {
                    var record = new PurchaseStatistics().DeserializeWith(reader);
                    detail = Record(user.Purchases, record) + record;
                    return new byte[0];
                }
                case OperationType.CurrencyStatictics:
                {
                    var record = new CurrencyStatistics().DeserializeWith(reader);
                    detail = Record(user.Currency, record) + record;
                    return new byte[0];
                }
                case OperationType.CurrencyCorrection:
                {
                    var balance = BalanceOf(user);
                    detail = balance.ToString();
                    return Bytes(w => { balance.Serialize(w); w.Write(true); });
                }
                case OperationType.ClientValidationStatusSet:
                {
                    var status = (ClientValidationStatus)reader.ReadByte();
                    user.ValidationReports.Add(new ValidationReport { Time = Now, Status = status });
                    _store.Save();
                    detail = status.ToString();
                    return new byte[] { 1 };
                }
                case OperationType.PersonalDataRequest:
                {
                    var data = PersonalData(user);
                    detail = $"{data.LoginData.Count} logins, {data.CurrencyHistory.Count} currency, {data.Purchases.Count} purchases";
                    return data.SerializeToBytes();
                }
                case OperationType.PersonalDataRemoval:
                    _store.Remove(user.UserId);
                    _store.Save();
                    detail = "removed user " + user.UserId;
                    return new byte[] { 1 };
                case OperationType.RestorePurchases:
                {
                    int crystals = UserStore.PurchasedCrystals(user);
                    user.Restores.Add(new RestoreRecord { Time = Now, Crystals = crystals });
                    _store.Save();
                    detail = crystals + " crystals";
                    return BitConverter.GetBytes(crystals);
                }
                case OperationType.DownloadSave:
                    detail = user.Save == null ? "none stored" : user.Save.Length + " bytes";
                    return user.Save ?? new byte[0];
            }
            detail = "unknown op, no reply";
            return null;
        }

        /// <summary>A Post from the client (no reply).</summary>
        private byte[] Accept(Session session, OperationType op, BinaryReader reader, out string detail)
        {
            var user = session.UserId == null ? null : _store.Find(session.UserId.Value);
            if (op == OperationType.SaveFile && user != null)
            {
                user.Save = reader.ReadBytes((int)(reader.BaseStream.Length - reader.BaseStream.Position));
                _store.Save();
                detail = "stored " + user.Save.Length + " bytes";
            }
            else
                detail = "ignored";
            return null;
        }

        private byte[] Login(Session session, BinaryReader reader, out string detail)
        {
            var data = new LoginData().DeserializeWith(reader);
            detail = $"udid={data.udid} version={data.version} protocol={data.protocolVersion} platform={data.platform} -> ";
            if (data.protocolVersion != ProtocolVersion)
            {
                detail += LoginResultType.WrongProtocolVersion;
                return new[] { (byte)LoginResultType.WrongProtocolVersion };
            }
            var expected = _options.ExpectedClientVersion;
            if (expected != null && data.version != expected)
            {
                detail += LoginResultType.WrongClientVersion + ", expected " + expected;
                return Bytes(w => { w.Write((byte)LoginResultType.WrongClientVersion); w.Write(expected); });
            }
            if (string.IsNullOrEmpty(data.udid))
            {
                detail += LoginResultType.WrongUdid;
                return new[] { (byte)LoginResultType.WrongUdid };
            }
            var user = _store.GetOrCreate(data.udid);
            user.Logins.Add(new LoginRecord { Time = Now, Udid = data.udid, Version = data.version, Platform = data.platform, Login = data.login });
            _store.Save();
            session.UserId = user.UserId;
            detail += "Success, user " + user.UserId;
            // The validation status is a licence verdict; the stand-in gives none.
            return Bytes(w => { w.Write((byte)LoginResultType.Success); w.Write(user.UserId); w.Write((byte)ClientValidationStatus.WAITING); });
        }

        /// <summary>Stores a record unless one with its id is already stored (the client re-sends after a reconnect).</summary>
        private string Record<T>(List<Received<T>> list, T record) where T : PlayerBalanceStatistics
        {
            if (list.Any(r => r.Record.id == record.id))
                return "duplicate: ";
            list.Add(new Received<T> { Time = Now, Record = record });
            _store.Save();
            return "stored: ";
        }

        private static PlayerBalance BalanceOf(UserRecords user)
        {
            var balances = user == null ? new Dictionary<CurrencyType, int>() : UserStore.Balances(user);
            return new PlayerBalance { isCheather = false, currency = balances.Where(p => UserStore.IsBalance(p.Key)).ToDictionary(p => p.Key, p => p.Value) };
        }

        private UserPersonalData PersonalData(UserRecords user)
        {
            var data = new UserPersonalData();
            foreach (var l in user.Logins)
            {
                // The status in force at that login: the client's last report before it.
                var report = user.ValidationReports.LastOrDefault(v => v.Time <= l.Time);
                data.LoginData.Add(new UserLoginData
                {
                    ID = user.UserId, Login = l.Udid, SocialLoginName = l.Login, LastLoginDate = l.Time, IsCheater = false,
                    ValidationStatus = report == null ? ClientValidationStatus.WAITING : report.Status
                });
            }
            var after = new Dictionary<CurrencyStatistics, int>();
            UserStore.Balances(user, after);
            for (int i = 0; i < user.Currency.Count; i++)
            {
                var c = user.Currency[i];
                data.CurrencyHistory.Add(new UserCurrencyData
                {
                    ID = c.Record.id.ToString(), UserID = user.UserId, ChangeTime = c.Record.time, Currency = c.Record.currency,
                    Delta = c.Record.delta, Final = after[c.Record], Reason = c.Record.reason, RecordTime = c.Time, RecordNum = i + 1
                });
            }
            foreach (var p in user.Purchases)
            {
                data.Purchases.Add(new UserPurchaseData
                {
                    ID = p.Record.id.ToString(), UserID = user.UserId, ProductID = p.Record.productId, PurchaseTime = p.Record.time,
                    Cost = p.Record.cost, Currency = p.Record.currency, Balance = p.Record.balance, RecordTime = p.Time
                });
            }
            return data;
        }

        private byte[] ConfigList(BinaryReader reader, out string detail)
        {
            var version = reader.ReadString();
            var names = ListFiles(_options.ConfigFolder);
            detail = $"version {version}: {names.Count} files";
            return Bytes(w =>
            {
                w.Write((ushort)names.Count);
                foreach (var name in names)
                {
                    var bytes = File.ReadAllBytes(Path.Combine(_options.ConfigFolder, name));
                    new CfgFile { localName = name, uncompressedLength = bytes.Length, content = MD5.HashData(bytes) }.Serialize(w);
                }
            });
        }

        private byte[] ConfigFiles(BinaryReader reader, out string detail)
        {
            var version = reader.ReadString();
            var files = new List<CfgFile>();
            for (int n = reader.ReadUInt16(); n > 0; n--)
            {
                var name = reader.ReadString();
                var path = FileInside(_options.ConfigFolder, name);
                if (path == null)
                    continue;
                var bytes = File.ReadAllBytes(path);
                files.Add(new CfgFile { localName = name, uncompressedLength = bytes.Length, content = CLZF2.Compress(bytes) });
            }
            detail = $"version {version}: {string.Join(", ", files.Select(f => f.localName))}";
            return Bytes(w =>
            {
                w.Write((ushort)files.Count);
                foreach (var f in files)
                    f.Serialize(w);
            });
        }

        /// <summary>Keep when the client's hash is the MD5 of the server's file, Add when it differs or the client
        /// has none (hash length 0), Remove when the server has no such file.</summary>
        private byte[] CustomFile(BinaryReader reader, out string detail)
        {
            var name = reader.ReadString();
            var hash = reader.ReadBytes(reader.ReadUInt16());
            var path = FileInside(_options.CustomFilesFolder, name);
            var bytes = path == null ? null : File.ReadAllBytes(path);
            var action = bytes == null ? FileAction.Remove
                : hash.Length > 0 && MD5.HashData(bytes).SequenceEqual(hash) ? FileAction.Keep : FileAction.Add;
            detail = name + ": " + action;
            return Bytes(w =>
            {
                w.Write(name);
                w.Write((byte)action);
                if (action == FileAction.Add)
                {
                    w.Write((uint)bytes.Length);
                    w.Write(bytes);
                }
            });
        }

        /// <summary>The shop it was given when its version differs from the client's, else the client's version and no
        /// containers (the client's list is current).</summary>
        private byte[] IapShop(BinaryReader reader, out string detail)
        {
            long version = reader.ReadInt64();
            var shop = _options.IapShop;
            if (shop != null && BitConverter.ToInt64(shop, 0) != version)
            {
                detail = $"client version {version}: sent version {BitConverter.ToInt64(shop, 0)}";
                return shop;
            }
            detail = $"client version {version}: current";
            return Bytes(w => { w.Write(version); w.Write((ushort)0); });
        }

        /// <summary>Files under the folder, as relative names with '/', in ordinal order.</summary>
        private static List<string> ListFiles(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
                return new List<string>();
            return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
                .Select(f => Path.GetRelativePath(folder, f).Replace('\\', '/'))
                .OrderBy(f => f, StringComparer.Ordinal).ToList();
        }

        /// <summary>The file's path if it exists inside the folder, else null (also for names like "../x").</summary>
        private static string FileInside(string folder, string name)
        {
            if (string.IsNullOrEmpty(folder) || string.IsNullOrEmpty(name))
                return null;
            var root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var path = Path.GetFullPath(Path.Combine(root, name));
            return path.StartsWith(root, StringComparison.Ordinal) && File.Exists(path) ? path : null;
        }

        #endregion

        private static byte[] Bytes(Action<BinaryWriter> write) => write.ToByteArray();

        private void Log(string line) => _options.Log?.Invoke(line);
    }
}
