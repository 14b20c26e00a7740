/*
 * Keeps the set of live workbenches and reports to the player data whether the player is both
 * inside a bench's trigger and able to see it. Physics triggers and every OnUpdate feed
 * checkState, which writes the flag only when the result changes. Static queries find the nearest
 * visible bench, benches within a squared range, or a count per item ID. Save and Load persist the
 * prefab name, item ID and placement flag.
 */
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class Workbench : Construction
{
	/// <summary>
	/// Filled in Start, not Awake, so a bench is invisible to the static queries until its Start
	/// runs.
	/// </summary>
	public static HashSet<Workbench> AllWorkbenches = new HashSet<Workbench>();

	private bool bLoaded;

	private bool bHasPlayerInside;

	private bool bCanBeInteractedWith;

	private static byte version = 1;

	/// <summary>
	/// Compares horizontal distance. Ties go to the bench enumerated later because of the &lt;=
	/// check. With no visible bench it returns null and float.MaxValue.
	/// </summary>
	public static Workbench GetNearest(Vector3 position, out float nearestWorkbenchSqrDistance)
	{
		Workbench result = null;
		nearestWorkbenchSqrDistance = float.MaxValue;
		foreach (Workbench allWorkbench in AllWorkbenches)
		{
			if (allWorkbench.IsVisibleByPlayer)
			{
				position.y = allWorkbench.CachedTransform.position.y;
				float sqrMagnitude = (allWorkbench.CachedTransform.position - position).sqrMagnitude;
				if (sqrMagnitude <= nearestWorkbenchSqrDistance)
				{
					result = allWorkbench;
					nearestWorkbenchSqrDistance = sqrMagnitude;
				}
			}
		}
		return result;
	}

	public static void GetWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		Vector3 position = FPSPlayer.Instance.CachedTransform.position;
		foreach (Workbench allWorkbench in AllWorkbenches)
		{
			if (allWorkbench.IsPlacedManually)
			{
				continue;
			}
			position.y = allWorkbench.CachedTransform.position.y;
			float sqrMagnitude = (position - allWorkbench.CachedTransform.position).sqrMagnitude;
			if (sqrMagnitude >= minSquareDistance && sqrMagnitude <= maxSquareDistance)
			{
				objectsList.Add(new ConstructionData(allWorkbench.CachedTransform, sqrMagnitude, ConstructionData.ConstructionTypes.WORKBENCH, true));
			}
		}
	}

	public static int GetWorkbenchesCount(int itemID)
	{
		int num = 0;
		foreach (Workbench allWorkbench in AllWorkbenches)
		{
			if (allWorkbench.ItemID == itemID)
			{
				num++;
			}
		}
		return num;
	}

	public override void Initialize(Item item)
	{
		PrefabName = item.PrefabName;
		ItemID = item.ID;
	}

	public override RecipeData.Types GetConstructionType()
	{
		return RecipeData.Types.WORKBENCH;
	}

	/// <summary>
	/// Writes IsNearWorkbench only on a change, so an unchanged state never resets a value another
	/// bench set.
	/// </summary>
	private void checkState()
	{
		bool flag = bHasPlayerInside && IsVisibleByPlayer;
		if (bCanBeInteractedWith != flag)
		{
			bCanBeInteractedWith = flag;
			GameClient.player.PlayerData.IsNearWorkbench = bCanBeInteractedWith;
		}
	}

	protected override void Start()
	{
		base.Start();
		if (!bLoaded)
		{
			GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Workbench);
			bLoaded = true;
		}
		AllWorkbenches.Add(this);
	}

	protected override void OnUpdate(float sqrDistanceToPlayer)
	{
		checkState();
	}

	public void OnTriggerEnter(Collider col)
	{
		if (!bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			bHasPlayerInside = true;
			checkState();
		}
	}

	public void OnTriggerExit(Collider col)
	{
		if (bHasPlayerInside && col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			bHasPlayerInside = false;
			checkState();
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Clears the near-workbench flag when a bench goes away with the player inside, but only
		// while a player still exists.
		if (bHasPlayerInside && GameClient.HasPlayer)
		{
			bHasPlayerInside = false;
			checkState();
		}
		AllWorkbenches.Remove(this);
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		writer.Write(version);
		Workbench component = go.GetComponent<Workbench>();
		writer.Write(component.PrefabName);
		writer.Write(component.ItemID);
		writer.Write(component.IsPlacedManually);
	}

	/// <summary>
	/// Version 0 streams have no placement flag. bLoaded keeps Start from registering the loaded
	/// object again.
	/// </summary>
	public static GameObject Load(BinaryReader reader)
	{
		byte num = reader.ReadByte();
		string text = reader.ReadString();
		GameObject original = Resources.Load<GameObject>(text);
		GameObject gameObject = Object.Instantiate(original);
		Workbench component = gameObject.GetComponent<Workbench>();
		component.PrefabName = text;
		component.ItemID = reader.ReadInt32();
		if (num >= 1)
		{
			component.IsPlacedManually = reader.ReadBoolean();
		}
		component.ManualConstructionItemID = -1;
		component.bLoaded = true;
		return component.CachedGameObject;
	}
}
