using System.Collections.Generic;
using System.IO;

/// <summary>
/// Older format: a repeat is written as an index into the list of strings saved so far.
/// </summary>
public static class ObsoleteStringSaver
{
	// До 18ой версии данные о том, что строка уже была записана раньше, лежит в списке сохранённых строк → часто получается что методом перебора пытаемся найти строку в списке и тем самым получаем весь список строк в памяти
    private static List<string> AllStrings = new List<string>();
	
	public static void StartOperations()
	{
		AllStrings.Clear();
	}
	
	public static void Save(string str, BinaryWriter writer)
	{
		if (str == null)
			str = string.Empty;

		// Each save searches the whole list, so cost grows with the number of distinct strings.
		int index = AllStrings.IndexOf(str); // Итерирование по списку.
		if (index >= 0)
		{
			writer.Write(true);
			writer.Write(index);
		}
		else
		{
			writer.Write(false);
			writer.Write(str);
			AllStrings.Add(str);
		}
	}
	
	public static string Load(BinaryReader reader)
	{
		string result = string.Empty;

		bool isContains = reader.ReadBoolean();
		if (isContains)
		{
			int index = reader.ReadInt32();
			// Зачитывается строка из списка. 
			result = AllStrings[index];
		}
		else
		{
			result = reader.ReadString();
			AllStrings.Add(result);
		}

		return result;
	}

	public static void EndOperations()
	{
		AllStrings.Clear();
	}
}
