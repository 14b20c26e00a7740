/*
 * Keeps the effect templates read from the Debuffs data and builds empty effect objects by type
 * for the loaders in this document. Reload fills Table through Useful.LoadUpdatableData. Its
 * stream is a leading byte, a count, and then each entry's ID, effect type and the effect's own
 * data.
 */
using System.Collections.Generic;
using System.IO;
using Debuffs;

/// <summary>
/// The effect templates of the "Debuffs" data table, by debuff identifier, and the factory that
/// builds the right effect class for a debuff type (used when effects are loaded).
/// </summary>
public static class DebuffsDescriptions
{
	private class Table : ISerializable
	{
		public Dictionary<int, BaseDebuff> Templates = new Dictionary<int, BaseDebuff>();

		public void Save(BinaryWriter writer)
		{
			writer.Write((byte)0);
			writer.Write(Templates.Count);
			foreach (KeyValuePair<int, BaseDebuff> pair in Templates)
			{
				writer.Write(pair.Key);
				writer.Write((int)pair.Value.type);
				pair.Value.Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			Templates.Clear();
			// Skips the leading byte written by Save.
			reader.ReadByte();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				int id = reader.ReadInt32();
				BaseDebuff debuff = CreateDebuff((DebuffType)reader.ReadInt32());
				debuff.Load(reader);
				// A repeated ID replaces the template read earlier.
				Templates[id] = debuff;
			}
		}
	}

	private static Table table;

	public static void Reload()
	{
		// The table is created once; later calls reload into the same instance.
		if (table == null)
			table = new Table();
		Useful.LoadUpdatableData(StorageNames.Debuffs, "Data", table, 0d);
	}

	public static BaseDebuff CreateDebuff(DebuffType type)
	{
		BaseDebuff debuff;
		switch (type)
		{
			case DebuffType.SLOWDOWN: debuff = new SlowdownDebuff(); break;
			case DebuffType.BLACKOUT: debuff = new BlackoutDebuff(); break;
			case DebuffType.FOGGY: debuff = new FoggyEffect(); break;
			case DebuffType.RADIATION: debuff = new RadiationDamage(); break;
			case DebuffType.MORALE: debuff = new DotMoraleChange(); break;
			case DebuffType.SATIATION: debuff = new DotSatiationChange(); break;
			case DebuffType.DOTHEAL: debuff = new DotHeal(); break;
			case DebuffType.PERIODICHEAL: debuff = new PeriodicHeal(); break;
			// Types without a class of their own get a plain BaseDebuff.
			default: debuff = new BaseDebuff(); break;
		}
		// Set after construction, so every branch, the default included, carries the requested
		// type.
		debuff.type = type;
		return debuff;
	}
}
