/*
 * Fills a list button from CurrentItem, with its icon from the Items folder, its amount as text
 * and the item as UserData, and attaches ButtonClickCallback.
 */
using System;

public	class	RewardsListConfigurator : UIListItemConfigurator<UICustomButton>
{
	public	Item	CurrentItem;

	public	Action<UICustomButton> ButtonClickCallback;
	
	public	override void	UpdateData(UICustomButton control, bool bForced)
	{
		base.UpdateData(control, bForced);

		control.UserData = CurrentItem;
		control.DynamicIconSubFolder = "Items";
		control.DynamicIcon = CurrentItem.IconName;
		control.Text = CurrentItem.Amount.ToString();
		control.onClickAction = ButtonClickCallback;
	}
}
