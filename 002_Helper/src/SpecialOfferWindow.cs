/*
 * Shows a timed in-app purchase offer described by the static OfferData, which must be set before
 * the window opens. Awake resolves the offer's IAP container and the matching store product, then
 * fills the artwork and texts; Start configures the purchase button and lists up to seven
 * contained items, each opening an item info window. Buying stores the purchase call in onClosed,
 * which Close hands to the window manager, so the purchase is deferred rather than run on the
 * click.
 */
using UnityEngine;

public class SpecialOfferWindow : UIWindow {

	public static SpecialOfferData OfferData = null;
	
	
	public UICustomButton CloseButton;
	public UICustomButton ActionButton;
	
	public UISprite Background;
	public UISprite Hilight;
	public UITexture DynamicTexture;
	
	public UILabel HeaderLabel;
	public UILabel FirstInfoLabel;
	public UILabel ContentsLabel;	
	public UILabel TTLLabel;
	
	public UIControlsGroup ContentsGroup;
	public GameObject ContentsGroupPrefab;
	
	
	
	
	
	BoxCollider2D BoxCollision;
						
	System.Action onClosed;	
    
    IAPContainer Container;
    Soomla.Store.VirtualGood ProductData;	
	
	
	

	protected override void Awake() {
		base.Awake();

        Container = IAPData.S[OfferData.IAPContainerID];

        // Searches the store goods for one whose item ID maps to this container; goods with
        // missing market data or a failing product lookup are skipped. If several match, the last
        // one accepted wins; if none does, ProductData stays null.
        foreach (Soomla.Store.VirtualGood vg in GameLauncher.SoomlaGoods) {
            int productID = IAPIdentifiers.S.FindIDByValue(vg.ItemId);

            if (productID == Container.ID) {

                Soomla.Store.PurchaseWithMarket pvg = (Soomla.Store.PurchaseWithMarket)vg.PurchaseType;

                if (pvg == null || pvg.MarketItem == null) {
                    Debug.LogError("Can't process IAP container " + Container.Title + " - invalid SOOMLA data!!!");
                    continue;
                }

				try {
                	Soomla.Store.PurchasableVirtualItem pvi = Soomla.Store.StoreInfo.GetPurchasableItemWithProductId(pvg.MarketItem.ProductId);
				} catch (System.Exception ex) {
					Debug.LogError("SOOMLA logic failure!");
					Debug.LogException(ex);
					continue;
				}

                ProductData = vg;				
            }
        }

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		
		ActionButton.onClickAction = onActionButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
		
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + Container.IconName);						
		
		HeaderLabel.text = Locale.Instance.Get("UI/SpecialOffer/Header");
		FirstInfoLabel.text = Locale.Instance.Get("SpecialOffers/" + SpecialOffersIdentifiers.S.GetValue(OfferData.ID) + "/Info") + " " + Locale.Instance.Get("UI/SpecialOffer/Disclaimer"); 		
		ContentsLabel.text = Locale.Instance.Get("UI/SpecialOffer/Contents");		
		// The same TTL text is rewritten every frame in Update.
		TTLLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/TimeLimit"), GameClient.player.PlayerOffers.GetOfferTTL(OfferData, Locale.Instance));					
	}
	
	
	void Start() {				
		UI.ConfigurePurchaseButton(ActionButton, Container, ProductData);
				
		fillContentsGroup();
	}
	
	
	void fillContentsGroup() {
		int addedItems = 0;
		// Counts only items that resolve to a shop or artifact entry.
		const int maximumItems = 7;
		
		for (int i=0; i<Container.SetItems.Count; i++) {
			IAPContainer itemInfo = Container.SetItems[i];
						
			UICustomButton itemButton = UI.AddUIObject<UICustomButton>(ContentsGroup.CachedGameObject, ContentsGroupPrefab);
			// Looks up the shop first, then the artifact descriptions; an entry found in neither
			// is not configured and does not count toward the limit.
			Item item = ShopsManager.S.GetAnyShopItem(itemInfo.EntityID);
			
			if (item == null) item = ArtifactsDescriptions.S.GetItemByID(itemInfo.EntityID);
			if (item == null) continue;
			
			// The offer's amount is set on the clone, not on the item returned by the lookup.
			item = item.Clone();
			item.Amount = itemInfo.Amount;
						
			itemButton.DynamicIconSubFolder = "Items";
			itemButton.DynamicIcon = item.IconName;
			// Shows "x3" for an amount of 3; a single item gets no count text.
			itemButton.Text = itemInfo.Amount > 1 ? "x" + itemInfo.Amount : string.Empty;
			// item is declared inside the loop, so each button's closure keeps its own item.
			itemButton.onClickAction = (b) => { UI.ShowItemInformationWindow(item); };
			
			if (++addedItems >= maximumItems) break;
		}
		
		ContentsGroup.Reposition(true);
	}
	
	
	protected override void Update() {
		base.Update();				
		TTLLabel.text = string.Format(Locale.Instance.Get("UI/SpecialOffer/TimeLimit"), GameClient.player.PlayerOffers.GetOfferTTL(OfferData, Locale.Instance));			
	}
	
	
	protected override void OnDestroy() {
		base.OnDestroy();
		
		UITexturesManager.Unload(DynamicTexture);				
		Container = null;
		ProductData = null;
	}
	
	
	protected override void onScreenResize() {
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);						
		base.onScreenResize();
	}
	
	
	
	
	void onActionButtonClick(UICustomButton button) {				
		// The purchase runs through onClosed after Close hands it to the window manager; the close
		// button leaves onClosed empty, so nothing is bought.
		onClosed = () => {
            UI.ProcessIAPPurchase(Container, ProductData);
		};								
					
		this.Close(AnimationTypes.FADE_AND_SCALE);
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
