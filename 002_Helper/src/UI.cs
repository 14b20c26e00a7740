using UnityEngine;
using System;
using System.Collections.Generic;
using CommonNetwork;
using Soomla.Store;

/// <summary>
/// A static container for handy UI functions
/// </summary>
public static class UI
{
	public const float LogicalWidth     = 1024.0f;
	public const float LogicalHeight    = 768.0f;
	public const float HalfLogicalWidth = 512.0f;
	public const float HalfLogicalHeight= 384.0f;

	public const int ItemCharacteristicsLimit = 8;

	public const char Bullet   = (char) 0x2022;
	public const char Infinity = (char) 0x221E;

	/// <summary>
	/// Defines different aspect ratios
	/// </summary>
	public enum AspectRatios
	{
		ASPECT_RATIO_UNKNOWN = 0,
		ASPECT_RATIO_4_3,
		ASPECT_RATIO_5_4,
		ASPECT_RATIO_16_10,
		ASPECT_RATIO_16_9
	}

	#region Input blocking
	public static Color DarkGreyColor = new Color( 0.25f, 0.25f, 0.25f, 1.0f );

	/// <summary>
	/// The getter and setter work as a nesting counter. Each true assignment must be paired with
	/// one false assignment, and input stays blocked until every block is released. An extra false
	/// is ignored, and a warning is logged.
	/// </summary>
	public static bool IsInputBlocked
	{
		get { return blocksCounter > 0; }
		set
		{
			if( value )
				++blocksCounter;
			else if( blocksCounter > 0 )
				--blocksCounter;
			else
				Debug.LogWarning( "Warning! Invalid input blocking logic detected!" );
		}
	}
	#endregion

	#region Generic stuff

	/// <summary>
	/// Gets the aspect ratio of the current screen resolution
	/// </summary>
	/// <returns></returns>
	public static AspectRatios GetAspectRatio()
	{
		int width  = Screen.width;
		int height = Screen.height;

		// Handle non-standard resolutions manually
		if( ( width == 1024 && height == 600 ) || ( width == 1280 && height == 768 ) )
		{
			return AspectRatios.ASPECT_RATIO_16_10;
		}

		// Exact matches after truncation only, so a ratio such as 1366x768 (177) falls into 16:9,
		// while one such as 2560x1080 (237) returns UNKNOWN.
		int ratio = getApproximateAspectRatio( width, height );

		if( ratio == getApproximateAspectRatio( 4, 3 ) )
		{
			return AspectRatios.ASPECT_RATIO_4_3;
		}
		else if( ratio == getApproximateAspectRatio( 5, 4 ) )
		{
			return AspectRatios.ASPECT_RATIO_5_4;
		}
		else if( ratio == getApproximateAspectRatio( 16, 10 ) )
		{
			return AspectRatios.ASPECT_RATIO_16_10;
		}
		else if( ratio == getApproximateAspectRatio( 16, 9 ) )
		{
			return AspectRatios.ASPECT_RATIO_16_9;
		}
		else
		{
			return AspectRatios.ASPECT_RATIO_UNKNOWN;
		}
	}

	/// <summary>
	/// Gets the approximate aspect ratio of the specified width and height.
	/// </summary>
	/// <returns>The approximate aspect ratio.</returns>
	/// <param name="width">Width.</param>
	/// <param name="height">Height.</param>
	private static int getApproximateAspectRatio( int width, int height )
	{
		// The aspect ratio is compared as width/height × 100, truncated to an integer; e.g.
		// 1920x1080 gives 177, which is the same as 16:9. Heights of zero are not guarded against.
		float ratio = (float)width/(float)height;
		return (int)(ratio*100.0f);
	}

	/// <summary>
	/// Configures the background texture according to the specified aspect ratio
	/// </summary>
	/// <param name="texture">>Texture.</param>
	/// <param name="aspectRatio">>Aspect ratio.</param>
	public static void ConfigureBackgroundTexture( UITexture texture, AspectRatios aspectRatio )
	{
		// The 1024x1024 default applies to UNKNOWN and to any ratio without its own case.
		int width  = 1024;
		int height = 1024;

		switch( aspectRatio )
		{
			case AspectRatios.ASPECT_RATIO_16_10:
			{
				width  = 1560;
				height = 1560;
				break;
			}
			case AspectRatios.ASPECT_RATIO_16_9:
			{
				width  = 1458;
				height = 1458;
				break;
			}
			case AspectRatios.ASPECT_RATIO_5_4:
			{
				width  = 964;
				height = 1024;
				break;
			}
			case AspectRatios.ASPECT_RATIO_4_3:
			{
				// Stretch
				float texScale = texture.width / LogicalWidth;
				float hTexScale = texture.height / LogicalHeight;
				
				width = Mathf.RoundToInt(UIRoot.Root.activeWidth * texScale);
				height = Mathf.RoundToInt(UIRoot.Root.activeHeight * hTexScale);

				break;
			}
		}

		texture.width  = width;
		texture.height = height;

	}
	#endregion

	#region World coordinates-related
	/// <summary>
	/// Returns the scaled value for user platform
	/// </summary>
	/// <param name="val">Value to scale.</param>
	/// <returns>Scaled value.</returns>
	public static float PlatformScale( float val )
	{
		// Dividing by the inverted multiplier is the same as multiplying by the logical
		// multiplier.
		return val/UIRoot.InvertedLogicalMultiplier;
	}

	/// <summary>
	/// Scales the widget with specified factors.
	/// It also rounds up the widget dimensions.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="widthScaleFactor">Width scale factor.</param>
	/// <param name="heightScaleFactor">Height scale factor.</param>
	public static void ScaleWidget(UIWidget widget, float widthScaleFactor, float heightScaleFactor )
	{
		widget.width  = Mathf.RoundToInt( widget.width  * widthScaleFactor );
		widget.height = Mathf.RoundToInt( widget.height * heightScaleFactor );
	}

	/// <summary>
	/// Gets the difference between scaling factors.
	/// </summary>
	/// <returns>The scale delta.</returns>
	/// <param name="value">Value to scale.</param>
	/// <param name="k">Scaling factor.</param>
	public static float GetScaleDelta(float value, float k)
	{
		// Returns half of the growth when value is scaled by k, rounded; e.g. value 100, k 1.2
		// gives 10. This is the shift needed to keep a scaled item centred.
		return Mathf.Round( (value*k - value) * 0.5f );
	}
	#endregion

	#region Windows-related
	/// <summary>
	/// Shows the simple information box.
	/// </summary>
	/// <param name="message">Message.</param>
	/// <param name="messageType">Message type.</param>
	/// <param name="backgroundType">Background type.</param>
	public static void ShowSimpleInfoBox( string message, Helper.MessageTypes messageType, UIInfoBox.BackgroundTypes backgroundType = UIInfoBox.BackgroundTypes.DEFAULT )
	{
		UIInfoBox.Show( new UIInfoBoxSettings()
		               {
							MessageType    = messageType,
							BackgroundType = backgroundType,
							Message        = message,
							ButtonText     = Locale.Instance.Get( "UI/Global/Ok" )
						}
		              );
	}

	/// <summary>
	/// Shows the message box.
	/// </summary>
	public static void ShowSimpleMessageBox( string message, UIMessageBox.BackgroundTypes backgroundType = UIMessageBox.BackgroundTypes.DEFAULT, Action onButtonClick = null )
	{
		UIMessageBox.Show( new UIMessageBoxSettings()
		               {
							Mode               = UIMessageBox.Modes.OK,
							BackgroundType     = backgroundType,
		               		Message            = message,
		               		LeftButtonText     = Locale.Instance.Get( "UI/Global/Ok" ),
		               		OnLeftButtonClick  = onButtonClick,
						}
		);
	}

	/// <summary>
	/// Shows the confirmation requesting message box.
	/// </summary>
	/// <param name="message">Confirmation request message.</param>
	/// <param name="onConfirmed">On confirmed action.</param>
	/// <param name="onCancelled">On cancelled action.</param>
	public static void ShowConfirmationMessageBox( string message, Action onConfirmed, Action onCancelled = null )
	{
		var msgBoxSettings = new UIMessageBoxSettings()
                             {
                               Mode               = UIMessageBox.Modes.YES_NO,
                               Message            = message,
                               LeftButtonText     = Locale.Instance.Get( "UI/Global/No" ),
                               RightButtonText    = Locale.Instance.Get( "UI/Global/Yes" ),
                               OnLeftButtonClick  = onCancelled,
                               OnRightButtonClick = onConfirmed
                             };

		UIMessageBox.Show( msgBoxSettings );
	}

	/// <summary>
	/// Shows the sleep confirmation request message box.
	/// </summary>
	/// <param name="data">Sleep settings.</param>
	/// <param name="onConfirmed">On confirmed action.</param>
	/// <param name="onCancelled">On cancelled action.</param>
	public static void ShowSleepConfirmationMessageBox( SleepSettingsData data, bool bSanctuary, Action onConfirmed, Action onCancelled = null )
	{
		UIMessageBoxSettings msgBoxSettings = new UIMessageBoxSettings()
            				              {
                           					Mode               = UIMessageBox.Modes.YES_NO
                          				  };

		var hours1 = PlayerFatigue.GetNextSleepDurationInMinutes( GameClient.player, false );
		// The duration is compared with exact float equality. Only 0.5, 1 and 2 select the short
		// fixed messages, and only outside a sanctuary.
		if( hours1 == 0.5f && !bSanctuary )
		{
			msgBoxSettings.Message = Locale.Instance.Get( "UI/SleepConfirmation/HalfMinute" );
		}
		else if( hours1 == 1.0f && !bSanctuary )
		{
			msgBoxSettings.Message = Locale.Instance.Get( "UI/SleepConfirmation/OneMinute" );
		}
		else if( hours1 == 2.0f && !bSanctuary )
		{
			msgBoxSettings.Message = Locale.Instance.Get( "UI/SleepConfirmation/TwoMinutes" );
		}
		else
		{
			// Default confirmation message		
			string proposalOfLocaKey = bSanctuary ? "UI/SleepConfirmation" : "UI/SleepInstantConfirmation";

			string hours = Mathf.RoundToInt( hours1 ).ToString();

			msgBoxSettings.Message = string.Format( Locale.Instance.Get( proposalOfLocaKey ), hours );
			msgBoxSettings.Message = msgBoxSettings.Message.Replace( "{hours}", data.SleepingHours.ToString() );
			msgBoxSettings.Message = msgBoxSettings.Message.Replace( "{morale}", data.MoraleRecovery.ToString() );
			msgBoxSettings.Message = msgBoxSettings.Message.Replace( "{satiation}", data.SatiationReduction.ToString() );
		}

		msgBoxSettings.LeftButtonText     = Locale.Instance.Get( "UI/Global/No" );
		msgBoxSettings.RightButtonText    = Locale.Instance.Get( "UI/Global/Yes" );
		msgBoxSettings.OnLeftButtonClick  = onCancelled;
		msgBoxSettings.OnRightButtonClick = onConfirmed;

		UIMessageBox.Show( msgBoxSettings );
	}

	/// <summary>
	/// Shows the not enough currency message box.
	/// </summary>
	/// <param name="currencyType">Currency type.</param>
	public static void ShowNotEnoughCurrencyMessageBox( CommonNetwork.CurrencyType currencyType )
	{
		// The default branch returns before the message box is shown, so an unsupported currency
		// such as REAL_MONEY shows no box.
		string locKey = string.Empty;
		switch( currencyType )
		{
			case CurrencyType.CRYSTALS:
				locKey = "UI/Global/NotEnoughCrystals";
				break;

			case CurrencyType.GOLD_TOKENS:
				locKey = "UI/Global/NotEnoughGoldTokens";
				break;

			case CurrencyType.SKILL_POINTS:
				locKey = "UI/Purgatory/NotEnoughSkillPoints";
				break;

		   default:
				Debug.LogError( "Unsupported currency type: " + currencyType );
				return;
		}

		UIMessageBox.Show( new UIMessageBoxSettings()
                           {
                           		Mode            = UIMessageBox.Modes.OK,
						   		Message         = Locale.Instance.Get( locKey ),
						 		LeftButtonText  = Locale.Instance.Get( "UI/Global/Ok" )
						   }
						 );
	}

	/// <summary>
	/// Show confirmation message box about returning to the menu
	/// </summary>
	public static void ShowReturnToMenuConfirmation()
	{
		// This is read once, when the box is built, so the Yes handler acts on the mode that was
		// current when the box was shown.
		bool bTutorialSkipping = (GlobalPlayerData.S.CurrentGameMode == GameModes.TUTORIAL);
		
		UIMessageBoxSettings msgBoxSettings = new UIMessageBoxSettings()
                                              {
                                              Mode  = UIMessageBox.Modes.YES_NO,
                                              Message            = Locale.Instance.Get( bTutorialSkipping ? "UI/TutorialSkippingProposal" : "UI/Settings/ReturnToMenuConfirmation" ),
                                              LeftButtonText     = Locale.Instance.Get( "UI/Global/No" ),
                                              RightButtonText    = Locale.Instance.Get( "UI/Global/Yes" ),
                                              OnRightButtonClick = delegate
                                                                   {
                                                                   	UIFade.AddToScene();

                                                                   	LoadingScreenController.ResetSavedIndicatorDegrees = true;
                                                                   	LoadingScreenController.AddToScene();
                                                                   	LoadingScreenController.Instance.PanelDepth        = 205;

                                                                   	WeaponBehavior.HideWeapon     = false;
                                                                   	FPSGestures.AreGesturesBlocked = false;

                                                                   	// Player helper data and client data are saved
                                                                   	// before any tutorial-skip changes. After that the
                                                                   	// global data is rewritten and saved again.
                                                                   	FPSPlayer.Instance.SaveHelperData();

                                                                   	GameClient.S.saveData();
		
                                                                   	if( bTutorialSkipping )
                                                                   	{
                                                                   		// The tutorial save is removed under the old map ID
                                                                   		// before CurrentMapID is reset to the story's. Doing these in
                                                                   		// the other order would remove the wrong save.
                                                                   		Useful.RemoveGameSave( GameModes.STORY, GlobalPlayerData.S.CurrentMapID );
	
                                                                   		GlobalPlayerData.S.CurrentGameMode        = GameModes.STORY;
                                                                   		GlobalPlayerData.S.CurrentMapID           = MapsDescriptions.S.GetFirstMapByMode( GameModes.STORY ).ID;
                                                                   		GlobalPlayerData.S.PlayerSkippedTutorial  = true;
                                                                   		GlobalPlayerData.S.WasTutorialModeCompleted = true;
                                                                   		GlobalPlayerData.S.IsCurrentTutorialModeCompleted = true;

                                                                   		GlobalPlayerData.S.UnlockGameMode( GameModes.STORY );
                                                                   	
                                                                   		GlobalPlayerData.S.SaveData();
	
                                                                   		// The level load runs last, after all state and
                                                                   		// saves are written.
                                                                   		FPSPlayer.SkipSTORYIntro = true;
                                                                   	}

                                                                   	Application.LoadLevelAsync( "start" );
                                                                   }
                                              };

		UIMessageBox.Show( msgBoxSettings );
	}

	/// <summary>
	/// Show confirmation message box about restarting the game
	/// </summary>
	public static void ShowRestartConfirmation()
	{
		// Get message localization key
		string locKey = string.Empty;
		// A game mode missing from this switch leaves locKey empty, and that empty key is passed
		// to the locale lookup.
		switch( GlobalPlayerData.S.CurrentGameMode )
		{
			case GameModes.ADVENTURE:
				locKey = "UI/Settings/AdventureSuicideConfirmation";
				break;

			case GameModes.STORY:
		   	case GameModes.STORY2:
		   	case GameModes.TUTORIAL:
				locKey = "UI/Settings/StorySuicideConfirmation";
				break;

		   	case GameModes.SURVIVAL:
				locKey = "UI/Settings/SurvivalSuicideConfirmation";
				break;
		}

		// Configure message box
		var msgBoxSettings = new UIMessageBoxSettings()
                             {
			                    Mode               = UIMessageBox.Modes.YES_NO,
			                    Message            = Locale.Instance.Get( locKey ),
			                    LeftButtonText     = Locale.Instance.Get( "UI/Global/No" ),
			                    RightButtonText    = Locale.Instance.Get( "UI/Global/Yes" ),
			                    OnRightButtonClick = delegate
			                                         {
			                                            // If there is no player instance, Yes only closes
			                                            // the box.
			                                            if( FPSPlayer.Instance != null )
			                                            {
			                                            	WeaponBehavior.HideWeapon     = false;
			                                            	FPSGestures.AreGesturesBlocked = false;

			                                            	// The suicide is deferred until the closing
			                                            	// animations of all windows have finished.
			                                            	UIWindowsManager.OnAnimationsEnd = delegate
						                                                                       {
						                                                                       	FPSPlayer.Instance.Suicide();
						                                                                       };
			                                                UIWindowsManager.CloseAllWindows( UIWindow.AnimationTypes.FADE_AND_SCALE );
			                                            }
			                                         }
			                  };

		// Show message box
		UIMessageBox.Show( msgBoxSettings );
	}

	/// <summary>
	/// Shows different tips about in-game mechanics
	/// </summary>
	/// <param name="tipType"></param>
	/// <param name="data"></param>
	/// <param name="onConfirmed"></param>
	public static void ShowTip( GlobalPlayerData.Tips tipType, object data = null, Action onConfirmed = null )
	{
		// The tip is skipped entirely once the player has marked it as viewed. In that case
		// onConfirmed is not invoked here either, so callers must check ShouldTipBeShown
		// themselves if the action has to run anyway.
		if( !GlobalPlayerData.S.ShouldTipBeShown( tipType ) )
		{
			return;
		}

		var msgBoxSettings = new UIMessageBoxSettings()
                             {
							 	Mode           = onConfirmed != null ? UIMessageBox.Modes.YES_NO : UIMessageBox.Modes.OK,
                                ShowCheckBox   = true,
                                CheckBoxText   = Locale.Instance.Get( "UI/TipMessage" ),
                                LeftButtonText = Locale.Instance.Get( onConfirmed != null ? "UI/Global/No" : "UI/Global/Ok" ),
							 }; 
		if( onConfirmed != null )
		{
			msgBoxSettings.RightButtonText = Locale.Instance.Get( "UI/Global/Yes" );
		}

		switch( tipType )
		{
			case GlobalPlayerData.Tips.CONSTRUCTION_TIP:
				msgBoxSettings.Message = Locale.Instance.Get( "UI/Craft/ConstructionsTip" );
				break;

			case GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION:
				// The data argument must hold the type each case expects: a bool for item
				// destruction, a string for the premium purchase, and a boxed int for the
				// construction cases. Anything else throws an invalid cast exception.
				bool bIsArtifact = (bool)data;

		   		msgBoxSettings.Message = Locale.Instance.Get( bIsArtifact ? "UI/Inventory/ArtifactDestructionConfirmation" : "UI/Inventory/ItemDestructionConfirmation" );
				break;

			case GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION:
				string priceTaggedTitle = (string)data;

   				msgBoxSettings.Message = string.Format( Locale.Instance.Get( "UI/Store/PremiumItemPurchaseConfirmation" ), priceTaggedTitle );
				break;

			case GlobalPlayerData.Tips.REQUIRED_CONSTRUCTION_CONFIRMATION:
				// The value is unboxed to int first because a boxed enum cannot be unboxed as a
				// different enum type. ShowRequiredConstructionMessageBox passes a
				// RecipeData.Types, which unboxes as int because the enum's underlying type is
				// int.
				RecipeData.Types recipeType1 = (RecipeData.Types) (int) data;

	   			msgBoxSettings.Message = string.Format( Locale.Instance.Get( "UI/Services/RequiredConstruction" ), GetConstructionTitle( recipeType1 ) );
				break;

			case GlobalPlayerData.Tips.REQUIRED_CONSTRUCTION_INTERACTION_CONFIRMATION:
				RecipeData.Types recipeType2 = (RecipeData.Types) (int) data;

	   			msgBoxSettings.Message = string.Format( Locale.Instance.Get( "UI/Services/RequiredConstructionInteraction" ), GetConstructionTitle( recipeType2 ) );
				break;

			default:
				Debug.LogError( "Unsupported tip type " + tipType + "!" );
				break;
		}

		// The "do not show again" choice is saved from whichever button closes the box, but only
		// the right button runs onConfirmed.
		msgBoxSettings.OnLeftButtonClick = delegate
                                           {
                                            	if( UIMessageBox.WasCheckBoxChecked )
                                            	{
													GlobalPlayerData.S.RegisterViewedTip( tipType );
                                                	GlobalPlayerData.S.SaveData();
                                            	}
                                           };

		if( onConfirmed != null )
		{
			msgBoxSettings.OnRightButtonClick = delegate
				                                {
				                                    if( UIMessageBox.WasCheckBoxChecked )
				                                    {
														GlobalPlayerData.S.RegisterViewedTip( tipType );
				                                        GlobalPlayerData.S.SaveData();
				                                    }

				                                    onConfirmed();
				                                };
		}

		UIMessageBox.Show( msgBoxSettings );
	}

	public enum PurchaseButtonPhases
	{
		REAL_MONEY_CAN_AFFORD = 0,
		REAL_MONEY_CAN_NOT_AFFORD,
		SKILL_POINTS_CAN_AFFORD,
		SKILL_POINTS_CAN_NOT_AFFORD,
		GOLD_TOKENS_CAN_AFFORD,
		GOLD_TOKENS_CAN_NOT_AFFORD,
		CRYSTALS_CAN_AFFORD,
		CRYSTALS_CAN_NOT_AFFORD
	}

	/// <summary>
	/// Configures the purchase button according to the product data.
	/// </summary>
	/// <param name="purchaseButton">Purchase button.</param>
	/// <param name="container">Container.</param>
	/// <param name="productData">Product data.</param>
	public static void ConfigurePurchaseButton( UICustomButton purchaseButton, IAPContainer container, VirtualGood productData )
	{
		bool bCanAfford = false;

		// A currency type not covered by this switch, such as DISPLAY, leaves the phase at
		// REAL_MONEY_CAN_AFFORD.
		var phase = PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD; 
		switch( container.CurrencyType )
		{
			case CurrencyType.CRYSTALS:
				bCanAfford = (GlobalPlayerData.S.Crystals >= container.CostInVirtualCurrency);
				phase      = bCanAfford ? PurchaseButtonPhases.CRYSTALS_CAN_AFFORD : PurchaseButtonPhases.CRYSTALS_CAN_NOT_AFFORD;
				break;

			case CurrencyType.GOLD_TOKENS:
				bCanAfford = (GlobalPlayerData.S.GoldTokens >= container.CostInVirtualCurrency);
				phase      = bCanAfford ? PurchaseButtonPhases.GOLD_TOKENS_CAN_AFFORD : PurchaseButtonPhases.GOLD_TOKENS_CAN_NOT_AFFORD;
				break;

			case CurrencyType.REAL_MONEY:
				bCanAfford = true;
				phase      = bCanAfford ? PurchaseButtonPhases.REAL_MONEY_CAN_AFFORD : PurchaseButtonPhases.REAL_MONEY_CAN_NOT_AFFORD;
				break;

		   case CurrencyType.SKILL_POINTS:
				bCanAfford = (GlobalPlayerData.S.SkillPoints >= container.CostInVirtualCurrency);
				phase      = bCanAfford ? PurchaseButtonPhases.SKILL_POINTS_CAN_AFFORD : PurchaseButtonPhases.SKILL_POINTS_CAN_NOT_AFFORD;
				break;
		}
		purchaseButton.Phase = (int)phase;

		// The ENABLED-state label and the DISABLED-state sprite are used as the price text and the
		// currency icon.
		UILabel  labelObject  = purchaseButton.GetLabel( (int)UICustomButton.ButtonStates.ENABLED );
		UISprite spriteObject = purchaseButton.GetSprite( (int)UICustomButton.ButtonStates.DISABLED );
		if( container.CurrencyType == CurrencyType.REAL_MONEY )
		{
			purchaseButton.Text = Useful.GetVirtualGoodPriceAndCurrency( container, productData );
			
			RepositionX( labelObject, 0.0f );
		}
		else
		{
			purchaseButton.Text = container.CostInVirtualCurrency.ToString();
			
			float spacing = 6.0f;
			// The label moves left by half of the icon width plus spacing, and the icon is placed
			// spacing plus half of both widths to its right, so the pair is centred as a group.
			// The label must be positioned first, because the icon's position is read from it.
			RepositionX( labelObject, -( spriteObject.width + spacing )*0.5f );
			RepositionX( spriteObject, labelObject.cachedTransform.localPosition.x + spacing + ( spriteObject.width + labelObject.printedSize.x )*0.5f );
		}
	}

	/// <summary>
	/// Processes based on the purchase of an in-app product
	/// </summary>
	/// <param name="container">>Container.</param>
	/// <param name="productData">>Product data.</param>
	public static void ProcessIAPPurchase( IAPContainer container, VirtualGood productData )
	{
		// For virtual currencies this default action records statistics and grants the item right
		// away. The REAL_MONEY case replaces it with a connectivity check and a store purchase.
		Action onConfirmed = delegate
							 {
								// Record the purchase for statistics
								if( ServerCurrencyStatisticsManager.Instance != null && container.CurrencyType != CurrencyType.REAL_MONEY )
								{
									ServerCurrencyStatisticsManager.Instance.PurchaseEvent( container );
								}

								GameClient.player.ProcessIAPItemPurchase( container, true, false );

								GameClient.player.PlayerData.RegisterIAPContainerPurchasedForVirtualCurrency( container );
							 };

		switch( container.CurrencyType )
		{
			case CurrencyType.CRYSTALS:
		   		// Balances are checked up front, so the not-enough box is shown without any
		   		// confirmation tip.
		   		if( GlobalPlayerData.S.Crystals < container.CostInVirtualCurrency )
				{
					UI.ShowNotEnoughCurrencyMessageBox( container.CurrencyType );
					return;
				}
				break;

		   	case CurrencyType.GOLD_TOKENS:
		   		if( GlobalPlayerData.S.GoldTokens < container.CostInVirtualCurrency )
				{
					UI.ShowNotEnoughCurrencyMessageBox( container.CurrencyType );
					return;
				}
				break;

			case CurrencyType.REAL_MONEY:
				onConfirmed = delegate
				{
					MonoBehaviour connectionProcessor = null;
					if( UIGameMenu.Instance != null )
					{
						connectionProcessor = UIGameMenu.Instance;
					}
					else
					{
						connectionProcessor = GameClient.S;
					}

					Useful.CheckServerConnection( connectionProcessor, true, false,
               			delegate( ConnectivityTypes connectivityType )
               			{
							if( connectivityType == ConnectivityTypes.SERVER )
							{
               					// Granting the item for real money is not done here. It depends on
               					// the store's own purchase flow.
               					productData.Buy( string.Empty );
							}
							else
							{
								UI.ShowSimpleMessageBox( Locale.Instance.Get( "UI/PurchaseBlocked" ) );
							}
               			}
					);
				};
				break;

			case CurrencyType.SKILL_POINTS:
		   		if( GlobalPlayerData.S.SkillPoints < container.CostInVirtualCurrency )
				{
					UI.ShowNotEnoughCurrencyMessageBox( container.CurrencyType );
					return;
				}
				break;
		}

		// When the tip is shown, onConfirmed runs only if the player presses Yes. Otherwise it
		// runs immediately.
		bool bShouldTipBeShown = (container.CurrencyType != CurrencyType.DISPLAY)
							  && GlobalPlayerData.S.ShouldTipBeShown( GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION );
		if(	bShouldTipBeShown )
		{
			UI.ShowTip( GlobalPlayerData.Tips.PREMIUM_ITEM_PURCHASE_CONFIRMATION, Useful.GetVirtualGoodPriceAndCurrency( container, productData ), onConfirmed );
		}
		else
		{
			onConfirmed();
		}
	}

	#endregion

	#region NPC quests-related
	/// <summary>
	/// Gets the tip of the day
	/// </summary>
	/// <param name="mapType">Map type where the tip is shown.</param>
	/// <param name="index">Tip index.</param>
	/// <returns>Tip text.</returns>
	public static string GetTipOfTheDay( MapTypes mapType, ref int index )
	{
		initializeTips();

		List<string> keys = null;
		if( !tipLocalizationKeysMap.TryGetValue( mapType, out keys ) || keys.Count == 0 )
		{
			Debug.LogError( "No tips for map type " + mapType + "!" );
			return string.Empty;
		}

		// An index at or past the end wraps to 0 and is written back through ref. Negative indices
		// are not handled.
		if( index >= keys.Count )
		{
			index = 0;
		}

		string locKey = keys[index];
		// Each key either exists as it is or only with the "/Mobile" suffix. extractTipKeys
		// accepts either form.
		if( !Locale.Instance.ContainsKey( locKey ) )
		{
			locKey += "/Mobile";
		}

		return Locale.Instance.Get( locKey );
	}

	/// <summary>
	/// Gets tip of day for a specific map
	/// </summary>
	/// <param name="mapType">Map where a tip should be taken</param>
	/// <returns></returns>
	public static string GetRandomTipOfTheDay(MapTypes mapType)
	{
		int tip_id = 0;
		return GetRandomTipOfTheDay(mapType, out tip_id);
	}

	public static string GetRandomTipOfTheDay( MapTypes mapType, out int tipIndex )
	{
		initializeTips();
	
		List<string> keys = null;
		if( !tipLocalizationKeysMap.TryGetValue( mapType, out keys ) || keys.Count == 0 )
		{
			tipIndex = 0;
			Debug.LogError( "No tips for map type " + mapType + "!" );
			return string.Empty;
		}
	
		tipIndex = UnityEngine.Random.Range( 0, keys.Count );
		string locKey = keys[ tipIndex ];
		if( !Locale.Instance.ContainsKey( locKey ) )
		{
			locKey += "/Mobile";
		}
	
		return Locale.Instance.Get( locKey );
	}

	private static void initializeTips()
	{
		// The map is filled only once, on the first call. Keys added to the locale later are not
		// picked up.
		if( tipLocalizationKeysMap.Count == 0 )
		{
			List<string> firstMapKeysList = new List<string>( 30 );
			tipLocalizationKeysMap.Add( MapTypes.PRIMARY, firstMapKeysList );

			List<string> secondMapKeysList = new List<string>( 10 );
			tipLocalizationKeysMap.Add( MapTypes.SECONDARY, secondMapKeysList );

			// Generic tips are added to both maps first, then the map-specific ones. So each list
			// holds the shared tips followed by its own tips.
			extractTipKeys( MapTypes.ANY, ref firstMapKeysList, ref secondMapKeysList );
			extractTipKeys( MapTypes.PRIMARY, ref firstMapKeysList, ref secondMapKeysList );
			extractTipKeys( MapTypes.SECONDARY, ref firstMapKeysList, ref secondMapKeysList );
		}
	}
	
	private static void extractTipKeys( MapTypes type, ref List<string> firstMapKeysList, ref List<string> secondMapKeysList )
	{
		int index = 0;
		string tipSuffix = "/Mobile";
		// Indices are scanned from 0 and stop at the first number where neither the plain key nor
		// the "/Mobile" key exists. A gap in the numbering hides every later tip, and no more than
		// 256 are read per kind.
		while( index < 256 )
		{
			string locKey = string.Empty;
			switch( type )
			{
				case MapTypes.ANY:
					locKey = "Tips/" + index;
					break;

				case MapTypes.PRIMARY:
					locKey = "Tips/FirstMap/" + index;
					break;

				case MapTypes.SECONDARY:
					locKey = "Tips/SecondMap/" + index;
					break;
			}

			bool bKeyNotFound = !Locale.Instance.ContainsKey( locKey );
			bool bTipNotFound = !Locale.Instance.ContainsKey( locKey + tipSuffix );

			if( bKeyNotFound && bTipNotFound )
			{
				break;
			}

			switch( type )
			{
				case MapTypes.ANY:
					firstMapKeysList.Add( locKey );
					secondMapKeysList.Add( locKey );
					break;

				case MapTypes.PRIMARY:
					firstMapKeysList.Add( locKey );
					break;

				case MapTypes.SECONDARY:
					secondMapKeysList.Add( locKey );
					break;
			}

			++index;
		}
	}

	/// <summary>
	/// Gets the quest task text.
	/// </summary>
	/// <returns>Task text.</returns>
	/// <param name="questID">Quest ID.</param>
	/// <param name="localizationExtensionIndex">Localization extension index.</param>
   	/// <param name="defaultValue">Default value.</param>
	public static string GetQuestTaskText( int questID, int localizationExtensionIndex = -1, string defaultValue = null )
	{
		string questName = QuestTaskIdentifiers.S.GetValue( questID );
		string locKey    = "QuestTasks/" + questName;
		// -1 means no extension. Any other value, including other negatives, is added as a path
		// segment.
		if( localizationExtensionIndex != -1 )
		{
			locKey += "/" + localizationExtensionIndex;
		}
		return Locale.Instance.Get( locKey, defaultValue );
	}

	/// <summary>
	/// Gets the quest completion message.
	/// </summary>
	/// <returns>Quest completion message.</returns>
	/// <param name="questID">Quest text ID.</param>
   	/// <param name="defaultValue">Default value.</param>
	public static string GetQuestCompletionMessage( int questID, string defaultValue = null )
	{
		string questName = QuestTaskIdentifiers.S.GetValue( questID );
		return Locale.Instance.Get( "QuestTasks/" + questName + "/CompletionMessage", defaultValue );
	}

	/// <summary>
	/// Gets the quest delivery message.
	/// </summary>
	/// <returns>Quest delivery message.</returns>
	/// <param name="questID">Quest text ID.</param>
   	/// <param name="defaultValue">Default value.</param>
	public static string GetQuestDeliveryMessage( int questID, string defaultValue = null )
	{
		string questName = QuestTaskIdentifiers.S.GetValue( questID );
		return Locale.Instance.Get( "QuestTasks/" + questName + "/DeliveryMessage", defaultValue );
	}

	/// <summary>
	/// Gets the quest choice message.
	/// </summary>
	/// <returns>Quest choice message.</returns>
	/// <param name="questID">Quest text ID.</param>
	/// <param name="bPositive">>Boolean indication of positive or negative choice.</param>
   	/// <param name="defaultValue">Default value.</param>
	public static string GetQuestChoiceMessage( int questID, bool bPositive, string defaultValue = null )
	{
		string questName = QuestTaskIdentifiers.S.GetValue( questID );
		return Locale.Instance.Get( "QuestTasks/" + questName + ( bPositive ? "/YES" : "/NO" ), defaultValue );
	}

	/// <summary>
	/// Processes a caught fish
	/// </summary>
   	/// <param name="dropListID">Drop list ID.</param>
	public static void ProcessCaughtFish( int dropListID )
	{
		if( dropListID >= 0 )
		{
			// Make a chest, hehe
			var chestStorage = GameClient.player.GenerateChest( dropListID );
			{
				// Start aggregation
				StartItemsAggregation();
				// Each item in the chest is added one unit at a time on a clone, so inventory
				// space is checked per unit and only the units that fit are counted in the
				// aggregated pickup message.
				for( int itemIdx = 0; itemIdx < chestStorage.ItemsCount; ++itemIdx )
				{
					var lootItem    = chestStorage[ itemIdx ];
					int dropAmount  = lootItem.Amount;

					for( int lootIdx = 0; lootIdx < dropAmount; ++lootIdx )
					{
						// The clone happens on every iteration, so the chest entry itself keeps
						// its original amount.
						lootItem = lootItem.Clone();
						lootItem.Amount = 1;

						// Update the player's inventory
						if( lootItem.Type == Item.Types.SPECIAL )
						{
							GameClient.player.AddSpecialItem( lootItem );
						}
						else
						{
							var addResult = GameClient.player.Inventory.AddItem( lootItem, false );
							if( addResult != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE )
							{
								RegisterAggregatedItem( lootItem.ID, 1 );
								FPSPlayer.Instance.OnItemPickup( lootItem, 1 );
							}
						}
					}
				}
				FinishItemsAggregationAndShowPopupMessages( UI.AggregationMessages.PICKUP );
			}
		}

		// The fish count goes up even when the drop list ID is negative and nothing was awarded.
		GameClient.player.PlayerStatistics.TotalCaughtFishCount ++;
	}
	#endregion

	#region General UI

	/// <summary>
	/// Determines whether an HUD hot key can be processed
	/// </summary>
	/// <returns><c>true</c> if this instance can process HUD hot key; otherwise, <c>false</c>.</returns>
	public static bool CanProcessHUDHotKey()
	{
		// Hot keys are accepted only while the HUD is alive and no window, animation, input block
		// or in-game menu is active.
		return HUD.Instance != null
			&& !UIWindowsManager.IsAnimating
			&& !IsInputBlocked
			&& UIWindowsManager.TopWindow == null
			&& UIWindowsManager.IsStackEmpty
			&& IngameMenuController.Instance == null;
	}

	/// <summary>
	/// Converts the map type and index to the multi-lingual string
	/// </summary>
	/// <param name="mapType">Map type.</param>
	/// <param name="index">Index.</param>
	/// <param name="bNameOnly">Name only.</param>
	/// <returns></returns>
	public static string GetZoneName( MapTypes mapType, int index, bool bNameOnly = true )
	{
		if( mapType == MapTypes.ANY )
		{
			Debug.LogError( "Invalid map type!" );
			return string.Empty;
		}

		string zoneName = Locale.Instance.Get( "UI/ZoneNames/" + mapType + "/" + index );
		return bNameOnly ? zoneName : string.Format( Locale.Instance.Get( "UI/ZoneTitle" ), zoneName );
	}

	/// <summary>
	/// Localizes the hotkeys
	/// </summary>
	/// <param name="keyCode">Key code.</param>
	/// <returns></returns>
	public static string LocalizeHotKey(KeyCode keyCode)
	{
		string result = keyCode.ToString();
		switch (keyCode)
		{
			case KeyCode.Alpha0: result = "0"; break;
			case KeyCode.Alpha1: result = "1"; break;
			case KeyCode.Alpha2: result = "2"; break;
			case KeyCode.Alpha3: result = "3"; break;
			case KeyCode.Alpha4: result = "4"; break;
			case KeyCode.Alpha5: result = "5"; break;
			case KeyCode.Alpha6: result = "6"; break;
			case KeyCode.Alpha7: result = "7"; break;
			case KeyCode.Alpha8: result = "8"; break;
			case KeyCode.Alpha9: result = "9"; break;
			case KeyCode.Backslash: result = "\\"; break;
			case KeyCode.BackQuote: result = "`"; break;
			case KeyCode.Backspace: result = "bs"; break;
			case KeyCode.CapsLock: result = "caps lk"; break;
			case KeyCode.Comma: result = ","; break;
			case KeyCode.DownArrow: result = "down"; break;
			case KeyCode.Equals: result = "="; break;
			case KeyCode.Keypad0: result = "num 0"; break;
			case KeyCode.Keypad1: result = "num 1"; break;
			case KeyCode.Keypad2: result = "num 2"; break;
			case KeyCode.Keypad3: result = "num 3"; break;
			case KeyCode.Keypad4: result = "num 4"; break;
			case KeyCode.Keypad5: result = "num 5"; break;
			case KeyCode.Keypad6: result = "num 6"; break;
			case KeyCode.Keypad7: result = "num 7"; break;
			case KeyCode.Keypad8: result = "num 8"; break;
			case KeyCode.Keypad9: result = "num 9"; break;
			case KeyCode.KeypadDivide: result = "num /"; break;
			case KeyCode.KeypadEnter: result = "num ent"; break;
			case KeyCode.KeypadEquals: result = "num ="; break;
			case KeyCode.KeypadMinus: result = "num -"; break;
			case KeyCode.KeypadMultiply: result = "num *"; break;
			case KeyCode.KeypadPeriod: result = "num '"; break;
			case KeyCode.KeypadPlus: result = "num +"; break;
			case KeyCode.LeftAlt: result = "lalt"; break;
			case KeyCode.LeftArrow: result = "left"; break;
			case KeyCode.LeftBracket: result = "[" ; break;
			case KeyCode.LeftCommand: result = "lcmd"; break;
			case KeyCode.LeftControl: result = "lctrl"; break;
			case KeyCode.LeftShift: result = "lshift"; break;
			case KeyCode.LeftWindows: result = "lwin"; break;
			case KeyCode.Minus: result = "-"; break;
			case KeyCode.Mouse0: result = "LMB"; break;
			case KeyCode.Mouse1: result = "RMB"; break;
			case KeyCode.Mouse2: result = "MMB"; break;
			case KeyCode.PageDown: result = "pg down"; break;
			case KeyCode.PageUp: result = "pg up"; break;
			case KeyCode.Period: result = "."; break;
			case KeyCode.Quote: result = "'"; break;
			case KeyCode.Return: result = "Enter" ; break;
			case KeyCode.RightAlt: result = "ralt"; break;
			case KeyCode.RightArrow: result = "right"; break;
			case KeyCode.RightBracket: result = "]"; break;
			case KeyCode.RightCommand: result = "rcmd"; break;
			case KeyCode.RightControl: result = "rctrl"; break;
			case KeyCode.RightShift: result = "rshift"; break;
			case KeyCode.RightWindows: result = "rwin"; break;
			case KeyCode.ScrollLock: result = "scrl lk"; break;
			case KeyCode.Semicolon: result = ";"; break;
			case KeyCode.Slash: result = "/"; break;
			case KeyCode.UpArrow: result = "up"; break;
		}
		// The label is wrapped in NGUI colour markup, yellow and upper-cased; "[-]" restores the
		// previous colour.
		return "["+NGUIText.EncodeColor(Color.yellow)+"]"+result.ToUpper()+"[-]";
	}
	#endregion

	#region Events
	public static void ShowAmountSelectorWindow( int minAmount, int maxAmount, int initialAmount, int itemWeight,
	                                             int freeStorageSpace, float thermalPower, BetterList<Item> itemsList, Action onClosed )
	{
		UI.ShowAmountSelectorWindow( minAmount, maxAmount, initialAmount, itemWeight, freeStorageSpace, thermalPower, itemsList,
		                             string.Empty, GlobalPlayerData.Tips.ITEM_DESTRUCTION_CONFIRMATION, onClosed );
	}

	/// <summary>
	/// Shows the amount selector window
	/// </summary>
	/// <param name="minAmount">Minimal amount.</param>
	/// <param name="maxAmount">Maximal amount.</param>
	/// <param name="initialAmount">Initial amount.</param>
	/// <param name="itemWeight">Item weight.</param>
	/// <param name="freeStorageSpace">Free storage space.</param>
	/// <param name="thermalPower">Thermal power.</param>
	/// <param name="itemsList">Items list.</param>
	/// <param name="confirmationLocKey">Confirmation localization key.
	/// An AmountSelectorWindow shows a prompt requesting confirmation if this string is not empty.</param>
	public static void ShowAmountSelectorWindow( int minAmount, int maxAmount, int initialAmount, int itemWeight,
	                                             int freeStorageSpace, float thermalPower, BetterList<Item> itemsList,
	                                             string confirmationLocKey, GlobalPlayerData.Tips confirmationType, Action onClosed )
	{
		// An empty key turns the confirmation off. The key and type are only overwritten when it
		// is on, so previous values stay set on the static window otherwise.
		AmountSelectorWindow.ShowConfirmation = (confirmationLocKey.Length > 0);
		if( AmountSelectorWindow.ShowConfirmation )
		{
			AmountSelectorWindow.ConfirmationLocalizationKey = confirmationLocKey;
			AmountSelectorWindow.ConfirmationType            = confirmationType;
		}
		AmountSelectorWindow.Amount           = initialAmount;
		AmountSelectorWindow.MinAmount        = minAmount;
		AmountSelectorWindow.MaxAmount        = maxAmount;
		AmountSelectorWindow.ItemsList        = itemsList;
		AmountSelectorWindow.ItemWeight       = itemWeight;
		AmountSelectorWindow.FreeStorageSpace = freeStorageSpace;
		AmountSelectorWindow.ThermalPower     = thermalPower;
		AmountSelectorWindow.OnClosed         = onClosed;

		UIWindowsManager.OpenWindow<AmountSelectorWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
	}

	/// <summary>
	/// Shows the required construction message box
	/// </summary>
	/// <param name="recipeType">Recipe type.</param>
	public static void ShowRequiredConstructionMessageBox( RecipeData.Types recipeType )
	{
		bool bHasConstruction = GameClient.player.HasPlayerBuiltRequiredConstruction( recipeType );
		// Nearness is checked only when the construction exists. This makes the CONSTRUCTION_TIP
		// branch reachable only when the player both owns it and is near it, and that case is
		// logged as an error.
		bool bInteractsWithConstruction = bHasConstruction && GameClient.player.IsPlayerNearRequiredConstruction( recipeType );

		GlobalPlayerData.Tips tipType = GlobalPlayerData.Tips.CONSTRUCTION_TIP;
		if( !bHasConstruction )
		{
			tipType = GlobalPlayerData.Tips.REQUIRED_CONSTRUCTION_CONFIRMATION;
		}
		else if( !bInteractsWithConstruction )
		{
			tipType = GlobalPlayerData.Tips.REQUIRED_CONSTRUCTION_INTERACTION_CONFIRMATION;
		}
		else
		{
			Debug.LogError( "General UI logic fault!" );
			return;
		}

		bool bShouldTipBeShown = GlobalPlayerData.S.ShouldTipBeShown( tipType );
		if( bShouldTipBeShown )
		{
			UI.ShowTip( tipType, recipeType );
		}
	}

	/// <summary>
	/// Gets formatted title for a certain construction
	/// </summary>
	/// <param name="recipeType"></param>
	/// <returns></returns>
	public static string GetConstructionTitle( RecipeData.Types recipeType )
	{
		Color cachedColor = RecipeData.GetColor( recipeType );
		
		string title = string.Empty;
		// White means no tint, so no colour markup is added and the title stays plain.
		if( cachedColor != Color.white )
		{
			title += "[" + NGUIText.EncodeColor( cachedColor ) + "]";
		}
		
		title += Locale.Instance.Get( "UI/Constructions/" + recipeType.ToString() );
		
		if( cachedColor != Color.white )
		{
			title += "[-]";
		}

		return title;
	}

	/// <summary>
	/// Shows the story mode revival choice window
	/// </summary>
	/// <param name="bSuicide">>Is suicide indicator.</param>
	public static void ShowStoryModeRevivalChoiceWindow( bool bSuicide )
	{
		// Check if there's at least one pass recorded
		string taskText = string.Empty;

		int checkpointTaskID = -1;
		switch( GlobalPlayerData.S.CurrentGameMode )
		{
			case GameModes.STORY:
				checkpointTaskID = GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID;
				break;
			case GameModes.STORY2:
				checkpointTaskID = GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID;
				break;
			case GameModes.TUTORIAL:
				checkpointTaskID = GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID;
				break;
		}
		
		// With a checkpoint the choice box is shown. Without one, the player is revived from
		// scratch at once, unless the quest line is completed, in which case the box is shown with
		// an empty task title.
		if( checkpointTaskID != -1 )
		{
			// Get checkpoint task's name
			QuestTaskDescriptor taskDescriptor = QuestTasksSettings.S.GetQuestDescriptor( checkpointTaskID );
			if( taskDescriptor != null )
			{
				var taskData = taskDescriptor.GenerateTask( GameClient.player, false ); 
				if( taskData != null )
				{
					taskText = taskData.HilightedTitle;
				}
			}
		}
		else
		{
			if( !GameClient.player.PlayerData.IsQuestLineCompleted() )
			{
				// Revive from scratch
				processRevivalChoice( false, bSuicide );
				return;
			}
		}
		
		// Configure the box
		var msgBoxSettings = new UIMessageBoxSettings
                             {
                               Mode               = UIMessageBox.Modes.YES_NO,
                               Message            = string.Format( Locale.Instance.Get( bSuicide ? "UI/SuicideRevivalProposition" : "UI/DeathWindow/StoryModeRevivalProposition" ), taskText ),
                               LeftButtonText     = Locale.Instance.Get( "UI/DeathWindow/FromScratch" ),
                               RightButtonText    = Locale.Instance.Get( "UI/DeathWindow/LoadCheckpoint" ),
                               OnLeftButtonClick  = delegate
                                                    {
                                                       processRevivalChoice( false, bSuicide );
                                                    },
                               OnRightButtonClick = delegate
                                                    {
                                                       processRevivalChoice( true, bSuicide );
                                                    }
                             };
		if( bSuicide )
		{
			msgBoxSettings.BackgroundType = UIMessageBox.BackgroundTypes.SUICIDE;
			msgBoxSettings.ShadowType = UIMessageBox.ShadowTypes.SUICIDE;
		}

		// Show it
		UIMessageBox.Show( msgBoxSettings );
	}

	/// <summary>
	/// Processes revival choice
	/// </summary>
	/// <param name="bLoadCheckpoint">Indicates if a checkpoint should be loaded.</param>
	/// <param name="bSuicide">Indicates whether the player chose to commit suicide.</param>
	private static void processRevivalChoice( bool bLoadCheckpoint, bool bSuicide )
	{
		// The fade and loading screen are added first, so they cover the teardown and the level
		// reload.
		UIFade.AddToScene();
			
		LoadingScreenController.ResetSavedIndicatorDegrees = true;
		LoadingScreenController.AddToScene();
		LoadingScreenController.Instance.PanelDepth        = 205;

		// Reset FOW texture
		MiniMapWindow.ResetFOWTextures();

		// Reset aggregation indexes
		PickupObject.ResetAggregationData();

		FPSPlayer.ResetSocialServiceSynchronization();
	
		ConstructionPlaceholderTrigger.LastPlacedPlaceholder = null;

		// Clean up helper system
		if( FPSPlayer.Instance != null )
		{
			// Helper ticking is stopped before the helper system object is destroyed, so the
			// player does not tick into a destroyed object.
			FPSPlayer.Instance.PreventHelperTicking();
		}

		if( HelperSystem.S != null )
		{
			UnityEngine.Object.Destroy( HelperSystem.S.CachedGameObject );
		}

		if( bLoadCheckpoint )
		{
			// Loading a checkpoint leaves the reset counters and purchases alone and requests
			// observer mode for the reloaded level.
			Useful.RestoreSaveFromCheckpoint( GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID );

			FPSPlayer.ObserverModeRequested = true;
		}
		else
		{
			// Reset IAP data
			GlobalPlayerData.S.ResetPurchasedForVirtualCurrencyIAPContainers( GlobalPlayerData.S.CurrentGameMode );

			// Reset checkpoint-related variables
			switch( GlobalPlayerData.S.CurrentGameMode )
			{
				case GameModes.STORY:
					GlobalPlayerData.S.Story1ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story1ModeCurrentDeathsCount     = 0;
					break;

				case GameModes.STORY2:
					GlobalPlayerData.S.Story2ModeCheckpointActiveTaskID = -1;
					GlobalPlayerData.S.Story2ModeCurrentDeathsCount     = 0;
					break;

				case GameModes.TUTORIAL:
					GlobalPlayerData.S.TutorialModeCheckpointActiveTaskID  = -1;
					GlobalPlayerData.S.TutorialModeCurrentDeathsCount      = 0;
					GlobalPlayerData.S.IsCurrentTutorialModeCompleted = false;
					break;

				default:
					break;
			}
			// Global data is saved before the mode's save is removed, so the cleared checkpoint ID
			// and deaths count are kept even though the save is gone.
			GlobalPlayerData.S.SaveData();

			Useful.RemoveGameSave( GlobalPlayerData.S.CurrentGameMode, GlobalPlayerData.S.CurrentMapID );
		}

		if( bSuicide )
		{
			// Suicide always resets checkpoint loading indicator,
			// because previously scratch respawn left it as 'true'
			PlayerData.IsCheckpointLoading = false;
		}

		// The current level is reloaded, not the menu.
		Application.LoadLevelAsync( Application.loadedLevelName );
	}

	/// <summary>
	/// Adds the UI object to the screen
	/// let NGUI calculate anchor position and offset for better results
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="prefabPath">Prefab path.</param>
	public static GameObject AddUIObject( GameObject parent, string prefabPath )
	{
		Transform   addedObject = AddUIObject<Transform>( parent, prefabPath );

		return ( addedObject != null ) ? addedObject.gameObject : null;
	}

	/// <summary>
	/// Adds the UI object to the screen
	/// let NGUI calculate anchor position and offset for better results
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="prefabPath">Prefab path.</param>
	public static T AddUIObject<T>( GameObject parent, string prefabPath ) where T : Component
	{
		// The path is relative to a Resources folder and has no file extension.
		GameObject prefab = Resources.Load<GameObject>( prefabPath );
		return AddUIObject<T>( parent, prefab );
	}

	/// <summary>
	/// Adds the UI object to the screen.
	/// </summary>
	/// <returns>The UI object.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="prefab">Prefab.</param>
	public static T AddUIObject<T>( GameObject parent, GameObject prefab ) where T : Component
	{
		// Invalid input is only logged. Execution continues, so a null prefab or parent still
		// reaches AddChild.
		if( parent == null || prefab == null )
		{
			Debug.LogError( "Can't add UI object!!! Invalid data!" );
		}

		GameObject addedObject = NGUITools.AddChild( parent, prefab );

		return addedObject.GetComponent<T>();
	}

	/// <summary>
	/// Repositions the widget.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void Reposition( UIWidget widget, float x, float y, float z, bool bRoundPos = true )
	{
		Useful.Reposition( widget.cachedTransform, x, y, z, bRoundPos );
	}

	/// <summary>
	/// Repositions the widget along X axis.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionX( UIWidget widget, float x, bool bRoundPos = true )
	{
		Useful.RepositionX( widget.cachedTransform, x, bRoundPos );
	}

	/// <summary>
	/// Repositions the widget along Y axis.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionY( UIWidget widget, float y, bool bRoundPos = true )
	{
		Useful.RepositionY( widget.cachedTransform, y, bRoundPos );
	}
	
	/// <summary>
	/// Repositions the widget along Z axis.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="z">The z coordinate.</param>
	public static void RepositionZ( UIWidget widget, float z )
	{
		Useful.RepositionZ( widget.cachedTransform, z );
	}

	/// <summary>
	/// Repositions the widget along X and Y axis.
	/// </summary>
	/// <param name="widget">Widget.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionXY( UIWidget widget, float x, float y, bool bRoundPos = true )
	{
		Useful.RepositionXY( widget.cachedTransform, x, y, bRoundPos );
	}

	/// <summary>
	/// Repositions the control.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="z">The z coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void Reposition( UIControl control, float x, float y, float z, bool bRoundPos = true )
	{
		Useful.Reposition( control.CachedTransform, x, y, z, bRoundPos );
	}

	/// <summary>
	/// Repositions the control along X axis.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionX( UIControl control, float x, bool bRoundPos = true )
	{
		Useful.RepositionX( control.CachedTransform, x, bRoundPos );
	}
	
	/// <summary>
	/// Repositions the control along Y axis.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionY( UIControl control, float y, bool bRoundPos = true )
	{
		Useful.RepositionY( control.CachedTransform, y, bRoundPos );
	}
	
	/// <summary>
	/// Repositions the control along Z axis.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="z">The z coordinate.</param>
	public static void RepositionZ( UIControl control, float z )
	{
		Useful.RepositionZ( control.CachedTransform, z );
	}

	/// <summary>
	/// Repositions the control along X and Y axis.
	/// </summary>
	/// <param name="control">Control.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	/// <param name="bRoundPos">Indicates whether x, y positions should be rounded.</param>
	public static void RepositionXY( UIControl control, float x, float y, bool bRoundPos = true )
	{
		Useful.RepositionXY( control.CachedTransform, x, y, bRoundPos );
	}

	/// <summary>
	/// Resizes the box collider.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public static void ResizeBoxCollider( BoxCollider2D collision, float x, float y )
	{
		Vector2 colSize = collision.size;
		
		colSize.x = x;
		colSize.y = y;

		collision.size = colSize;
	}

	/// <summary>
	/// Resizes the box collider along X axis.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="x">The x coordinate.</param>
	public static void ResizeBoxColliderX( BoxCollider2D collision, float x )
	{
		Vector2 colSize = collision.size;
		
		colSize.x = x;
		
		collision.size = colSize;
	}
	
	/// <summary>
	/// Resizes the box collider along Y axis.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="y">The y coordinate.</param>
	public static void ResizeBoxColliderY( BoxCollider2D collision, float y )
	{
		Vector2 colSize = collision.size;
		
		colSize.y = y;
		
		collision.size = colSize;
	}

	/// <summary>
	/// Changes the box collider center.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="x">The x coordinate.</param>
	/// <param name="y">The y coordinate.</param>
	public static void ChangeBoxColliderCenter( BoxCollider2D collision, float x, float y )
	{
		Vector2 colCenter = collision.center;
		
		colCenter.x = x;
		colCenter.y = y;
		
		collision.center = colCenter;
	}
	
	/// <summary>
	/// Changes the box collider center along X axis.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="x">The x coordinate.</param>
	public static void ChangeBoxColliderCenterX( BoxCollider2D collision, float x )
	{
		Vector2 colCenter = collision.center;
		
		colCenter.x = x;

		collision.center = colCenter;
	}
	
	/// <summary>
	/// Changes the box collider center along Y axis.
	/// </summary>
	/// <param name="collision">Collision.</param>
	/// <param name="y">The y coordinate.</param>
	public static void ChangeBoxColliderCenterY( BoxCollider2D collision, float y )
	{
		Vector2 colCenter = collision.center;

		colCenter.y = y;
		
		collision.center = colCenter;
	}

	/// <summary>
	/// Forces the update of the box colliders.
	/// </summary>
	/// <param name="parent">Parent.</param>
	public static void ForceUpdateBoxColliders( GameObject parent )
	{
		foreach( var colliderComponent in parent.GetComponentsInChildren<BoxCollider2D>() )
		{
			if( colliderComponent.enabled )
			{
				// A collider is toggled off and on so it picks up size or centre changes.
				// Colliders that are already disabled stay disabled.
				colliderComponent.enabled = false;
				colliderComponent.enabled = true;
			}
		}
	}

	/// <summary>
	/// Stretches the specified texture to the whole screen.
	/// </summary>
	/// <param name="texture">Texture.</param>
	public static void Stretch( UITexture texture )
	{
		texture.width  = UIRoot.Root.activeWidth;
		texture.height = UIRoot.Root.activeHeight;
	}

	/// <summary>
	/// Stretches the specified collision to the whole screen.
	/// </summary>
	/// <param name="collision">Collision.</param>
	public static void Stretch( BoxCollider2D collision )
	{
		Vector2 colSize = collision.size;
		colSize.x = UIRoot.Root.activeWidth;
		colSize.y = UIRoot.Root.activeHeight;
		collision.size = colSize;
	}

	/// <summary>
	/// Loads the dynamic texture
	/// </summary>
	/// <param name="texture">Texture.</param>
	/// <param name="postfix">Postfix.</param>
	public static void LoadDynamicTexture( UITexture texture, string postfix )
	{
		Texture loadedTexture = UITexturesManager.Load( texture, "UI/Textures/" + UIRoot.Quality + postfix );
		// Lower-quality lookups fall back to HQ, then to the HQ unknown-item texture, so the
		// texture always gets a load attempt.
		if( loadedTexture == null && !UIRoot.IsHighQuality )
		{
			loadedTexture = UITexturesManager.Load( texture, "UI/Textures/HQ" + postfix );
		}
		
		if( loadedTexture == null )
		{
			UITexturesManager.Load( texture, "UI/Textures/HQ/Items/unknown" );
		}
	}

	/// <summary>
	/// Loads the information texture.
	/// </summary>
	/// <param name="texture">Texture.</param>
	/// <param name="messageType">Message type.</param>
	public static void LoadInfoTexture( UITexture texture, Helper.MessageTypes messageType )
	{
		string iconName = string.Empty;
		string iconDir  = string.Empty;

		// An unlisted message type leaves both strings empty, so the path becomes "//". That fails
		// to load, and the unknown texture is used.
		switch( messageType )
		{
			case Helper.MessageTypes.ADVENTURE:
				iconName = "golden_skull";
				iconDir  = "HUD";
				break;
			case Helper.MessageTypes.ANOMALY:
				iconName = "Anomaly";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.ARTIFACT:
				iconName = "Artifact";
				iconDir  = "Items";
				break;
			case Helper.MessageTypes.BACKPACK:
				iconName = "large_backpack";
				iconDir  = "Items";
				break;
			case Helper.MessageTypes.HEALTH:
				iconName = "health";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.INFORMATION:
				iconName = "InfoIcon";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.LIGHTBULB:
				iconName = "Lightbulb";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.LOOT_PICKUP:
				iconName = "hand";
				iconDir  = "HUD";
				break;
			case Helper.MessageTypes.MOB_NIGHTMARE:
				iconName = "Nightmare";
				iconDir  = "Mobs";
				break;
			case Helper.MessageTypes.MOB_THROWER:
				iconName = "Zombie_2";
				iconDir  = "Mobs";
				break;
			case Helper.MessageTypes.MOBS:
				iconName = "mobs";
				iconDir  = "Quests";
				break;
			case Helper.MessageTypes.MORALE:
				iconName = "morale";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.MUTATED_MUSHROOM:
				iconName = "anomalous_mushroom";
				iconDir  = "Quests";
				break;
			case Helper.MessageTypes.PREMIUM_WEAPONS_SET:
				iconName = "premium_weapons_set";
				iconDir  = "Items";
				break;
			case Helper.MessageTypes.QUEST:
				iconName = "QuestIcon";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.SATIATION:
				iconName = "satiation";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.SLEEPING_BAG:
				iconName = "sleepingBag";
				iconDir  = "Items";
				break;
			case Helper.MessageTypes.SURVIVAL:
				iconName = "red_skull";
				iconDir  = "HUD";
				break;
			case Helper.MessageTypes.VIRUS:
				iconName = "virus";
				iconDir  = "Info";
				break;
			case Helper.MessageTypes.HUNTER_SET:
				iconName = "premium_warrior2_set";
				iconDir  = "Items";
				break;
		}

		LoadDynamicTexture( texture, "/" + iconDir + "/" + iconName );
	}

	/// <summary>
	/// Projects the world point to 2D space
	/// </summary>
	/// <param name="camera">Camera.</param>
	/// <param name="pos">Position.</param>
	public static Vector2 ProjectWorldPoint( Camera camera, Vector3 pos )
	{
		// World Position to Screen Position
		var posVS = camera.WorldToViewportPoint( pos );

		// Screen position to UI position
		var posSS = UICamera.mainCamera.ViewportToScreenPoint( posVS );
		return ConvertPositionToUIPosition( new Vector2( posSS.x, posSS.y ) );
	}

	/// <summary>
	/// Determines whether the specified point is in the rectangle.
	/// </summary>
	/// <param name="point">Point.</param>
	/// <param name="rect">Rectangle.</param>
	/// <param name="offset">>Offset.</param>
	public static bool IsPointInRect( Vector2 point, Rect rect, Vector2 offset = default(Vector2) )
	{
		// The offset widens the rectangle on every side, and points on the edge count as inside.
		return !(point.x < rect.x - offset.x || point.x > rect.x + rect.width  + offset.x
		      || point.y < rect.y - offset.y || point.y > rect.y + rect.height + offset.y);
	}

	/// <summary>
	/// Update keyword colliders
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="weakSpotPrefab">WeakSpot prefab.</param>
	/// <param name="depth">Depth.</param>
	/// <param name="offsetsList">Offset list.</param>
	/// <param name="keywordControlsList">Keyword controls list.</param>
	public static void SynchronizeKeywordCollisions(GameObject parent, GameObject mobInfoPrefab, int depth,
                                                    ref BetterList<BaseTaskData.OffsetData> offsetsList, ref BetterList<MobInfoControl> keywordControlsList)
	{
		// Move and resize every box collider
		int usedKeywords = 0;
		for( int i = 0 ; i < offsetsList.size ; i ++ )
		{
			BaseTaskData.OffsetData item = offsetsList.buffer[i];

			// Controls are reused by index. New ones are created only when there are more offsets
			// than existing controls, so the list only ever grows.
			MobInfoControl keywordControl;
			if( usedKeywords < keywordControlsList.size )
			{
				keywordControl = keywordControlsList[usedKeywords];
				keywordControl.enabled = true;
				keywordControl.Underline.Visible = true;
			}
			else
			{
				keywordControl = UI.AddUIObject<MobInfoControl>( parent, mobInfoPrefab );
				keywordControl.ActualDepth = depth;
				keywordControlsList.Add( keywordControl );
			}
			
			keywordControl.CachedGameObject.name = "MobKeyword " + item.MobID;
			keywordControl.MobID = item.MobID;
			keywordControl.Collision.size = item.Size;
			keywordControl.Collision.isTrigger = true;
			
			// Add underline
			keywordControl.Underline.width = Mathf.RoundToInt( item.Size.x - 16 );
			
			Useful.Reposition( keywordControl.CachedTransform, item.XCenter, item.YCenter );

			++usedKeywords;
		}
		
		// Disable unused colliders
		for( int i = usedKeywords ; i < keywordControlsList.size ; i ++ )
		{
			MobInfoControl keywordControl = keywordControlsList.buffer[i];
			keywordControl.Collision.size = Vector2.zero;
			keywordControl.Collision.isTrigger = false;
			keywordControl.enabled = false;
			keywordControl.Underline.Visible = false;
		}
	}

	/// <summary>
	/// Gets icon name for the specified task
	/// </summary>
	/// <returns>The task icon.</returns>
	/// <param name="taskType">Task type.</param>
	/// <param name="targetID">Target ID.</param>
	/// <param name="iconsFolder">Icons folder.</param>
	/// <param name="overlayIconName">Overlay icon name.</param>
	public static string GetTaskIcon( TaskTypes taskType, int targetID, out string iconsFolder, out string overlayIconName )
	{
		string iconName   = string.Empty;
		// A task type not in the switch returns an empty icon name with the "Items" folder and the
		// "dummy" overlay.
		overlayIconName   = "dummy";
		iconsFolder       = "Items";

		switch( taskType )
		{
			case TaskTypes.KILL_OBJECT:
			case TaskTypes.OPEN_DOOR:
				{
					iconsFolder = "InteractiveObjects";

					EntityController.EntityTypes killType = (EntityController.EntityTypes)targetID;
					string typeText = killType.ToString().ToLower();
					// The enum name becomes the icon name by lower-casing it and capitalising the
					// first letter; e.g. IRON_DOOR gives "Iron_door".
					iconName = typeText[ 0 ].ToString().ToUpper() + typeText.Substring( 1, typeText.Length - 1 );
					overlayIconName = "task_target_icon";
				}
				break;

			case TaskTypes.OPEN_LOOTBOX:
				{
					iconsFolder = "LootBoxes";
					
					WarehouseTrigger.Types containerType = (WarehouseTrigger.Types)targetID;
					string typeText = containerType.ToString().ToLower();
					iconName = typeText[ 0 ].ToString().ToUpper() + typeText.Substring( 1, typeText.Length - 1 );
					overlayIconName = "task_target_icon";
				}
				break;

			case TaskTypes.KILL_MOB:
				{
					iconsFolder = "Mobs";

					MonsterDescription monsterInfo = MonstersDescriptions.S.GetMonsterByID( targetID );
					if( monsterInfo != null )
					{
						iconName = monsterInfo.IconName;
					}
					overlayIconName = "task_target_icon";
				}
				break;
			
			case TaskTypes.KILL_MOB_FAMILY:
				{
					iconsFolder = "Mobs";
					
					var mobFamily = (MobFamilyTypes)targetID;
					switch( mobFamily )
					{
						case MobFamilyTypes.ANIMAL:
							iconName = "Rat";
							break;
						case MobFamilyTypes.ZOMBIE:
							iconName = "Zombie_2";
							break;
						default:
							iconsFolder = "Info";
							iconName = "QuestIcon";
							break;
					}
					overlayIconName = "task_target_icon";
				}
				break;

			case TaskTypes.REACH_ZONE:
			case TaskTypes.SURVIVE:
			case TaskTypes.HOLD_OUT:
			case TaskTypes.CHOICE:
			case TaskTypes.PRIMARY_QUEST_COMPLETION:
			case TaskTypes.SECONDARY_QUEST_COMPLETION:
			case TaskTypes.CONTRACT_COMPLETION:
				iconsFolder = "Info";
				iconName = "QuestIcon";
				break;

			case TaskTypes.GATHER_PLASM:
				iconsFolder = "Tasks";
				iconName = "task_gather_plasm";
				overlayIconName = "task_magnifier_icon";
				break;

			case TaskTypes.SLEEP:
			case TaskTypes.FIND_ITEM:
			case TaskTypes.BLOW_ITEM:
			case TaskTypes.USE_ITEM:
			case TaskTypes.LEARN_RECIPE:
				{
					Item itm = ShopsManager.S.GetAnyShopItem( targetID );
					if( itm == null )
					{
						itm = ArtifactsDescriptions.S.GetItemByID( targetID );
					}

					if( itm != null )
					{
						iconName = itm.IconName;
					}
				
					if( taskType == TaskTypes.BLOW_ITEM )
					{
						overlayIconName = "task_target_icon";
					}
					else if( taskType == TaskTypes.FIND_ITEM && GameSettings.S.FishItemsIdentifiers.Contains( targetID ) )
					{
						overlayIconName = "task_fishing_icon";
					}
					else if( taskType == TaskTypes.FIND_ITEM || taskType == TaskTypes.LEARN_RECIPE )
					{
						overlayIconName = "task_magnifier_icon";
					}
				}
				break;
		}
		
		return iconName;
	}

	/// <summary>
	/// Configures the task button
	/// </summary>
	/// <param name="taskButton">Task button.</param>
	/// <param name="task">Task.</param>
	/// <param name="bAllowNewTaskState">Determines if the 'New task available' state is allowed.</param>
	public static void ConfigureTaskButton( UICustomButton taskButton, BaseTaskData task, bool bAllowNewTaskState = false )
	{
		// Set backgorund textures
		string iconsFolder      = "Tasks";
		string backgroundIcon   = string.Empty;
		string itemIcon         = string.Empty;
		string overlayIconName  = "dummy";
		// A null task without bAllowNewTaskState leaves both icon names empty, so both textures
		// are unloaded.
		if( task != null )
		{
			switch( task.Type )
			{
				case TaskTypes.BLOW_ITEM:
				{
					iconsFolder   = "Items";
					backgroundIcon = "item_find_task_bg";
					
					Item itm = ShopsManager.S.GetAnyShopItem( task.TargetID );
					if( itm == null )
					{
						itm = ArtifactsDescriptions.S.GetItemByID( task.TargetID );
					}

					if( itm != null )
					{
						itemIcon = itm.IconName;
					}
					overlayIconName = "task_target_icon";
				}
				break;

				case TaskTypes.FIND_ITEM:
				case TaskTypes.LEARN_RECIPE:
				{
					iconsFolder   = "Items";
					backgroundIcon = "item_find_task_bg";

					Item itm = ShopsManager.S.GetAnyShopItem( task.TargetID );
					if( itm == null )
					{
						itm = ArtifactsDescriptions.S.GetItemByID( task.TargetID );
					}

					if( itm != null )
					{
						itemIcon = itm.IconName;
					}
					overlayIconName = ( ( task.Type == TaskTypes.FIND_ITEM ) && GameSettings.S.FishItemsIdentifiers.Contains( task.TargetID ) ) ? "task_fishing_icon" : "task_magnifier_icon";
				}
				break;

				case TaskTypes.GATHER_PLASM:
				{
					backgroundIcon = "item_find_task_bg";
					itemIcon = "task_gather_plasm";
					overlayIconName = "task_magnifier_icon";
				}
				break;

				case TaskTypes.KILL_MOB:
				{
					iconsFolder   = "Mobs";
					backgroundIcon = "kill_task_bg";

					MonsterDescription monsterInfo = MonstersDescriptions.S.GetMonsterByID( task.TargetID );
					if( monsterInfo != null )
					{
						itemIcon = monsterInfo.IconName;
					}
					overlayIconName = "task_target_icon";
				}
				break;

				case TaskTypes.KILL_MOB_FAMILY:
					{
						iconsFolder   = "Mobs";
						backgroundIcon = "kill_task_bg";
						
						var mobFamilyType = (MobFamilyTypes)task.TargetID;
						switch( mobFamilyType )
						{
							case MobFamilyTypes.ANIMAL:
								itemIcon = "Rat";
								break;
							case MobFamilyTypes.ZOMBIE:
								itemIcon = "Zombie_2";
								break;
							default:
								iconsFolder = "Info";
								itemIcon = "QuestIcon";
								break;
						}
						overlayIconName = "task_target_icon";
					}
					break;

				case TaskTypes.KILL_OBJECT:
				case TaskTypes.OPEN_DOOR:
				{
					iconsFolder   = "InteractiveObjects";
					backgroundIcon = task.Type == TaskTypes.OPEN_DOOR ? "item_find_task_bg" : "kill_task_bg";

					EntityController.EntityTypes killType = (EntityController.EntityTypes)task.TargetID;
					string typeText = killType.ToString().ToLower();
					itemIcon = typeText[ 0 ].ToString().ToUpper() + typeText.Substring( 1, typeText.Length - 1 );
					
					overlayIconName = task.Type == TaskTypes.OPEN_DOOR ? "task_key_icon" : "task_target_icon";
				}
				break;

				case TaskTypes.OPEN_LOOTBOX:
				{
					iconsFolder   = "LootBoxes";
					backgroundIcon = "item_find_task_bg";

					WarehouseTrigger.Types lootContainerType = (WarehouseTrigger.Types)task.TargetID;
					string typeText = lootContainerType.ToString().ToLower();
					itemIcon = typeText[ 0 ].ToString().ToUpper() + typeText.Substring( 1, typeText.Length - 1 );

					overlayIconName = "task_key_icon";
				}
				break;

				case TaskTypes.REACH_ZONE:
				case TaskTypes.SURVIVE:
				case TaskTypes.HOLD_OUT:
				case TaskTypes.CHOICE:
				case TaskTypes.PRIMARY_QUEST_COMPLETION:
				case TaskTypes.SECONDARY_QUEST_COMPLETION:
				case TaskTypes.CONTRACT_COMPLETION:
					iconsFolder   = "Info";
					backgroundIcon = "item_find_task_bg";
					itemIcon       = "QuestIcon";
					break;
				
				case TaskTypes.USE_ITEM:
				case TaskTypes.SLEEP:
				{
					iconsFolder = "Items";
					backgroundIcon = "item_find_task_bg";
					
					Item itm = ShopsManager.S.GetAnyShopItem( task.TargetID );
					if( itm == null )
					{
						itm = ArtifactsDescriptions.S.GetItemByID( task.TargetID );
					}
					
					if( itm != null )
					{
						itemIcon = itm.IconName;
					}
				}
					break;
			}
		}
		else if( bAllowNewTaskState )
		{
			backgroundIcon = "task_bg_newtask";
			itemIcon       = "exclamation_mark";
		}
		
		UITexture backgroundTexture = taskButton.GetTexture( (int)UICustomButton.ButtonStates.ENABLED );
		UITexture itemTexture       = taskButton.GetTexture( (int)UICustomButton.ButtonStates.DISABLED );
		// An empty icon unloads the texture, so stale icons from a previous task are not kept.
		if( backgroundIcon.Length > 0 )
		{
			LoadDynamicTexture( backgroundTexture, "/Tasks/" + backgroundIcon );
		}
		else
		{
			UITexturesManager.Unload( backgroundTexture );
		}

		if( itemIcon.Length > 0 )
		{
			LoadDynamicTexture( itemTexture, "/" + iconsFolder + "/" + itemIcon );
		}
		else
		{
			UITexturesManager.Unload( itemTexture );
		}

		taskButton.SetSpritesForLayer( (int)UICustomButton.ButtonStates.ENABLED, overlayIconName, null, null, null, null );
	}

	/// <summary>
	/// Sets gradient for the specified task
	/// </summary>
	/// <param name="task">Task.</param>
	/// <param name="gradient">Gradient.</param>
	public static void SetTaskGradientColor( BaseTaskData task, UISprite gradient )
	{
		// Set gradient
		if( task is QuestTaskData )
		{
			gradient.color = UIColors.Instance.QuestTaskGradientColor;
		}
		else
		{
			// Any task that is not a QuestTaskData must be a TaskData, or this cast throws.
			// Difficulty 1 is easy, 3 is hard, and any other value keeps the normal colour.
			var taskData = (TaskData)task;
			var color = UIColors.Instance.NormalTaskGradientColor;
			if( taskData.Difficulty == 1 )
			{
				color = UIColors.Instance.EasyTaskGradientColor;
			}
			else if( taskData.Difficulty == 3 )
			{
				color = UIColors.Instance.HardTaskGradientColor;
			}
			gradient.color = color;
		}
	}

	/// <summary>
	/// Processes quest task focus.
	/// </summary>
	/// <returns>Bool value indicating if quest task focus can be made.</returns>
	/// <param name="questTask">Quest task.</param>
	public static bool ProcessQuestTaskFocus( QuestTaskData questTask )
	{
		// Check if we should go to the menu
		bool bShouldOpenMenu = false;
		
		var hud      = HUD.Instance;
		var receiver = RecipesManager.S;
		if( hud == null )
		{
			return false;
		}

		if( questTask != null && MapIconObject.DoesQuestHaveAWaypoint( questTask ) )
		{
			hud.OpenMiniMapWindow( questTask );
			bShouldOpenMenu = true;
		}
		else if( questTask != null && questTask.CompletionZoneID >= 0 && questTask.State == BaseTaskData.States.COMPLETED
		         && !questTask.IsDelivered )
		{
			hud.OpenMiniMapWindow( questTask );
			bShouldOpenMenu = true;
		}
		else
		{
			// If questTask is null, both earlier branches fail and this dereference throws, so
			// callers must pass a non-null task.
			switch( questTask.Type )
			{
				case TaskTypes.FIND_ITEM:
				case TaskTypes.BLOW_ITEM:
				case TaskTypes.USE_ITEM:
				case TaskTypes.SLEEP:
				case TaskTypes.LEARN_RECIPE:
					// Handle sanctuaries
					if( questTask.Type == TaskTypes.BLOW_ITEM || questTask.Type == TaskTypes.USE_ITEM || questTask.Type == TaskTypes.SLEEP )
					{
						var targetID = questTask.TargetID;
						// Check if we have a sanctuary to go sleep
						var itemDescription = ShopsManager.S.GetAnyShopItem( targetID );
						if( questTask.Type == TaskTypes.SLEEP && itemDescription != null && itemDescription.Type == Item.Types.SANCTUARY )
						{
							foreach( var sanctuary in Sanctuary.AllSanctuaries )
							{
								if( sanctuary.ItemID == targetID )
								{
									hud.OpenMiniMapWindow( questTask );
									
									bShouldOpenMenu = true;
									break;
								}
							}
						}
						else if( itemDescription != null && itemDescription.Type == Item.Types.SIMPLE_CONSTRUCTION )
						{
							foreach( var simpleConstruction in SimpleConstruction.AllSimpleConstructions )
							{
								if( simpleConstruction.ActivationTime > 0.0f && !simpleConstruction.IsActivated && simpleConstruction.ItemID == targetID )
								{
									hud.OpenMiniMapWindow( questTask );
									
									bShouldOpenMenu = true;
									break;
								}
							}
						}

						// Check if the item is craftable for QUESTs
						if( !bShouldOpenMenu )
						{
							for( int placeholderIdx = 0 ; placeholderIdx < ConstructionPlaceholderTrigger.AllPlaceholders.Count; ++placeholderIdx )
							{
								var placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[ placeholderIdx ].Placeholder;
								
								// The recipe indexer result is used without a null check, so every
								// placeholder's RecipeID must resolve to a recipe.
								var recipe = receiver[ placeholder.RecipeID ];
								if( recipe.ResultingItemID == targetID )
								{
									hud.OpenMiniMapWindow( questTask );
									
									bShouldOpenMenu = true;
									break;
								}
							}
						}
					}
			   		// Check MARKER only if there are any and only for FIND_ITEM
					else if( questTask.Type == TaskTypes.FIND_ITEM && !questTask.IsIndicationForbidden
						&& SpawnRandomizerServer.MarkeredItems.size > 0 && receiver.FindRecipe( questTask.TargetID ) == null )
					{
						hud.OpenMiniMapWindow( questTask );
						bShouldOpenMenu = true;
					}

					if( !bShouldOpenMenu )
					{
						var recipe = receiver.FindRecipe( questTask.TargetID );
						if( recipe != null )
						{
							// The callback is detached while IsChecked is set, so checking the
							// store button does not fire its handler. It is then restored.
							var prevCallback = hud.StoreButton.onCheckAction;
							hud.StoreButton.onCheckAction = null;
							hud.StoreButton.IsChecked = true;
							hud.StoreButton.onCheckAction = prevCallback;

							ShopWindow.RequestedRecipe = recipe;
							UIWindowsManager.OpenWindow<ShopWindow>( UIWindow.AnimationTypes.TOP );

							bShouldOpenMenu = true;
						}
					}
					break;
				
				case TaskTypes.REACH_ZONE:
					hud.OpenMiniMapWindow( questTask );
					bShouldOpenMenu = true;
					break;
			}
		}

		return bShouldOpenMenu;
	}
	#endregion

	/// <summary>
	/// Gets color according to the specified damage type
	/// </summary>
	/// <returns>Color.</returns>
	/// <param name="damageType">Damage type.</param>
	public static Color GetDamageTypeColor( Debuffs.DamageType damageType )
	{
		var color = Color.white;
		switch( damageType )
		{
			case Debuffs.DamageType.BIO:
				color = UIColors.Instance.BioDamageColor;
				break;
			case Debuffs.DamageType.CHEMICAL:
				color = UIColors.Instance.ChemicalDamageColor;
				break;
			case Debuffs.DamageType.ELECTRIC:
				color = UIColors.Instance.ElectricalDamageColor;
				break;
			case Debuffs.DamageType.PHYSICAL:
				color = UIColors.Instance.PhysicalDamageColor;
				break;
			case Debuffs.DamageType.PSI:
				color = UIColors.Instance.PsiDamageColor;
				break;
			case Debuffs.DamageType.RADIATION:
				color = UIColors.Instance.RadiationDamageColor;
				break;
			case Debuffs.DamageType.TERMAL:
				color = UIColors.Instance.ThermalDamageColor;
				break;
		}
		
		return color;
	}

	/// <summary>
	/// Modifies the list view clipping region with specified Y offset.
	/// </summary>
	/// <param name="listView">List view.</param>
	/// <param name="offset">Offset.</param>
	public static void ModifyClippingRegionYOffset( UIListView listView, float offset )
	{
		Vector4 panelClipRegion = listView.Panel.baseClipRegion;
		// The clip region's y moves by the offset. The shift adds up across calls.
		panelClipRegion.y += offset;
		listView.Panel.baseClipRegion = panelClipRegion;
	}

	/// <summary>
	/// Gets the cursor position.
	/// </summary>
	/// <returns>Cursor position.</returns>
	public static Vector2 GetCursorPosition()
	{
		Vector2 pos = UICamera.lastTouchPosition;
		return ConvertPositionToUIPosition( pos );
	}

	/// <summary>
	/// Converts the position to UI position.
	/// </summary>
	/// <returns>UI position.</returns>
	/// <param name="pos">Position.</param>
	public static Vector2 ConvertPositionToUIPosition( Vector2 pos )
	{
		// Screen.width / 2 is integer division before the float assignment, so an odd width loses
		// half a pixel; e.g. 1025 gives 512, not 512.5.
		float halfWidth  = Screen.width / 2;
		float halfHeight = Screen.height / 2;

		// Correct validHeight to support letterbox and pillarbox
		var validHeight = Mathf.RoundToInt( LogicalHeight * UIRoot.Root.pixelSizeAdjustment );
		if( Screen.height != validHeight )
		{
			halfHeight -= (Screen.height - validHeight );
		}

		pos.x -= halfWidth;
		// Y is added rather than subtracted, and LogicalHeight is then taken away, so the result
		// has its origin at the screen centre horizontally and measures y downward from the
		// logical top edge in UI units.
		pos.y += halfHeight;
		// Both axes are divided by UIRoot.LogicalMultiplier and rounded, so the result is in whole
		// logical units, not screen pixels.
		pos.x = Mathf.Round( pos.x / UIRoot.LogicalMultiplier );
		pos.y = Mathf.Round( pos.y / UIRoot.LogicalMultiplier - LogicalHeight );

		return pos;
	}

	/// <summary>
	/// Determines if point is inside the polygon collider
	/// </summary>
	/// <returns><c>true</c> if is point in polygon collider the specified polygonCollider testPoint; otherwise, <c>false</c>.</returns>
	/// <param name="polygonCollider">Polygon collider.</param>
	/// <param name="testPoint">Test point.</param>
	public static bool IsPointInPolygonCollider( PolygonCollider2D polygonCollider, Vector2 testPoint )
	{
		bool inside = false;

		// j starts at the last point so the first edge checked is the closing edge from the last
		// vertex back to the first. An empty points array skips the loop and returns false.
		int j = polygonCollider.points.Length - 1;
		for( int i = 0; i < polygonCollider.points.Length; i++)
		{
			var ip = polygonCollider.points[i];
			var jp = polygonCollider.points[j];
			
			// This is an even-odd ray cast. An edge counts only when it straddles the test point's
			// y, with one end strictly below and the other at or above, so a vertex lying exactly
			// on the ray is not counted twice.
			if( ((ip.y < testPoint.y) && (jp.y >= testPoint.y)) || ((jp.y < testPoint.y) && (ip.y >= testPoint.y)) )
			{
				// The division is safe here because the straddle test guarantees jp.y differs from
				// ip.y. Each crossing to the left of the point flips the result, so an odd number
				// of crossings means the point is inside.
				if( (ip.x + (testPoint.y - ip.y)/(jp.y - ip.y)*(jp.x - ip.x)) < testPoint.x )
				{
					inside = !inside;
				}
			}

			j = i;
		}

		return inside;
	}

	/// <summary>
	/// Builds the progress bar value.
	/// </summary>
	/// <param name="val">Value.</param>
	public static string BuildProgressBarValue( float val )
	{
		// Values below 1 are rounded up, so a small positive value such as 0.2 shows as 1, not 0.
		// Larger values are rounded to the nearest integer.
		string str   = "" + ( val < 1.0f ? Mathf.CeilToInt(val) : Mathf.RoundToInt( val ) );
		string resStr = "";
		
		var charIndex = str.Length - 1;
		// A space is inserted before every third digit counted from the right; e.g. 1234567
		// becomes "1 234 567". A leading minus sign is counted as a digit, so -123 becomes "-
		// 123".
		var offset = 3;
		while( charIndex >= 0 )
		{
			if( offset == 0 )
			{
				resStr = " " + resStr;
				offset = 3;
			}
			
			resStr = str[charIndex] + resStr;
			
			--charIndex;
			--offset;
		}

		return resStr;
	}

	/// <summary>
	/// Converts the time into HHMM format
   	/// </summary>
	/// <param name="time">>Time.</param>
	public static string ConvertTime( int time )
	{
		// Pads only single-digit non-negative values with a leading zero, e.g. 7 gives "07".
		// Negative values also get the zero prefix, e.g. -3 gives "0-3".
		return ( time > 9 ) ? time.ToString() : "0" + time;
	}

	/// <summary>
	/// Converts day time into HH:MM format
	/// </summary>
	/// <param name="hour">Hour.</param>
	/// <param name="minutes">Minutes.</param>
	public static string ConvertDayTime( int hour, int minutes )
	{
		return ConvertTime( hour ) + ":" + ConvertTime( minutes );
	}

	/// <summary>
	/// Converts the number to roman numerals
	/// </summary>
	/// <param name="number">Number.</param>
	public static string ConvertToRoman( int number )
	{
		if (number >= 10)
		  return "X" + ConvertToRoman(number - 10);
		else if(number >= 9)
		  return "IX" + ConvertToRoman(number - 9);
		else if(number >= 5)
		  return "V" + ConvertToRoman(number - 5);
		else if(number >= 4)
		  return "IV" + ConvertToRoman(number - 4);
		else if(number >= 1)
		  return "I" + ConvertToRoman(number - 1);
		else
		  return "";
	}

	/// <summary>
	/// Gets debuff value from multiplier
	/// </summary>
	/// <returns>Debuff value.</returns>
	/// <param name="m">Debuff value.</param>
	public static int ConvertDebuffMultiplier( float m )
	{
		// Turns a multiplier into a signed percent change; e.g. 1.25 gives 25 and 0.8 gives -20.
		return Mathf.RoundToInt( ( m - 1.0f ) * 100.0f );
	}

	/// <summary>
	/// Create a special item
	/// </summary>
	public static SpecialItem CreateSpecialItem( SpecialItem.Types specialType, int amount )
	{
		SpecialItem item = ItemsFactory.CreateItem<SpecialItem>();
		
		item.Type        = Item.Types.SPECIAL;
		item.SpecialType = specialType;
		switch( specialType )
		{
		  case SpecialItem.Types.CRYSTALS:
		   	item.IconName = "crystal";
			break;
			
		  case SpecialItem.Types.EXPERIENCE:
		   	item.IconName = "icon_star";
			break;
			
		  case SpecialItem.Types.GOLD_TOKENS:
		   	item.IconName = "golden_token";
			break;
			
		  case SpecialItem.Types.HARD_CURRENCY:
		   	item.IconName = "icon_hard_currency";
			break;
			
		  case SpecialItem.Types.PLASM:
		   	item.IconName = "icon_plasm";
			break;
			
		  case SpecialItem.Types.SKILL_POINTS:
		   	item.IconName = "skill_points";
			break;
			
		  case SpecialItem.Types.SOFT_CURRENCY:
		   	item.IconName = "icon_soft_currency";
			break;
		}

		item.Amount = amount;
		
		return item;
	}

	/// <summary>
	/// To make notification messages from different sources more compact we aggregate them
	/// into one per message type container
	/// </summary>
	internal struct AggregationData
	{
		public int ID;
		public int Amount;
		public float PopupMessageTime;
		public float InitialRegistrationTime;
	}
	private static Dictionary<int, int>                    tempItemsMap          = new Dictionary<int, int>();
	private static Dictionary<MapTypes, List<string>>      tipLocalizationKeysMap = new Dictionary<MapTypes, List<string>>();
	private static Dictionary<int, AggregationData>        tempExpiredItemsMap   = new Dictionary<int, AggregationData>();
	private static BetterList<int>                         tempDeletedKeysList   = new BetterList<int>();

	private static int blocksCounter = 0;

	public enum AggregationMessages
	{
		PICKUP = 0,
		EXPIRATION
	}

	public static void StartItemsAggregation()
	{
		tempItemsMap.Clear();
	}

	public static void RegisterAggregatedItem( int id, int amount )
	{
		if( tempItemsMap.ContainsKey( id ) )
		{
			// Repeated IDs add up into one entry, so one popup shows the combined amount.
			tempItemsMap[ id ] += amount;
		}
		else
		{
			tempItemsMap.Add( id, amount );
		}
	}

	public static void FinishItemsAggregationAndShowPopupMessages( AggregationMessages messageType = AggregationMessages.PICKUP )
	{
		foreach( var item in tempItemsMap )
		{
			ShowItemMessage( messageType, item.Key, item.Value );
		}
		// The map is cleared after showing, so a run that is not finished leaves entries for
		// StartItemsAggregation to discard.
		tempItemsMap.Clear();
	}

	public static void RegisterExpiredItem( int id, int amount )
	{
		AggregationData itemData;
		if( tempExpiredItemsMap.TryGetValue( id, out itemData ) )
		{
			itemData.Amount += amount;
			// Every repeat registration delays the popup by 0.4 s, capped at 1.5 s after the first
			// registration, so a burst of expirations is merged into one message.
			itemData.PopupMessageTime += 0.4f;
			if( itemData.PopupMessageTime > itemData.InitialRegistrationTime + 1.5f )
			{
				itemData.PopupMessageTime = itemData.InitialRegistrationTime + 1.5f;
			}
			tempExpiredItemsMap[ id ] = itemData;
		}
		else
		{
			itemData = new AggregationData();
			itemData.ID                     = id;
			itemData.Amount                 = amount;
			itemData.InitialRegistrationTime = Time.time;
			itemData.PopupMessageTime       = Time.time + 0.4f;
			tempExpiredItemsMap.Add( id, itemData );
		}
	}
	
	public static void ProcessExpiredItemsMessages()
	{
		HUD hud = HUD.Instance;
		// Popups are shown only while the HUD queue is empty, and ready entries wait otherwise.
		// Keys are collected and removed after the loop, because removing during foreach would
		// invalidate the enumerator.
		if( hud != null && !hud.IsPopupMessageShownOrQueueNotEmpty() )
		{
			foreach( var item in tempExpiredItemsMap )
			{
				if( Time.time >= item.Value.PopupMessageTime )
				{
					ShowItemMessage( AggregationMessages.EXPIRATION, item.Value.ID, item.Value.Amount );
					tempDeletedKeysList.Add( item.Key );
				}
			}
		}
		
		for( int i = 0 ; i < tempDeletedKeysList.size ; ++ i )
		{
			tempExpiredItemsMap.Remove( tempDeletedKeysList[ i ] );
		}
		tempDeletedKeysList.Clear();
	}

	public static void ResetExpiredItemsAggregationData()
	{
		tempExpiredItemsMap.Clear();
	}

	/// <summary>
	/// Aggregates a number of items and shows a popup message about all of them
	/// </summary>
	/// <param name="messageType">Message type.</param>
	/// <param name="itemID">Item ID.</param>
	/// <param name="amount">Aggregation amount.</param>
	/// <param name="additionalData">>Additional data.</param>
	public static void ShowItemMessage( AggregationMessages messageType, int itemID, int amount, int additionalData = -1 )
	{
		// Get item description
		Item item = ShopsManager.S.GetAnyShopItem( itemID );
		if( item == null )
		{
		   item = ArtifactsDescriptions.S.GetItemByID( itemID );
		}
		
		// Check if HUD is accessible and item is not a special item
		// and finally - that it has a valid title
		if( item != null && (item.Title.Length > 0 || item.ID >= 0) )
		{
			if( item.Type != Item.Types.SPECIAL && HUD.Instance != null )
			{
				// Get item title first
				string title = item.Title;

				// For book items we should differentiate them using additionalData
		 		if( item.Type == Item.Types.BOOK )
				{
					BookItem bookItem = (BookItem)item;
					if( bookItem.IsPartOfSeries )
					{
						// Books in a series take their title from a per-volume key chosen by
						// additionalData. A missing key gives an empty title, which then falls
						// back to the ID name.
						title = Locale.Instance.Get( "Items/" + ItemIdentifiers.S.GetValue(item.ID) + "/" + additionalData, string.Empty );
					}
				}

				string itemCategoryName   = ( title.Length > 0 ) ? title : Locale.Instance.Get( "ID/" + ItemIdentifiers.S.GetValue(item.ID) );
				// The amount is shown only when more than one item is involved, e.g. "Title x3".
				if( amount > 1 )
				{
					itemCategoryName += " x" + amount;
				}

				// Then decide if this popup message should indicate an item pickup
				// or that the item is expired
				switch( messageType )
				{
					case AggregationMessages.EXPIRATION:
					{
						// Handle item expiration
						HUD.Instance.ShowPopupMessage( itemCategoryName, // message
					 	                                    2.0f, // duration
					 	                                    UIColors.Instance.ExpiredItemMessageColor, // color
					 	                                    "Items", // icons folder
					 	                                    item.IconName, // icon name
					 	                                    string.Empty, // icon 2
					 	                                    "strikeout", // background name
					                                   		UIPopupLabel.IconAlignTypes.LEFT,
															true );
					}
					break;
					
					case AggregationMessages.PICKUP:
					{
						// Handle item pickup
						HUD.Instance.ShowPopupMessage( HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY,
					 	                                    itemCategoryName, // message
					 	                                    1.0f, // time to live
					 	                                    UIColors.Instance.ItemPickupMessageColor, // color
					 	                                    "Items", // icons folder
					 	                                    item.IconName, // icon
					 	                                    string.Empty, // overlay icon
					 	                                    string.Empty, // background name
					                                   		UIPopupLabel.IconAlignTypes.LEFT,
					 	                                    true );
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Shows the picked item pop up message
	/// </summary>
	/// <param name="itemID">Item ID.</param>
	/// <param name="amount">Item amount.</param>
	/// <param name="additionalData">>Additional data.</param>
	public static void ShowPickedItemPopupMessage( int itemID, int amount, int additionalData = -1 )
	{
		UI.ShowItemMessage( AggregationMessages.PICKUP, itemID, amount, additionalData );
	}

	/// <summary>
	/// Shows the item information window
	/// </summary>
	/// <param name="item">Item.</param>
	public static void ShowItemInformationWindow( Item item )
	{
		// For books we should add a new window type
		if( item.Type == Item.Types.BOOK )
		{
			BookWindow.CurrentItem = item;
			UIWindowsManager.OpenWindow<BookWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
		}
		else	// Other items are handled like usual
		{
			ItemInfoWindow.CurrentItem = item;
			UIWindowsManager.OpenWindow<ItemInfoWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE );
		}
	}

	/// <summary>
	/// Shows the ingredients list window
	/// </summary>
	/// <param name="requirementsMap">Ingredients requirements mapping.</param>
	/// <param name="itemID">Item ID.</param>
	/// <param name="recipe">Recipe.</param>
	public static void ShowNotEnoughIngredientsMessageBox( Dictionary<int, int> requirementsMap, int itemID, RecipeData recipe = null )
	{
		IngredientsWindow.Show( requirementsMap, itemID, recipe );
	}
}
