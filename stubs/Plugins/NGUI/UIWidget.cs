// Replacement for NGUI's UIWidget: a rectangle of the UI (size, pivot, colour, depth) that belongs to the nearest UIPanel above it.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;

	public int minWidth = 2;
	public int minHeight = 2;

	private UIPanel mPanel;
	private int mChangeCount;

	// Drawn or hidden: this build of the toolkit shows or hides a widget through its enabled state.
	public bool Visible
	{
		get { return enabled; }
		set { enabled = value; }
	}

	public Color color
	{
		get { return mColor; }
		set
		{
			if (mColor != value)
			{
				mColor = value;
				MarkAsChanged();
			}
		}
	}

	public override float alpha
	{
		get { return mColor.a; }
		set
		{
			if (mColor.a != value)
			{
				mColor.a = value;
				MarkAsChanged();
			}
		}
	}

	// The alpha the widget is drawn with: its own times its panel's.
	public float finalAlpha
	{
		get { return (panel != null) ? mColor.a * panel.alpha : mColor.a; }
	}

	public bool isVisible
	{
		get { return enabled && cachedGameObject.activeInHierarchy && finalAlpha > 0.001f; }
	}

	public int depth
	{
		get { return mDepth; }
		set
		{
			if (mDepth != value)
			{
				mDepth = value;
				MarkAsChanged();
			}
		}
	}

	public int width
	{
		get { return mWidth; }
		set { SetDimensions(value, mHeight); }
	}

	public int height
	{
		get { return mHeight; }
		set { SetDimensions(mWidth, value); }
	}

	public Vector2 localSize
	{
		get { return new Vector2(mWidth, mHeight); }
	}

	// Changing the pivot keeps the widget's rectangle where it was by moving its transform, as the toolkit does.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value)
				return;
			Vector2 before = GetPivotOffset(mPivot);
			Vector2 after = GetPivotOffset(value);
			mPivot = value;
			Transform t = cachedTransform;
			Vector3 pos = t.localPosition;
			Vector3 scale = t.localScale;
			pos.x = Mathf.Round(pos.x + (after.x - before.x) * mWidth * scale.x);
			pos.y = Mathf.Round(pos.y + (after.y - before.y) * mHeight * scale.y);
			t.localPosition = pos;
			MarkAsChanged();
		}
	}

	public Vector2 pivotOffset { get { return GetPivotOffset(mPivot); } }

	// The panel the widget belongs to: the nearest UIPanel on it or above it.
	public UIPanel panel
	{
		get
		{
			if (mPanel == null)
				mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject);
			return mPanel;
		}
	}

	// How many times the widget was changed since it was made (what a redraw would look at).
	public int changeCount { get { return mChangeCount; } }

	public static Vector2 GetPivotOffset(Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == Pivot.Top || pv == Pivot.Center || pv == Pivot.Bottom) v.x = 0.5f;
		else if (pv == Pivot.TopRight || pv == Pivot.Right || pv == Pivot.BottomRight) v.x = 1f;
		if (pv == Pivot.Left || pv == Pivot.Center || pv == Pivot.Right) v.y = 0.5f;
		else if (pv == Pivot.TopLeft || pv == Pivot.Top || pv == Pivot.TopRight) v.y = 1f;
		return v;
	}

	public virtual void SetDimensions(int w, int h)
	{
		w = Mathf.Max(w, minWidth);
		h = Mathf.Max(h, minHeight);
		if (mWidth != w || mHeight != h)
		{
			mWidth = w;
			mHeight = h;
			MarkAsChanged();
		}
	}

	public virtual void MarkAsChanged()
	{
		++mChangeCount;
	}

	protected override void OnEnable()
	{
		mPanel = null;
		UIPanel p = panel;
		if (p != null && !p.widgets.Contains(this))
			p.widgets.Add(this);
		MarkAsChanged();
	}

	protected override void OnDisable()
	{
		if (mPanel != null)
			mPanel.widgets.Remove(this);
		mPanel = null;
	}
}
