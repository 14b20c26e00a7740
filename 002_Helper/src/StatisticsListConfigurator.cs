/*
 * Fills one statistics row with a title and a value, switching the value label to right alignment
 * at a fixed position when the value is longer than three characters.
 */
using UnityEngine;

public class StatisticsListConfigurator : UIListItemConfigurator<UICharacteristic> {
			
	public string Title;
	public string Value;
	
	
	
	
	public override void UpdateData(UICharacteristic control, bool bForced) {
		base.UpdateData(control, bForced);
		
		// Example: "1250" has length 4 and goes right-aligned at x 194; "42" stays centered at the
		// control's default position.
		bool bStatIsBig = Value.Length > 3;
		
		control.ValueLabel.pivot = bStatIsBig ? UIWidget.Pivot.Right : UIWidget.Pivot.Center;
		UI.RepositionX(control.ValueLabel, bStatIsBig ? 194f : control.DefaultValueLabelXPosition, true);
		
		control.NameLabel.text = Title;
		control.ValueLabel.text = Value;
	}
}
