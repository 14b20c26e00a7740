using UnityEngine;

/// <summary>
/// The inventory window: a button for each item of the player's inventory and, while
/// CurrentWarehouse is set (null for none), for each item of that storage beside it. With a
/// storage open, tapping an item moves it to the other side.
/// </summary>
public class InventoryWindow : UIWindow
{
	public static ItemsStorage CurrentWarehouse;

	public UICustomButton CloseButton;
	public UIControlsGroup InventoryItemsGroup;
	public UIControlsGroup WarehouseItemsGroup;
	public GameObject ItemButtonPrefab;

	private ItemsStorage warehouse;
	private BetterList<UICustomButton> itemButtons = new BetterList<UICustomButton>();

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		warehouse = CurrentWarehouse;
		WarehouseItemsGroup.CachedGameObject.SetActive(warehouse != null);
		fillItems();
	}

	public override void Close(AnimationTypes animationType)
	{
		CurrentWarehouse = null;
		// Unchecking the HUD's inventory button closes its window.
		if (HUD.Instance != null && HUD.Instance.InventoryButton.IsChecked)
		{
			HUD.Instance.InventoryButton.IsChecked = false;
		}
		else
		{
			base.Close(animationType);
		}
	}

	private void fillItems()
	{
		for (int i = 0; i < itemButtons.size; i++)
		{
			Destroy(itemButtons[i].CachedGameObject);
		}
		itemButtons.Clear();
		addItems(GameClient.player.Inventory, InventoryItemsGroup);
		if (warehouse != null)
		{
			addItems(warehouse, WarehouseItemsGroup);
		}
	}

	private void addItems(ItemsStorage storage, UIControlsGroup group)
	{
		for (int i = 0; i < storage.ItemsCount; i++)
		{
			Item item = storage[i];
			UICustomButton button = UI.AddUIObject<UICustomButton>(group.CachedGameObject, ItemButtonPrefab);
			button.Text = item.Amount > 1 ? item.Title + " x" + item.Amount : item.Title;
			button.DynamicIconSubFolder = "Items";
			button.DynamicIcon = item.IconName;
			button.UserData = item;
			button.onClickAction = onItemButtonClick;
			itemButtons.Add(button);
		}
		group.Reposition();
	}

	private void onItemButtonClick(UICustomButton button)
	{
		if (warehouse == null)
		{
			return;
		}
		Item item = (Item)button.UserData;
		Player player = GameClient.player;
		if (player.Inventory.GetItemIndex(item) >= 0)
		{
			// Nothing can be put into a withdrawal-only storage.
			if (!warehouse.bWithdrawalOnly)
			{
				ItemsStorage.AdditionStatus status;
				player.MoveItemToWarehouse(warehouse, item, out status, item.Amount);
			}
		}
		else
		{
			player.WithdrawItemFromWarehouse(warehouse, item, item.Amount);
		}
		fillItems();
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
