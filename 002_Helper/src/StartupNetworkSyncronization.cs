/*
 * Keeps local data in step with the game server when the scene starts and again whenever the game
 * asks: it waits for a logged-in connection, brings the config files under Documents/Data in line
 * with the server's list, and, when flagged, downloads or uploads the save (virtual good balances
 * plus the documents files, LZF-compressed). Start runs each step as a nested enumerator that it
 * pumps frame by frame, and the last NetOpResult a step yields is its outcome. The static
 * _instructions holds the flags of the pending pass, with null meaning idle, and a step that
 * succeeds clears its flag so a retry resumes at the failed step. SyncResult announces each change
 * through StartSyncFinished, and after the first result, game-client requests queue new passes.
 * The first pass shares one deadline in _expireTime, while later passes give each step ten
 * seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using CommonNetwork;
using Soomla.Store;
using UnityEngine;

public class StartupNetworkSyncronization : SingletoneNetworkController {
    /// <summary>
    /// Written as the first byte of the uncompressed save payload, and UpdateSave reads that byte
    /// back before the balances.
    /// </summary>
    private const byte saveDataVersion = 0;

    private const string _logHeader = "STARTUPSYNC: ";

    /// <summary>
    /// Null until the first pass ends; changed only through SyncResult, except in Reset.
    /// </summary>
    private static bool? _syncResult;
    /// <summary>
    /// Deadline shared by every step of the first pass; set to null once that pass ends, so later
    /// steps each fall back to now plus ten seconds.
    /// </summary>
    private static DateTime? _expireTime;

    [SerializeField]
    private bool _debug;

    /// <summary>
    /// Substrings of file paths that are left out of the save, both when it is built for upload and
    /// when a downloaded one is written; filled in AwakeActions.
    /// </summary>
    private readonly List<string> _ignoreNames = new List<string>();

    /// <summary>
    /// Raised with each new value of SyncResult.
    /// </summary>
    public static event Action<bool> StartSyncFinished;

    [SerializeField]
    private bool _syncClientConfigs = true;

    /// <summary>
    /// Seconds from Start to the deadline of the first pass.
    /// </summary>
    [SerializeField]
    private float _startupSyncTimeout = 10;

    /// <summary>
    /// Flags of the pass still to run; while it is null, Start sits idle until something assigns
    /// it.
    /// </summary>
    private static DataSyncParameters _instructions = null;

    public static bool? SyncResult {
        get { return _syncResult; }
        // A changed result is stored and announced (a pass that succeeds after failed ones too).
        private set {
            // Null is ignored, so this setter never turns the result back to unknown; Reset clears
            // the field directly.
            if (_syncResult == value || value == null) return;

            bool bFirstResult = _syncResult == null;
            _syncResult = value;

            Debug.Log("StartupNetworkSyncronization.SyncResult: " + value);

            // Raised only on a change: the values false, false, true raise false and then true.
            if (StartSyncFinished != null)
                StartSyncFinished(value.Value);

            // Game-client requests for another sync are listened for once a first result exists.
            if (!bFirstResult) return;
            // Subscribed only on the first result, so later changes do not add the handler again.
            GameLauncher.InvokeStartupSync += OnGameClientInvokeStartupSync;
            Player.InvokeStartupSync += OnGameClientInvokeStartupSync;
        }
    }

    /// <summary>
    /// Sent with both config requests so the server answers for this build's version.
    /// </summary>
    public static string VersionForConfigs {
        get { return CurrentBundleVersion.version; }
    }

    /// <summary>
    /// A request only queues a pass that updates the config files when none is already pending.
    /// </summary>
    private static void OnGameClientInvokeStartupSync() {
        if (_instructions != null) return;
        _instructions = new DataSyncParameters() { updateClientConfigs = true };
    }

    /// <summary>
    /// Clears the result so the next one counts as first again, and queues a config-updating pass;
    /// a Start coroutine waiting on a null _instructions picks it up on its next frame.
    /// </summary>
    public static void Reset() {
        _syncResult = null;
        _instructions = new DataSyncParameters() {
            updateClientConfigs = true
        };
    }

    /// <summary>
    /// These match as substrings, so 'CustomFiles/' excludes every path containing that folder
    /// name.
    /// </summary>
    protected override void AwakeActions() {
        _ignoreNames.Add("statistics.bin");
        _ignoreNames.Add("CustomFiles/");
        _ignoreNames.Add("version.bin");
    }

    protected override void DestroyActions() {}

    /// <summary>
    /// Unity runs this as a coroutine. Without the server in use it reports false and ends without
    /// any pass.
    /// </summary>
    private IEnumerator Start() {
        if (!ServerConnection.Instance.UseServer) {
            SyncResult = false;
            yield break;
        }
        // With the default 10 seconds, a connection that takes 7 leaves 3 for the config update
        // and the steps after it.
        _expireTime = DateTime.Now + TimeSpan.FromSeconds(_startupSyncTimeout);
        bool bNetworkAvailable = NativePlugin.IsNetworkAvailable();
        // Offline, or with config sync switched off, the first pass skips the config update.
        _instructions = new DataSyncParameters() {
            updateClientConfigs = bNetworkAvailable && _syncClientConfigs
        };
        // The inner while acts as a breakable block: any failed step breaks to the failure path
        // below, and a full pass clears _instructions, reports true and waits for the next request.
        // A step that succeeds clears its flag, so the retry runs the failed step and those after it.
        while (enabled) {
            if (_debug) Debug.Log(_logHeader + "start sync pass");
            while (_instructions != null) {
                IEnumerator<NetOpResult> syncTask;
                var syncOpResult = NetOpResult.Failed;

                if (_debug) Debug.Log(_logHeader + "wait for server connection established");
                syncTask = WaitServerConnectionEstablish(_expireTime ?? DateTime.Now + TimeSpan.FromSeconds(10));
                // Pumps the step by hand and forwards each value so Unity resumes next frame; the
                // value left in syncOpResult after the last MoveNext is the step's outcome.
                while (syncTask.MoveNext()) {
                    syncOpResult = syncTask.Current;
                    yield return syncOpResult;
                }
                if (_debug) Debug.Log(_logHeader + "establish server connection result: " + syncOpResult);
                // Breaking leaves _instructions as it is, so the failure path below retries what
                // remains of the pass.
                if (syncOpResult != NetOpResult.Success) break;

                if (_instructions.updateClientConfigs) {
                    if (_debug) Debug.Log(_logHeader + "wait for update config files");
                    syncTask = UpdateConfigFiles(_expireTime ?? DateTime.Now + TimeSpan.FromSeconds(10));
                    while (syncTask.MoveNext()) {
                        syncOpResult = syncTask.Current;
                        yield return syncOpResult;
                    }
                    if (_debug) Debug.Log(_logHeader + "update config files result: " + syncOpResult);
                    // Success clears the flag, so a retry after a later failure does not update
                    // the configs again.
                    _instructions.updateClientConfigs = syncOpResult != NetOpResult.Success;
                    if (_instructions.updateClientConfigs) break;
                }

                if (_instructions.downloadSave) {
                    if (_debug) Debug.Log(_logHeader + "wait for download save");
                    syncTask = DowloadSave(_expireTime ?? DateTime.Now + TimeSpan.FromSeconds(10));
                    while (syncTask.MoveNext()) {
                        syncOpResult = syncTask.Current;
                        yield return syncOpResult;
                    }
                    if (_debug) Debug.Log(_logHeader + "download save result: " + syncOpResult);
                    _instructions.downloadSave = syncOpResult != NetOpResult.Success;
                    if (_instructions.downloadSave) break;
                }

                if (_instructions.uploadSave) {
                    if (_debug) Debug.Log(_logHeader + "wait for upload save");
                    syncTask = UploadSave(_expireTime ?? DateTime.Now + TimeSpan.FromSeconds(10));
                    while (syncTask.MoveNext()) {
                        syncOpResult = syncTask.Current;
                        yield return syncOpResult;
                    }
                    _instructions.uploadSave = syncOpResult != NetOpResult.Success;
                    if (_debug) Debug.Log(_logHeader + "upload save result: " + syncOpResult);
                    if (_instructions.uploadSave) break;
                }
                // Cleared before true is reported, so a request made from a StartSyncFinished
                // handler queues a new pass instead of being dropped by
                // OnGameClientInvokeStartupSync.
                _instructions = null;
                SyncResult = true;
                if (_debug) Debug.Log(_logHeader + "end sync pass overall result: true");
                // Later passes (InvokeStartupSync) give each step its own deadline.
                _expireTime = null;
                while (_instructions == null) yield return null;
            }
            // Reached only through a break. _instructions keeps the unfinished flags, so after one
            // second the outer loop starts a retry pass with per-step ten-second deadlines.
            SyncResult = false;
            if (_debug) Debug.Log(_logHeader + "end sync pass overall result: false");
            _expireTime = null;
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Polls once per MoveNext. A disconnected or failed connection ends it at once with Failed;
    /// otherwise an expired deadline yields TimeExpired, and a connected, logged-in state yields
    /// Success. Any other state yields Failed and keeps waiting.
    /// </summary>
    private IEnumerator<NetOpResult> WaitServerConnectionEstablish(DateTime expireTime) {
        while (true) {
            if (ServerConnection.State == ServerConnectionState.Disconnected || ServerConnection.State == ServerConnectionState.FailedtoConnect) {
                yield return NetOpResult.Failed;
                // Runs because Start calls MoveNext again after the Failed value, so the result
                // turns false before the pass itself breaks.
                SyncResult = false;
                yield break;
            }

            if (expireTime < DateTime.Now) {
                yield return NetOpResult.TimeExpired;
                SyncResult = false;
                yield break;
            }

            if (ServerConnection.State == ServerConnectionState.Connected && ServerConnection.IsLoggedIn) {
                yield return NetOpResult.Success;
                yield break;
            }
            yield return NetOpResult.Failed;
        }
    }

    /// <summary>
    /// Sends the one-byte download request and applies the reply through UpdateSave. While waiting
    /// it yields Failed placeholders, so only the final value counts.
    /// </summary>
    private IEnumerator<NetOpResult> DowloadSave(DateTime expireTime) {
        var timeMark = DateTime.Now;
        if (_debug) Debug.Log(_logHeader + "start download save");

        var timeout = expireTime - DateTime.Now;
        if (timeout < TimeSpan.Zero) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "download save timeout expired");
            yield break;
        }

        var responseResult = GetDownloadSaveBytes();
        // Pumped like the steps in Start: the request's last Current is taken as the reply, and a
        // null reply fails both the step and the sync result.
        var response = ServerConnection.Request(responseResult, timeout);
        var result = NetOpResult.TimeExpired;
        while (response.MoveNext()) {
            responseResult = response.Current;
            yield return result = NetOpResult.Failed;
        }
        if (responseResult == null) {
            yield return result = NetOpResult.Failed;
            SyncResult = false;
            TimeSpan duration = DateTime.Now - timeMark;
            if (_debug) Debug.Log(_logHeader + "download save finished with result " + result + ", in " + duration);
            yield break;
        }
        // UpdateSave gives no outcome back, so the step reports Success once a non-null reply is
        // in hand.
        UpdateSave(responseResult);
        yield return result = NetOpResult.Success;

        TimeSpan duration1 = DateTime.Now - timeMark;
        if (_debug) Debug.Log(_logHeader + "download save finished with result " + result + ", in " + duration1);
    }

    /// <summary>
    /// Posts the whole save and polls for the post callback until the deadline. Because the
    /// deadline is checked after the wait, a callback that never fires ends in TimeExpired and a
    /// false sync result.
    /// </summary>
    private IEnumerator<NetOpResult> UploadSave(DateTime expireTime) {
        var timeMark = DateTime.Now;
        if (_debug) Debug.Log(_logHeader + "start upload save");

        var timeout = expireTime - DateTime.Now;
        if (timeout < TimeSpan.Zero) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "upload save timeout expired");
            yield break;
        }

        var postContent = GetSaveBytes();
        var isPostSended = false;
        Action callback = () => isPostSended = true;
        ServerConnection.Post(postContent, callback);
        while (!isPostSended && DateTime.Now <= expireTime) {
            yield return NetOpResult.Failed;
        }
        if (DateTime.Now > expireTime) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "upload save timeout expired");
            SyncResult = false;
            yield break;
        }
        var result = isPostSended ? NetOpResult.Success : NetOpResult.Failed;
        yield return result;

        var duration = DateTime.Now - timeMark;
        if (_debug) Debug.Log(_logHeader + "upload save finished with result " + result + ", in " + duration);
    }

    /// <summary>
    /// Fetches the server's name-to-hash list and hashes the local files. It picks the names whose
    /// hashes differ or that exist nowhere locally, then fetches and writes those. Last, it deletes
    /// local files the server does not list, along with any folders left empty.
    /// </summary>
    private IEnumerator<NetOpResult> UpdateConfigFiles(DateTime expireTime) {
        var timeout = expireTime - DateTime.Now;

        if (_debug) Debug.Log(_logHeader + "start update configs");

        if (timeout < TimeSpan.Zero) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "can't start update configs, timeout expired");
            yield break;
        }

        var subRequest = ReqActualCfgList(expireTime, VersionForConfigs);
        Dictionary<string, byte[]> subResponse = null;
        while (subRequest.MoveNext()) {
            subResponse = subRequest.Current;
            yield return NetOpResult.Failed;
        }
        // A null list means the deadline passed or no reply came; both are reported as
        // TimeExpired.
        if (subResponse == null) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "can't get actual cfg list hashes");
            yield break;
        }
        if (_debug) Debug.Log(_logHeader + "received actual cfg list hashes");

        var currDataCfgList = GetCurrDataCfgList();

        // Local names the server does not list: local a.bin and b.bin checked against a server
        // list of a.bin gives b.bin.
        var toRemove = new List<string>(currDataCfgList.Keys.Except(subResponse.Keys));
        var toUpdate = new List<string>();

        var hasher = new MD5CryptoServiceProvider();
        foreach (var pair in subResponse) {
            var fileName = pair.Key;
            var actualHash = pair.Value;
            byte[] currHash;
            // A file missing from Documents/Data is checked against the build's default under
            // Resources/Data, loaded by the part of its name before the first dot: 'items.bin'
            // loads 'Data/items'.
            if (!currDataCfgList.TryGetValue(fileName, out currHash)) {
                // check in resourcess
                var onlyFileName = fileName.Split('.')[0];
                var defaultCfg = Resources.Load<TextAsset>("Data/" + onlyFileName);
                // With no local copy and no default, the file has to be fetched.
                if (defaultCfg == null) {
                    toUpdate.Add(fileName);
                    continue;
                }
                var defaultCfgData = defaultCfg.bytes;
                currHash = hasher.ComputeHash(defaultCfgData);
            }
            // A file whose server hash Compare finds equal to the local or default copy's hash is
            // left alone.
            if (actualHash.Compare(currHash)) continue;
            toUpdate.Add(fileName);
        }

        // When nothing needs updating, ReqCfgData returns an empty list without asking the server.
        var subRequest1 = ReqCfgData(expireTime, toUpdate, VersionForConfigs);
        IList<CfgFile> response1 = null;
        while (subRequest1.MoveNext()) {
            response1 = subRequest1.Current;
            yield return NetOpResult.Failed;
        }
        if (response1 == null) {
            yield return NetOpResult.TimeExpired;
            if (_debug) Debug.Log(_logHeader + "can't get actual cfg list data");
            yield break;
        }
        if (_debug) Debug.Log(_logHeader + "received actual cfg list data");
        var docDir = NativePlugin.GetDocumentsDirectory() + "Data/";
        foreach (var cfgFile in response1) {
            var fileName = cfgFile.localName.Replace('\\', '/');
            var fullFileName = docDir + fileName;
            // These names come from the server, so each resolved path must stay under Data/; one
            // whose '../' parts lead outside is logged and skipped.
            if (!IsInsideDirectory(docDir, fullFileName)) {
                Debug.LogError(_logHeader + "skip cfg file outside data directory: " + fileName);
                continue;
            }

            var fileInfo = new FileInfo(fullFileName);
            if (fileInfo.Exists) {
                // The old file is deleted, and its folder created if needed, before the new
                // content is written.
                fileInfo.Delete();
            }
            if (!fileInfo.Directory.Exists) {
                fileInfo.Directory.Create();
            }
            var uncompressedSize = cfgFile.uncompressedLength;
            var content = cfgFile.content;
            // CLZF2 expands the received content to the uncompressedLength given beside it.
            var deconpressed = CLZF2.Decompress(content, uncompressedSize);
            using (var uploadStream = new FileStream(fullFileName, FileMode.Create, FileAccess.Write)) {
                uploadStream.Write(deconpressed, 0, deconpressed.Length);
            }
        }

        // These names came from the local listing, so they already lie under Data/.
        foreach (var fileName in toRemove) {
            var fullFileName = docDir + fileName;
            var fileInfo = new FileInfo(fullFileName);
            var dirInfo = fileInfo.Directory;
            fileInfo.Delete();
            dirInfo.Refresh();
        }
        var docDirectory = new DirectoryInfo(docDir);
        // Every folder at any depth under Data/, so that emptied ones can be pruned.
        var dirs = docDirectory.GetDirectories("*", SearchOption.AllDirectories);
        // A folder goes only when nothing under it holds a file; longest paths first, so its
        // empty child folders are deleted before it.
        foreach (var dirToRemove in dirs.OrderByDescending(d => d.FullName.Length)) {
            // Counts files at any depth: a folder A holding only an empty folder B is removed
            // after B.
            var files = dirToRemove.GetFiles("*", SearchOption.AllDirectories);
            if (files.Length == 0) {
                dirToRemove.Delete();
            }
        }
        if (_debug) Debug.Log(_logHeader + "update configs finished");
        yield return NetOpResult.Success;
    }

    /// <summary>
    /// Yields null placeholders while the request runs, then the parsed list. If the deadline has
    /// passed or no reply comes, the last value is null. The deadline only decides whether to
    /// start; the request itself gets a fixed ten seconds.
    /// </summary>
    private IEnumerator<Dictionary<string, byte[]>> ReqActualCfgList(DateTime expireTime, string version) {
        var timeout = expireTime - DateTime.Now;
        if (_debug) Debug.Log(_logHeader + "request actual cfg list hashes");

        if (timeout < TimeSpan.Zero) {
            yield return null;
            if (_debug) Debug.Log(_logHeader + "can't request actual cfg list hashes, timeout expired");
            yield break;
        }
        // Request body: the CfgFilesList operation byte, then the version as a length-prefixed
        // string.
        Action<BinaryWriter> act = writer => {
            writer.Write((byte)OperationType.CfgFilesList);
            writer.Write(version);
        };
        var request = ServerConnection.Request(act.ToByteArray(), TimeSpan.FromSeconds(10));
        byte[] response = null;
        while (request.MoveNext()) {
            response = request.Current;
            yield return null;
        }
        if (response == null) {
            yield break;
        }
        var result = new Dictionary<string, byte[]>();
        using (var stream = new MemoryStream(response)) {
            using (var reader = new BinaryReader(stream)) {
                // Reply: a ushort count of CfgFile records. Each record's content holds the
                // server's hash, keyed by its name with backslashes turned to slashes so that it
                // lines up with local names.
                var count = reader.ReadUInt16();
                while (count > 0) {
                    var info = new CfgFile().DeserializeWith(reader);
                    var fileName = info.localName.Replace('\\', '/');
                    // A repeated name keeps the last record.
                    result[fileName] = info.content;
                    count--;
                }
            }
        }
        yield return result;
    }

    /// <summary>
    /// Pumped like ReqActualCfgList, except that an empty list gets an empty result at once, before
    /// the deadline is checked.
    /// </summary>
    private IEnumerator<IList<CfgFile>> ReqCfgData(DateTime expireTime, IList<string> cfgList, string version) {
        var timeout = expireTime - DateTime.Now;
        if (_debug) Debug.Log(_logHeader + "request actual cfg list data");
        if (cfgList.Count == 0) {
            yield return new List<CfgFile>();
            yield break;
        }
        if (timeout < TimeSpan.Zero) {
            yield return null;
            if (_debug) Debug.Log(_logHeader + "can't request actual cfg list data, timeout expired");
            yield break;
        }
        // Body: the UpdateFiles byte, the version, a ushort count, and the requested names in
        // order.
        Action<BinaryWriter> act = writer => {
            writer.Write((byte)OperationType.UpdateFiles);
            writer.Write(version);
            writer.Write((ushort)cfgList.Count);
            foreach (var item in cfgList) {
                writer.Write(item);
            }
        };
        var request = ServerConnection.Request(act.ToByteArray(), TimeSpan.FromSeconds(10));
        byte[] response = null;
        while (request.MoveNext()) {
            response = request.Current;
            yield return null;
        }
        if (response == null) {
            yield break;
        }
        CfgFile[] result;
        using (var stream = new MemoryStream(response)) {
            using (var reader = new BinaryReader(stream)) {
                // Reply: a ushort count followed by that many full CfgFile records carrying
                // compressed content.
                var count = reader.ReadUInt16();
                result = new CfgFile[count];
                for (var i = 0; i < count; ++i) {
                    result[i] = new CfgFile().DeserializeWith(reader);
                }
            }
        }
        yield return result;
    }

    /// <summary>
    /// Creates Documents/Data if it is absent, and maps each file below it, except .meta files, to
    /// the MD5 of its bytes, keyed by its path relative to Data/.
    /// </summary>
    private Dictionary<string, byte[]> GetCurrDataCfgList() {
        var docDir = NativePlugin.GetDocumentsDirectory() + "Data/";
        var docDirectory = new DirectoryInfo(docDir);
        if (!docDirectory.Exists) {
            docDirectory.Create();
        }

        var files = docDirectory.GetFiles("*", SearchOption.AllDirectories);

        var result = new Dictionary<string, byte[]>(files.Length);
        var hasher = new MD5CryptoServiceProvider();
        foreach (var file in files) {
            var fullFileName = file.FullName.Replace('\\', '/');

            if (fullFileName.EndsWith(".meta")) continue;
            // Strips the directory by plain string replacement, so <docs>/Data/sub/a.bin becomes
            // sub/a.bin.
            var fileName = fullFileName.Replace(docDir, string.Empty);
            var fileContent = System.IO.File.ReadAllBytes(fullFileName);
            var hash = hasher.ComputeHash(fileContent);

            result[fileName] = hash;
        }
        return result;
    }

    /// <summary>
    /// The download request is only the DownloadSave operation byte.
    /// </summary>
    private byte[] GetDownloadSaveBytes() {
        var requestWriteAction = new byte[] {
            (byte)OperationType.DownloadSave
        };
        return requestWriteAction;
    }

    /// <summary>
    /// Reply layout: an int32 block size (compressed length plus 4, as GetSaveBytes writes it), an
    /// int32 uncompressed size, then the compressed bytes. Null or empty data changes nothing.
    /// </summary>
    private void UpdateSave(byte[] data) {
        if (data == null || data.Length == 0) return;

        byte[] compressedData;
        int decompressedSize;
        int compressedSize;
        using (var stream = new MemoryStream(data)) {
            using (var reader = new BinaryReader(stream)) {
                var blockSize = reader.ReadInt32();
                decompressedSize = reader.ReadInt32();
                // A block size of 1004 means 1000 compressed bytes follow.
                compressedSize = blockSize - 4;
                compressedData = reader.ReadBytes(compressedSize);
            }
        }
        var mark = DateTime.Now;
        var decompressed = new byte[decompressedSize];
        // A failed or wrong-length decompression is logged, and the method returns before any
        // balance or file is touched.
        try {
            decompressed = CLZF2.Decompress(compressedData, decompressedSize);
            if (decompressed.Length != decompressedSize) {
                Debug.LogError("Decompressed save length doesn't match! Length: " + decompressed.Length + ", expected: " + decompressedSize);
                throw new InvalidOperationException();
            }
        }
        catch (Exception ex) {
            Debug.LogException(ex);
            return;
        }
        var duration = DateTime.Now - mark;

        if (_debug) Debug.Log(_logHeader + "update save: decompress " + compressedSize + " -> " + data.Length + " bytes, in " + duration);

        using (var stream = new MemoryStream(decompressed))
        using (var reader = new BinaryReader(stream)) {
            var saveDataVersion = reader.ReadByte();

            var goods = GameLauncher.SoomlaGoods;
            var identifiers = IAPIdentifiers.S;
            // Maps each id to the first good that carries it, as GetSaveBytes does when writing.
            var indicies = new Dictionary<int, VirtualGood>();
            for (var i = 0; i < goods.Length; ++i) {
                var item = goods[i];
                var index = identifiers.FindIDByValue(item.ItemId);
                if (!indicies.ContainsKey(index)) {
                    indicies.Add(index, item);
                }
            }

            var goodsCount = reader.ReadInt32();
            for (var i = 0; i < goodsCount; ++i) {
                var iIndex = reader.ReadInt32();
                var count = reader.ReadInt32();
                VirtualGood item;
                // An id with no matching good is skipped after both ints are read, which keeps the
                // reader aligned. Goods missing from the save keep their current balance.
                if (!indicies.TryGetValue(iIndex, out item)) continue;
                VirtualGoodsStorage.SetBalance(item, count);
            }

            var fileCount = reader.ReadUInt16();

            if (_debug) Debug.Log(_logHeader + "file count: " + fileCount);
            // With no files in the save, only the balances are applied.
            if (fileCount == 0) return;
            var docDir = NativePlugin.GetDocumentsDirectory();
            var nonTmpFiles = new List<string>();
            for (ushort i = 0; i < fileCount; ++i) {
                var fileName = reader.ReadString();
                var fileSize = reader.ReadUInt32();
                // An empty entry has no bytes to read and is skipped.
                if (fileSize == 0) continue;
                var rawData = reader.ReadBytes((int)fileSize);
                // Ignored names are checked only after their bytes are read, so the next entry
                // starts at the right position.
                if (_ignoreNames.Any(n => fileName.Contains(n))) continue;

                fileName = fileName.Replace('\\', '/');

                // ensure that directory exists
                var fileNameShot = docDir + fileName;
                // Names from the save are checked so that a path cannot reach outside the
                // documents directory.
                if (!IsInsideDirectory(docDir, fileNameShot)) {
                    Debug.LogError(_logHeader + "skip save file outside documents directory: " + fileName);
                    continue;
                }
                var directory = fileNameShot.Substring(0, fileNameShot.LastIndexOf("/"));
                var dirInfo = new DirectoryInfo(directory);
                if (!dirInfo.Exists) dirInfo.Create();

                // Each file is first written next to its target with an '_upd' suffix. Originals
                // are replaced only after every entry has been read and written, so a read error
                // midway leaves them untouched.
                var tmp_file = fileNameShot + "_upd";

                using (var uploadStream = new FileStream(tmp_file, FileMode.Create, FileAccess.Write)) {
                    uploadStream.Write(rawData, 0, rawData.Length);
                }
                nonTmpFiles.Add(fileNameShot);

                if (_debug) Debug.Log(_logHeader + "update file " + fileNameShot);
            }

            foreach (var nonTmpFile in nonTmpFiles) {
                var tmpFile = nonTmpFile + "_upd";
                // The original is deleted first because File.Move does not overwrite an existing
                // file.
                if (File.Exists(nonTmpFile)) File.Delete(nonTmpFile);
                File.Move(tmpFile, nonTmpFile);
            }
        }
    }

    /// <summary>
    /// Resolves both paths, '..' parts included, and compares them by ordinal prefix. The added
    /// trailing slash makes /docs/Data2/x fail against /docs/Data; an empty base stands for the
    /// current directory.
    /// </summary>
    private static bool IsInsideDirectory(string baseDir, string fullFileName) {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir).Replace('\\', '/');
        if (!basePath.EndsWith("/")) basePath += "/";
        var filePath = Path.GetFullPath(fullFileName).Replace('\\', '/');
        return filePath.StartsWith(basePath, StringComparison.Ordinal);
    }

    /// <summary>
    /// Walks the documents directory breadth first, collecting file paths relative to it, and
    /// creates the root if it is missing. It then writes the balances and files into a payload that
    /// is LZF-compressed and wrapped for the SaveFile operation.
    /// </summary>
    private byte[] GetSaveBytes() {
        var path = NativePlugin.GetDocumentsDirectory();
        var allFiles = new List<string>();
        var folderQueue = new Queue<string>();
        folderQueue.Enqueue("");
        while (folderQueue.Count > 0) {
            var dirPath = folderQueue.Dequeue();
            var fullDirPath = path + dirPath;
            if (!Directory.Exists(fullDirPath)) {
                Directory.CreateDirectory(fullDirPath);
                continue;
            }

            var files = Directory.GetFiles(fullDirPath);
            foreach (var f in files) {
                var file = f.Replace(path, "");
                allFiles.Add(file);
            }
            var directories = Directory.GetDirectories(fullDirPath);
            foreach (var d in directories) {
                var dir = d.Replace(path, "");
                // A subfolder whose relative path contains Data, Override or Unity is skipped
                // together with everything below it, so the config files under Data/ are not
                // uploaded.
                if (dir.Contains("Data") || dir.Contains("Override") || dir.Contains("Unity")) continue;

                // The appended slash lets path plus dir form the child's full path on the next
                // round.
                folderQueue.Enqueue(dir + "/");
            }
        }

        // exclude statistics file
        allFiles = allFiles
            .Where(f => !string.IsNullOrEmpty(f) && _ignoreNames.All(n => !f.Contains(n)))
            .ToList();

        // Uncompressed payload, read back in the same order by UpdateSave: the version byte, an
        // int32 goods count, id and balance pairs, a ushort file count, then per file its name, a
        // uint32 length and its bytes.
        var connectionAction = new Action<BinaryWriter>(writer => {
            writer.Write(saveDataVersion);

            var goods = GameLauncher.SoomlaGoods;
            var identifiers = IAPIdentifiers.S;
            var cache = new Dictionary<int, int>();
            for (var i = 0; i < goods.Length; ++i) {
                var item = goods[i];
                var itemCount = item.GetBalance();
                // Only positive balances are sent.
                if (itemCount <= 0) continue;
                var index = identifiers.FindIDByValue(item.ItemId);
                // As on download, when several goods share one id the first keeps it.
                if (!cache.ContainsKey(index)) cache.Add(index, itemCount);
            }
            writer.Write(cache.Count);
            foreach (var item in cache) {
                writer.Write(item.Key);
                writer.Write(item.Value);
            }

            writer.Write((ushort)allFiles.Count);
            foreach (var file in allFiles) {
                writer.Write(file);
                var rawData = File.ReadAllBytes(path + file);
                writer.Write((uint)rawData.Length);
                writer.Write(rawData);
            }
        });

        var decompresed = connectionAction.ToByteArray();
        var compressed = CLZF2.Compress(decompresed);

        // Envelope: the SaveFile byte, int32 compressed length plus 4, int32 uncompressed length,
        // then the compressed bytes. For example, 800 compressed bytes from 3000 give 804 and
        // 3000.
        var result = new Action<BinaryWriter>(writer => {
            writer.Write((byte)OperationType.SaveFile);
            writer.Write(compressed.Length + 4);
            writer.Write(decompresed.Length);
            writer.Write(compressed);
        });

        return result.ToByteArray();
    }
}
