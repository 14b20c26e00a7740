// Replacement for NGUI's UIPanel: groups the widgets below it, with its own alpha, depth and clipping rectangle.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : UIRect
{
	public enum Clipping
	{
		None,
		TextureMask,
		SoftClip,
		ConstrainButDontClip,
	}

	public static List<UIPanel> list = new List<UIPanel>();

	// The widgets drawn by this panel (those enabled below it with no nearer panel).
	public List<UIWidget> widgets = new List<UIWidget>();

	[SerializeField] private float mAlpha = 1f;
	[SerializeField] private int mDepth = 0;
	[SerializeField] private Clipping mClipping = Clipping.None;
	[SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] private Vector2 mClipOffset = Vector2.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth == value) return;
			mDepth = value;
			list.Sort(CompareFunc);
		}
	}

	public Clipping clipping
	{
		get { return mClipping; }
		set { mClipping = value; }
	}

	// Clip rectangle: centre x, y and width, height.
	public Vector4 baseClipRegion
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public Vector2 clipSoftness
	{
		get { return mClipSoftness; }
		set { mClipSoftness = value; }
	}

	public Vector2 clipOffset
	{
		get { return mClipOffset; }
		set { mClipOffset = value; }
	}

	public static int CompareFunc(UIPanel a, UIPanel b)
	{
		if (a == b) return 0;
		if (a == null) return 1;
		if (b == null) return -1;
		return a.mDepth.CompareTo(b.mDepth);
	}

	protected override void OnEnable()
	{
		if (!list.Contains(this))
		{
			list.Add(this);
			list.Sort(CompareFunc);
		}
	}

	protected override void OnDisable()
	{
		list.Remove(this);
	}
}
