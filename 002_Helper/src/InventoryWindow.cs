/// <summary>
/// The inventory window; CurrentWarehouse is the storage shown beside the player's inventory (null
/// for none).
/// </summary>
public class InventoryWindow : UIWindow
{
	public static ItemsStorage CurrentWarehouse;

	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
	}

	public override void Close(AnimationTypes animationType)
	{
		CurrentWarehouse = null;
		base.Close(animationType);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
