/*
 * Stores the settings for one shortcut button entry and copies them onto the UICustomButton after
 * the base update runs. Icons are always looked up in the "Items" subfolder.
 */
using UnityEngine;

public class FuelShorcutConfigurator : UIListItemConfigurator<UICustomButton>
{
    public object UserData;

    public int Phase = -1;

    public bool IsClickable = true;

    public string IconName = string.Empty;

    public string Text = string.Empty;

    public string OverlayText = string.Empty;

    public override void UpdateData(UICustomButton control, bool bForced)
    {
        base.UpdateData(control, bForced);

        control.DynamicIconSubFolder = "Items";
        control.Phase = Phase;
        control.IsClickable = IsClickable;
        control.DynamicIcon = IconName;
        control.Text = Text;
        control.OverlayText = OverlayText;
        control.UserData = UserData;
    }
}
