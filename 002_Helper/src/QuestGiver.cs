/*
 * Chooses which quest an NPC offers and shows it on the HUD while the player stands in the giver's
 * trigger. The static GetAvailableQuestDescriptor filters the current map's descriptors. It
 * returns either the first match or a random one, and it remembers a random pick per NPC in
 * STORY2AvailableNPCQuestsMaps so later calls return it again. OnTriggerEnter drops expired
 * generated-quest data, asks for a descriptor and registers a generated or secondary quest
 * message; OnTriggerExit removes that message and clears both fields. GetCurrentSpecialContract
 * runs the same expire-then-generate steps for a fixed giver ID, and each instance sits in
 * AllQuestGivers from Awake until OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class QuestGiver : CachedMonoBehaviour 
{
#region Constants
	/// <summary>
	/// NPC ID under which GetCurrentSpecialContract looks up, generates and registers the special
	/// contract.
	/// </summary>
	private const int SpecialContractGiverID = 7;
#endregion

#region Shared properties
	/// <summary>
	/// Decides which static flag OnTriggerEnter sets when this giver is a notice board with no
	/// quest to offer.
	/// </summary>
	public bool IsSpecialNoticeBoard;
	/// <summary>
	/// Set to true by OnTriggerEnter when a regular notice board has no available quest; the next
	/// field plays the same role for special notice boards.
	/// </summary>
	public static bool NoNoticeBoardQuests = false;
	public static bool NoSpecialNoticeBoardQuests = false;
#endregion

#region Shared methods
	public static HashSet<QuestGiver> AllQuestGivers = new HashSet<QuestGiver>();
	/// <summary>
	/// Shared scratch list of random candidates. It is emptied at the start of
	/// GetAvailableQuestDescriptor and before each return that follows an Add, so it holds nothing
	/// between calls.
	/// </summary>
	private static BetterList<QuestTaskDescriptor> tempDescriptorsList = new BetterList<QuestTaskDescriptor>();
	
	/// <summary>
	/// Returns null when the map has no descriptors, the NPC is unknown, or nothing passes the
	/// filters. A descriptor must belong to npcID and not be processed yet. It may have a cooldown
	/// only if server time was synced and special contracts are off cooldown. It must also meet its
	/// conditions and fit the hour window. With bSelectRandom false, the first descriptor whose
	/// conditions pass decides the result; with bRegisterData false, a random pick is not stored.
	/// </summary>
	public static QuestTaskDescriptor GetAvailableQuestDescriptor(int npcID, bool bSelectRandom = true, bool bRegisterData = true)
	{
		List<QuestTaskDescriptor> descriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
		tempDescriptorsList.Clear();
		if (descriptors != null)
		{
			NPCData npc = NPCsManager.S[npcID];
			byte hour = DayController.S.CurrentHour;
            if (npc == null)
            {
                Debug.LogError("Global quest giver logic failure - can't get data for NPC " + NPCIdentifiers.S.GetValue(npcID) + "!");
                return null;
            }
			TasksManager playerTasksManager = GameClient.player.tasksManager;
            // main story 2 quests logic
			int currentlyAvailableItemMapID = -1;
			// On a miss, TryGetValue leaves 0 in the out value, so it is reset to -1 to keep a
			// quest with ID 0 from matching below.
			if (!GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.TryGetValue(npcID, out currentlyAvailableItemMapID))
			{
				currentlyAvailableItemMapID = -1;
			}
			bool areServerTimeSynced = Useful.WasServerTimeEverSyncked();
			for (int descriptorIndex = 0; descriptorIndex < descriptors.Count; descriptorIndex++)
			{
				QuestTaskDescriptor descriptor = descriptors[descriptorIndex];
				// if the server time hasn't been synced yet, no cooldown-quests are allowed
				if (!areServerTimeSynced && descriptor.CooldownTime != TimeSpan.Zero)
				{
					continue;
				}
				if (descriptor.QuestGiverID == npcID && !playerTasksManager.IsQuestProcessed(descriptor.QuestTaskID))
				{
                    // allow CD only if we can use perform 2 special contracts
					if (descriptor.CooldownTime == TimeSpan.Zero || !playerTasksManager.IsSpecialContractOnCooldown())
					{
						if (descriptor.AreConditionsMet(GameClient.player, npcID, bSelectRandom))
						{
							// A value of 255 disables either bound. MinHour is inclusive and
							// MaxHour exclusive, so with MinHour 6 and MaxHour 18, hours 6 to 17
							// pass and hour 18 fails.
							bool isTimeProper = (descriptor.MinHour == 255 || hour >= descriptor.MinHour) && (descriptor.MaxHour == 255 || hour < descriptor.MaxHour);
							if (bSelectRandom)
							{
                                // important remark. in some obscure cases this quest's level may be OUTSIDE of the allowed level range (item map ID or unlocked chapter isn't big enough)
                                // this is normal due to intricacies of how we're selecting the most advanced available quest. the fix would have been too complex and only for a trivial issue
								if (descriptor.QuestTaskID == currentlyAvailableItemMapID)
								{
									tempDescriptorsList.Clear();
									// The remembered quest wins outright: if its hour window
									// fails, null is returned even when other candidates were
									// already collected.
									return isTimeProper ? descriptor : null;
								}
								if (isTimeProper)
								{
									tempDescriptorsList.Add(descriptor);
								}
							}
							else
							{
								// Without random selection, the first descriptor whose conditions
								// are met ends the search, and a failed hour window yields null
								// rather than trying later descriptors.
								return isTimeProper ? descriptor : null;
							}
						}
					}
				}
			}
		}
		if (tempDescriptorsList.Count > 0)
		{
			// The int overload of Random.Range excludes the maximum, so with 3 candidates the
			// index is 0, 1 or 2.
			int randomIndex = UnityEngine.Random.Range(0, tempDescriptorsList.Count);
			QuestTaskDescriptor randomDescriptor = tempDescriptorsList[randomIndex];
			// Storing the pick makes the next call return it through the remembered-quest check
			// above, as long as it still passes the filters.
			if (bRegisterData)
			{
				if (GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.ContainsKey(npcID))
				{
					GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps[npcID] = randomDescriptor.QuestTaskID;
				}
				else
				{
					GameClient.player.PlayerData.STORY2AvailableNPCQuestsMaps.Add(npcID, randomDescriptor.QuestTaskID);
				}
			}
			tempDescriptorsList.Clear();
			return randomDescriptor;
		}
		return null;
	}

	public bool IsPlayerInside()
	{
		return bHasPlayerInside;
	}

	/// <summary>
	/// Registration here and removal in OnDestroy keep AllQuestGivers limited to live givers.
	/// </summary>
	void Awake()
	{
		QuestGiver.AllQuestGivers.Add(this);
	}

	public void OnDestroy()
	{
		QuestGiver.AllQuestGivers.Remove(this);
		// Any 3D button still held is handed back to the HUD.
		freeButton();
	}
#endregion

#region Instance properties
	/// <summary>
	/// NPC ID of this giver; it is used both to look up quests and as the key for the player's
	/// generated quest data.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public int QuestGiverID = -1;
	public float VisibilityDistance = 10f;
	public float ButtonHeightOffset	= 1.5f;
	public float ButtonForwardMultiplier = 0.1f;
	public Vector3 ButtonOffset = Vector3.zero;
	
	/// <summary>
	/// The descriptor and generated quest shown on the HUD since the last enter; OnTriggerExit uses
	/// them to remove the matching message.
	/// </summary>
	private QuestTaskDescriptor currentQuestDescriptor;
	private QuestTaskData currentGeneratedQuest;
	private ThreeDimensionalButton button;
	private bool bHasPlayerInside;
#endregion

#region Instance methods
	/// <summary>
	/// Stored data past its ResetTime is removed first so a fresh contract can be generated.
	/// currentGeneratedQuest is left unchanged when valid data exists and a quest is already held,
	/// or when no descriptor is available for the special giver.
	/// </summary>
	public static void GetCurrentSpecialContract(Player player, ref QuestTaskData currentGeneratedQuest)
	{
        // try to get a special contract
		GeneratedQuestData data = player.tasksManager.GetGeneratedQuestData(SpecialContractGiverID);
		if (data != null)
		{
			if (Time.time >= data.ResetTime)
			{
				player.tasksManager.RemoveGeneratedQuestData(SpecialContractGiverID);
				data = null;
				currentGeneratedQuest = null;
			}
		}
		// Runs when the stored data expired, none existed, or the caller holds no quest.
		if (data == null || currentGeneratedQuest == null)
		{
			QuestTaskDescriptor descriptor = QuestGiver.GetAvailableQuestDescriptor(SpecialContractGiverID);
			if (descriptor != null)
			{
				currentGeneratedQuest = null;
				// Existing data means the contract was generated before, so its quest is reused
				// instead of generating another.
				if (data == null)
				{
					currentGeneratedQuest = descriptor.GenerateTask(player);
                    currentGeneratedQuest.IsSpecial = true;
					player.tasksManager.RegisterGeneratedQuestData(SpecialContractGiverID, currentGeneratedQuest);
				}
				else
				{
					currentGeneratedQuest = data.Quest;
				}
			}
		}
	}

	/// <summary>
	/// OnTriggerEnter is called when the Collider other enters the trigger.
	/// </summary>
	/// <param name="col">The other Collider involved in this collision.</param>
	public void OnTriggerEnter(Collider col)
	{
		// The flag makes repeated enters ignored until OnTriggerExit clears it, so only one HUD
		// message is registered per visit.
		if (!bHasPlayerInside)
		{
			if (col.gameObject.layer == Layers.PlayerLayerIndex)
			{
				bHasPlayerInside = true;

                // Expired generated data is removed before the descriptor lookup, so a new
                // generated quest is created below instead of the stale one being reused.
                GeneratedQuestData data = GameClient.player.tasksManager.GetGeneratedQuestData(QuestGiverID);
                if (data != null)
                {
                    if (Time.time >= data.ResetTime)
                    {
                        GameClient.player.tasksManager.RemoveGeneratedQuestData(QuestGiverID);
                        data = null;
                    }
		        }
				
				// Uses the default random selection with registration, so the same quest keeps
				// being offered on later visits.
				currentQuestDescriptor = QuestGiver.GetAvailableQuestDescriptor(QuestGiverID);
				// Without a HUD, nothing is generated or registered, but currentQuestDescriptor
				// stays set for OnTriggerExit.
				if (HUD.Instance != null)
				{
					if (currentQuestDescriptor != null)
					{
						if (currentQuestDescriptor.IsGeneratedQuest)
						{
							currentGeneratedQuest = null;
							if (data == null)
							{
								currentGeneratedQuest = currentQuestDescriptor.GenerateTask(GameClient.player);
								GameClient.player.tasksManager.RegisterGeneratedQuestData(QuestGiverID, currentGeneratedQuest);
							}
							else
							{
								currentGeneratedQuest = data.Quest;
							}
							HUD.Instance.RegisterGeneratedQuestMessage(currentGeneratedQuest);
						}
						else
						{
							HUD.Instance.RegisterSecondaryQuestMessage(currentQuestDescriptor);
						}
					}
					else
					{
						// With no quest available, a notice-board NPC records that fact in the
						// static flag matching its kind.
						NPCData npc = NPCsManager.S[QuestGiverID];
						if (npc.IsNoticeBoard)
						{
							if (IsSpecialNoticeBoard)
							{
								NoSpecialNoticeBoardQuests = true;
							}
							else
							{
								NoNoticeBoardQuests = true;
							}
						}
					}
				}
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
				if (HUD.Instance != null)
				{
					// The generated message is checked first because, for a generated quest, it
					// was registered instead of the descriptor message.
					if (currentGeneratedQuest != null)
					{
						HUD.Instance.RemoveGeneratedQuestMessage(currentGeneratedQuest);
					}
					else if (currentQuestDescriptor != null)
					{
						HUD.Instance.RemoveSecondaryQuestMessage(currentQuestDescriptor);
					}
				}
				// Cleared so the next OnTriggerEnter evaluates quests afresh.
				currentGeneratedQuest = null;
				currentQuestDescriptor = null;
			}
		}
	}

	void Update()
	{
	}

	private void freeButton()
	{
		// Clearing the reference makes repeated calls do nothing.
		if (button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}
	
	/// <summary>
	/// Returns false while an advertisement is shown or the player or HUD is not ready. It also
	/// returns false while any window, menu or controller such as QTE, crafting, fatigue or
	/// placement is active, and during a horrific death.
	/// </summary>
	private bool canGiveQuest()
	{
		if (GameLauncher.IsAdvertisementBeingShown)
		{
			return false;
		}
		if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null  ||
			UIWindowsManager.IsAnimating || UIWindowsManager.TopWindow != null || QTEController.Instance != null || CraftController.Instance != null || FatigueController.Instance != null || 
			PlaceholderPlacementController.Instance != null || IngameMenuController.Instance != null || !UIWindowsManager.IsStackEmpty || FPSPlayer.IsHorrificDeath)
		{
			return false;
		}
		return true;
	}
#endregion
}
