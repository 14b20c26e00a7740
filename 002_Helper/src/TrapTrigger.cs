using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// A built trap. Every second its TrapInstance ticks: after each DropDelay it may catch
/// something from its drop list (DropProbability percent, up to ItemsLimit items held), and it
/// wears out by HPReductionAmount every HPReductionPeriod (faster when full); worn out, it is
/// destroyed. The player collects the catch by walking into it.
/// </summary>
public class TrapTrigger : PlacedDevice<TrapTrigger>
{
	/// <summary>The trap's running state, ticked once per second.</summary>
	public class Trap
	{
		public TrapTrigger Owner;
		public float HP;
		public float NextDropTime;
		public float NextReductionTime;
		public List<Item> Catch = new List<Item>();

		/// <summary>Advances one second; false once the trap is worn out.</summary>
		public bool Tick()
		{
			return Advance(1f);
		}

		public bool Advance(float seconds)
		{
			TrapItem item = Owner.trapItem;
			if (item == null)
				return HP > 0f;

			NextDropTime -= seconds;
			while (NextDropTime <= 0f && item.DropDelay > 0f)
			{
				NextDropTime += item.DropDelay;
				if (Catch.Count < item.ItemsLimit && Random.Range(0, 100) < item.DropProbability && GameClient.HasPlayer)
				{
					List<Item> items = GameClient.player.GenerateItemsList(item.DropListID, -1);
					if (items != null)
						for (int i = 0; i < items.Count && Catch.Count < item.ItemsLimit; i++)
							Catch.Add(items[i]);
				}
			}

			NextReductionTime -= seconds;
			while (NextReductionTime <= 0f && item.HPReductionPeriod > 0f)
			{
				NextReductionTime += item.HPReductionPeriod;
				float factor = Catch.Count >= item.ItemsLimit ? item.HPReductionMultiplicatorWhenFull : 1f;
				HP -= item.HPReductionAmount * factor;
			}
			return HP > 0f;
		}
	}

	private static byte version = 1;

	public static BetterList<TrapTrigger> AllTraps
	{
		get { return built; }
	}

	[System.NonSerialized]
	public Trap TrapInstance;
	private TrapItem trapItem;

	public static void GetTraps(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		CollectDevices(minSquareDistance, maxSquareDistance, ConstructionData.ConstructionTypes.TRAP, ref objectsList);
	}

	public static int GetTrapsCount(int itemID)
	{
		return CountDevices(itemID);
	}

	protected override SpecialObjectType SpecialType
	{
		get { return SpecialObjectType.Trap; }
	}

	protected override bool IsWorking
	{
		get { return TrapInstance != null && TrapInstance.HP > 0f; }
	}

	public override void Initialize(Item item)
	{
		base.Initialize(item);
		trapItem = item as TrapItem;
		TrapInstance = new Trap();
		TrapInstance.Owner = this;
		if (trapItem != null)
		{
			TrapInstance.HP = trapItem.HP;
			TrapInstance.NextDropTime = trapItem.DropDelay;
			TrapInstance.NextReductionTime = trapItem.HPReductionPeriod;
		}
	}

	public override float GetTTL()
	{
		return TrapInstance != null ? TrapInstance.HP : -1f;
	}

	/// <summary>The trap breaks: the next tick removes it.</summary>
	public void Extinguish()
	{
		if (TrapInstance != null)
			TrapInstance.HP = 0f;
	}

	public void OnTimeSkipped(float seconds)
	{
		if (TrapInstance != null)
			TrapInstance.Advance(seconds);
	}

	protected virtual void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer != (int)CollisionLayer.Player || TrapInstance == null || !GameClient.HasPlayer)
			return;
		for (int i = TrapInstance.Catch.Count - 1; i >= 0; i--)
		{
			Item item = TrapInstance.Catch[i];
			if (GameClient.player.Inventory.AddItem(item, true) == ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
				break;
			TrapInstance.Catch.RemoveAt(i);
			if (FPSPlayer.Instance != null)
				FPSPlayer.Instance.OnItemPickup(item, item.Amount, true);
		}
	}

	public static void Save(BinaryWriter writer, GameObject go)
	{
		TrapTrigger trap = go.GetComponent<TrapTrigger>();
		SavePlacement(writer, version, trap);
		Trap state = trap.TrapInstance;
		writer.Write(state != null ? state.HP : 0f);
		writer.Write(state != null ? state.NextDropTime : 0f);
		writer.Write(state != null ? state.NextReductionTime : 0f);
		int count = state != null ? state.Catch.Count : 0;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			writer.Write(state.Catch[i].ID);
			writer.Write(state.Catch[i].Amount);
		}
	}

	public static GameObject Load(BinaryReader reader)
	{
		string prefabName;
		int itemID;
		Vector3 position;
		float yaw;
		LoadPlacement(reader, out prefabName, out itemID, out position, out yaw);
		float hp = reader.ReadSingle();
		float nextDrop = reader.ReadSingle();
		float nextReduction = reader.ReadSingle();
		List<Item> caught = new List<Item>();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			int id = reader.ReadInt32();
			int amount = reader.ReadInt32();
			Item item = ShopsManager.S.GetAnyShopItem(id);
			if (item != null)
			{
				item = item.Clone();
				item.Amount = amount;
				caught.Add(item);
			}
		}

		TrapTrigger prefab = Resources.Load<TrapTrigger>(prefabName);
		if (prefab == null)
			return null;
		TrapTrigger trap = (TrapTrigger)Instantiate(prefab, position, Quaternion.Euler(0f, yaw, 0f));
		Item shopItem = ShopsManager.S.GetAnyShopItem(itemID);
		if (shopItem != null)
			trap.Initialize(shopItem);
		else
		{
			trap.ItemID = itemID;
			trap.PrefabName = prefabName;
			trap.TrapInstance = new Trap();
			trap.TrapInstance.Owner = trap;
		}
		trap.TrapInstance.HP = hp;
		trap.TrapInstance.NextDropTime = nextDrop;
		trap.TrapInstance.NextReductionTime = nextReduction;
		trap.TrapInstance.Catch = caught;
		trap.isLoaded = true;
		return trap.CachedGameObject;
	}
}
