/*
 * Shows a card for one monster. Awake reads the static MobID, sets the localized title, and loads
 * the background and icon textures. Start then builds one row per characteristic from the
 * monster's description, each evaluated at the player's account level and the scene start time.
 * MobID must be set before the window is created, because Awake reads it once. OnDestroy puts
 * MobID back to -1 and unloads both textures. A static OnClosed callback, if set, is passed on
 * when the window closes.
 */
using System;
using System.Collections.Generic;
using CommonNetwork;
using UnityEngine;

public class MobInfoWindow : UIWindow
{
    public static int MobID = -1;

    public UIControlsGroup CharacteristicsGroup;
    public UICustomButton CloseButton;
    public UISprite Hilight;
    public UISprite TableBackground;
    public UISprite TableHeader;
    
    public UITexture MobBackgroundTexture;
    public UITexture MobIconTexture;

    public UILabel HeaderLabel;
    public UILabel CharacteristicsLabel;
    public UILabel MobTitleLabel;

    public GameObject CharacteristicPrefab;

    /// <summary>
    /// X position for the value label of rows added with bWideValue, applied after that label's
    /// pivot is moved to the right.
    /// </summary>
    public float xRightAlignedCharacteristicPos;

    private MonsterDescription mobDescriptor;
    /// <summary>
    /// Holds every row that addCharachteristic creates; Start reads its size to cap the number of
    /// resistance rows.
    /// </summary>
    private BetterList<UICharacteristic> characteristicsList = new BetterList<UICharacteristic>();

    private BoxCollider2D BoxCollision;
    public static System.Action OnClosed;

    protected override void Awake()
    {
        base.Awake();

        // The highlight sprite and the box collider are sized to the whole active UI area;
        // onScreenResize repeats this whenever the screen changes.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        CloseButton.onClickAction = onCloseButtonClick;

        HeaderLabel.text = Locale.Instance.Get("UI/MobInfo/Title");
        CharacteristicsLabel.text = Locale.Instance.Get("UI/Laboratory/Table/Characteristics");

        MobTitleLabel.text = Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(MobID));

        UI.LoadDynamicTexture(MobBackgroundTexture, "/Tasks/kill_task_bg");

        // May return null for an unknown id. The icon load and Start both check for this
        // before using mobDescriptor.
        mobDescriptor = MonstersDescriptions.S.GetMonsterByID(MobID);

        if (mobDescriptor != null && mobDescriptor.IconName.Length > 0)
            UI.LoadDynamicTexture(MobIconTexture, "/Mobs/" + mobDescriptor.IconName);
    }

    private void Start()
    {
        if (mobDescriptor == null)
            return;
        // Every row below is evaluated with the same two inputs, the player's account level and
        // GameClient.S.SceneStartTime.
        string attackRange = mobDescriptor.AttackRange.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
        string damage = mobDescriptor.Damage.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
        string hitpoints = mobDescriptor.HitPoints.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
        // Falls back to CasualGameMode when the map has no entry for the current mode, so the
        // indexer on the next line expects a Casual entry to exist.
        GameModes mode = mobDescriptor.SkillPointsMap.ContainsKey(GlobalPlayerData.S.CurrentGameMode) ? GlobalPlayerData.S.CurrentGameMode : GameModes.CasualGameMode;
        string skillp = mobDescriptor.SkillPointsMap[mode].ToString();

        string sense = String.Empty;
        float hearing = mobDescriptor.HearingMult.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime);
        // The hearing multiplier is shown as a word rather than a number: below 1 is Low (for
        // example 0.8), above 1 is High (for example 1.5), and exactly 1 is Average.
        if (hearing < 1)
            sense = Locale.Instance.Get("UI/MobCharacteristics/HearingType/Low");
        else if (hearing > 1)
            sense = Locale.Instance.Get("UI/MobCharacteristics/HearingType/High");
        else
            sense = Locale.Instance.Get("UI/MobCharacteristics/HearingType/Average");
        
		addCharachteristic("UI/MobCharacteristics/AttackRange", attackRange, false);
		// Only this row passes bWideValue, so its localized word is right-aligned at
		// xRightAlignedCharacteristicPos instead of using the prefab's layout.
		addCharachteristic("UI/MobCharacteristics/HearingType", sense, true);
		addCharachteristic("UI/MobCharacteristics/Damage", damage, false);
        addCharachteristic("UI/MobCharacteristics/HitPoints", hitpoints, false);
        addCharachteristic("UI/SkillPoints", skillp, false);


        foreach (KeyValuePair<Debuffs.DamageType, LevelDependentFloat> pair in mobDescriptor.DamageMods)
        {
            string locName = "UI/MobCharacteristics/Resists/" + pair.Key.ToString() + "Resistance";
            string locValue = pair.Value.GetValue(GameClient.player.Account.Level, GameClient.S.SceneStartTime).ToString();
            addCharachteristic(locName, locValue, false);
            // The five fixed rows above already count toward the limit, so at most three
            // resistance rows follow; the loop stops once the list holds 8. Any further
            // resistances, in the dictionary's enumeration order, are not shown.
            if (characteristicsList.size >= 8)
                break;
        }
        
        // Lays out the group once, after all rows have been added.
        CharacteristicsGroup.Reposition(true);
    }

	/// <summary>
	/// Instantiates one row from CharacteristicPrefab under CharacteristicsGroup, fills in the
	/// localized name and the value, and leaves the old-value label empty with the arrow hidden, so
	/// no comparison is shown.
	/// </summary>
	private void addCharachteristic(string localizationKey, string value, bool bWideValue)
	{
        UICharacteristic charachteristic = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
        charachteristic.NameLabel.text = Locale.Instance.Get(localizationKey);

        charachteristic.ValueLabel.text = value;
        charachteristic.OldValueLabel.text = string.Empty;
        charachteristic.ArrowIcon.Visible = false;

        if (bWideValue)
        {
            charachteristic.ValueLabel.pivot = UIWidget.Pivot.Right;
            UI.RepositionX(charachteristic.ValueLabel, xRightAlignedCharacteristicPos, true);
        }

        characteristicsList.Add(charachteristic);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UITexturesManager.Unload(MobBackgroundTexture);
        UITexturesManager.Unload(MobIconTexture);
        MobID = -1;
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }
    /// <summary>
    /// OnClosed is moved into UIWindowsManager.OnAnimationsEnd and cleared before the base close
    /// runs, so it is handed over only once even if Close is called again.
    /// </summary>
    public override void Close(AnimationTypes animationType)
    {
        if (OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }
        base.Close(animationType);
    }
}
