/// <summary>
/// A row of an ingredients list: the item's icon, its title and amount, an additional label and an
/// action button (e.g. to show the item's information).
/// </summary>
public class UIRequiredIngredientInfo : UIControl
{
	public UITexture DynamicTexture;
	public UILabel PostfixLabel;
	public UILabel AdditionalLabel;
	public UICustomButton ActionButton;

	/// <summary>
	/// The item the row is about.
	/// </summary>
	[System.NonSerialized]
	public int DataID = -1;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}
}
