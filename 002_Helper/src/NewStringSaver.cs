/*
 * Writes strings to a binary stream and reads them back, writing a repeated string as its hash
 * code instead of its text. Each entry is a version byte, a bool flag, and then either the Int32
 * hash or the full string. Load rebuilds the same shared dictionary as it reads, so reads must
 * follow the order of the writes, with StartOperations and EndOperations clearing the map around
 * each pass.
 */
using System.Collections.Generic;
using System.IO;

public static class NewStringSaver
{
	// После 18ой версии данные о том, что строка уже была записана раньше, лежит в отдельной хэш-таблице, с ключом - хэш строки.
    private static Dictionary<int, string> HashMap = new Dictionary<int, string>();
	
    private static byte version = 0;

    public static void StartOperations()
    {
        HashMap.Clear();
    }

    public static void Save(string str, BinaryWriter writer)
    {
        if (str == null)
            str = string.Empty;

        writer.Write(version);

        int hash = str.GetHashCode();
        if (HashMap.ContainsKey(hash))
        {
            writer.Write(true);
            writer.Write(hash);
        }
        else
        {
            writer.Write(false);
            writer.Write(str);
            HashMap.Add(hash, str);
        }
    }

	public static string Load(BinaryReader reader)
	{
		string result = string.Empty;

		// The version byte is read to keep the stream aligned; its value is not checked.
		byte cVersion = reader.ReadByte();
		
		bool isContains = reader.ReadBoolean();
		
		if (isContains)
		{
			int hash = reader.ReadInt32();
			// Throws KeyNotFoundException if the string this hash refers to was not read earlier
			// in the same pass.
			result = HashMap[hash];
		}
		else
		{
			result = reader.ReadString();
			HashMap.Add(result.GetHashCode(), result);
		}

		return result;
	}

    public static void EndOperations()
    {
        HashMap.Clear();
    }
}
