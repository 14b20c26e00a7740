// Replacement for the Soomla store's balance storage (VirtualGoodsStorage).
// Balances by item id (goods and currencies), kept in memory and in <persistentDataPath>/soomla_balances.txt
// (one "itemId=balance" a line).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Soomla.Store
{
	public class VirtualGoodsStorage
	{
		private const string FileName = "soomla_balances.txt";

		private static readonly Dictionary<string, int> balances = new Dictionary<string, int>();
		private static string loadedFrom;

		private static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		// Loads the balances of the current data folder (again when the folder changed).
		private static void EnsureLoaded()
		{
			string path = FilePath;
			if (path == loadedFrom)
				return;
			loadedFrom = path;
			balances.Clear();
			if (!File.Exists(path))
				return;
			foreach (string line in File.ReadAllLines(path))
			{
				int eq = line.LastIndexOf('=');
				int value;
				if (eq > 0 && int.TryParse(line.Substring(eq + 1), out value))
					balances[line.Substring(0, eq)] = value;
			}
		}

		/// <summary>
		/// Balances are written as plain text here, not kept in Soomla's key-value storage.
		/// </summary>
		private static void Save()
		{
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in balances)
				lines.Add(kv.Key + "=" + kv.Value);
			string path = FilePath;
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllLines(path, lines.ToArray());
		}

		public static int GetBalance(VirtualItem item)
		{
			EnsureLoaded();
			int balance;
			return balances.TryGetValue(item.ItemId, out balance) ? balance : 0;
		}

		public static int SetBalance(VirtualItem item, int balance, bool notify = true)
		{
			int oldBalance = GetBalance(item);
			if (oldBalance == balance)
				return balance;
			balances[item.ItemId] = balance;
			Save();
			Notify(item, balance, balance - oldBalance, notify);
			return balance;
		}

		public static int Add(VirtualItem item, int amount, bool notify = true)
		{
			int balance = GetBalance(item) + amount;
			balances[item.ItemId] = balance;
			Save();
			Notify(item, balance, amount, notify);
			return balance;
		}

		public static int Remove(VirtualItem item, int amount, bool notify = true)
		{
			int balance = Mathf.Max(0, GetBalance(item) - amount);
			int taken = GetBalance(item) - balance;
			balances[item.ItemId] = balance;
			Save();
			Notify(item, balance, -taken, notify);
			return balance;
		}

		private static void Notify(VirtualItem item, int balance, int amountAdded, bool notify)
		{
			VirtualGood good = item as VirtualGood;
			// Only goods raise an event here, so a currency balance changes silently, whereas
			// Soomla raises OnCurrencyBalanceChanged for currencies.
			if (notify && good != null)
				StoreEvents.OnGoodBalanceChanged(good, balance, amountAdded);
		}
	}
}
