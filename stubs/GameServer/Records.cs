// Stand-in for the game server's settings and records: what it is given and what it keeps per user.
using System;
using System.Collections.Generic;
using CommonNetwork;

namespace GameServer
{
    public sealed class ServerOptions
    {
        /// <summary>TCP port on loopback; 0 picks a free one (read it back from Server.Port).</summary>
        public int Port;
        /// <summary>Folder for the user store (users.bin); null keeps everything in memory.</summary>
        public string DataFolder;
        /// <summary>Folder of config files served by ops 33 and 8; null serves none.</summary>
        public string ConfigFolder;
        /// <summary>Folder of custom files served by op 25; null serves none.</summary>
        public string CustomFilesFolder;
        /// <summary>The premium shop served by op 31, laid out as the client keeps it ([i64 version][u16 count][IAP
        /// containers]); null serves none (every check is answered as current).</summary>
        public byte[] IapShop;
        /// <summary>Client version a login must carry; null accepts any.</summary>
        public string ExpectedClientVersion;
        /// <summary>Receives one line per request; null logs nothing.</summary>
        public Action<string> Log;
        /// <summary>The server's clock (time replies, record times); null = DateTime.Now.</summary>
        public Func<DateTime> Clock;
    }

    public sealed class LoginRecord
    {
        public DateTime Time;
        public string Udid;
        public string Version;
        public byte Platform;
        /// <summary>The social account id the client sent ("" if none).</summary>
        public string Login;
    }

    /// <summary>A record the client sent, with the server time it was received.</summary>
    public sealed class Received<T>
    {
        public DateTime Time;
        public T Record;
    }

    public sealed class ValidationReport
    {
        public DateTime Time;
        public ClientValidationStatus Status;
    }

    /// <summary>A restore of purchases the server answered: from then on the balances are the restored crystals and
    /// nothing else, as the client resets them.</summary>
    public sealed class RestoreRecord
    {
        public DateTime Time;
        public int Crystals;
    }

    public sealed class UserRecords
    {
        public uint UserId;
        public string Udid;
        public List<LoginRecord> Logins = new List<LoginRecord>();
        public List<Received<CurrencyStatistics>> Currency = new List<Received<CurrencyStatistics>>();
        public List<Received<PurchaseStatistics>> Purchases = new List<Received<PurchaseStatistics>>();
        public List<ValidationReport> ValidationReports = new List<ValidationReport>();
        public List<RestoreRecord> Restores = new List<RestoreRecord>();
        /// <summary>The last save the client uploaded (op 10 body, the layout op 20 returns); null if none.</summary>
        public byte[] Save;

        internal UserRecords Copy()
        {
            return new UserRecords
            {
                UserId = UserId, Udid = Udid, Save = Save,
                Logins = new List<LoginRecord>(Logins),
                Currency = new List<Received<CurrencyStatistics>>(Currency),
                Purchases = new List<Received<PurchaseStatistics>>(Purchases),
                ValidationReports = new List<ValidationReport>(ValidationReports),
                Restores = new List<RestoreRecord>(Restores)
            };
        }
    }
}
