using UnityEngine;

/// <summary>
/// Lays out its children in a row (or a column): the active children whose control is visible are
/// put one after another with Spacing between them, aligned by alignment.
/// </summary>
public class UIControlsGroup : CachedMonoBehaviour
{
	public enum Alignment
	{
		CENTER = 0,
		LEFT
	}

	public Alignment alignment = Alignment.CENTER;

	/// <summary>
	/// Lays the children out from top to bottom instead of from left to right.
	/// </summary>
	public bool Vertical;

	public float Spacing = 8.0f;

	/// <summary>
	/// Size of a child along the layout when it has neither a collider nor a widget to measure.
	/// </summary>
	public float DefaultCellSize = 64.0f;

	/// <summary>
	/// Places the children now. bIncludeHidden also places children whose control is hidden.
	/// </summary>
	public void Reposition(bool bIncludeHidden = false)
	{
		Transform parent = CachedTransform;
		int count = parent.childCount;
		Transform[] children = new Transform[count];
		float[] sizes = new float[count];
		int used = 0;
		float total = 0.0f;
		for (int i = 0; i < count; i++)
		{
			Transform child = parent.GetChild(i);
			if (!child.gameObject.activeSelf)
				continue;
			UIControl control = child.GetComponent<UIControl>();
			if (control != null && !control.Visible && !bIncludeHidden)
				continue;
			children[used] = child;
			sizes[used] = measure(child);
			total += sizes[used];
			used++;
		}
		if (used == 0)
			return;
		total += Spacing * (used - 1);
		float position = (alignment == Alignment.LEFT) ? 0.0f : -total * 0.5f;
		for (int i = 0; i < used; i++)
		{
			float center = position + sizes[i] * 0.5f;
			if (Vertical)
				Useful.RepositionY(children[i], -center);
			else
				Useful.RepositionX(children[i], center);
			position += sizes[i] + Spacing;
		}
	}

	private float measure(Transform child)
	{
		BoxCollider2D collision = child.GetComponent<BoxCollider2D>();
		if (collision != null)
			return Vertical ? collision.size.y : collision.size.x;
		UIWidget widget = child.GetComponentInChildren<UIWidget>();
		if (widget != null)
			return Vertical ? widget.height : widget.width;
		return DefaultCellSize;
	}
}
