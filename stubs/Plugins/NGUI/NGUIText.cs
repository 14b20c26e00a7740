// Replacement for NGUI's NGUIText: text layout settings, wrapping and colour encoding.
// Glyphs are measured plainly: every character is half the font size wide and a line is the font size (plus spacingY)
// high; [..] markup takes no room.
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public static Font dynamicFont;
	public static int fontSize = 16;
	public static float fontScale = 1f;
	public static int spacingX = 0;
	public static int spacingY = 0;
	public static int maxLines = 0;
	public static float rectWidth = 1000000f;
	public static float rectHeight = 1000000f;
	public static bool encoding = true;

	public static float finalSize = 16f;
	public static float finalSpacingX = 0f;
	public static float finalLineHeight = 16f;

	// Brings the derived values (final glyph size, line height) in line with the settings above.
	public static void Update(bool request)
	{
		finalSize = fontSize * fontScale;
		finalSpacingX = spacingX * fontScale;
		finalLineHeight = (fontSize + spacingY) * fontScale;
	}

	public static float GetGlyphWidth(char ch)
	{
		return finalSize * 0.5f + finalSpacingX;
	}

	// Length of the markup symbol ([rrggbb], [-], [b], [url=..] ...) starting at index, or 0 when there is none.
	public static int ParseSymbol(string text, int index)
	{
		if (!encoding || index >= text.Length || text[index] != '[')
			return 0;
		int close = text.IndexOf(']', index + 1);
		if (close == -1)
			return 0;
		string inner = text.Substring(index + 1, close - index - 1);
		switch (inner)
		{
			case "-": case "b": case "/b": case "i": case "/i": case "u": case "/u": case "s": case "/s":
			case "c": case "/c": case "sub": case "/sub": case "sup": case "/sup": case "/url":
				return close - index + 1;
		}
		if (inner.StartsWith("url="))
			return close - index + 1;
		if ((inner.Length == 6 || inner.Length == 8) && IsHex(inner))
			return close - index + 1;
		return 0;
	}

	private static bool IsHex(string s)
	{
		for (int i = 0; i < s.Length; ++i)
		{
			char c = s[i];
			if (!((c >= '0' && c <= '9') || (c >= 'a' && c <= 'f') || (c >= 'A' && c <= 'F')))
				return false;
		}
		return true;
	}

	// Removes the markup symbols, leaving the printed characters.
	public static string StripSymbols(string text)
	{
		if (string.IsNullOrEmpty(text))
			return string.Empty;
		StringBuilder sb = new StringBuilder(text.Length);
		for (int i = 0; i < text.Length; )
		{
			int symbol = ParseSymbol(text, i);
			if (symbol > 0) { i += symbol; continue; }
			sb.Append(text[i]);
			++i;
		}
		return sb.ToString();
	}

	// Printed width of a single line (markup excluded).
	public static float CalculateLineWidth(string line)
	{
		float w = 0f;
		for (int i = 0; i < line.Length; )
		{
			int symbol = ParseSymbol(line, i);
			if (symbol > 0) { i += symbol; continue; }
			w += GetGlyphWidth(line[i]);
			++i;
		}
		return w;
	}

	// Printed size of already-wrapped text: the widest line by the number of lines.
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text))
			return Vector2.zero;
		string[] lines = text.Split('\n');
		float maxWidth = 0f;
		for (int i = 0; i < lines.Length; ++i)
			maxWidth = Mathf.Max(maxWidth, CalculateLineWidth(lines[i]));
		return new Vector2(maxWidth, lines.Length * finalLineHeight);
	}

	// Wraps the text to rectWidth, breaking at spaces where it can (a word longer than a line is cut), and stops at
	// maxLines / rectHeight. The space at a break becomes the line break, so the character count is always kept.
	// Returns false when not all of the text fits.
	public static bool WrapText(string text, out string finalText, bool keepCharCount = false)
	{
		if (string.IsNullOrEmpty(text))
		{
			finalText = string.Empty;
			return true;
		}
		int lineLimit = (finalLineHeight > 0f) ? Mathf.FloorToInt(rectHeight / finalLineHeight) : int.MaxValue;
		if (maxLines > 0)
			lineLimit = Mathf.Min(lineLimit, maxLines);
		if (lineLimit < 1)
		{
			finalText = string.Empty;
			return false;
		}

		StringBuilder sb = new StringBuilder(text.Length);
		int lineCount = 1;
		float lineWidth = 0f;
		int lineStart = 0;          // index in sb where the current line starts
		int lastSpace = -1;         // index in sb of the last space of the current line
		float widthAtSpace = 0f;    // line width up to and including that space

		for (int i = 0; i < text.Length; )
		{
			int symbol = ParseSymbol(text, i);
			if (symbol > 0)
			{
				sb.Append(text, i, symbol);
				i += symbol;
				continue;
			}
			char ch = text[i];
			if (ch == '\n')
			{
				if (lineCount == lineLimit) { finalText = sb.ToString(); return false; }
				sb.Append('\n');
				++lineCount;
				lineWidth = 0f;
				lineStart = sb.Length;
				lastSpace = -1;
				++i;
				continue;
			}
			float w = GetGlyphWidth(ch);
			if (lineWidth + w > rectWidth && sb.Length > lineStart)
			{
				if (lineCount == lineLimit) { finalText = sb.ToString().TrimEnd(' '); return false; }
				++lineCount;
				if (ch == ' ')
				{
					// The space at the break becomes the line break.
					sb.Append('\n');
					lineWidth = 0f;
					lineStart = sb.Length;
					lastSpace = -1;
					++i;
					continue;
				}
				if (lastSpace > lineStart)
				{
					sb[lastSpace] = '\n';
					lineStart = lastSpace + 1;
					lineWidth -= widthAtSpace;
				}
				else
				{
					sb.Append('\n');
					lineStart = sb.Length;
					lineWidth = 0f;
				}
				lastSpace = -1;
			}
			if (ch == ' ')
			{
				lastSpace = sb.Length;
				widthAtSpace = lineWidth + w;
			}
			sb.Append(ch);
			lineWidth += w;
			++i;
		}
		finalText = sb.ToString();
		return true;
	}

	// "RRGGBB" hex of the colour, the form [..] markup uses.
	public static string EncodeColor(Color c)
	{
		int r = Mathf.Clamp(Mathf.RoundToInt(c.r * 255f), 0, 255);
		int g = Mathf.Clamp(Mathf.RoundToInt(c.g * 255f), 0, 255);
		int b = Mathf.Clamp(Mathf.RoundToInt(c.b * 255f), 0, 255);
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}
}
