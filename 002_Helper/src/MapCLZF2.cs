using System;
using UnityEngine;

/// <summary>
/// LZF compression of colour arrays (fog-of-war textures). Each colour is stored as its four
/// floats r, g, b, a, so the round trip is exact.
/// </summary>
public static class MapCLZF2
{
	private const int BytesPerColor = 16;

	/// <summary>
	/// Compresses the colours into buffer, growing it when the result does not fit, and returns the
	/// compressed length.
	/// </summary>
	public static int Compress(ref Color[] colors, ref byte[] buffer)
	{
		byte[] raw = new byte[colors.Length * BytesPerColor];
		float[] channels = new float[4];
		for (int i = 0; i < colors.Length; i++)
		{
			channels[0] = colors[i].r;
			channels[1] = colors[i].g;
			channels[2] = colors[i].b;
			channels[3] = colors[i].a;
			Buffer.BlockCopy(channels, 0, raw, i * BytesPerColor, BytesPerColor);
		}
		byte[] compressed = CLZF2.Compress(raw);
		if (buffer == null || buffer.Length < compressed.Length)
		{
			buffer = new byte[compressed.Length];
		}
		Buffer.BlockCopy(compressed, 0, buffer, 0, compressed.Length);
		return compressed.Length;
	}

	/// <summary>
	/// Restores colorsCount colours from data that Compress produced.
	/// </summary>
	public static Color[] Decompress(ref byte[] data, int colorsCount)
	{
		byte[] raw = CLZF2.Decompress(data, colorsCount * BytesPerColor);
		if (raw.Length != colorsCount * BytesPerColor)
		{
			throw new System.IO.InvalidDataException("Compressed colours are shorter than " + colorsCount + " colours");
		}
		Color[] colors = new Color[colorsCount];
		float[] channels = new float[4];
		for (int i = 0; i < colorsCount; i++)
		{
			Buffer.BlockCopy(raw, i * BytesPerColor, channels, 0, BytesPerColor);
			colors[i] = new Color(channels[0], channels[1], channels[2], channels[3]);
		}
		return colors;
	}
}
