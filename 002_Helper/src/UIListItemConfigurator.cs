/// <summary>
/// The data of one list entry. A UIList binds it to one of its controls when the entry comes into
/// view, and UpdateData copies the data onto that control.
/// </summary>
public class UIListItemConfigurator<T> where T : UIControl
{
	/// <summary>
	/// Identifies the entry in its list (see UIList.GetItemByID).
	/// </summary>
	public object UniqueID;

	/// <summary>
	/// The control showing the entry, or null while the entry is out of view.
	/// </summary>
	public T CachedControl;

	public virtual void UpdateData(T control, bool bForced)
	{
		CachedControl = control;
	}
}
