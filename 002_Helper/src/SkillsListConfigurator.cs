using UnityEngine;

public class SkillsListConfigurator : UIListItemConfigurator<UISkillButton> {
			
				

	public Skill CurrentSkill;	
	public SkillsWindow Owner;



	/// <summary>
	/// Syncs a recycled button with the skill it now stands for: check state, learned phase, icon,
	/// lock overlay and cost text.
	/// </summary>
	public override void UpdateData(UISkillButton control, bool bForced) {
		base.UpdateData(control, bForced);
		
		// The skill object is compared by reference with the owning window's current selection.
		bool isSkillChecked = (CurrentSkill as object) == Owner.CheckedButtonData;
	
		if (control.IsChecked != isSkillChecked) {
			// The handler is detached while the state is changed in code, so the window's
			// selection handler is not run for this sync, and is then restored.
			System.Action<UICheckButton> onCheckAction = control.onCheckAction;
			
			control.onCheckAction = null;							
			control.IsChecked = isSkillChecked;								
			control.onCheckAction = onCheckAction;
		}

		bool isSkillLeanred = GlobalPlayerData.S.IsSkillLearned(CurrentSkill.ID);
		control.Phase = isSkillLeanred ? (int)SkillButtonPhases.LEARNED : (int)SkillButtonPhases.DEFAULT;
						
		control.DynamicIconSubFolder = "Skills";
		control.DynamicIcon = CurrentSkill.IconName;
		control.CurrentSkill = CurrentSkill;
		control.UserData = CurrentSkill;
		// The overlay shows only for a skill that is not learned and that IsLocked reports as
		// locked for the current player.
		control.InactiveStateOverlay.Visible = !isSkillLeanred && CurrentSkill.IsLocked(GameClient.player);			
		control.Text = CurrentSkill.SkillPointsCost.ToString();
	}	
	
	
	
	/// <summary>
	/// Values are passed as the button's Phase index.
	/// </summary>
	enum SkillButtonPhases : int {
		DEFAULT = 0,
		LEARNED = 1,
	}	
}
