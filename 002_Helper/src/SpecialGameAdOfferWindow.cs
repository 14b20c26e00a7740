/*
 * Shows a promotional offer for another game, described by the static OfferData, which must be set
 * before the window opens. Awake loads the artwork and header, and records and reports the first
 * activation of each offer ID; Update keeps the remaining-time label current. The action button,
 * or a click on the collision area, works in two steps: the first click removes the offer, grants
 * its currency reward, records completion, reports analytics and opens the platform link; the next
 * click only closes the window.
 */
using UnityEngine;
using CommonNetwork;

public class SpecialGameAdOfferWindow : UIWindow {

	public static SpecialOfferData OfferData = null;

	
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;

	public UISprite Background;
	public UISprite Hilight;
	public UITexture DynamicTexture;
	
	public UILabel HeaderLabel;
	public UILabel TTLLabel;

    public UICollisionControl CollisionControl;


    BoxCollider2D BoxCollision;
	
	/// <summary>
	/// Switches the action button from claiming the offer to closing the window.
	/// </summary>
	bool bHasPlayerOpenedLink = false;
	
	System.Action onClosed;


	
	protected override void Awake() {
		base.Awake();
		
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		
		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;

        // A click on the collision area runs the same handler as the action button.
        CollisionControl.onClickAction = () => onActionButtonClick(ActionButton);
				
		string offerID = SpecialOffersIdentifiers.S.GetValue(OfferData.ID);
		
		// On a Chinese-language device the localized artwork is tried first; if no texture ends up
		// loaded, the generic artwork is used.
		if (Locale.GetDeviceLanguage() == Locale.Languages.CHINESE) UI.LoadDynamicTexture(DynamicTexture, "/GameAdOffers/" + offerID + "_LargeIcon_zh");						
		if (DynamicTexture.mainTexture == null) UI.LoadDynamicTexture(DynamicTexture, "/GameAdOffers/" + offerID + "_LargeIcon");						
		
		string headerTitleKey = "SpecialAdOffers/" + offerID + "/Header";
		// Uses an offer-specific header when the locale defines one, otherwise the generic header.
		HeaderLabel.text = Locale.Instance.ContainsKey(headerTitleKey) ? Locale.Instance.Get(headerTitleKey) : Locale.Instance.Get("UI/SpecialOffer/Header");
		
		TTLLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/ShortTimeLimit"), GameClient.player.PlayerOffers.GetOfferTTL(OfferData, Locale.Instance));			
			
		GlobalPlayerData playerData = GlobalPlayerData.S;
		
        // Activation is reported and stored only the first time an offer ID is seen, and saved at
        // once.
        if (!playerData.WasSpecialGameAdOfferActivated(OfferData.ID)) {
            string eventName = "Game ad activation";
            string openedOfferID = offerID;
            AppsFlyer.TrackEvent(eventName, openedOfferID);
            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("OfferID", openedOfferID);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);

            playerData.RegisterSpecialGameAdOfferActivation(OfferData.ID);
			playerData.SaveData();
		}
	}
	
	
	void Start() {
		// Currencies outside the three cases keep the real-money phase.
		UI.PurchaseButtonPhases newPhase = UI.PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD;
		
		switch (OfferData.AdOfferData.RewardCurrency) {
			case CurrencyType.CRYSTALS :  newPhase = UI.PurchaseButtonPhases.CRYSTALS_CAN_AFFORD; break;			
			case CurrencyType.GOLD_TOKENS :  newPhase = UI.PurchaseButtonPhases.GOLD_TOKENS_CAN_AFFORD; break;
			case CurrencyType.SKILL_POINTS: newPhase = UI.PurchaseButtonPhases.SKILL_POINTS_CAN_AFFORD; break;			
		}
	
		ActionButton.Phase = (int)newPhase;	
		UILabel mainLabel = ActionButton.GetLabel(0);
		UISprite icon = ActionButton.GetSprite(1);
		
		ActionButton.Text = Locale.Instance.Get("UI/TakeRewards") + " " + OfferData.AdOfferData.RewardAmount;
		
		// Centers label and icon as one block. Example: icon width 20 and label width 80 put the
		// label at x = -13 and the icon at -13 + 6 + (20 + 80) / 2 = 43, leaving a 6-unit gap
		// between the label's right edge (27) and the icon's left edge (33).
		float iconOffset = 6f;
	
		UI.RepositionX(mainLabel, - (icon.width + iconOffset) * .5f, true);
		UI.RepositionX(icon, mainLabel.cachedTransform.localPosition.x + iconOffset + (icon.width + mainLabel.printedSize.x) * .5f, true);
	}
	
	
	protected override void Update() {
		base.Update();				
		// Rewritten every frame so the countdown stays current.
		TTLLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/ShortTimeLimit"), GameClient.player.PlayerOffers.GetOfferTTL(OfferData, Locale.Instance));			
	}
	
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		UITexturesManager.Unload(DynamicTexture);				
	}
	
	
	protected override void onScreenResize() {
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);						
		base.onScreenResize();
	}
	
	
	
	
	void onActionButtonClick(UICustomButton button) {
		if (bHasPlayerOpenedLink) {
			this.Close(AnimationTypes.FADE_AND_SCALE);
			return;
		}
		
		// The offer is removed before the reward is granted.
		GameClient.player.PlayerOffers.RemoveGameAdOffer(OfferData);
		
		CurrencyType rewardType = OfferData.AdOfferData.RewardCurrency;
		int rewardAmount = OfferData.AdOfferData.RewardAmount;
		
		// A zero or negative amount grants nothing, but completion is still recorded and the link
		// still opens.
		if (rewardAmount > 0) {
			switch (rewardType) {
				case CurrencyType.CRYSTALS : GameClient.player.PlayerData.AddCrystals(rewardAmount, CurrencyChangeReason.GAME_AD_OFFER_COMPLETE); break;
				case CurrencyType.GOLD_TOKENS : GameClient.player.PlayerData.AddGoldTokens(rewardAmount, CurrencyChangeReason.GAME_AD_OFFER_COMPLETE); break;
				// Skill points also show a pickup popup, but only when a HUD instance exists.
				case CurrencyType.SKILL_POINTS : GameClient.player.PlayerData.AddSkillPoints(rewardAmount, CurrencyChangeReason.GAME_AD_OFFER_COMPLETE); if (HUD.Instance != null) HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + rewardAmount, 1f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points", string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT); break;
			}			
		}
		
		GlobalPlayerData.S.RegisterSpecialGameAdOfferCompletion(OfferData.ID);
		GlobalPlayerData.S.SaveData();
		
		string eventName = "Opened iOS game link";
		string openedOfferID = SpecialOffersIdentifiers.S.GetValue(OfferData.ID);
		AppsFlyer.TrackEvent(eventName, openedOfferID);
        AppMetrica.TempMap.Clear();
        AppMetrica.TempMap.Add("OfferID", openedOfferID);
        AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);

		// The button becomes a plain text button with its label centered, since no currency icon
		// applies any more.
		ActionButton.Phase =  (int)UI.PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD;
		ActionButton.Text = Locale.Instance.Get("UI/GlobalTasks/TakeReward");
		TTLLabel.Visible = false;
		
		UILabel mainLabel = ActionButton.GetLabel(0);
		UI.RepositionX(mainLabel, 0f, true);
		
		Application.OpenURL(OfferData.AdOfferData.GetCurrentPlatformLink());				

        // Detached so later background clicks no longer trigger the action.
        CollisionControl.onClickAction = null;

        bHasPlayerOpenedLink = true;
	}
	
	
	
	void onCloseButtonClick(UICustomButton button) {
		this.Close(AnimationTypes.FADE_AND_SCALE);		
	}
	
	
	public override void Close(AnimationTypes animationType) {
		if (onClosed != null) {
			UIWindowsManager.OnAnimationsEnd = onClosed;
			onClosed = null;
		}
		base.Close(animationType);
	}
}
