/*
 * Shows a details popup for the skill held in the static CurrentSkill: its title with the rank in
 * Roman numerals, its cost, its icon, a shortfall notice when the player lacks points, and its
 * first characteristic. CurrentSkill must be set before the window is created, because Awake reads
 * it at once; OnDestroy clears it. A full-screen highlight and collider track the screen size, and
 * a pending OnClosed callback is handed to the window manager on close.
 */
using UnityEngine;

public class SkillInfoWindow : UIWindow {
	
	public UICustomButton CloseButton;
		
	public UITexture SkillDynamicTexture;
	public UISprite Hilight;
	
	public UILabel HeaderLabel;
	public UILabel SkillTitleLabel;
	public UILabel SkillCostLabel;
	public UILabel SkillDescriptionLabel;
	public UILabel NotEnoughPointsLabel;
		
	BoxCollider2D BoxCollision;
	
	
	
	
	/// <summary>
	/// Set by the caller before opening; cleared in OnDestroy.
	/// </summary>
	public static Skill CurrentSkill;
	BetterList<string> characteristicsNames = new BetterList<string>();
	BetterList<string> characteristicsValues = new BetterList<string>();	
	
	/// <summary>
	/// Handed to UIWindowsManager.OnAnimationsEnd by Close and then cleared, so a later Close does
	/// not hand it over again.
	/// </summary>
	public static System.Action OnClosed = null;
	
	
	
	
	protected override void Awake() {
		base.Awake();
		
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		
		CloseButton.onClickAction = onCloseButtonClick;
		
		HeaderLabel.text = Locale.Instance.Get("UI/SkillInfo/Title");
		
		SkillCostLabel.text = CurrentSkill.SkillPointsCost.ToString();				
		SkillTitleLabel.text = string.Format(Locale.Instance.Get(CurrentSkill.LocalizationKey), UI.ConvertToRoman(CurrentSkill.Rank));
		
		// Example: with a cost of 5 and 3 points, the label is shown and reads a shortfall of 2;
		// with equal values it stays hidden.
		NotEnoughPointsLabel.Visible = CurrentSkill.SkillPointsCost > GlobalPlayerData.S.SkillPoints;
		if (NotEnoughPointsLabel.Visible) NotEnoughPointsLabel.text = string.Format(Locale.Instance.Get("UI/SkillInfo/NotEnoughSkillPoints"), (CurrentSkill.SkillPointsCost - GlobalPlayerData.S.SkillPoints).ToString());				
		
		UI.LoadDynamicTexture(SkillDynamicTexture, "/Skills/" + CurrentSkill.IconName);		
	}
	
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		UITexturesManager.Unload(SkillDynamicTexture);
		CurrentSkill = null;
	}
	
	
	
	
	void Start() {
		// Height is taken before the text changes so it can be compared with the printed height
		// afterwards.
		float previousSkillDescriptionLabelHeight = SkillDescriptionLabel.printedSize.y;
		
		// Only the first name/value pair is shown, so GetCharacteristics must yield at least one
		// entry.
		CurrentSkill.GetCharacteristics(ref characteristicsNames, ref characteristicsValues);		
		SkillDescriptionLabel.text = characteristicsNames[0] + " " + characteristicsValues[0];
				
		// Text as tall as or taller than the original layout is left-aligned; shorter text is
		// centered.
		SkillDescriptionLabel.pivot = SkillDescriptionLabel.printedSize.y >= previousSkillDescriptionLabelHeight ? UIWidget.Pivot.Left : UIWidget.Pivot.Center;
	}
	
	
	protected override void onScreenResize() {
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);						
		base.onScreenResize();
	}
	
	
	
	
	void onCloseButtonClick(UICustomButton button) {		
		this.Close(AnimationTypes.FADE_AND_SCALE);
	}
	
	
	public override void Close(AnimationTypes animationType) {
		if (OnClosed != null) {
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}
}
