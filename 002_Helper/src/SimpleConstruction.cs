/*
 * Places a construction that can offer one player interaction, repair or deactivate, through a 3D
 * HUD button, and tracks every live instance in a static set. Start registers new instances with
 * the player, applies the current activation state and decides whether activation is still open.
 * OnUpdate shows or frees the button by distance, visibility and quest condition. A click runs
 * Interact, which marks the construction activated, reapplies sound and effect, refreshes the
 * button and reports the item use to the tasks manager. Save and Load write and read a versioned
 * binary record, where older versions skip newer fields.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

// Special construction that just something on it's place
public class SimpleConstruction : Construction 
{
	// Types of interactions with construction
	public enum InteractionTypes
	{
		NONE,

		// Just repair construction
		REPAIR,

		// Make something functioning /repair, then deactivate
		DEACTIVATE
	}

	/// <summary>
	/// Filled in Start and emptied in OnDestroy, so it holds only constructions that are currently
	/// alive.
	/// </summary>
	public static HashSet<SimpleConstruction> AllSimpleConstructions = new HashSet<SimpleConstruction>();

	public AudioClip Sound;
	public GameObject Effect;

	// Id of a quest woth task that must be completed to construct this construction
	[NonSerialized]
	[HideInInspector]
	public int LinkedQuestID = -1;
	/// <summary>
	/// With NONE no button is shown, and GetSimpleConstructionsCount skips the construction unless
	/// asked to include interactive ones.
	/// </summary>
	public SimpleConstruction.InteractionTypes InteractionType;

	public float ClockHeightOffset = 1.0f;

	/// <summary>
	/// Squared in Awake, so 5 becomes 25 and is compared against the squared distance passed to
	/// OnUpdate.
	/// </summary>
	public float ButtonVisibilityDistance = 5.0f;
	public float ButtonHeightOffset = 1.0f;

	/// <summary>
	/// Copied from the item. Only values above zero allow activation and make Save and Load handle
	/// the activation fields.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public float ActivationTime;

	[NonSerialized]
	[HideInInspector]
	public bool IsActivated = false;

	[NonSerialized]
	[HideInInspector]
	public bool HasPlayerInside;

	AudioSource audioSource;
	ThreeDimensionalButton button;

	float sqrButtonVisibilityDistance;

	static byte version = 3;

	/// <summary>
	/// True after Load or after the first Start, so a construction is registered with the player
	/// only once.
	/// </summary>
	bool bLoaded;

	/// <summary>
	/// Cleared by activate and never set again while the instance lives.
	/// </summary>
	bool bCanBeActivated = false;

	private Quaternion defaultEffectLocalRotation = Quaternion.identity;
	/// <summary>
	/// Absolute Time.time deadline, or -1 when unset. Save stores it as remaining seconds and Load
	/// converts it back.
	/// </summary>
	private float activationTime = -1f;

	#region static_methods
	public static int GetSimpleConstructionsCount (int itemID, bool bConsiderInteractiveConstructions = false)
	{
		int res = 0;
		foreach (SimpleConstruction construct in AllSimpleConstructions)
		{
			if(!bConsiderInteractiveConstructions && construct.InteractionType != InteractionTypes.NONE)
				continue;

			if(construct.ItemID == itemID)
				res++;
		}
		
		return res;
	}
	#endregion

		#region init

	// Initialize construction with special item data
	public override void Initialize (Item item)
	{ 
		PrefabName = item.PrefabName;
		ItemID = item.ID;

		// The cast throws if the item is not a SimpleConstructionItem.
		SimpleConstructionItem contructionItem = (SimpleConstructionItem)item;
		LinkedQuestID = contructionItem.LinkedQuestID;
		ActivationTime = contructionItem.ActivationTime;
	}

	// Check if we can deactivate this simple construction or not
	public virtual bool CanBeDeactivated ()
	{
		return false;
	}

	// Awake - called only once - when whole scene becomes available
	protected override void Awake ()
	{ 
		base.Awake();

		audioSource = audio;

		if(Effect != null)
		{
			// Kept so an effect rebuilt in processActivationState gets the prefab's orientation.
			defaultEffectLocalRotation = Effect.transform.localRotation;
		}

		sqrButtonVisibilityDistance = ButtonVisibilityDistance * ButtonVisibilityDistance;
	}

	// Start is called just once per instance - before Update
	protected override void Start ()
	{ 
		base.Start();

		// Ask player to register us, so it will add us to special objects list
		// we should do this, because some of the fields of object could be
		// filled after objects awake, so, in start, for new construct they will 
		// be already filled
		if(!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.SimpleConstruction);

			bLoaded = true;
		}

		// Applies the loaded IsActivated state before bCanBeActivated is computed from it.
		processActivationState();

		AllSimpleConstructions.Add(this);
		bCanBeActivated = !IsActivated && ActivationTime > 0;
	}

	// Called on destroy of the construct
	protected override void OnDestroy ()
	{ 
		base.OnDestroy();
		AllSimpleConstructions.Remove(this);
		freeButton();
	}

	void OnTriggerEnter (Collider col)
	{
		// HasPlayerInside stops repeated entries; OnTriggerStay repeats this for a player who is
		// already inside when the collider starts.
		if(!HasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			HasPlayerInside = true;
			if(IsInteractionPossible())
			{
				// With Time.time 100 and ActivationTime 5, the deadline becomes 105.
				activationTime = Time.time + ActivationTime;
			}
		}
	}

	void OnTriggerStay(Collider col)
	{
		if(!HasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			HasPlayerInside = true;
			if(IsInteractionPossible())
			{
				activationTime = Time.time + ActivationTime;
			}
		}
	}

	void OnTriggerExit(Collider col)
	{
		if(HasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			HasPlayerInside = false;
			if(IsInteractionPossible())
			{
				activationTime = -1f;
			}
		}
	}

	protected override void OnUpdate (float sqrDistanceToPlayer)
	{
		// The button needs an interaction type, an open interaction, visibility, and a squared
		// distance within range.
		bool bShowButton = 
			InteractionType != InteractionTypes.NONE && 
				IsInteractionPossible() && IsVisibleByPlayer && 
				sqrDistanceToPlayer <= sqrButtonVisibilityDistance; 

		// The button is created once and reused until the condition fails, and then it is returned
		// to the HUD.
		if(bShowButton && button == null)
		{
			// 3D button
			button = HUD.Instance.Register3DButton(
				HUD.ThreeDimensionalButtonTypes.DEFAULT,
				CachedTransform.position,
						ButtonHeightOffset
				);
			button.Button.Text = Locale.Instance.Get(InteractionType == InteractionTypes.DEACTIVATE ? "UI/DisableSecurity" : "UI/Services/Repair");
			button.Button.onClickAction = on3DButtonClick;
		}
		else if(!bShowButton && button != null)
		{
			freeButton();
		}

		// Update button
		if(bShowButton && button != null)
		{
			// Repositions the button each update so it follows the construction.
			button.Initialize(CachedTransform.position, ButtonHeightOffset);
		}
	}

	public bool IsInteractionPossible()
	{
		// A LinkedQuestID of -1 means no quest is required.
		return bCanBeActivated && (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID));
	}

	public void Interact()
	{
		activate();
	}

	private void activate()
	{
		// Flags are cleared before OnUpdate, so IsInteractionPossible is false and the button is
		// freed.
		activationTime = -1f;
		IsActivated = true;
		bCanBeActivated = false;
		processActivationState();
		OnUpdate(SquareDistanceToPlayer);

		Item item = ShopsManager.S.GetAnyShopItem(ItemID);
		GameClient.player.tasksManager.OnPlayerUsedItem(item);
	}

	private void processActivationState()
	{
		switch (InteractionType)
		{
			case InteractionTypes.DEACTIVATE:
				if(IsActivated)
				{
					if(audioSource != null && audioSource.isPlaying)
					{
						audioSource.Stop();
					}
					
					// Setup effect
					if(Effect == null)
					{
						// Perform autorepair
						GameObject tempPrefab = Resources.Load<GameObject>(PrefabName);
						
						// The temporary instance only supplies its effect, which is reparented
						// before the instance is destroyed so that it stays.
						GameObject tempGO = (GameObject)GameObject.Instantiate(tempPrefab);
						SimpleConstruction tempConstruction = tempGO.GetComponent<SimpleConstruction>();
						Effect = tempConstruction.Effect;
						
						Transform effectTransform = Effect.transform;
						effectTransform.parent = CachedTransform;
						effectTransform.localScale = Vector3.one;
						effectTransform.localPosition = Vector3.zero;
						effectTransform.localRotation = defaultEffectLocalRotation;
						
						// Destroy temp object in the end
						GameObject.Destroy(tempGO);
					}
				}
				else
				{
					// Not activated: play the looping sound and remove the effect.
					if(audioSource != null && Sound != null)
					{
						audioSource.clip = Sound;
						audioSource.loop = true;
						audioSource.Play();
					}
					
					// Remove the effect
					if(Effect != null)
					{
						GameObject.Destroy(Effect);
						Effect = null;
					}
				}
				break;
			case InteractionTypes.REPAIR:

				// Repair state only starts the sound once activated. Nothing is stopped otherwise.
				if(IsActivated)
				{
					// Play sound in repaired state
					if(audioSource != null && Sound != null)
					{
						audioSource.clip = Sound;
						audioSource.loop = true;
						audioSource.Play();
					}
				}
				break;
		}
	}

	// Callback called to get hudtime
	float timeCallback ()
	{
		// Seconds left until the deadline; negative once it has passed.
		return activationTime - Time.time;
	}

	void freeButton ()
	{
		// Free button
		if(button != null)
		{
			HUD.Instance.Free3DButton(button);
			button = null;
		}
	}

	void on3DButtonClick(UICustomButton button)
	{
		// Checked again because the quest state can change after the button was shown.
		if(IsInteractionPossible())
		{
			Interact();
		}
	}
	#endregion

	#region serialization
	// Save construct
	public static void Save (BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		
		SimpleConstruction construct = go.GetComponent<SimpleConstruction>();
		
		writer.Write(construct.PrefabName);
		writer.Write(construct.ItemID);
		writer.Write(construct.IsPlacedManually);

		writer.Write((byte)construct.InteractionType);
		writer.Write(construct.LinkedQuestID);

		writer.Write(construct.ActivationTime);

		// Written only when ActivationTime is above zero, which Load mirrors.
		if(construct.ActivationTime > 0)
		{
			writer.Write(construct.IsActivated);

			// A deadline of 105 at Time.time 102 saves 3. An activated construction, or one with
			// no deadline, saves -1.
			writer.Write(!construct.IsActivated && construct.activationTime != -1f ? construct.activationTime - Time.time : -1f);
		}
	}
	
	// Load construct
	public static GameObject Load (BinaryReader reader)
	{
		byte bVersion = reader.ReadByte();
		
		string prefabName = reader.ReadString();
		
		GameObject prefab = Resources.Load<GameObject>(prefabName);
		GameObject go = (GameObject)GameObject.Instantiate(prefab);
		SimpleConstruction construct = go.GetComponent<SimpleConstruction>();
		construct.PrefabName = prefabName;
		construct.ItemID = reader.ReadInt32();

		// Each field is read only if the record's version wrote it.
		if(bVersion >= 1)
		{
			construct.IsPlacedManually = reader.ReadBoolean();
		}

		if(bVersion >= 2)
		{
			construct.InteractionType = (InteractionTypes)reader.ReadByte();
		}

		if(bVersion >= 3)
		{
			construct.LinkedQuestID = reader.ReadInt32();
		}

		// ActivationTime is read in every version.
		construct.ActivationTime = reader.ReadSingle();

		if(construct.ActivationTime > 0)
		{
			construct.IsActivated = reader.ReadBoolean();

			construct.activationTime = reader.ReadSingle();
			if(construct.activationTime != -1f)
			{
				// A saved 3 loaded at Time.time 50 gives 53. HasPlayerInside is set so trigger
				// events don't restart the deadline.
				construct.activationTime += Time.time;
				construct.HasPlayerInside = true;
			}
		}

		construct.ManualConstructionItemID = -1;
		// Prevents Start from registering the loaded construction again.
		construct.bLoaded = true;

		return construct.CachedGameObject;
	}
	#endregion
}
