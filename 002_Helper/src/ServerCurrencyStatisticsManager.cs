/*
 * Records in-app purchases and currency changes as statistics records and keeps them in two
 * queues. After every new record it saves the queues, the last change per currency and the cheater
 * flag to a local file, XOR-transformed. Once startup network sync has finished, a coroutine sends
 * the records to the server one at a time: purchases first, then currency changes. Only when both
 * queues are empty does it ask the server once for a balance correction, which it applies as
 * BalanceSync changes before subscribing to corrections the server pushes later. Load must run
 * before any Save, because Load sets the save path.
 */
using System.Collections.Generic;
using System.IO;
using CommonNetwork;
using Soomla.Store;
using UnityEngine;
using System;
using System.Linq;

public class ServerCurrencyStatisticsManager : SingletoneNetworkController
{
    public const string saveFileName = "statistics.bin";
    private const string _logHeader = "CURR_STAT: ";


    [SerializeField]
    private bool _debug;

    /// <summary>
    /// XOR key for the save file. KeyTransform uses the same key both to scramble and to restore
    /// the file, so changing it makes an existing file unreadable and Load then fails and logs the
    /// error.
    /// </summary>
    private readonly byte[] _saveKey = new byte[] { 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 0x09 };
    /// <summary>
    /// Holds the most recent delta and reason for each currency type; each Change overwrites the
    /// earlier entry. It is saved and loaded but never sent to the server.
    /// </summary>
    private readonly Dictionary<CurrencyType, Entry> _lastChangings = new Dictionary<CurrencyType, Entry>();
    private readonly List<PurchaseStatistics> _purchaseList = new List<PurchaseStatistics>();
    private readonly List<CurrencyStatistics> _currencyList = new List<CurrencyStatistics>();

    /// <summary>
    /// Serialized as a 4-byte delta followed by a 1-byte reason, so a reason's numeric value must
    /// lie between 0 and 255 to survive a round trip.
    /// </summary>
    private class Entry : CommonNetwork.ISerializable
    {
        public int change;
        public CurrencyChangeReason reason;

        public void Deserialize(BinaryReader reader)
        {
            change = reader.ReadInt32();
            reason = (CurrencyChangeReason)reader.ReadByte();
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(change);
            writer.Write((byte)reason);
        }
    }

    private string _savePath;

    private bool _isCheather;
    public event Action ServerBalanceCorrectionHandled;

    public static ServerCurrencyStatisticsManager Instance { get; private set; }

    /// <summary>
    /// Number of records the server has not yet accepted. HandleCurrencyBalance refuses any
    /// correction while this is above zero.
    /// </summary>
    public uint QueueLength { get { return (uint)(_purchaseList.Count + _currencyList.Count); } }

    /// <summary>
    /// The setter logs only on a change to true. HandleCurrencyBalance writes the field directly,
    /// which skips this log.
    /// </summary>
    public bool IsCheather
    {
        get { return _isCheather; }
        private set
        {
            if (_isCheather == value) return;

            _isCheather = value;
            if (_debug && value) Debug.LogWarning(_logHeader + "You are cheather");
        }
    }


    /// <summary>
    /// The cost string is formatted only when a matching store good is found. Otherwise
    /// ToStatisticsRecord falls back to the container's virtual-currency cost. A null argument is
    /// logged and nothing is queued.
    /// </summary>
    public void PurchaseEvent(PurchasableVirtualItem pvi)
    {
        if (pvi == null)
        {
            Debug.LogException(new ArgumentNullException("pvi"));
            return;
        }

        int productId = IAPIdentifiers.S.FindIDByValue(pvi.ItemId);
        VirtualGood vg = GameLauncher.SoomlaStoreAssets.GetGoods().FirstOrDefault(g => g.ItemId == pvi.ItemId);
        IAPContainer container = IAPData.S[productId];
        string productCost = vg == null ? null : Useful.GetVirtualGoodPriceAndCurrency(container, vg);

        PurchaseStatistics psr = ToStatisticsRecord(container, productCost, pvi.ItemId);

        EnqueueNewRecord(psr);
    }

    /// <summary>
    /// Used for containers that have no store item: both the product id and the cost fall back to
    /// values taken from the container.
    /// </summary>
    public void PurchaseEvent(IAPContainer container)
    {
        if (container == null)
        {
            Debug.LogException(new ArgumentNullException("container"));
            return;
        }

        PurchaseStatistics psr = ToStatisticsRecord(container, null, null);

        EnqueueNewRecord(psr);
    }


    /// <summary>
    /// The change is always stored in _lastChangings, even for BalanceSync, but CurrencyChangeEvent
    /// queues only changes with other reasons.
    /// </summary>
    public void Change(CurrencyType currType, int delta, CurrencyChangeReason reason)
    {
        Entry currentEntry;
        if (!_lastChangings.TryGetValue(currType, out currentEntry))
        {
            _lastChangings[currType] = currentEntry = new Entry();
        }

        currentEntry.change = delta;
        currentEntry.reason = reason;

        CurrencyChangeEvent(currType, delta, reason);
    }

    private void CurrencyChangeEvent(CurrencyType currency, int delta, CurrencyChangeReason reason)
    {
        // BalanceSync is the reason HandleCurrencyBalance passes when it applies server balances,
        // so those changes are never queued for sending.
        if (reason == CurrencyChangeReason.BalanceSync) return;

        CurrencyStatistics csr = new CurrencyStatistics()
        {
            id = Guid.NewGuid(),
            currency = currency,
            delta = delta,
            reason = reason,
            time = DateTime.Now
        };

        if (_debug) Debug.Log(_logHeader + "queue currency event: " + csr.ToString());

        _currencyList.Add(csr);
        // The whole file is rewritten on every event, so each queued record survives a restart.
        Save();
    }

    private void EnqueueNewRecord(PurchaseStatistics record)
    {
        _purchaseList.Add(record);

        if (_debug) Debug.Log(_logHeader + "queue purchase event: " + record.ToString());

        Save();
    }

    /// <summary>
    /// Fills items from the container. An ITEM gives one pair. A SET with set items (5, 3) and (7,
    /// 1) gives items {5: 3, 7: 1}. Any other type gives no items. For a duplicate EntityID, the
    /// last amount wins.
    /// </summary>
    private PurchaseStatistics ToStatisticsRecord(IAPContainer container, string productCost, string productId)
    {
        Guid id = Guid.NewGuid();
        if (string.IsNullOrEmpty(productId)) productId = container.ID.ToString();
        DateTime time = DateTime.Now;
        CurrencyType currencyType = container.CurrencyType;
        if (string.IsNullOrEmpty(productCost)) productCost = container.CostInVirtualCurrency.ToString();

        List<KeyValuePair<int, int>> purchsaedItems = new List<KeyValuePair<int, int>>();
        Func<IAPContainer, KeyValuePair<int, int>> ToKeyValue = c => new KeyValuePair<int, int>(c.EntityID, c.Amount);

        switch (container.Type)
        {
            case IAPContainer.EntityTypes.ITEM:
                purchsaedItems.Add(ToKeyValue(container));
                break;

            case IAPContainer.EntityTypes.SET:
                for (int i = 0; i < container.SetItems.Count; i++)
                {
                    purchsaedItems.Add(ToKeyValue(container.SetItems[i]));
                }
                break;
        }

        // Snapshot of the player's balance in the record's currency at the moment the record is
        // built.
        uint userCurrency = (uint)GlobalPlayerData.S.GetCurrency(currencyType);

        var psr = new PurchaseStatistics()
        {
            id = id,
            productId = productId,
            time = time,
            currency = currencyType,
            cost = productCost,
            balance = userCurrency,
        };

        foreach (var pair in purchsaedItems)
        {
            psr.items[pair.Key] = pair.Value;
        }

        return psr;
    }

    /// <summary>
    /// Queued records from an earlier session are loaded before syncing starts. If startup sync has
    /// already produced a result the coroutine starts now; otherwise it starts when the sync event
    /// fires.
    /// </summary>
    protected override void AwakeActions()
    {
        Load();

        if (StartupNetworkSyncronization.SyncResult != null)
        {
            OnSyncked(true);
        }
        else
        {
            StartupNetworkSyncronization.StartSyncFinished += OnSyncked;
        }
    }

    /// <summary>
    /// Only the correction handler needs removing here. StartSync adds it after the first
    /// successful balance request.
    /// </summary>
    protected override void DestroyActions()
    {
        ServerEventHandler.CurrencyCorrectionReceived -= OnCurrencyCorrectionReceived;
    }

    private void Load()
    {
        _savePath = NativePlugin.GetDocumentsDirectory() + "/" + saveFileName;
        _savePath.Replace('\\', '/');

        FileInfo info = new FileInfo(_savePath);

        // With no file present, the queues and _lastChangings start empty.
        if (!info.Exists)
        {
            return;
        }

        try
        {
            byte[] temp = File.ReadAllBytes(_savePath);
            // Restores the plain bytes before parsing.
            KeyTransform(temp);

            using (MemoryStream ms = new MemoryStream(temp))
            using (BinaryReader reader = new BinaryReader(ms))
            {
                // The layout is: flag, ushort entry count, then (currency byte, Entry) pairs, then
                // the purchase collection, then the currency collection. The order must match Save
                // exactly.
                IsCheather = reader.ReadBoolean();

                for (ushort length = reader.ReadUInt16(); length > 0; length--)
                {
                    CurrencyType type = (CurrencyType)reader.ReadByte();
                    Entry entry = new Entry().DeserializeWith(reader);
                    _lastChangings[type] = entry;
                }

                _purchaseList.DeserializeCollectionWith(reader);
                _currencyList.DeserializeCollectionWith(reader);
            }
        }
        catch (Exception e)
        {
            // Lands here on a truncated or unreadable file. Entries read before the failure stay
            // in _lastChangings, and the next Save overwrites the file.
            Debug.LogError(_logHeader + "fail on load currency statisstics info from local store");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// Writes the fields in the same order Load reads them, then transforms and replaces the whole
    /// file.
    /// </summary>
    private void Save()
    {
        Action<BinaryWriter> act = writer =>
            {
                writer.Write(IsCheather);
                writer.Write((ushort)_lastChangings.Count);
                foreach (var pair in _lastChangings)
                {
                    writer.Write((byte)pair.Key);
                    pair.Value.Serialize(writer);
                }

                _purchaseList.SerializeCollectionWith(writer);
                _currencyList.SerializeCollectionWith(writer);
            };

        byte[] temp = act.ToByteArray();
        KeyTransform(temp);

        File.WriteAllBytes(_savePath, temp);
    }

    /// <summary>
    /// XORs each byte with the key byte at index i mod 9. For example, byte 10 uses key byte 1.
    /// Applying it twice returns the original bytes, which is why Load and Save share it.
    /// </summary>
    private void KeyTransform(byte[] arr)
    {
        for (int i = 0; i < arr.Length; i++)
        {
            int arrByte = arr[i];
            int keyByte = _saveKey[i % _saveKey.Length];
            arr[i] = (byte)(arrByte ^ keyByte);
        }
    }


    private void OnSyncked(bool status)
    {
        // On a failed sync the handler stays subscribed, so a later successful sync still starts
        // the coroutine.
        if (!status) return;

        if (_debug) Debug.Log(_logHeader + "start sync coroutine");

        // Unsubscribes before starting so that a repeated event cannot start a second coroutine.
        StartupNetworkSyncronization.StartSyncFinished -= OnSyncked;
        StartCoroutine(StartSync());
    }

    private void OnCurrencyCorrectionReceived(BinaryReader reader)
    {
        HandleCurrencyBalance(reader);
    }

    /// <summary>
    /// Returns false without reading anything while records are queued. RequestCurrencyBalance then
    /// reports Failed and StartSync retries later. Each currency moves by server minus local:
    /// server 150 and local 120 gain 30. A bool that follows the balance is read last.
    /// </summary>
    private bool HandleCurrencyBalance(BinaryReader reader)
    {
        if (QueueLength > 0) return false;

        if (_debug) Debug.Log(_logHeader + "apply balance correction");

        PlayerBalance pb = new PlayerBalance().DeserializeWith(reader);

        Instance = this;
        foreach (var curencyBalance in pb.currency)
        {
            CurrencyType type = curencyBalance.Key;
            int userCurrency = curencyBalance.Value;
            int localCurrencyBalance = GlobalPlayerData.S.GetCurrency(type);

            int change = userCurrency - localCurrencyBalance;

            GlobalPlayerData.S.GainCurrency((CurrencyType)type, change, CurrencyChangeReason.BalanceSync);
        }

        if (pb.isCheather && _debug)
        {
            Debug.LogWarning(_logHeader + "server consider that you're Cheather");
        }

        bool useServerValue = reader.ReadBoolean();
        _isCheather = useServerValue ? pb.isCheather : pb.isCheather;

        // Raised only after all balances have been applied.
        if (ServerBalanceCorrectionHandled != null) ServerBalanceCorrectionHandled();

        return true;
    }

    /// <summary>
    /// Each pass does at most one step: send the first purchase, else the first currency record,
    /// else request the balance once. A failed send keeps its record at the head, so order is kept
    /// and a failing record holds back the rest. The loop ends when the component is disabled.
    /// </summary>
    private System.Collections.IEnumerator StartSync()
    {
        bool needToSRequest = true;

        while (enabled)
        {
            PurchaseStatistics toSendPurchase = _purchaseList.FirstOrDefault();
            if (toSendPurchase != null)
            {
                IEnumerator<NetOpResult> netOperation = SendPurchaseStat(toSendPurchase, TimeSpan.FromSeconds(10));
                NetOpResult netOpResult = NetOpResult.Failed;
                // Passes each step through to Unity, which waits a frame per non-special yield.
                // The last value seen is the operation's result.
                while (netOperation.MoveNext())
                {
                    yield return netOperation.Current;
                    netOpResult = netOperation.Current;
                }

                if (netOpResult == NetOpResult.Success)
                {
                    // The record is removed and saved only on Success, so the file never loses an
                    // unsent record.
                    _purchaseList.Remove(toSendPurchase);
                    Save();
                }
            }
            else
            {
                CurrencyStatistics toSendCurency = _currencyList.FirstOrDefault();
                if (toSendCurency != null)
                {
                    IEnumerator<NetOpResult> netOperation = SendCurrencyStat(toSendCurency, TimeSpan.FromSeconds(10));
                    NetOpResult netOpResult = NetOpResult.Failed;
                    while (netOperation.MoveNext())
                    {
                        yield return netOperation.Current;
                        netOpResult = netOperation.Current;
                    }

                    if (netOpResult == NetOpResult.Success)
                    {
                        _currencyList.Remove(toSendCurency);
                        Save();
                    }
                }
                else if (needToSRequest)
                {
                    IEnumerator<NetOpResult> netOperation = RequestCurrencyBalance();
                    NetOpResult netOpResult = NetOpResult.Failed;
                    while (netOperation.MoveNext())
                    {
                        yield return netOperation.Current;
                        netOpResult = netOperation.Current;
                    }

                    if (netOpResult == NetOpResult.Success)
                    {
                        // The balance request is made only once. Later corrections arrive through
                        // ServerEventHandler. A failure, including a refused correction, is
                        // retried on a later pass.
                        needToSRequest = false;
                        ServerEventHandler.CurrencyCorrectionReceived += OnCurrencyCorrectionReceived;

                        if (_debug) Debug.Log(_logHeader + "inited");
                    }
                }
            }

            // Pauses 0.2 s of real time between passes; realtimeSinceStartup is not affected by
            // timeScale.
            float timeMarker = Time.realtimeSinceStartup + 0.2f;
            while (timeMarker > Time.realtimeSinceStartup)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Sends the operation byte followed by the record. Every intermediate step yields Failed. The
    /// final value is TimeExpired when the last response was null, otherwise Success.
    /// </summary>
    private IEnumerator<NetOpResult> SendPurchaseStat(PurchaseStatistics record, TimeSpan timeout)
    {
        Action<BinaryWriter> act = writer =>
            {
                writer.Write((byte)OperationType.PurchaseStatistics);
                record.Serialize(writer);
            };

        byte[] temp = act.ToByteArray();

        if (_debug) Debug.Log(_logHeader + "send purchase record " + record.ToString());

        IEnumerator<byte[]> responseEnumerator = ServerConnection.Request(temp, timeout);
        while (responseEnumerator.MoveNext())
        {
            temp = responseEnumerator.Current;
            yield return NetOpResult.Failed;
        }


        yield return temp == null ? NetOpResult.TimeExpired : NetOpResult.Success;
    }

    /// <summary>
    /// Works the same way as SendPurchaseStat but uses the currency operation byte and record.
    /// </summary>
    private IEnumerator<NetOpResult> SendCurrencyStat(CurrencyStatistics record, TimeSpan timeout)
    {
        Action<BinaryWriter> act = writer =>
        {
            writer.Write((byte)OperationType.CurrencyStatictics);
            record.Serialize(writer);
        };

        byte[] temp = act.ToByteArray();

        if (_debug) Debug.Log(_logHeader + "send currency stat " + record.ToString());

        IEnumerator<byte[]> responseEnumerator = ServerConnection.Request(temp, timeout);
        while (responseEnumerator.MoveNext())
        {
            temp = responseEnumerator.Current;
            yield return NetOpResult.Failed;
        }


        yield return temp == null ? NetOpResult.TimeExpired : NetOpResult.Success;
    }

    /// <summary>
    /// The request is a single operation byte. A null reply gives TimeExpired. Otherwise the reply
    /// is applied by HandleCurrencyBalance, and its refusal yields Failed.
    /// </summary>
    private IEnumerator<NetOpResult> RequestCurrencyBalance()
    {
        if (_debug) Debug.Log(_logHeader + "request currency balance");

        IEnumerator<byte[]> response = ServerConnection.Request(new byte[] { (byte)OperationType.CurrencyCorrection }, TimeSpan.FromSeconds(10));
        byte[] content = null;
        while (response.MoveNext())
        {
            content = response.Current;
            yield return NetOpResult.Failed;
        }

        if (content == null)
        {
            yield return NetOpResult.TimeExpired;
            yield break;
        }

        using (MemoryStream stream = new MemoryStream(content))
        using (BinaryReader reader = new BinaryReader(stream))
        {
            if (HandleCurrencyBalance(reader))
            {
                yield return NetOpResult.Success;
            }
            else
            {
                yield return NetOpResult.Failed;
            }
        }
    }
}
