using System.Collections.Generic;
using System.IO;

/// <summary>
/// A two-way table of numeric IDs and their string identifiers, loaded as updatable data under the
/// storage name the subclass gives. Layout: version byte, int32 count, then count pairs of int32 ID
/// and string identifier.
/// </summary>
public abstract class IdentifiersBase : ISerializable
{
	private const byte version = 0;

	private readonly Dictionary<int, string> valuesByID = new Dictionary<int, string>();
	private readonly Dictionary<string, int> idsByValue = new Dictionary<string, int>();

	protected abstract string getStorageName();

	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(getStorageName(), "Data", this);
	}

	/// <summary>
	/// Loads the table again into this instance, so references callers hold stay valid.
	/// </summary>
	protected bool ReloadData()
	{
		return LoadData();
	}

	/// <summary>
	/// The identifier of an ID, or an empty string for an ID the table does not hold.
	/// </summary>
	public string GetValue(int id)
	{
		string value;
		return valuesByID.TryGetValue(id, out value) ? value : string.Empty;
	}

	/// <summary>
	/// The ID of an identifier, or -1 for an identifier the table does not hold.
	/// </summary>
	public int FindIDByValue(string value)
	{
		int id;
		if (value != null && idsByValue.TryGetValue(value, out id))
		{
			return id;
		}
		return -1;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(valuesByID.Count);
		foreach (KeyValuePair<int, string> pair in valuesByID)
		{
			writer.Write(pair.Key);
			writer.Write(pair.Value);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte readVersion = reader.ReadByte();
		int count = reader.ReadInt32();
		valuesByID.Clear();
		idsByValue.Clear();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			string value = reader.ReadString();
			valuesByID[id] = value;
			// An identifier listed twice keeps its first ID.
			if (!idsByValue.ContainsKey(value))
			{
				idsByValue.Add(value, id);
			}
		}
	}
}

/// <summary>
/// An identifiers table kept as one instance per kind T, created and loaded on first access to S.
/// </summary>
public abstract class IdentifiersBase<T> : IdentifiersBase where T : IdentifiersBase<T>, new()
{
	private static T instance = null;

	public static T S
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

	public static bool IsInitialized
	{
		get
		{
			return instance != null;
		}
	}

	public static void Reload()
	{
		if ( IsInitialized )
		{
			// An existing instance is refreshed in place, so references that callers hold stay
			// valid.
			instance.ReloadData();
		}
		else
		{
			createInstance();
		}
	}

	private static void createInstance()
	{
		instance = new T();
		instance.LoadData();
	}
}
