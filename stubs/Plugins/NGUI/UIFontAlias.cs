// Replacement for the toolkit's font alias: a named font setting (font and size) a UILabel can take through its Alias.
using UnityEngine;

public class UIFontAlias : MonoBehaviour
{
	public Font trueTypeFont;
	public int fontSize = 0;
}
