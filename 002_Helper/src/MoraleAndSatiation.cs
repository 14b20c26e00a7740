/*
 * Holds morale and satiation floats, saved and loaded in that order, or parsed from
 * comma-separated text.
 */
using System;
using System.IO;
using UnityEngine;

public class MoraleAndSatiation
{
	public float Morale;
	public float Satiation;

	public void Save(BinaryWriter writer)
	{
		writer.Write(Morale);
		writer.Write(Satiation);
	}

	public void Load(BinaryReader reader)
	{
		Morale = reader.ReadSingle();
		Satiation = reader.ReadSingle();
	}

	/// <summary>
	/// Needs exactly two comma-separated numbers, so " 0.5, 2" gives 0.5 and 2. If parsing fails,
	/// Morale may already hold a value.
	/// </summary>
	public bool TryParse(string val)
	{
		string[] values = val.Split(new char[] { ',' });
		bool result = values.Length == 2;
		result = result && float.TryParse(values[0].Trim(), out Morale);
		result = result && float.TryParse(values[1].Trim(), out Satiation);
		return result;
	}
}
