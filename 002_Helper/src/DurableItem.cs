using System;
using UnityEngine;

/// <summary>
/// An item that wears down (weapons, armour): Durability runs 0..1, use lowers it and a repair
/// makes it whole again.
/// </summary>
[Serializable]
public abstract class DurableItem : Item
{
	public float Durability = 1f;

	protected DurableItem() { }
	protected DurableItem(Item.Types type, int typeIndex) : base(type, typeIndex) { }

	public override bool CanLowerDurability()
	{
		return true;
	}

	public override void LowerDurability(float cost)
	{
		Durability = Mathf.Max(0f, Durability - cost);
	}

	public override bool Repair()
	{
		Durability = 1f;
		return true;
	}
}
