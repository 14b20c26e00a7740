/*
 * Holds one shared table of IAP containers keyed by ID. Useful.LoadUpdatableData fills it through
 * Load, and Load then applies an override. The override is read from
 * IapPremShopSyncManager.FilePath, or passed in through the manager's Updated event.
 * _containerOrder keeps the key order used to rebuild ContainersMap, and Reloaded fires after each
 * applied override.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonNetwork;

using UnityEngine;

public class IAPData : ISerializable
{
	/// <summary>
	/// This version byte is written at the start of Save's output.
	/// </summary>
	private const byte version = 0;

	private static IAPData instance = null;

	/// <summary>
	/// Keys in the order they were read; ContainersMap is rebuilt in this order.
	/// </summary>
	private List<int> _containerOrder = new List<int>();

	public Dictionary<int, IAPContainer> ContainersMap = new Dictionary<int, IAPContainer>();

	public event Action<IAPData> Reloaded;

	public static IAPData S
	{
		get
		{
			if ( instance == null )
			{
				createInstance();
			}
			return instance;
		}
	}

	public static void Reload()
	{
		if ( instance != null )
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		if ( instance != null )
		{
			IapPremShopSyncManager.Updated -= instance.LoadOverride;
		}
		instance = new IAPData();
		// The subscription routes containers pushed by the sync manager straight into
		// LoadOverride.
		IapPremShopSyncManager.Updated += instance.LoadOverride;
		instance.LoadData();
	}

	public IAPContainer this[ int containerID ]
	{
		get
		{
			IAPContainer container = null;

			// An unknown ID returns null rather than throwing.
			return this.ContainersMap.TryGetValue( containerID, out container ) ? container : null;
		}
	}

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData( "IAP", "Data", this );
	}

	public void Save( BinaryWriter writer )
	{
		writer.Write( version );
		writer.Write( this.ContainersMap.Count );

		foreach ( KeyValuePair<int,IAPContainer> kvp in this.ContainersMap )
		{
			writer.Write( kvp.Key );
			kvp.Value.Save( writer );
		}
	}

	public void Load( BinaryReader reader )
	{
		byte readVersion = reader.ReadByte();
		int mapSize = reader.ReadInt32();

		// Both the map and the order list are cleared so that a reload replaces the data.
		this.ContainersMap.Clear();
		this._containerOrder.Clear();
		for ( int i = 0; i < mapSize; ++i )
		{
			int key = reader.ReadInt32();

			IAPContainer container = new IAPContainer();
			container.Load( reader );
			// Dictionary.Add throws if the same key appears twice in the data.
			this.ContainersMap.Add( key, container );
			
			_containerOrder.Add(key);
		}
		// A null argument makes LoadOverride look for the override file.
		LoadOverride(null);
	}
	
	private void LoadOverride(Dictionary<int, IAPContainer>  data)
	{
		// File layout: one Int64 that is skipped, then a UInt16 count, then that many containers.
		// Each container is keyed by its own ID, and a later duplicate overwrites an earlier one.
		if (data == null)
		{
			var fileInfo = new FileInfo(IapPremShopSyncManager.FilePath);
			if (fileInfo.Exists)
			{
				try
				{
					data = new Dictionary<int, IAPContainer>();
					using (var stream = new FileStream(fileInfo.FullName, FileMode.Open))
					{
						using (var binaryReader = new BinaryReader(stream))
						{
							binaryReader.ReadInt64();
							
							for (ushort counter = binaryReader.ReadUInt16(); counter > 0; counter--)
							{
								var iapContainer = new IAPContainer();
								iapContainer.Load(binaryReader);
								data[iapContainer.ID] = iapContainer;
							}
						}
					}
				}
				catch (Exception exception)
				{
					Debug.LogError("fail to load iap data from override file");
					Debug.LogException(exception);
				}
			}
		}
		// With no file and no pushed data, the base table stays as loaded and Reloaded is not
		// raised.
		if(data==null)
			return;
		
			
		// The override defines the full key set, so base keys missing from it are dropped. ToArray
		// avoids changing the map while it is being enumerated.
		var removedKeys1 = this.ContainersMap.Keys.Where(k => !data.ContainsKey(k)).ToArray();
		for (int i1 = 0; i1 < removedKeys1.Length; i1++)
		{
			var key = removedKeys1[i1];
			this.ContainersMap.Remove( key );
			_containerOrder.Remove( key );
		}
		
		
		// Keys that exist only in the override go after the existing ones.
		foreach (var key in data.Keys)
		{
			if (!_containerOrder.Contains(key))
				_containerOrder.Add(key);
		}
		// Every value is taken from the override. For example, base keys 5,2,9 with override keys
		// 9,7,2 give the order 2,9,7.
		ContainersMap.Clear();
		foreach (var key in _containerOrder)
		{
			ContainersMap.Add( key, data[key] );
		}


		if ( Reloaded != null )
			Reloaded(this);
	}

}
