using UnityEngine;


/// <summary>
/// Конфигуратор списка с элементами в окне журнала.
/// </summary>

public class LogEntriesListConfigurator : UIListItemConfigurator<UILogItem>
{
	/// <summary>
	/// Запись.
	/// </summary>
	public LogEntry Entry;

	/// <inheritdoc/>
	public override void UpdateData(UILogItem control, bool bForced)
	{
		base.UpdateData(control, bForced);

		// The entry is pushed on every update, forced or not, so a reused control always shows its
		// current entry.
		control.SetData(Entry);
	}
}
