using System.IO;

/// <summary>
/// An extra rule of a contract (do not use some items, take no damage...). It starts ACTIVE and
/// is set to FAILED by the tasks manager when the player breaks it.
/// </summary>
public class SubTaskData
{
	public enum Types
	{
		FORBID_ITEMS_USAGE = 0,
		NO_DIRECT_DAMAGE = 1,
		NO_DAMAGE_FROM_BOTS = 2
	}

	public Types Type;
	public BaseTaskData.States State = BaseTaskData.States.ACTIVE;
	public Item.Types ForbiddenItemUsageType;
	public bool IsMeleeWeaponUsageForbidden;

	public string Description
	{
		get
		{
			string text = Locale.Instance.Get("SubTasks/" + Type);
			if (Type == Types.FORBID_ITEMS_USAGE)
			{
				string itemType = ForbiddenItemUsageType == Item.Types.WEAPON ?
					(IsMeleeWeaponUsageForbidden ? "MELEE_WEAPON" : "RANGED_WEAPON") : ForbiddenItemUsageType.ToString();
				text = text.Replace("{ItemType}", Locale.Instance.Get("ItemTypes/" + itemType));
			}
			return text;
		}
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write((int)Type);
		writer.Write((int)State);
		writer.Write((int)ForbiddenItemUsageType);
		writer.Write(IsMeleeWeaponUsageForbidden);
	}

	public void Load(BinaryReader reader)
	{
		Type = (Types)reader.ReadInt32();
		State = (BaseTaskData.States)reader.ReadInt32();
		ForbiddenItemUsageType = (Item.Types)reader.ReadInt32();
		IsMeleeWeaponUsageForbidden = reader.ReadBoolean();
	}
}
