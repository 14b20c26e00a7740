/*
 * A check button for choosing an adventure. Setting Adventure fills the title, description and
 * difficulty text from Locale, and switches phase, colors, icons and disabled state according to
 * the adventure's completed and locked flags. Awake records the default label colors that unlocked
 * adventures later restore, and loads the lock texture, which OnDestroy unloads.
 */
using UnityEngine;

public class UIAdventureButton : UICheckButton
{
	public UISprite CompletionIcon;
	public UITexture LockTexture;
	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel DifficultyLabel;
	public Color DisabledTitleColor;
	
	private MapDescription adventure;
	private bool bCompleted;
	private bool bLocked;
	private Color defaultTitleColor = Color.white;
	private Color defaultDescriptionColor = Color.white;
	private Color defaultDifficultyColor = Color.white;
	
	private enum Phases
	{
		DEFAULT = 0,
		CURRENT_ADVENTURE = 1
	}
	
	/// <summary>
	/// Child visuals follow the base visibility, and the completion and lock icons also need their
	/// flags, so hiding and then showing keeps them correct.
	/// </summary>
	public override bool Visible
	{
		get
		{
			return base.Visible;
		}
		set
		{
			if( base.Visible != value )
			{
				base.Visible = value;
				CompletionIcon.Visible = bVisible && bCompleted;
				LockTexture.Visible = bVisible && bLocked;
				TitleLabel.Visible = bVisible;
				DescriptionLabel.Visible = bVisible;
				DifficultyLabel.Visible = bVisible;
                onVisibilityChange();
			}
		}
	}
	
	/// <summary>
	/// Needs a non-null value. A locked adventure gets the DEFAULT phase, DisabledTitleColor on all
	/// three labels and IsDisabled; an unlocked one gets the CURRENT_ADVENTURE phase. Keys are
	/// built from the identifier, for example "Adventures/" + type + "/Title", and literal
	/// backslash-n sequences in the description become line breaks.
	/// </summary>
	public MapDescription Adventure
	{
		get
		{
			return adventure;
		}
		set
		{
			adventure = value;
			UserData = adventure;
			bCompleted = GlobalPlayerData.S.IsAdventureCompleted( adventure.ID );
			bLocked = adventure.IsLocked();
			string adventureType = MapIdentifiers.S.GetValue( adventure.ID );
            Phase = bLocked ? (int)Phases.DEFAULT : (int)Phases.CURRENT_ADVENTURE;
			TitleLabel.text = Locale.Instance.Get( "Adventures/" + adventureType + "/Title" );
			DescriptionLabel.text = Locale.Instance.Get( "Adventures/" + adventureType + "/Description" ).Replace( "\\n", "\n" );
			DifficultyLabel.text = Locale.Instance.Get( "Adventures/Difficulty/" + adventure.Difficulty );
			TitleLabel.color = bLocked ? DisabledTitleColor : defaultTitleColor;
			DescriptionLabel.color = bLocked ? DisabledTitleColor : defaultDescriptionColor;
			DifficultyLabel.color = bLocked ? DisabledTitleColor : defaultDifficultyColor;
			CompletionIcon.Visible = bCompleted;
			LockTexture.Visible = bLocked;
			IsDisabled = bLocked;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		// The title color is set before it is captured as the default, so unlocked adventures show
		// this color.
		TitleLabel.color = UIColors.Instance.QuestTitleColor;
		defaultTitleColor = TitleLabel.color;
		defaultDescriptionColor = DescriptionLabel.color;
		defaultDifficultyColor = DifficultyLabel.color;
		UI.LoadDynamicTexture( LockTexture, "/Tasks/lock" );
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload( LockTexture );
	}
}
