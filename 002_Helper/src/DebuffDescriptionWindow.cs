/*
 * Shows one debuff in a modal window, reading what to show from static fields that must be set
 * before the window is created, because Awake reads them only once. A value of -1, or int.MinValue
 * for CumulativeValue, means that item is not shown. Awake fills the labels and moves the label
 * rows up when some are empty. Start wires the OK button to close the window, OnDestroy unloads
 * the debuff texture, and a screen resize resizes the highlight and its collider again.
 */
using UnityEngine;

public class DebuffDescriptionWindow : UIWindow
{
    public UISprite Background;
    public UISprite Hilight;
    public UISprite Separator;
    public UILabel BuffLabel;
    public UILabel BuffTTLLabel;
    public UILabel DebuffLabel;
    public UILabel DebuffTTLLabel;
    public UILabel DescriptionLabel;
    public UILabel ValueLabel;
    public UILabel CumulativeValueLabel;
    public UITexture DynamicTexture;
    public UICustomButton ActionButton;

    private BoxCollider2D BoxCollision;

    public static string DebuffTextureName = string.Empty;
    public static string DebuffDescription = string.Empty;
    /// <summary>
    /// -1 is the "not set" marker for these four fields; Awake then leaves the matching label
    /// empty.
    /// </summary>
    public static float BuffDuration = -1;
    public static float DebuffDuration = -1;
    public static int BuffValue = -1;
    public static int DebuffValue = -1;
    /// <summary>
    /// int.MinValue is the marker here because 0 and negative values are valid; an unset value
    /// shows "-".
    /// </summary>
    public static int CumulativeValue = int.MinValue;

    protected override void Awake()
    {
        base.Awake();

        // The highlight is stretched to the active UIRoot size, and the collider gets the same
        // size so they cover the same area.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
        UI.LoadDynamicTexture(DynamicTexture, "/Debuffs/" + DebuffTextureName);
        DescriptionLabel.text = Locale.Instance.Get("UI/DebuffsDescription");
        ValueLabel.text = DebuffDescription;
        CumulativeValueLabel.text = (CumulativeValue != int.MinValue) ? CumulativeValue.ToString() : "-";
        // Red only for a set, negative value; zero, positive or unset values are green.
        CumulativeValueLabel.color = (CumulativeValue != int.MinValue) && (CumulativeValue < 0) ? Color.red : Color.green;
        BuffLabel.text = (BuffValue != -1) ? convertPercentValue(BuffValue) : string.Empty;
        DebuffLabel.text = (DebuffValue != -1) ? convertPercentValue(DebuffValue) : string.Empty;
        BuffTTLLabel.text = (BuffDuration != -1) ? DayController.RSecondsToString(BuffDuration) : string.Empty;
        DebuffTTLLabel.text = (DebuffDuration != -1) ? DayController.RSecondsToString(DebuffDuration) : string.Empty;

        var offsetY = DynamicTexture.cachedTransform.localPosition.y;

        // When a value label is empty, its row is moved up to the texture's y. If both are empty,
        // only the two duration labels move; if both values are present, nothing moves.
        if ((BuffLabel.text.Length == 0) && (DebuffLabel.text.Length == 0))
        {
            UI.RepositionY(DebuffTTLLabel, offsetY);
            UI.RepositionY(BuffTTLLabel, offsetY);
        }
        else if (BuffLabel.text.Length == 0)
        {
            UI.RepositionY(DebuffLabel, offsetY);
            UI.RepositionY(DebuffTTLLabel, offsetY);
        }
        else if (DebuffLabel.text.Length == 0)
        {
            UI.RepositionY(BuffLabel, offsetY);
            UI.RepositionY(BuffTTLLabel, offsetY);
        }
    }

    private void Start()
    {
        ActionButton.onClickAction = onActionButtonClick;
        ActionButton.Text = Locale.Instance.Get("UI/Global/Ok");
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        UITexturesManager.Unload(DynamicTexture);
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
        // The highlight and collider are resized first, and then the base resize handling runs.
        base.onScreenResize();
    }

    private string convertPercentValue(int percent)
    {
        // A sign is added only for positive values, so 15 gives "+15%[-]", -20 gives "-20%[-]" and
        // 0 gives "0%[-]".
        return ((percent > 0) ? ("+" + percent) : percent.ToString()) + "%[-]";
    }

    private void onActionButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

}
