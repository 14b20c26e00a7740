// Replacement for NGUI's UIAnchor: keeps its object at a side or corner of the UI root's area (plus offsets).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;
	public bool runOnlyOnce = true;

	private bool mStarted = false;

	private void Start()
	{
		ForceStart();
	}

	// Places the object now instead of waiting for its first frame.
	public void ForceStart()
	{
		mStarted = true;
		Reposition();
	}

	private void Update()
	{
		if (!mStarted || runOnlyOnce)
			return;
		Reposition();
	}

	// The UI area is centred on the root, activeWidth by activeHeight units; the object keeps its own depth (z).
	private void Reposition()
	{
		UIRoot root = UIRoot.Root;
		float w = root.activeWidth;
		float h = root.activeHeight;
		float x = 0f, y = 0f;
		if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = -w * 0.5f;
		else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = w * 0.5f;
		if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = h * 0.5f;
		else if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = -h * 0.5f;
		x += relativeOffset.x * w + pixelOffset.x;
		y += relativeOffset.y * h + pixelOffset.y;
		Transform t = transform;
		float z = t.localPosition.z;
		t.position = root.transform.TransformPoint(new Vector3(Mathf.Round(x), Mathf.Round(y), 0f));
		Vector3 local = t.localPosition;
		local.z = z;
		t.localPosition = local;
	}
}
