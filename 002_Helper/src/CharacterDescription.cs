/*
 * Stores one character's base stats, skill point cost and per-damage-type modifiers, and writes or
 * reads them in a fixed binary order. ID is not part of this record: the owning collection writes
 * it before each record and sets it after Load.
 */
using System.Collections.Generic;
using System.IO;
using Debuffs;

public class CharacterDescription : ISerializable
{
    public int CostInSkillPoints = 0;
    public int ID = -1;
	public float Strength = 10f;
	public float Vitality = 10f;
	public float Stamina = 10f;
    public float MaxHealth = 10f;
	public List<DamageType>  DamageTypes = new  List<DamageType>();
	public List<float>  DamageMods = new  List<float>();

	public CharacterDescription ()
	{
	}

    public void Save(BinaryWriter writer)
    {
        writer.Write(CostInSkillPoints);
		writer.Write(Strength);
		writer.Write(Vitality);
		writer.Write(Stamina);
        writer.Write(MaxHealth);

		int count = DamageTypes.Count;
		writer.Write(count);
		// Each damage type is written as one byte, followed by the modifier at the same index, so
		// DamageMods needs at least as many entries as DamageTypes.
		for(int a=0;a<count;a++){		
			writer.Write((byte)DamageTypes[a]);
			writer.Write(DamageMods[a]);
		}
    }
    public void Load(BinaryReader reader)
    {
        CostInSkillPoints = reader.ReadInt32();
		Strength = reader.ReadSingle();
		Vitality = reader.ReadSingle();
		Stamina = reader.ReadSingle();
        MaxHealth = reader.ReadSingle();

		int count = reader.ReadInt32();
		// Entries are appended, not replaced, so Load expects fresh lists.
		for(int a=0;a<count;a++){	
			DamageTypes.Add((DamageType)reader.ReadByte());
			DamageMods.Add(reader.ReadSingle());
		}
    }
}
