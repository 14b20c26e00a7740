// Stand-in for the game server's user database: users by device id and their records, kept in one binary file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonNetwork;

namespace GameServer
{
    /// <summary>
    /// Not thread-safe: the server locks it around each request. With no folder it lives in memory only.
    /// </summary>
    internal sealed class UserStore
    {
        private const int FormatVersion = 2;

        private readonly string _file;
        private readonly Dictionary<uint, UserRecords> _users = new Dictionary<uint, UserRecords>();
        private uint _nextId = 1;

        public UserStore(string folder)
        {
            if (string.IsNullOrEmpty(folder))
                return;
            Directory.CreateDirectory(folder);
            _file = Path.Combine(folder, "users.bin");
            if (File.Exists(_file))
                Load();
        }

        public IEnumerable<UserRecords> Users => _users.Values;

        public UserRecords Find(uint userId)
        {
            UserRecords user;
            return _users.TryGetValue(userId, out user) ? user : null;
        }

        public UserRecords FindByUdid(string udid) => _users.Values.FirstOrDefault(u => u.Udid == udid);

        public UserRecords GetOrCreate(string udid)
        {
            var user = FindByUdid(udid);
            if (user != null)
                return user;
            user = new UserRecords { UserId = _nextId++, Udid = udid };
            _users[user.UserId] = user;
            return user;
        }

        public bool Remove(uint userId) => _users.Remove(userId);

        public void Save()
        {
            if (_file == null)
                return;
            var tmp = _file + ".tmp";
            using (var writer = new BinaryWriter(File.Create(tmp)))
            {
                writer.Write(FormatVersion);
                writer.Write(_nextId);
                writer.Write(_users.Count);
                foreach (var u in _users.Values)
                {
                    writer.Write(u.UserId);
                    writer.Write(u.Udid);
                    writer.Write(u.Logins.Count);
                    foreach (var l in u.Logins)
                    {
                        writer.Write(l.Time.ToBinary());
                        writer.Write(l.Udid ?? "");
                        writer.Write(l.Version ?? "");
                        writer.Write(l.Platform);
                        writer.Write(l.Login ?? "");
                    }
                    WriteReceived(writer, u.Currency);
                    WriteReceived(writer, u.Purchases);
                    writer.Write(u.ValidationReports.Count);
                    foreach (var v in u.ValidationReports)
                    {
                        writer.Write(v.Time.ToBinary());
                        writer.Write((byte)v.Status);
                    }
                    writer.Write(u.Save == null ? -1 : u.Save.Length);
                    if (u.Save != null)
                        writer.Write(u.Save);
                    writer.Write(u.Restores.Count);
                    foreach (var r in u.Restores)
                    {
                        writer.Write(r.Time.ToBinary());
                        writer.Write(r.Crystals);
                    }
                }
            }
            File.Move(tmp, _file, true);
        }

        private void Load()
        {
            using (var reader = new BinaryReader(File.OpenRead(_file)))
            {
                // Version 1 had no restores.
                int format = reader.ReadInt32();
                if (format != 1 && format != FormatVersion)
                    throw new InvalidDataException("unknown user store format: " + _file);
                _nextId = reader.ReadUInt32();
                for (int n = reader.ReadInt32(); n > 0; n--)
                {
                    var u = new UserRecords { UserId = reader.ReadUInt32(), Udid = reader.ReadString() };
                    for (int i = reader.ReadInt32(); i > 0; i--)
                    {
                        u.Logins.Add(new LoginRecord
                        {
                            Time = DateTime.FromBinary(reader.ReadInt64()),
                            Udid = reader.ReadString(),
                            Version = reader.ReadString(),
                            Platform = reader.ReadByte(),
                            Login = reader.ReadString()
                        });
                    }
                    ReadReceived(reader, u.Currency);
                    ReadReceived(reader, u.Purchases);
                    for (int i = reader.ReadInt32(); i > 0; i--)
                        u.ValidationReports.Add(new ValidationReport { Time = DateTime.FromBinary(reader.ReadInt64()), Status = (ClientValidationStatus)reader.ReadByte() });
                    int saveLength = reader.ReadInt32();
                    u.Save = saveLength < 0 ? null : reader.ReadBytes(saveLength);
                    for (int i = format < 2 ? 0 : reader.ReadInt32(); i > 0; i--)
                        u.Restores.Add(new RestoreRecord { Time = DateTime.FromBinary(reader.ReadInt64()), Crystals = reader.ReadInt32() });
                    _users[u.UserId] = u;
                }
            }
        }

        private static void WriteReceived<T>(BinaryWriter writer, List<Received<T>> list) where T : CommonNetwork.ISerializable
        {
            writer.Write(list.Count);
            foreach (var r in list)
            {
                writer.Write(r.Time.ToBinary());
                r.Record.Serialize(writer);
            }
        }

        private static void ReadReceived<T>(BinaryReader reader, List<Received<T>> list) where T : CommonNetwork.ISerializable, new()
        {
            for (int i = reader.ReadInt32(); i > 0; i--)
            {
                var time = DateTime.FromBinary(reader.ReadInt64());
                list.Add(new Received<T> { Time = time, Record = new T().DeserializeWith(reader) });
            }
        }

        /// <summary>
        /// Currencies that are balances the client keeps; real money and ads are ways of paying, not balances.
        /// </summary>
        public static bool IsBalance(CurrencyType currency) =>
            currency == CurrencyType.CRYSTALS || currency == CurrencyType.GOLD_TOKENS || currency == CurrencyType.SKILL_POINTS;

        /// <summary>
        /// The skill points a new user starts with: the game's starting grant (GlobalPlayerData gives it at a first launch,
        /// as a Purchase, which the client does not report).
        /// </summary>
        public const int StartingSkillPoints = 150;

        /// <summary>
        /// The running balance per currency, in the order of the client's record times, from skill points at
        /// StartingSkillPoints and the other currencies at 0. A currency record adds
        /// its delta. A purchase record carries the balance of its currency when the purchase was made, before
        /// the client spent on it (the client records the purchase first and reports the spending as its own
        /// currency record), so it sets the running balance to that value; this corrects for changes the client
        /// does not report. A restore of purchases (at the server's time) sets crystals to the restored count and the
        /// other balances to 0. At equal times the purchase comes first and the restore last. afterRecord, if given,
        /// receives the balance after each currency record.
        /// </summary>
        public static Dictionary<CurrencyType, int> Balances(UserRecords user, Dictionary<CurrencyStatistics, int> afterRecord = null)
        {
            var steps = user.Purchases.Select(p => (time: p.Record.time, order: 0, currency: p.Record.currency, value: (int)p.Record.balance, record: (CurrencyStatistics)null))
                .Concat(user.Currency.Select(c => (time: c.Record.time, order: 1, currency: c.Record.currency, value: c.Record.delta, record: c.Record)))
                .Concat(user.Restores.SelectMany(r => new[] { CurrencyType.CRYSTALS, CurrencyType.GOLD_TOKENS, CurrencyType.SKILL_POINTS }
                    .Select(currency => (time: r.Time, order: 2, currency, value: currency == CurrencyType.CRYSTALS ? r.Crystals : 0, record: (CurrencyStatistics)null))))
                .OrderBy(s => s.time).ThenBy(s => s.order);
            var result = new Dictionary<CurrencyType, int> { { CurrencyType.SKILL_POINTS, StartingSkillPoints } };
            foreach (var s in steps)
            {
                int value;
                result.TryGetValue(s.currency, out value);
                value = s.record == null ? s.value : value + s.value;
                result[s.currency] = value;
                if (s.record != null && afterRecord != null)
                    afterRecord[s.record] = value;
            }
            return result;
        }

        /// <summary>
        /// Crystals bought with real money, for restoring purchases. A purchase record names the product and its
        /// item ids but not a crystal count (the server has no item table), so the count comes from the records
        /// those purchases produce: the client reports the crystals an in-app purchase grants, and takes back on
        /// a revoked one, as CRYSTALS changes with reason IAPPurchase. The total is their sum, at least 0.
        /// </summary>
        public static int PurchasedCrystals(UserRecords user) =>
            Math.Max(0, user.Currency.Where(c => c.Record.currency == CurrencyType.CRYSTALS && c.Record.reason == CurrencyChangeReason.IAPPurchase).Sum(c => c.Record.delta));
    }
}
