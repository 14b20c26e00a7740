using UnityEngine;

/// <summary>
/// Base of the game's own UI controls (buttons, list items, characteristics). It keeps the control's
/// visibility, its click collider and the NGUI click message, which it hands to onClick.
/// </summary>
public class UIControl : CachedMonoBehaviour
{
	/// <summary>
	/// The visibility state behind Visible; derived controls read and write it in their own setters.
	/// </summary>
	protected bool bVisible = true;

	private BoxCollider2D boxCollision;

	/// <summary>
	/// The collider that takes the control's clicks. One is added when the object has none, as a
	/// clickable NGUI object needs it.
	/// </summary>
	public BoxCollider2D BoxCollision
	{
		get
		{
			if (boxCollision == null)
			{
				boxCollision = GetComponent<BoxCollider2D>();
				if (boxCollision == null)
				{
					boxCollision = CachedGameObject.AddComponent<BoxCollider2D>();
				}
			}
			return boxCollision;
		}
	}

	/// <summary>
	/// Shows or hides the control: its widgets are enabled or disabled and the collider follows.
	/// </summary>
	public virtual bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			if (bVisible != value)
			{
				bVisible = value;
				UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
				for (int i = 0; i < widgets.Length; i++)
				{
					widgets[i].Visible = bVisible;
				}
				BoxCollision.enabled = bVisible;
				onVisibilityChange();
			}
		}
	}

	/// <summary>
	/// The drawing depth of the control: the lowest depth among its widgets (0 when it has none).
	/// </summary>
	public virtual int Depth
	{
		get
		{
			UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
			if (widgets.Length == 0)
			{
				return 0;
			}
			int depth = widgets[0].depth;
			for (int i = 1; i < widgets.Length; i++)
			{
				depth = Mathf.Min(depth, widgets[i].depth);
			}
			return depth;
		}
	}

	/// <summary>
	/// Called when the control is clicked and visible.
	/// </summary>
	public virtual void onClick()
	{
	}

	/// <summary>
	/// NGUI's click message (UICamera sends it to the object under the touch). Code clicks the
	/// control the same way: gameObject.SendMessage("OnClick").
	/// </summary>
	private void OnClick()
	{
		if (bVisible && !UI.IsInputBlocked)
		{
			onClick();
		}
	}

	protected virtual void Awake()
	{
		// The collider follows the initial visibility.
		if (boxCollision == null)
		{
			boxCollision = GetComponent<BoxCollider2D>();
		}
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Hook for derived controls after the visibility changed: the collider is kept in step.
	/// </summary>
	protected virtual void onVisibilityChange()
	{
		if (boxCollision != null)
		{
			boxCollision.enabled = bVisible;
		}
	}
}
