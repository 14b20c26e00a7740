/*
 * Restores purchase state as a coroutine. It checks the network, waits for a
 * ServerCurrencyStatisticsManager instance, backs up saves, asks the server for a
 * purchased-crystal count, resets the global save with that count and waits for the game menu to
 * confirm. After the backup succeeds, every later failure goes through onFail, which restores the
 * backup before unblocking the UI and reporting false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class TransactionsRestorationManager : AbstractDataRemovalManager
{
	private const string _logHeader = "RESTORE_TRANSACTIONS: ";

	public static IEnumerator RestoreTransactions(Action<bool> callback, bool debug = false)
	{
		if (!NativePlugin.IsNetworkAvailable())
		{
			if (debug)
			{
				Debug.Log("RESTORE_TRANSACTIONS: network is not available");
			}
			callback(false);
		}
		else
		{
			blockUI();
			yield return new WaitForEndOfFrame();
			// One deadline covers both the instance wait and the balance request loop, so if the
			// instance appears after 6 seconds, the request has about 9 seconds left despite its
			// 10-second timeout.
			float ttl = Time.realtimeSinceStartup + 15f;
			while (ServerCurrencyStatisticsManager.Instance == null && Time.realtimeSinceStartup < ttl)
			{
				yield return Useful.WaitForRealSeconds(0.05f);
			}
			if (ServerCurrencyStatisticsManager.Instance == null)
			{
				if (debug)
				{
					Debug.Log("RESTORE_TRANSACTIONS: ServerCurrencyStatisticsManager is not inited");
				}
				unblockUI();
				callback(false);
				yield break;
			}
			try
			{
				backupSaves();
			}
			catch (Exception e)
			{
				Exception exception = e;
				if (debug)
				{
					Debug.LogError("RESTORE_TRANSACTIONS: backup save error");
				}
				Debug.LogException(exception);
				unblockUI();
				callback(false);
				yield break;
			}
			Action onFail = delegate
			{
				restoreSavesBackup();
				unblockUI();
				callback(false);
			};
			// Stays -1 if the request ends with no response or the deadline passes first.
			int totalPurchasedCrystalsCount = -1;
			IEnumerator<int> request = RequestPurchasedBalance(TimeSpan.FromSeconds(10.0));
			// The loop copies Current on every step, so the last yielded value wins.
			while (request.MoveNext() && Time.realtimeSinceStartup < ttl)
			{
				totalPurchasedCrystalsCount = request.Current;
				yield return null;
			}
			if (totalPurchasedCrystalsCount == -1)
			{
				if (debug)
				{
					Debug.Log("RESTORE_TRANSACTIONS: request purchased balance timeout expired");
				}
				onFail();
				yield break;
			}
			try
			{
				resetGlobalSave(totalPurchasedCrystalsCount);
			}
			catch (Exception e)
			{
				Exception exception = e;
				if (debug)
				{
					Debug.LogError("RESTORE_TRANSACTIONS: reset global save error");
				}
				Debug.LogException(exception);
				onFail();
				yield break;
			}
			bool bUpdateMenu = false;
			UIGameMenu.Instance.OnRestoredTransactions(delegate
			{
				bUpdateMenu = true;
			});
			// This wait has no deadline and ends only when the menu invokes the delegate.
			while (!bUpdateMenu)
			{
				yield return Useful.WaitForRealSeconds(0.05f);
			}
			resetSOOMLABalance();
			removeSavesBackup();
			unblockUI();
			callback(true);
		}
	}

	private static IEnumerator<int> RequestPurchasedBalance(TimeSpan timeout)
	{
		byte[] requestContent = new byte[1] { 34 };
		IEnumerator<byte[]> request = ServerConnection.Request(requestContent, timeout);
		byte[] responseContent = null;
		// Yields -1 while pending, keeping the last non-null response chunk.
		yield return -1;
		while (request.MoveNext())
		{
			responseContent = request.Current;
			yield return -1;
		}
		// With no response, the enumerator ends without a count, leaving the caller at -1.
		if (responseContent != null)
		{
			using (MemoryStream stream = new MemoryStream(responseContent))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					// BinaryReader reads the first four bytes as a little-endian Int32.
					yield return reader.ReadInt32();
				}
			}
		}
	}
}
