// Replacement for NGUI's UILabel: a text widget. Its printed size is worked out by NGUIText's plain glyph measure.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] private string mText = string.Empty;
	[SerializeField] private int mFontSize = 16;
	[SerializeField] private Font mTrueTypeFont;
	[SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
	[SerializeField] private int mMaxLineCount = 0;
	[SerializeField] private int mSpacingY = 0;

	private UIFontAlias mAlias;
	private bool mShouldBeProcessed = true;
	private string mProcessedText = string.Empty;
	private Vector2 mCalculatedSize = Vector2.zero;

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = string.Empty;
			if (mText == value) return;
			mText = value;
			MarkAsChanged();
			ProcessAndResize();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			value = Mathf.Clamp(value, 0, 256);
			if (mFontSize == value) return;
			mFontSize = value;
			MarkAsChanged();
			ProcessAndResize();
		}
	}

	// The size the font was made for; with dynamic fonts that is the label's own size.
	public int defaultFontSize { get { return mFontSize; } }

	public Font trueTypeFont
	{
		get { return mTrueTypeFont; }
		set
		{
			if (mTrueTypeFont == value) return;
			mTrueTypeFont = value;
			MarkAsChanged();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			if (mOverflow == value) return;
			mOverflow = value;
			MarkAsChanged();
			ProcessAndResize();
		}
	}

	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set
		{
			if (mMaxLineCount == value) return;
			mMaxLineCount = Mathf.Max(value, 0);
			MarkAsChanged();
			ProcessAndResize();
		}
	}

	public int spacingY
	{
		get { return mSpacingY; }
		set
		{
			if (mSpacingY == value) return;
			mSpacingY = value;
			MarkAsChanged();
			ProcessAndResize();
		}
	}

	// The font setting the label follows; setting one applies its font and size, null leaves the label's own.
	public UIFontAlias Alias
	{
		get { return mAlias; }
		set
		{
			mAlias = value;
			if (value != null)
			{
				if (value.trueTypeFont != null) trueTypeFont = value.trueTypeFont;
				if (value.fontSize > 0) fontSize = value.fontSize;
			}
		}
	}

	// The text as printed: wrapped to the label's width and cut to its lines.
	public string processedText
	{
		get
		{
			if (mShouldBeProcessed) ProcessText();
			return mProcessedText;
		}
	}

	public Vector2 printedSize
	{
		get
		{
			if (mShouldBeProcessed) ProcessText();
			return mCalculatedSize;
		}
	}

	public override void MarkAsChanged()
	{
		mShouldBeProcessed = true;
		base.MarkAsChanged();
	}

	public override void SetDimensions(int w, int h)
	{
		int oldWidth = width;
		int oldHeight = height;
		base.SetDimensions(w, h);
		if (oldWidth != width || oldHeight != height)
			mShouldBeProcessed = true;
	}

	// Fills NGUIText with this label's settings.
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.fontScale = 1f;
		NGUIText.spacingX = 0;
		NGUIText.spacingY = mSpacingY;
		NGUIText.dynamicFont = mTrueTypeFont;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.rectWidth = (mOverflow == Overflow.ResizeFreely) ? 1000000f : width;
		NGUIText.rectHeight = (mOverflow == Overflow.ResizeFreely || mOverflow == Overflow.ResizeHeight) ? 1000000f : height;
		NGUIText.Update(false);
	}

	private void ProcessText()
	{
		mShouldBeProcessed = false;
		UpdateNGUIText();
		string wrapped;
		NGUIText.WrapText(mText, out wrapped, true);
		mProcessedText = wrapped;
		mCalculatedSize = NGUIText.CalculatePrintedSize(wrapped);
	}

	// Labels that size themselves to their text take the new size.
	private void ProcessAndResize()
	{
		if (mOverflow != Overflow.ResizeFreely && mOverflow != Overflow.ResizeHeight)
			return;
		ProcessText();
		int w = (mOverflow == Overflow.ResizeFreely) ? Mathf.CeilToInt(mCalculatedSize.x) : width;
		int h = Mathf.CeilToInt(mCalculatedSize.y);
		base.SetDimensions(w, h);
	}
}
