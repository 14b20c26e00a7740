/*
 * Keeps the character descriptions keyed by id in a lazily created shared instance. Its data comes
 * from Useful.LoadUpdatableData with the names Characters and Data. In the binary form, each
 * record is an id followed by the CharacterDescription fields, and Load stamps that id onto the
 * record. Reload clears the dictionary before loading again; this matters because Load uses
 * Dictionary.Add, which throws on a key that is already present.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CharactersDescriptions  : ISerializable
{
	private static CharactersDescriptions _S = null;
	public static CharactersDescriptions S{
		get{
			if(_S == null){
				_S = new CharactersDescriptions ();
                _S.LoadData();
			}
			return _S;
		}
	}

	public Dictionary <int, CharacterDescription>  Descriptions = new Dictionary<int, CharacterDescription> ();

    public CharactersDescriptions()
    {
    }

    public bool AddDescription(int id, CharacterDescription desc)
    {
        // An existing id is left unchanged and the call returns false.
        if(!Descriptions.ContainsKey(id))
        {
            Descriptions.Add(id, desc);
            return true;
        }
        return false;
    }

    protected bool LoadData()
    {
        return Useful.LoadUpdatableData("Characters", "Data", this, 0);
    }

    public static void Reload(){
        if(_S == null)
        {
            _S = new CharactersDescriptions();
        }
        _S.Descriptions.Clear();
        _S.LoadData();
    }

    public CharacterDescription GetCharByID(int id)
    {
		CharacterDescription desc;
		if (Descriptions.TryGetValue(id,out desc)){
			return desc;
		}
        // Callers get null for an unknown id and must check for it.
        Debug.LogError("Unknown char id: " + id + " at ");
        return null;
    }

    public void Save(BinaryWriter writer)
    {
        var count = this.Descriptions.Count;
        writer.Write(count);
        foreach (var kv in this.Descriptions)
        {
            int id = kv.Key;
            var desc = kv.Value;
            writer.Write(id);
            desc.Save(writer);
        }
    }
    public void Load(BinaryReader reader)
    {
        var count = reader.ReadInt32();                                              
        for (int i = 0; i < count; i++)
        {
            var id = reader.ReadInt32();
            var desc = new CharacterDescription();
            desc.Load(reader);
            desc.ID = id;
            this.Descriptions.Add(id, desc);
        }
    }                       
}                        
