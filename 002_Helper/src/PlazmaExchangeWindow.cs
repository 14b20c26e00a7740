/*
 * Offers to convert the player's plasma points into either soft currency or experience. Start
 * fills in the proposal text and puts each exchange value from PlayerData on its button. A click
 * calls Player.ExchangePlasm with the matching type and then closes the window. The full-screen
 * highlight and its collider are sized in Awake and again on every resize.
 */
using System;
using UnityEngine;

public class PlazmaExchangeWindow : UIWindow
{
    public UISprite Background;
    public UISprite Hilight;

    public UILabel MessageLabel;

    public UICustomButton CurrencyExchangeButton;
    public UICustomButton ExperienceExchangeButton;

    private BoxCollider2D BoxCollision;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        CurrencyExchangeButton.onClickAction = onCurrencyExchangeButtonClick;
        ExperienceExchangeButton.onClickAction = onExperienceExchangeButtonClick;
    }

    private void Start()
    {
        // The {x} placeholder in the localized text is replaced with the player's current plasma
        // point count.
        MessageLabel.text = Locale.Instance.Get("UI/Base/PlazmaExchangeProposal").Replace("{x}",
            GameClient.player.PlayerData.PlasmaPoints.ToString());
        CurrencyExchangeButton.Text = Locale.Instance.Get("UI/Base/Exchange");
        CurrencyExchangeButton.OverlayText = GameClient.player.PlayerData.PlasmaToSoftCurrencyExchangeValue.ToString();
        ExperienceExchangeButton.Text = Locale.Instance.Get("UI/Base/Exchange");
        ExperienceExchangeButton.OverlayText = GameClient.player.PlayerData.PlasmaToExperienceExchangeValue.ToString();
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    private void onCurrencyExchangeButtonClick(UICustomButton button)
    {
        // Both buttons close the window right after requesting their exchange.
        GameClient.player.ExchangePlasm(Player.PlasmExchangeTypes.SOFT_CURRENCY);
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    private void onExperienceExchangeButtonClick(UICustomButton button)
    {
        GameClient.player.ExchangePlasm(Player.PlasmExchangeTypes.EXPERIENCE);
        Close(AnimationTypes.FADE_AND_SCALE);
    }
}
