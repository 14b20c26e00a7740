using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The bag with the inventory the player dropped at death. Walking into it gives the items back
/// and completes the recover-inventory task; at LiquidationTime (real time) it disappears.
/// </summary>
public class PlayerBag : CachedMonoBehaviour
{
	[System.NonSerialized]
	public DroppedItemsStorage DroppedInventory;
	[System.NonSerialized]
	public float LiquidationTime;

	void Update()
	{
		if (LiquidationTime > 0f && Time.realtimeSinceStartup >= LiquidationTime)
			Destroy(CachedGameObject);
	}

	void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer != (int)CollisionLayer.Player || !GameClient.HasPlayer || DroppedInventory == null)
			return;

		Player player = GameClient.player;
		while (DroppedInventory.ItemsCount > 0)
		{
			Item item = DroppedInventory[0];
			DroppedInventory.RemoveItem(item);
			player.Inventory.AddItem(item, true);
		}

		List<TaskData> tasks = player.tasksManager.Tasks;
		for (int i = 0; i < tasks.Count; i++)
		{
			TaskData task = tasks[i];
			if (task.Type == TaskTypes.RECOVER_INVENTORY && task.UserIndex == DroppedInventory.ServerID &&
				task.State == BaseTaskData.States.ACTIVE)
			{
				task.State = BaseTaskData.States.COMPLETED;
				if (HUD.Instance != null)
					HUD.Instance.ShowMessage(new HUD.MessageData(task), false);
				break;
			}
		}
		Destroy(CachedGameObject);
	}
}
