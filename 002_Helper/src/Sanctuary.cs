/*
 * A constructed sanctuary that heals the player while inside its trigger and offers a 3D sleep
 * button when the player is close and it is visible. Each instance joins the static AllSanctuaries
 * set in Start and leaves it in OnDestroy; the distance and count queries read that set. Settings
 * come from the shop item, through Initialize or through Load, which rereads sleep settings and
 * surge protection because they are not saved. OnUpdate, given the squared distance to the player,
 * creates or frees the button and sets its text, while checkState mirrors presence into
 * PlayerData.IsNearSanctuary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

public class Sanctuary : Construction
{
#region Constants
#endregion

#region Shared methods
	/// <summary>
	/// Gets the non-manually placed sanctuaries within the specified squared distance range from the player
	/// </summary>
	public static void GetSanctuaries(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 playerPos = FPSPlayer.Instance.CachedTransform.position;
		foreach (Sanctuary construct in AllSanctuaries)
		{
			if (construct.IsPlacedManually)
			{
				continue;
			}

			// Heights are equalized so only horizontal distance counts: a player at (0, 10, 0) and
			// a sanctuary at (3, 0, 4) give 25, which passes a range of 0 to 100. Both bounds are
			// inclusive, and manually placed sanctuaries are skipped.
			playerPos.y = construct.CachedTransform.position.y;

			float sqDist = (playerPos - construct.CachedTransform.position).sqrMagnitude;
			if (sqDist >= minSquareDistance && sqDist <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(construct.CachedTransform, sqDist, ConstructionData.ConstructionTypes.SANCTUARY, true));
			}
		}
	}

	public static int GetSanctuariesCount(int itemID)
	{
		// Counts every registered sanctuary built from the given item ID, whether placed manually
		// or not.
		int result = 0;
		foreach (Sanctuary sanctuary in AllSanctuaries)
		{
			if (sanctuary.ItemID == itemID)
			{
				result++;
			}
		}
		return result;
	}

	public static HashSet<Sanctuary> AllSanctuaries = new HashSet<Sanctuary>();
#endregion

#region Shared properties
	public float LabelVisibilityDistance = 10f;
	public float ButtonVisibilityDistance = 5f;
	public float LabelHeightOffset = 1.5f;
	public float ButtonHeightOffset = 3f;
#endregion

#region Instance properties
	public bool IsPlayerInside
	{
		get { return bHasPlayerInside; }
	}
#endregion

#region Instance methods
	public override void Initialize(Item item)
	{
        // The cast requires a SanctuaryItem; any other item type throws InvalidCastException.
        SanctuaryItem sanctuaryItem = (SanctuaryItem)item;
        HPPerSecond = sanctuaryItem.HPPerSecond;
        BlockingQuestID = sanctuaryItem.BlockingQuestID;
        PrefabName = sanctuaryItem.PrefabName;
        ItemID = sanctuaryItem.ID;
        OffersSurgeProtection = sanctuaryItem.OffersOutburstProtection;
        SleepData = new SleepSettingsData();
        sanctuaryItem.SleepData.CopySettings(SleepData);
	}

	/// <summary>
	/// These values are not serialized by Unity; Initialize or Load fills them.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public SleepSettingsData SleepData;

	[NonSerialized]
	[HideInInspector]
	public bool OffersSurgeProtection;
	[NonSerialized]
	[HideInInspector]
	public float HPPerSecond = 0.5f;
	[NonSerialized]
	[HideInInspector]
	public int BlockingQuestID = -1;

	private bool bHasPlayerInside;
	private float sqrButtonVisibilityDistance;
	private ThreeDimensionalButton button;
	private ThreeDimensionalClock clock;
	/// <summary>
	/// Set by Load before Start, so restored sanctuaries are not registered as special objects
	/// again; Start sets it afterwards in every case.
	/// </summary>
	private bool IsLoaded;
	private bool bCanBeInteractedWith;

	/// <summary>
	/// Interaction requires the player to be both inside the trigger and able to see the sanctuary;
	/// PlayerData.IsNearSanctuary is written only when that combined state changes.
	/// </summary>
	private void checkState()
	{
		bool state = bHasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != state)
		{
			bCanBeInteractedWith = state;
			GameClient.player.PlayerData.IsNearSanctuary = bCanBeInteractedWith;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		// Squared once so OnUpdate can compare against squared distances; the default of 5 becomes
		// 25.
		sqrButtonVisibilityDistance = ButtonVisibilityDistance * ButtonVisibilityDistance;
	}

	// Use this for initialization
	protected override void Start()
	{
		base.Start();
		if (!IsLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Sanctuary);
		}
		AllSanctuaries.Add(this);
		IsLoaded = true;
	}
	
	/// <summary>
	/// OnTriggerEnter is called when the Collider other enters the trigger.
	/// </summary>
	/// <param name="col">The other Collider involved in this collision.</param>
	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside)
		{
			if (col.gameObject.layer == Layers.PlayerLayerIndex)
			{
				bHasPlayerInside = true;
				checkState();
			}
		}
	}
	
	/// <summary>
	/// OnTriggerExit is called when the Collider other has stopped touching the trigger.
	/// </summary>
	/// <param name="col">The other Collider involved in this collision.</param>
	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside)
		{
			if (col.gameObject.layer == Layers.PlayerLayerIndex)
			{
				bHasPlayerInside = false;
				checkState();
			}
		}
	}

	public bool CanInteract()
	{
		if (BlockingQuestID >= 0 && !GameClient.player.PlayerData.IsQuestTaskCompleted(BlockingQuestID))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs the same checks as a button click, with no button passed.
	/// </summary>
	public void Interact()
	{
		on3DButtonClick(null);
	}
	
	// Update is called once per frame
	protected override void Update()
	{
		base.Update();

        // With HPPerSecond 0.5 and a 0.02 s frame, the amount is min(gap, -0.01) = -0.01, a
        // negative value passed to ApplyDamage. Nothing is applied once HP is within 0.5 of MaxHP.
        if (bHasPlayerInside && HPPerSecond != 0f)
		{
            PlayerData data = GameClient.player.PlayerData;
            if (data.MaxHP - data.HP > 0.5f)
            {
                data.ApplyDamage(null, Mathf.Min(data.MaxHP - data.HP, -HPPerSecond * Time.deltaTime), default(Debuffs.DamageType), false, default(DeathReason), false, false, 0f);
            }
		}
        // While sleep is not possible, the countdown text is refreshed every frame, not only when
        // OnUpdate runs.
        if (button != null)
        {
            TimeSpan timespan = TimeSpan.Zero;
            bool isPossible = GameClient.player.PlayerData.IsSleepPossible(out timespan);
            if (!isPossible)
            {
                button.Button.Text = string.Format(Locale.Instance.Get("UI/Sanctuary/SleepNotPossible"), UI.ConvertTime(timespan.Hours), UI.ConvertTime(timespan.Minutes));
            }
        }
	}
	
	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		// The button shows only when the sanctuary is visible, within ButtonVisibilityDistance and
		// not blocked by an unfinished quest; it is created on demand and freed when hidden.
		bool isVisible = IsVisibleByPlayer && sqrDistanceToPlayer <= sqrButtonVisibilityDistance;

		if (BlockingQuestID >= 0 && !GameClient.player.PlayerData.IsQuestTaskCompleted(BlockingQuestID))
		{
			isVisible = false;
		}

		if (isVisible && button == null)
		{
			button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, ButtonHeightOffset);
			button.Button.onClickAction = on3DButtonClick;
		}
		else if (!isVisible && button != null)
		{
			freeButton();
		}

		if (isVisible && button != null)
		{
            // Text priority: the remaining wait time when sleep is not possible, otherwise a
            // warning if a dangerous mob is near, otherwise the sleep label.
            TimeSpan timespan = TimeSpan.Zero;
            bool isPossible = GameClient.player.PlayerData.IsSleepPossible(out timespan);
            if (isPossible)
            {
                if (BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance))
                {
                    button.Button.Text = Locale.Instance.Get("UI/Sanctuary/DangerousMobNearPlayer");
                }
                else
                {
                    button.Button.Text = Locale.Instance.Get("UI/Sanctuary/Sleep");
                }
            }
            else
            {
                button.Button.Text = string.Format(Locale.Instance.Get("UI/Sanctuary/SleepNotPossible"), UI.ConvertTime(timespan.Hours), UI.ConvertTime(timespan.Minutes));
            }
			// Re-initialized on every call so the button follows the current position.
			button.Initialize(CachedTransform.position, ButtonHeightOffset);
		}
		checkState();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		freeClock();
		freeButton();
		
		// Clearing presence through checkState resets IsNearSanctuary; GameClient.HasPlayer guards
		// the access to the player during teardown.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}
		AllSanctuaries.Remove(this);
	}

	private void freeClock()
	{
		if (clock != null)
		{
			HUD.Instance.FreeStatic3DClock(clock);
			clock = null;
		}
	}

	private void freeButton()
	{
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}
#endregion

#region ThreeDimensionalButton Events
	/// <summary>
	/// Checks run in this order: blocking quest, sleep availability, then nearby dangerous mobs;
	/// each failure shows an OK box and stops. Only after the player confirms does the player
	/// sleep, the tasks manager receive the ItemID and the button get freed.
	/// </summary>
	private void on3DButtonClick(UICustomButton button)
	{
		if (!CanInteract())
		{
            UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK, Message = Locale.Instance.Get("UI/CraftUnavailable"), LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
			return;
		}

		TimeSpan timespan = TimeSpan.Zero;
		if (!GameClient.player.PlayerData.IsSleepPossible(out timespan))
		{
			UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK, Message = string.Format(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage"), UI.ConvertTime(timespan.Hours), UI.ConvertTime(timespan.Minutes)), LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
			return;
		}

        if (BetterAI.IsDangerousMobNearPlayer(GameSettings.S.SqrMaxDangerousMobCheckDistance))
        {
            UIMessageBox.Show(new UIMessageBoxSettings() { Mode = UIMessageBox.Modes.OK, Message = Locale.Instance.Get("UI/CantSleepBecauseMobIsNearbyMessage"), LeftButtonText = Locale.Instance.Get("UI/Global/Ok") });
            return;
        }

		if (FPSPlayer.Instance != null && DayController.S != null)
		{
            UI.ShowSleepConfirmationMessageBox(SleepData, true, () =>
			{
                FPSPlayer.Instance.Sleep(SleepData, true);
				GameClient.player.tasksManager.OnPlayerWentToSleep(ItemID);
				freeButton();
			});
		}
	}
#endregion

#region Saving / loading

	/// <summary>
	/// Save format version 2: prefab name, ItemID, IsPlacedManually, HPPerSecond, BlockingQuestID.
	/// </summary>
	private static byte version = 2;
	
	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		Sanctuary sanct = go.GetComponent<Sanctuary>();
		writer.Write(sanct.PrefabName);
		writer.Write(sanct.ItemID);
		writer.Write(sanct.IsPlacedManually);
		writer.Write(sanct.HPPerSecond);
		writer.Write(sanct.BlockingQuestID);
	}
	public static GameObject Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		string name = reader.ReadString();
		// The prefab is found in Resources by the saved name and then instantiated.
		Sanctuary sanct = Resources.Load<Sanctuary>(name);
		sanct = Instantiate(sanct) as Sanctuary;
		sanct.PrefabName = name;

		sanct.ItemID = reader.ReadInt32();
		// IsPlacedManually exists from version 1 and BlockingQuestID from version 2; older data
		// keeps the prefab's values.
		if (version >= 1)
		{
			sanct.IsPlacedManually = reader.ReadBoolean();
		}
		sanct.HPPerSecond = reader.ReadSingle();
		if (version >= 2)
		{
			sanct.BlockingQuestID = reader.ReadInt32();
		}
		sanct.ManualConstructionItemID = -1;
		sanct.IsLoaded = true;
        sanct.SleepData = new SleepSettingsData();
        // Sleep settings and surge protection are not saved, so they are taken from the shop item
        // with the saved ItemID.
        SanctuaryItem item = (SanctuaryItem)ShopsManager.S.GetAnyShopItem(sanct.ItemID);
        item.SleepData.CopySettings(sanct.SleepData);
        sanct.OffersSurgeProtection = item.OffersOutburstProtection;
		return sanct.CachedGameObject;
	}

#endregion

}
