using UnityEngine;

/// <summary>
/// A list of entries (T2) shown through a fixed set of controls (T1) made from the view's item prefab:
/// the controls show the entries from the scroll position on, laid out on the view's grid, and the
/// controls without an entry are hidden. While IsLocked, changes are only recorded; unlocking shows them.
/// </summary>
public class UIList<T1, T2> where T1 : UIControl where T2 : UIListItemConfigurator<T1>
{
	private readonly UIListView view;
	private readonly BetterList<T2> items = new BetterList<T2>();
	private readonly BetterList<T1> controlsList = new BetterList<T1>();
	private readonly BetterList<T2> visibleItemsList = new BetterList<T2>();
	private int firstRow;
	private int savedFirstRow;
	private bool bLocked;
	private bool bVisible = true;

	public UIList(UIListView view)
	{
		this.view = view;
		createControls(Mathf.Max(1, view.Rows) * columns);
		refresh(true);
	}

	public UIListView View
	{
		get
		{
			return view;
		}
	}

	/// <summary>
	/// The controls of the list, shown or not.
	/// </summary>
	public BetterList<T1> ControlsList
	{
		get
		{
			return controlsList;
		}
	}

	/// <summary>
	/// The entries bound to a control at the moment, in display order.
	/// </summary>
	public BetterList<T2> VisibleItemsList
	{
		get
		{
			return visibleItemsList;
		}
	}

	public int ItemsCount
	{
		get
		{
			return items.size;
		}
	}

	public float ItemHeight
	{
		get
		{
			return view.ItemHeight;
		}
	}

	public T2 this[int index]
	{
		get
		{
			return items[index];
		}
	}

	public bool IsLocked
	{
		get
		{
			return bLocked;
		}
		set
		{
			bLocked = value;
			if (!bLocked)
			{
				refresh(true);
			}
		}
	}

	public bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			bVisible = value;
			view.CachedGameObject.SetActive(value);
		}
	}

	public void Add(T2 item)
	{
		items.Add(item);
		if (!bLocked)
		{
			refresh(false);
		}
	}

	public void Clear()
	{
		for (int i = 0; i < items.size; i++)
		{
			items.buffer[i].CachedControl = null;
		}
		items.Clear();
		visibleItemsList.Clear();
		if (!bLocked)
		{
			refresh(true);
		}
	}

	/// <summary>
	/// The entry of the key, or null. A null key names no entry: the shop's goods all have it.
	/// </summary>
	public T2 GetItemByID(object uniqueID)
	{
		for (int i = 0; i < items.size; i++)
		{
			if (uniqueID != null && Equals(items.buffer[i].UniqueID, uniqueID))
			{
				return items.buffer[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Shows the entry's data again on its control, if it is in view.
	/// </summary>
	public void UpdateItem(T2 item, bool bForced = true)
	{
		if (item != null && item.CachedControl != null && visibleItemsList.Contains(item))
		{
			item.UpdateData(item.CachedControl, bForced);
		}
	}

	public void UpdateItems()
	{
		for (int i = 0; i < visibleItemsList.size; i++)
		{
			UpdateItem(visibleItemsList.buffer[i], true);
		}
	}

	public void ResetScrolling()
	{
		firstRow = 0;
		if (!bLocked)
		{
			refresh(true);
		}
	}

	public void SaveScrollingPosition()
	{
		savedFirstRow = firstRow;
	}

	public void RestoreScrollingPosition()
	{
		firstRow = savedFirstRow;
		if (!bLocked)
		{
			refresh(true);
		}
	}

	/// <summary>
	/// Scrolls the least needed to bring the entry into view.
	/// </summary>
	public void ScrollToItem(T2 item)
	{
		int index = items.IndexOf(item);
		if (index < 0)
			return;
		int row = index / columns;
		if (row < firstRow)
		{
			firstRow = row;
		}
		else if (row >= firstRow + rows)
		{
			firstRow = row - rows + 1;
		}
		if (!bLocked)
		{
			refresh(true);
		}
	}

	/// <summary>
	/// Takes the number of rows again from the view (from its panel's clip height when it clips),
	/// makes the controls that are missing and shows the entries again.
	/// </summary>
	public void Reinitialize(bool bForced)
	{
		if (view.Panel != null && view.Panel.baseClipRegion.w > 0.0f && view.ItemHeight > 0.0f)
		{
			view.Rows = Mathf.Max(1, Mathf.CeilToInt(view.Panel.baseClipRegion.w / view.ItemHeight));
		}
		int needed = rows * columns;
		if (controlsList.size < needed)
		{
			createControls(needed - controlsList.size);
		}
		refresh(bForced);
	}

	private int rows
	{
		get
		{
			return Mathf.Max(1, Mathf.Min(view.Rows, controlsList.size / columns));
		}
	}

	private int columns
	{
		get
		{
			return Mathf.Max(1, view.Columns);
		}
	}

	private void createControls(int count)
	{
		for (int i = 0; i < count; i++)
		{
			GameObject controlObject = NGUITools.AddChild(view.CachedGameObject, view.ItemPrefab);
			if (!controlObject.activeSelf)
			{
				controlObject.SetActive(true);
			}
			T1 control = controlObject.GetComponent<T1>();
			if (control == null)
			{
				// The plainest prefab is an empty object: the control is put on it here.
				control = controlObject.AddComponent<T1>();
			}
			int index = controlsList.size;
			Useful.RepositionXY(control.CachedTransform, (index % columns) * view.ItemWidth, -(index / columns) * view.ItemHeight);
			controlsList.Add(control);
		}
	}

	/// <summary>
	/// Binds the entries from the scroll position on to the controls, in order.
	/// </summary>
	private void refresh(bool bForced)
	{
		int totalRows = (items.size + columns - 1) / columns;
		firstRow = Mathf.Clamp(firstRow, 0, Mathf.Max(0, totalRows - rows));
		for (int i = 0; i < visibleItemsList.size; i++)
		{
			visibleItemsList.buffer[i].CachedControl = null;
		}
		visibleItemsList.Clear();
		int first = firstRow * columns;
		for (int i = 0; i < controlsList.size; i++)
		{
			T1 control = controlsList.buffer[i];
			int index = first + i;
			if (i < rows * columns && index < items.size)
			{
				T2 item = items.buffer[index];
				control.Visible = true;
				item.UpdateData(control, bForced);
				visibleItemsList.Add(item);
			}
			else
			{
				control.Visible = false;
			}
		}
	}
}
