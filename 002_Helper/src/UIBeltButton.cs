/*
 * A belt slot button that keeps its progress bar's visibility in step with its own and loads icons
 * from the "Items" folder.
 */
using UnityEngine;

public class UIBeltButton: UICustomButton
{
	public UICustomProgressBar ProgressBar;
	public Item CurrentItem;
	
	public override bool Visible
	{
		set
		{
			ProgressBar.Visible = value;
			base.Visible = value;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		DynamicIconSubFolder = "Items";
	}
}
