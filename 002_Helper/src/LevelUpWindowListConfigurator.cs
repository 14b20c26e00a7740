using UnityEngine;


/// <summary>
/// Конфигуратор списка с элементами окна используемыми для выбора пути улучшения репутации.
/// </summary>

public class LevelUpWindowListConfigurator : UIListItemConfigurator<UICustomButton>
{
	/// <summary>
	/// "Владелец" списка.
	/// </summary>
	public LevelUpWindow Owner;
	/// <summary>
	/// Предмет элемента списка.
	/// </summary>
	public Item CurrentItem;
	/// <summary>
	/// Умение элемента списка.
	/// </summary>
	public Skill CurrentSkill;

	/// <inheritdoc/>
	public override void UpdateData(UICustomButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		// An entry carries either an item or a skill. The item takes priority when both are set,
		// and one of them must be non-null or the icon line fails.
		if (CurrentItem != null) 
		{
			control.UserData = CurrentItem;
		}
		else
		{
			control.UserData = CurrentSkill;
		}
		
		control.DynamicIconSubFolder = CurrentItem != null ? "Items" : "Skills";
		control.DynamicIcon = CurrentItem != null ? CurrentItem.IconName : CurrentSkill.IconName;
		// Clicks go back to the owning window, which decides between the item window and the skill
		// window.
		control.onClickAction = Owner.OnItemClick;
	}
}
