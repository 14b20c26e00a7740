using UnityEngine;

/// <summary>
/// The scene side of a UIList: the panel clipping the list, the item prefab, the scroll bar and the
/// grid (rows, columns, cell size) the list's controls are laid out on.
/// </summary>
public class UIListView : CachedMonoBehaviour
{
	/// <summary>
	/// The scroll bar beside the list: a background sprite and a thumb sprite.
	/// </summary>
	public class ListScrollBar : MonoBehaviour
	{
		public UISprite Background;
		public UISprite Foreground;

		public Transform cachedTransform
		{
			get
			{
				return transform;
			}
		}
	}

	public GameObject ItemPrefab;
	public UIPanel Panel;
	public ListScrollBar ScrollBar;

	/// <summary>
	/// Rows of controls shown at once.
	/// </summary>
	public int Rows = 5;
	public int Columns = 1;
	public float ItemWidth = 100.0f;
	public float ItemHeight = 100.0f;
}
