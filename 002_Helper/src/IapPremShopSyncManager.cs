using System;
using System.Collections.Generic;
using System.IO;
using CommonNetwork;
using UnityEngine;

/// <summary>
/// Keeps the premium shop (the IAP containers) in step with the game server. The server's list is
/// kept in the documents folder as FilePath: int64 version, uint16 count, then the containers.
/// A check sends [Iap op][int64 local version]; the reply has the file's layout. A reply with the
/// local version and no containers means the local list is current; any other reply replaces the
/// file and is announced through Updated.
/// </summary>
public static class IapPremShopSyncManager
{
	private const string FileName = "iapPremShop.bin";

	/// <summary>
	/// Raised with the server's containers, keyed by ID, whenever a newer list arrived.
	/// </summary>
	public static event Action<Dictionary<int, IAPContainer>> Updated;

	public static string FilePath
	{
		get
		{
			return NativePlugin.GetDocumentsDirectory() + FileName;
		}
	}

	/// <summary>
	/// Asks the server whether the shop changed and reports true once the local list is current,
	/// false when the server gave no usable answer within timeout. The returned action cancels the
	/// report of a check still running.
	/// </summary>
	public static Action CheckActual(TimeSpan timeout, Action<bool> callback)
	{
		bool bCancelled = false;
		Action cancel = () => { bCancelled = true; };

		if (ServerConnection.Instance == null)
		{
			if (callback != null)
			{
				callback(false);
			}
			return cancel;
		}

		long localVersion = readLocalVersion();
		Action<BinaryWriter> request = writer =>
		{
			writer.Write((byte)OperationType.Iap);
			writer.Write(localVersion);
		};
		ServerConnection.Request(request.ToByteArray(), timeout, response =>
		{
			bool bResult = response != null && processResponse(response, localVersion);
			if (!bCancelled && callback != null)
			{
				callback(bResult);
			}
		});
		return cancel;
	}

	private static long readLocalVersion()
	{
		try
		{
			string path = FilePath;
			if (File.Exists(path))
			{
				using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
				{
					using (BinaryReader reader = new BinaryReader(stream))
					{
						return reader.ReadInt64();
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("IapPremShopSyncManager: can't read the local shop version: " + ex.Message);
		}
		return 0;
	}

	private static bool processResponse(byte[] response, long localVersion)
	{
		Dictionary<int, IAPContainer> containers = new Dictionary<int, IAPContainer>();
		long version;
		try
		{
			using (MemoryStream stream = new MemoryStream(response))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					version = reader.ReadInt64();
					for (ushort count = reader.ReadUInt16(); count > 0; count--)
					{
						IAPContainer container = new IAPContainer();
						container.Load(reader);
						containers[container.ID] = container;
					}
				}
			}
		}
		catch (Exception ex)
		{
			Debug.LogError("IapPremShopSyncManager: bad shop reply: " + ex.Message);
			return false;
		}

		if (version == localVersion && containers.Count == 0)
		{
			return true;
		}

		try
		{
			File.WriteAllBytes(FilePath, response);
		}
		catch (Exception ex)
		{
			Debug.LogError("IapPremShopSyncManager: can't store the shop: " + ex.Message);
		}
		if (Updated != null)
		{
			Updated(containers);
		}
		return true;
	}
}
