/*
 * Builds the skills screen: mode buttons choose a skill group, the list shows the player's skills
 * in that group, and checking a skill button fills a details panel with title, cost, icon, status
 * and up to seven characteristic rows. CheckedButton and CheckedButtonData hold the single
 * selection; SkillsListConfigurator reads CheckedButtonData to keep recycled buttons checked
 * correctly. Learning through the action button rebuilds the list and the panel. skillsList is
 * created in Awake, so Start and every refill depend on that having run first.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillsWindow : UIWindow {
		
	/// <summary>
	/// Fixed number of characteristic rows; entries past this count are not displayed.
	/// </summary>
	const int CharacteristicsLimit = 7;
	
	public UIListView SkillsListView;	
	public UIControlsGroup CharacteristicsGroup;
	public UIControlsGroup ModeButtonsGroup;
	
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	public UISprite SelectedSkillBackground;
	public UITexture SelectedSkillIcon;	
	
	public UILabel HeaderLabel;
	public UILabel SelectedSkillTitleLabel;
	public UILabel SelectedSkillCostLabel;
	public UILabel StatusLabel;
	public UILabel PlayerSkillPointsLabel;
	
	public GameObject CharacteristicPrefab;
	public GameObject ModeButtonPrefab;
	
	public Color SkillPointsColor = Color.white;		
	public Color NeutralStatusColor = Color.white;		
	public Color WarningStatusColor = Color.red;		
	
		
	
	
	
	UIList<UISkillButton, SkillsListConfigurator> skillsList;
	
	/// <summary>
	/// Starts at the enum's default value, which decides which mode button is checked first.
	/// </summary>
	Skill.Groups CurrentGroup;
	UICheckButton CheckedButton {get; set;}
	/// <summary>
	/// Public so list configurators can compare their skill against the selection.
	/// </summary>
	public object CheckedButtonData {get; private set;}
		
	BetterList<string> characteristicsNames = new BetterList<string>();
	BetterList<string> characteristicsValues = new BetterList<string>();
	BetterList<UICharacteristic> characteristicList = new BetterList<UICharacteristic>();
	
	string skillPointsColorString = string.Empty;
	
	public static System.Action OnClosed = null;
	
	
	
	
	
	protected override void Awake() {
		base.Awake();
		

		skillsList = new UIList<UISkillButton, SkillsListConfigurator>(SkillsListView);				
		// NGUI color markup, for example "[ffffff]" for white; text using it ends with "[-]" to
		// restore the previous color.
		skillPointsColorString = "[" + NGUIText.EncodeColor(SkillPointsColor) + "]";
		
		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;			
		
		updateSkillPoints();
	}
	
	
	void Start() {
		ActionButton.Text = Locale.Instance.Get("UI/Skills/Learn");
		HeaderLabel.text = Locale.Instance.Get("UI/Skills/Header");
		
		SelectedSkillTitleLabel.Visible = false;
		SelectedSkillCostLabel.Visible = false;		
		SelectedSkillBackground.Visible = false;
		SelectedSkillIcon.Visible = false;
		StatusLabel.Visible = false;
		
		// Creates the rows once; updateCharacteristics later rewrites their text instead of adding
		// rows.
		for (int i=1; i<=CharacteristicsLimit; i++) {	
			UICharacteristic characteristic = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);		
			characteristic.NameLabel.text = string.Empty;
			characteristic.ValueLabel.text = string.Empty;
			characteristicList.Add(characteristic);
		}
			
		addModeButton(Skill.Groups.WEAPON);
		addModeButton(Skill.Groups.POWER);
		addModeButton(Skill.Groups.SURVIVAL);
			
		CharacteristicsGroup.Reposition(true);
		ModeButtonsGroup.Reposition(true);
		
		fillSkillsList();
	}
	
	
	protected override void OnDestroy() {
		base.OnDestroy();		
		UITexturesManager.Unload(SelectedSkillIcon);
	}
	
	
	
	
	void addModeButton(Skill.Groups group) {		
		UICheckButton modeButton = UI.AddUIObject<UICheckButton>(ModeButtonsGroup.CachedGameObject, ModeButtonPrefab);
		
		modeButton.UserData = group;
		modeButton.IsChecked = CurrentGroup == group;

		switch (group) {
			case Skill.Groups.POWER: modeButton.Text = Locale.Instance.Get("UI/Skills/Groups/Power"); break;
			case Skill.Groups.SURVIVAL: modeButton.Text = Locale.Instance.Get("UI/Skills/Groups/Survival"); break;
			case Skill.Groups.WEAPON: modeButton.Text = Locale.Instance.Get("UI/Skills/Groups/Weapon"); break;
		}

		modeButton.onCheckAction = onModeButtonCheck;
	}
	
	
	
	
	void LateUpdate() {	
	}


	
	/// <summary>
	/// Used after learning a skill to rebuild the list and redraw the point total.
	/// </summary>
	public void Refresh() {
		fillSkillsList();		
		updateSkillPoints();
	}

	
	
	void fillSkillsList() {
		// The list is locked and its scroll position saved so clearing and refilling does not move
		// the view.
		skillsList.SaveScrollingPosition();
		skillsList.IsLocked = true;
		
		skillsList.Clear();
		
		// Re-hooks the selection handler on every pooled control, including ones that will be
		// reused for new items.
		for (int i=0; i<skillsList.ControlsList.size; i++) {
			UISkillButton skillButton = skillsList.ControlsList.buffer[i];
			skillButton.onCheckAction = onSlotButtonCheck;
		}
		
		// Nothing selected counts as valid; otherwise the selection must be found again among the
		// current group's skills.
		bool bAvailableSkill = CheckedButton == null;
			
		List<Skill> playerSkillList = PlayerSkills.S.SkillsList;
		
		for (int i=0; i<playerSkillList.Count; i++) {
			Skill skill = playerSkillList[i] as Skill;
			
			if (skill.Group != CurrentGroup) continue;

            SkillsListConfigurator skillConfigurator = new SkillsListConfigurator();

            skillConfigurator.CurrentSkill = skill;
			// The skill itself serves as the item's identity.
			skillConfigurator.UniqueID = skill;			
			skillConfigurator.Owner = this;
			
			skillsList.Add(skillConfigurator);	
			
			if (!bAvailableSkill && skill == CheckedButtonData) bAvailableSkill = true;
		}
		
		skillsList.RestoreScrollingPosition();		
		skillsList.IsLocked = false;
		
		// A selection outside the rebuilt group is dropped: a still-checked button is unchecked,
		// and stale data with no checked button is cleared and the panel refreshed.
		if (!bAvailableSkill) {
			if (CheckedButton.IsChecked) {
				CheckedButton.IsChecked = false;
			} else if (CheckedButtonData != null) {
				CheckedButtonData = null;
				updateCharacteristics();
			}
		}
	}
	
	
	void updateSkillPoints() {
		// Example: with white markup and 12 points the text is the localized prefix followed by
		// "[ffffff]12[-]".
		PlayerSkillPointsLabel.text = Locale.Instance.Get("UI/SkillPoints") + " " + skillPointsColorString + GlobalPlayerData.S.SkillPoints + "[-]";
	}
	
	
	/// <summary>
	/// Keeps a single selection across the list. If unchecking the previous button re-enters this
	/// handler, that call clears the state first, and the assignments below then record the new
	/// button and its skill.
	/// </summary>
	void onSlotButtonCheck(UICheckButton button) {
		if (button.IsChecked) {
			if (CheckedButton != null && CheckedButton != button) CheckedButton.IsChecked = false;
			CheckedButton = button;		
			CheckedButtonData = button.UserData;
		} else if (!button.IsChecked && CheckedButton == button) {
			CheckedButton = null;		
			CheckedButtonData = null;
		}
		
		updateCharacteristics();
	}
	
	
	
	/// <summary>
	/// Unchecking a mode button does nothing; only the newly checked group triggers a rebuild.
	/// </summary>
	void onModeButtonCheck(UICheckButton button) {		
		if (button.IsChecked) {
			CurrentGroup = (Skill.Groups)button.UserData;
			
			if (CheckedButton != null) CheckedButton.IsChecked = false;
			
			skillsList.Clear();
			// Scrolling is reset before the refill so the new group does not keep the old group's
			// position.
			skillsList.ResetScrolling();
			
			fillSkillsList();
			
			SelectedSkillTitleLabel.Visible = false;
			SelectedSkillCostLabel.Visible = false;		
			SelectedSkillBackground.Visible = false;
			SelectedSkillIcon.Visible = false;
			ActionButton.Visible = false;
			StatusLabel.Visible = false;
		}
	}
	
	
	
	/// <summary>
	/// Redraws the details panel from the current selection; with no selection it hides the panel
	/// and blanks every characteristic row.
	/// </summary>
	void updateCharacteristics() {
		characteristicsNames.Clear();
		characteristicsValues.Clear();
				
		Skill skill = CheckedButton != null ? (Skill)CheckedButtonData : null;
			
		if (CheckedButton == null || skill == null) {
			SelectedSkillTitleLabel.Visible = false;
			SelectedSkillCostLabel.Visible = false;		
			SelectedSkillBackground.Visible = false;
			SelectedSkillIcon.Visible = false;
			ActionButton.Visible = false;
			StatusLabel.Visible = false;
		} else {	
			bool bLearned = GlobalPlayerData.S.IsSkillLearned(skill.ID);

			ActionButton.Visible = true;
            // Learning is blocked for skills already learned and for ones IsLocked reports as
            // locked.
            ActionButton.IsDisabled = bLearned || skill.IsLocked(GameClient.player);
			
			// Only the first matching reason is shown, in this order: learned, not enough points,
			// player level too low, prerequisite missing.
			if (bLearned) {
				StatusLabel.text = Locale.Instance.Get("UI/Skills/SkillIsLearned");
				StatusLabel.color = NeutralStatusColor;	
				StatusLabel.Visible = true;
			} else if (skill.IsNotEnoughPoints(GameClient.player)) {
				StatusLabel.text = Locale.Instance.Get("UI/Skills/NotEnoughSkillPoints");
				StatusLabel.color = WarningStatusColor;			
				StatusLabel.Visible = true;
			} else if (skill.IsLockedByPlayerLevel(GameClient.player)) {
				StatusLabel.text = Locale.Instance.Get("UI/Skills/LockedBecauseLevelIsTooLow") + " " + skill.RequiredLevel;
				StatusLabel.color = WarningStatusColor;
				StatusLabel.Visible = true;
			} else if (skill.IsLockedByPrerequisiteSkill(GameClient.player)) {
				Skill prerequisiteSkill = PlayerSkills.S.GetSkill(skill.RequiredSkillID);
				// Falls back to "???" when the prerequisite skill cannot be found.
				string prerequisiteSkillName = prerequisiteSkill != null ? string.Format(Locale.Instance.Get(prerequisiteSkill.LocalizationKey), UI.ConvertToRoman(prerequisiteSkill.Rank)) : "???";
				
				StatusLabel.text = Locale.Instance.Get("UI/Skills/LockedBecausePrerequisiteSkillNotLearned") + " " + prerequisiteSkillName;
				StatusLabel.color = WarningStatusColor;
				StatusLabel.Visible = true;
			}
						
			skill.GetCharacteristics(ref characteristicsNames, ref characteristicsValues);
			
			SelectedSkillCostLabel.text = Locale.Instance.Get("UI/Skills/Cost") + " " + skillPointsColorString + skill.SkillPointsCost + "[-]";
			SelectedSkillCostLabel.Visible = true;
									
			SelectedSkillTitleLabel.text = string.Format(Locale.Instance.Get(skill.LocalizationKey), UI.ConvertToRoman(skill.Rank));
			SelectedSkillTitleLabel.Visible = true;
								
			UI.LoadDynamicTexture(SelectedSkillIcon, "/Skills/" + skill.IconName);
			SelectedSkillIcon.Visible = true;
			
			SelectedSkillBackground.Visible = true;
		}
		
		// Rows past the number of characteristics are blanked; characteristics past the row count
		// are not shown.
		for (int i=0; i<characteristicList.size; i++) {
			UICharacteristic characteristic = characteristicList.buffer[i];
			
			characteristic.NameLabel.text = i < characteristicsNames.size ? characteristicsNames.buffer[i] : string.Empty;				
			characteristic.ValueLabel.text = i < characteristicsValues.size ? characteristicsValues.buffer[i] : string.Empty;				
		}		
	}
	
	
	
	
	/// <summary>
	/// After learning, Refresh rebuilds the list and points, and updateCharacteristics redraws the
	/// panel with the learned status.
	/// </summary>
	void onActionButtonClick(UICustomButton button) {
		Skill skill = CheckedButtonData as Skill;
		if (skill != null) {
			GameClient.player.LearnSkill(skill);
			Refresh();
			updateCharacteristics();
		}
	}
	
	
	void onCloseButtonClick(UICustomButton button) {
		this.Close(AnimationTypes.FADE_AND_SCALE);
	}
	
	
	
	/// <summary>
	/// Passes a pending OnClosed to the window manager once and clears it before the base close.
	/// </summary>
	public override void Close(AnimationTypes animationType) {
		if (OnClosed != null) {
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}
}
