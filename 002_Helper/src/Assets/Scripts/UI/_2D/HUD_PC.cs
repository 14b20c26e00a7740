/*
 * Routes NGUI global UI events (clicks, presses, drags and double taps) to HUD behaviour: item
 * pickup, moving throwables into the main slot, equipping weapons, selecting quests, highlighting
 * entries in open selector lists, and showing or hiding a floating joystick. The cursor helpers
 * work in a shared coordinate space that shifts x by half the width beyond 1024, so any hit test
 * must use getCursorPos and not the raw cursor. The raycast and distance helpers find an
 * interactive world object under the cursor and activate it if it is within reach. The rest of the
 * file declares the nested data structs, delegates and enums used by the HUD class.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public partial class HUD : CachedMonoBehaviour, ISupportGamePad
    {
        /// <summary>
        /// Runs two independent if-chains on every event, so a single ON_PRESS can both finish a
        /// list selection and start or end the joystick. Each ON_PRESS arrives twice, with data
        /// true on press and false on release.
        /// </summary>
        private void onGlobalUIEvent(UICamera.UIEventType eventType, GameObject go, object data)
        {
            // Any click that does not land on the active-task toggle closes it, so the toggle
            // behaves like a popup that dismisses on an outside click.
            if (eventType == UICamera.UIEventType.ON_CLICK && go != ActiveTaskCheckButton.CachedGameObject)
            {
                if (ActiveTaskCheckButton.IsChecked)
                {
                    ActiveTaskCheckButton.IsChecked = false;
                }
            }
            // A null target means the click hit no UI widget.
            if (eventType == UICamera.UIEventType.ON_CLICK && go == null)
            {
                if (CanPickItem)
                {
                    FPSPlayer.Instance.PickItem = true;
                }
            }
            else if (eventType == UICamera.UIEventType.ON_PRESS && !(bool)data)
            {
                // Only a release is handled here (data false); the widget under the touch at
                // release decides the action. This is what lets the player drag from an opened
                // list and let go over an entry.
                if (UICamera.currentTouch != null && UICamera.currentTouch.current != null)
                {
                    UIThrowableButton throwableButton = UICamera.currentTouch.current.GetComponent<UIThrowableButton>();
                    // The checks run in priority order: throwable, then weapon, then quest. Later
                    // lookups are skipped once an earlier one matched, so at most one of the three
                    // is non-null.
                    UIWeaponButton weaponButton = (throwableButton == null)
                                                      ? UICamera.currentTouch.current.GetComponent<UIWeaponButton>()
                                                      : null;
                    UIQuestButton questButton = (throwableButton == null && weaponButton == null)
                                                    ? UICamera.currentTouch.current.GetComponent<UIQuestButton>()
                                                    : null;

                    if (throwableButton != null)
                    {
                        // Slot 0 is the main throwable. Releasing on any other entry moves that
                        // entry's item into slot 0 and empties the source, and the selection is
                        // saved as the item ID, or -1 when slot 0 ends up empty.
                        UIThrowableButton mainThrowableButton = ThrowableButtons[0];

                        if (mainThrowableButton != throwableButton)
                        {
                            mainThrowableButton.CurrentItem = throwableButton.CurrentItem;
                            throwableButton.CurrentItem = null;
                            player.PlayerData.SelectedThrowableItemID = (mainThrowableButton.CurrentItem != null) ? mainThrowableButton.CurrentItem.ID : -1;
                        }
                    }
                    else if (questButton != null)
                    {
                        selectQuest(questButton.CurrentQuest);
                    }
                    else if (weaponButton != null && weaponButton != FireButton && weaponButton != WeaponButtons[0])
                    {

                        WeaponItem weapon = weaponButton.CurrentWeapon;
                        // An unequipped weapon goes into the slot for its equipment type, and any
                        // item already there is removed first so the slot holds a single item.
                        if (weapon != null && !player.InventorySlots.IsItemEquipped(weapon.ID))
                        {
                            int slotID = player.InventorySlots.GetSlotID(weapon.EquipmentType);
                            Item currentSlotItem = player.InventorySlots.GetItemForSlot(slotID);
                            if (currentSlotItem != null)
                            {
                                player.InventorySlots.RemoveItem(currentSlotItem);
                            }
                            player.InventorySlots.InsertItem(weapon, slotID, true);
                        }
                        // SetWeapon is reached even when weapon is null; only the popup below is
                        // guarded.
                        player.InventorySlots.SetWeapon(weapon);

                        if (weapon != null)
                        {
                            string customMessage = String.Empty;
                            // A per-weapon localized message, keyed by the weapon's identifier,
                            // takes precedence over the generic equipped message, which is
                            // formatted with the weapon title.
                            string customMessageKey = "UI/HUD/CustomWeaponMessages/" + ItemIdentifiers.S.GetValue(weapon.ID);
                            if (locale.ContainsKey(customMessageKey))
                            {
                                customMessage = locale.Get(customMessageKey);
                            }
                            else
                            {
                                customMessage = String.Format(locale.Get("UI/HUD/EquippedWeaponMessage"), weapon.Title);
                            }

                            ShowPopupMessage(customMessage, 2.0f, uiColors.PlaceholderPopupMessageColor);
                        }
                    }
                }
                // Every open list closes on release, except the weapons list when the release is
                // on the main weapon button, which is the button that opens it.
                if (bThrowablesListIsBeingShown)
                {
                    hideThrowablesList();
                }
                if (bWeaponsListIsBeingShown && go != WeaponButtons[0].CachedGameObject)
                {
                    hideWeaponsList();
                }
                if (bQuestsListIsBeingShown)
                {
                    hideQuestsList();
                }
            }
            else if (eventType == UICamera.UIEventType.ON_DRAG)
            {
                // While a list is open, dragging highlights the entry under the cursor. The
                // previous highlight is cleared first, so at most one button is forced pressed at
                // a time. Throwable lookup starts at index 1 so the main slot is never
                // highlighted.
                if (bThrowablesListIsBeingShown)
                {
                    Vector2 cursorPos = getCursorPos();
                    UIThrowableButton underlyingButton = getUnderlyingButton(cursorPos, 1, ref ThrowableButtons);
                    if (hilightedThrowableButton != null)
                    {
                        hilightedThrowableButton.IsForcedPressedState = false;
                        hilightedThrowableButton = null;
                    }
                    if (underlyingButton != null)
                    {
                        underlyingButton.IsForcedPressedState = true;
                        hilightedThrowableButton = underlyingButton;
                    }
                }
                else if (bQuestsListIsBeingShown)
                {
                    Vector2 cursorPos = getCursorPos();
                    UIQuestButton underlyingButton = getUnderlyingButton(cursorPos, 0, ref QuestButtons);
                    if (hilightedQuestButton != null)
                    {
                        hilightedQuestButton.IsForcedPressedState = false;
                        hilightedQuestButton = null;
                    }
                    if (underlyingButton != null)
                    {
                        underlyingButton.IsForcedPressedState = true;
                        hilightedQuestButton = underlyingButton;
                    }
                }
            }

            // The joystick reacts only to presses on empty space or on the craft controller's
            // object.
            if (eventType == UICamera.UIEventType.ON_PRESS && (go == null || (CraftController.Instance != null && go == CraftController.Instance.CachedGameObject)))
            {
                bool bIsPressed = (bool)data;
                Vector2 cursorPos = getCursorPos();

                // A new press inside the movement area centres the joystick background on the
                // touch, and the touch ID is stored so that only the same finger's release hides
                // it.
                if (bIsPressed && !bWasPressed && UI.IsPointInRect(cursorPos, JoystickMovementArea))
                {
                    int activeWidthDifference = UIRoot.Root.activeWidth - 1024;

                    // Together with the shift in getCursorPos, x is offset by half the active
                    // width overall. For example, with width 1280, getCursorPos subtracts 128,
                    // this line adds (1280+256)/2 = 768, and the net gain is 640. The y value is
                    // offset by half the active height.
                    cursorPos.x += (UIRoot.Root.activeWidth + activeWidthDifference) / 2.0f;
                    cursorPos.y += UIRoot.Root.activeHeight / 2.0f;

                    UI.RepositionXY(JoystickBackground, cursorPos.x, cursorPos.y, true);
                    bWasPressed = bIsPressed;
                    joystickTouchID = UICamera.currentTouchID;
                    JoystickBackground.Visible = true;
                    Joystick.Visible = true;
                }
                else if (!bIsPressed && joystickTouchID == UICamera.currentTouchID)
                {
                    bWasPressed = false;
                    joystickTouchID = -1;
                    JoystickBackground.Visible = false;
                    Joystick.Visible = false;
                }
            }
            else if (eventType == UICamera.UIEventType.ON_DOUBLE_CLICK)
            {
                // A double tap on empty space throws the main-slot throwable, but only when the
                // player setting enables this and the tap falls inside the throwables area.
                if (go == null && globalPlayerData.Settings.ThrowViaDoubleTap)
                {
                    Vector2 cursorPos = getCursorPos();
                    if (UI.IsPointInRect(cursorPos, ThrowablesActiveArea))
                    {
                        onCurrentThrowablePress(ThrowableButtons[0], false);
                    }
                }
            }
        }

        /// <summary>
        /// Casts a ray from the player's main camera through the screen point, up to 100 units. It
        /// returns the IInteractiveObject component of the type interactiveObjectType found on the
        /// hit collider or, failing that, on its direct parent only; deeper ancestors are not
        /// searched. It returns null when nothing is hit or neither object has the component.
        /// </summary>
        private IInteractiveObject getInteractiveObjectUnderCursor(Vector3 cursorPos)
        {
            RaycastHit hitInfo;
            Ray ray = FPSPlayer.Instance.mainCamera.ScreenPointToRay(cursorPos);
            if (Physics.Raycast(ray, out hitInfo, 100.0f))
            {
                if (hitInfo.collider.gameObject != null)
                {
                    GameObject colliderGameObject = hitInfo.collider.gameObject;

                    IInteractiveObject interactiveObject = (IInteractiveObject)colliderGameObject.GetComponent(interactiveObjectType);
                    // Fallback to parent, if there is no IInteractiveObject on collider, but there is one in parent
                    if ((interactiveObject == null) && (colliderGameObject != null) && (colliderGameObject.transform.parent != null))
                    {
                        interactiveObject = (IInteractiveObject)colliderGameObject.transform.parent.GetComponent(interactiveObjectType);
                    }

                    return interactiveObject;
                }
            }
            return null;
        }

        /// <summary>
        /// Activates the object only when the player is within
        /// settings.InteractiveObjectMaxDistance. A null object is ignored.
        /// </summary>
        private void processInteractiveObjectClick(IInteractiveObject interactiveObject)
        {
            if (interactiveObject == null)
            {
                return;
            }

            Transform objectTransform = interactiveObject.GetTransform();

            Vector3 objectPosition = objectTransform.position;
            // When the height difference is within half the player collider's height, the object's
            // y is flattened to the player's, so only horizontal distance counts. For example,
            // with a max distance of 3, an object 2 units away horizontally and 0.5 higher gives 4
            // <= 9 and activates.
            if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - objectPosition.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
            {
                objectPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
            }
            float squareDistance = (objectPosition - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;
            if (squareDistance <= settings.InteractiveObjectMaxDistance * settings.InteractiveObjectMaxDistance)
            {
                interactiveObject.Activate();
            }
        }

        /// <summary>
        /// Hit-tests the cursor against buttons laid out under a shared parent, without using
        /// physics. It returns the first button, from firstButtonIndex onward, whose box contains
        /// cursorPos, or null if none does.
        /// </summary>
        private T getUnderlyingButton<T>(Vector2 cursorPos, int firstButtonIndex, ref T[] buttonsArray) where T : UICustomButton
        {
            // Sums the local positions of every ancestor from the button's parent up to this HUD's
            // transform, which gives the parent's offset in HUD space. The buttons must therefore
            // be descendants of this HUD, or the walk never reaches CachedTransform.
            Transform t = buttonsArray[firstButtonIndex].CachedTransform.parent;
            // The half-extent is taken from the first tested button's collider and applied to all
            // of them, so every button is treated as the same size.
            Vector2 cursorOffset = buttonsArray[firstButtonIndex].BoxCollision.size / 2.0f;
            Vector2 firstButtonPos = Vector2.zero;
            while (t != CachedTransform)
            {
                firstButtonPos.x += t.localPosition.x;
                firstButtonPos.y += t.localPosition.y;
                t = t.parent;
            }
            // Applies the same width correction as getCursorPos, so button positions and cursorPos
            // share one coordinate space.
            firstButtonPos.x -= (UIRoot.Root.activeWidth - 1024) / 2;

            for (int i = firstButtonIndex; i < buttonsArray.Length; ++i)
            {
                T button = buttonsArray[i];
                Vector2 buttonPos = firstButtonPos;
                buttonPos.x += button.CachedTransform.localPosition.x;
                buttonPos.y += button.CachedTransform.localPosition.y;

                // Edges are inclusive, so a cursor exactly on a shared border matches the button
                // with the lower index.
                if (cursorPos.x >= buttonPos.x - cursorOffset.x && cursorPos.x <= buttonPos.x + cursorOffset.x && cursorPos.y >= buttonPos.y - cursorOffset.y && cursorPos.y <= buttonPos.y + cursorOffset.y)
                {
                    return button;
                }
            }

            return null;
        }

        /// <summary>
        /// Re-centres the cursor x for widths other than 1024 using integer division. For example,
        /// width 1280 subtracts 128 and width 1024 subtracts nothing.
        /// </summary>
        private Vector2 getCursorPos()
        {
            Vector2 cursorPos = UI.GetCursorPosition();
            cursorPos.x -= (UIRoot.Root.activeWidth - 1024) / 2;
            return cursorPos;
        }

        /// <summary>
        /// Pairs a UI target with the time at which it should vanish.
        /// </summary>
        public class UITargetData
        {
            public IUITarget Target;

            public float VanishingTime;
        }

        public struct MessageData
        {
            public object MessageSource;
            public float MessageDuration;
            public bool bAlreadyLocalized;

            /// <summary>
            /// By default the duration is 0 and the source is treated as not yet localized.
            /// </summary>
            public MessageData(object MessageSource, float MessageDuration = 0, bool bAlreadyLocalized = false)
            {
                this.MessageSource = MessageSource;
                this.MessageDuration = MessageDuration;
                this.bAlreadyLocalized = bAlreadyLocalized;
            }
        }

        internal struct PopupMessageData
        {
            public PopupMessageAnimationTypes AnimationType;
            public UIPopupLabel PopupLabel;
            public CustomInterpolator factorInterpolator;
            public float ActivationTime;

            /// <summary>
            /// Picks the construction popup curve for FROM_CENTER_TO_PLACEHOLDER_MENU and the
            /// normal popup curve for every other type. The interpolator starts immediately and
            /// ActivationTime records the current Time.time.
            /// </summary>
            public PopupMessageData(PopupMessageAnimationTypes animationType, UIPopupLabel popupLabel, float animationDuration)
            {
                AnimationType = animationType;
                PopupLabel = popupLabel;
                factorInterpolator = new CustomInterpolator((animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU) ? UIAnimationCurves.Instance.HUDConstructionPopupMessageCurve : UIAnimationCurves.Instance.HUDPopupMessageCurve);
                factorInterpolator.Duration = animationDuration;
                factorInterpolator.Start();
                ActivationTime = Time.time;
            }
        }

        /// <summary>
        /// Holds all arguments of a popup message so it can be shown later, at activationTime, with
        /// a TTL lifetime.
        /// </summary>
        internal struct DelayedPopupMessageData
        {
            public PopupMessageAnimationTypes animationType;
            public string message;
            public string iconFolder;
            public string iconName;
            public string backgroundSpriteName;
            public string overlaySpriteName;
            public UIPopupLabel.IconAlignTypes AlignType;
            public float TTL;
            public Color color;
            public float activationTime;

            public DelayedPopupMessageData(PopupMessageAnimationTypes AnimationType, string message, string iconFolder, string iconName, string backgroundSpriteName, string overlaySpriteName, UIPopupLabel.IconAlignTypes alignType, float TTL, Color color, float activationTime)
            {
                this.animationType = AnimationType;
                this.message = message;
                this.iconFolder = iconFolder;
                this.iconName = iconName;
                this.backgroundSpriteName = backgroundSpriteName;
                this.overlaySpriteName = overlaySpriteName;
                this.AlignType = alignType;
                this.TTL = TTL;
                this.color = color;
                this.activationTime = activationTime;
            }
        }

        /// <summary>
        /// Holds the arguments of a world-anchored label deferred until activationTime.
        /// </summary>
        internal struct Delayed3DLabel
        {
            public Vector3 hostPosition;
            public float hostHeight;
            public bool bInvert;
            public string text;
            public Color color;
            public float activationTime;
            public bool bTopMost;

            public Delayed3DLabel(Vector3 hostPosition, float hostHeight, bool bInvert, string text, Color color, float activationTime, bool bTopMost)
            {
                this.hostPosition = hostPosition;
                this.hostHeight = hostHeight;
                this.bInvert = bInvert;
                this.text = text;
                this.color = color;
                this.activationTime = activationTime;
                this.bTopMost = bTopMost;
            }
        }

        internal struct RangedMobData
        {
            public Transform Mob;
            public UISprite Indicator;
            public CustomInterpolator Interpolator;

            /// <summary>
            /// Starts the indicator's fade interpolator at construction, with its duration taken
            /// from GameSettings.
            /// </summary>
            public RangedMobData(UISprite indicator, Transform mob)
            {
                Indicator = indicator;
                Mob = mob;
                Interpolator = new CustomInterpolator(UIAnimationCurves.Instance.HUDRangedMobIndicatorFadeCurve, true);
                Interpolator.Duration = GameSettings.S.HUDRangedMobIndicatorFadeDuration;
                Interpolator.Start();
            }
        }

        internal struct QuestMessageData
        {
            public string Message;
            public bool bUseInfoBox;

            public QuestMessageData(string message, bool bUseInfoBox)
            {
                Message = message;
                this.bUseInfoBox = bUseInfoBox;
            }
        }

        #region CONSTRUCTING

        /// <summary>
        /// Links an ingredient item ID to the recipe that uses it.
        /// </summary>
        public struct IngredientData
        {
            public int ItemID;
            public RecipeData Recipe;

            public IngredientData(int itemID, RecipeData recipe)
            {
                ItemID = itemID;
                Recipe = recipe;
            }
        }

        /// <summary>
        /// Stores a squared distance, so comparisons need no square root.
        /// </summary>
        internal struct NearestConstructionData
        {
            public float SquareDistance;
            public RecipeData.Types Type;

            public NearestConstructionData(float squareDistance, RecipeData.Types type)
            {
                SquareDistance = squareDistance;
                Type = type;
            }
        }

        #endregion

        #region NIGHT

        internal struct NightMessageObject
        {
            public BlueprintData blueprint;
            public Item item;
            public QuestTaskData quest;
            public QuestTaskDescriptor secondaryQuestDescriptor;

            /// <summary>
            /// Each constructor sets exactly one of the four references and leaves the other three
            /// null, so the non-null field identifies the kind of night message.
            /// </summary>
            public NightMessageObject(BlueprintData blueprint)
            {
                this.blueprint = blueprint;
                item = null;
                quest = null;
                secondaryQuestDescriptor = null;
            }

            public NightMessageObject(Item item)
            {
                blueprint = null;
                this.item = item;
                quest = null;
                secondaryQuestDescriptor = null;
            }

            public NightMessageObject(QuestTaskData quest)
            {
                blueprint = null;
                item = null;
                this.quest = quest;
                secondaryQuestDescriptor = null;
            }

            public NightMessageObject(QuestTaskDescriptor secondaryQuestDescriptor)
            {
                blueprint = null;
                item = null;
                quest = null;
                this.secondaryQuestDescriptor = secondaryQuestDescriptor;
            }
        }

        #endregion

        internal struct MysteryBoxReportData
        {
            public int MysteryBoxID;
            public Dictionary<int, int> GivenItemsMap;

            /// <summary>
            /// Copies the given map into a new dictionary, so later changes to the caller's map do
            /// not affect the report.
            /// </summary>
            public MysteryBoxReportData(int ID, Dictionary<int, int> map)
            {
                MysteryBoxID = ID;
                GivenItemsMap = new Dictionary<int, int>(map);
            }
        }

        #region ENUMS

        public enum CampfireFuelButtonStates
        {
            DEFAULT,
            INGREDIENTS_ADDED,
            NO_INGREDIENTS,
            INGREDIENTS_CAN_BE_ADDED
        }

        public enum CrosshairTypes
        {
            DEFAULT,
            OUT_OF_RANGE,
            AUTO_AIM
        }

        private enum HealthIconStates
        {
            DEFAULT,
            VIRUS
        }

        private enum NightArrowPhases
        {
            CONSTRUCTION,
            PLACEHOLDER
        }

        private enum NightMessageModes
        {
            NONE,
            CAMPFIRE,
            OUTBURST
        }

        private enum NightMessageStates
        {
            NONE,
            VISIBLE,
            HIDDEN
        }

        public enum PopupMessageAnimationTypes
        {
            FROM_CENTER_TO_TOP,
            FROM_CENTER_TO_INVENTORY,
            FROM_CENTER_TO_CHARACTERISTICS,
            FROM_CENTER_TO_MENU,
            FROM_CENTER_TO_WEAPON_SELECTOR,
            FROM_CENTER_TO_PLACEHOLDER_MENU,
            LEARNED_RECIPE
        }

        /// <summary>
        /// Returned by ProgressDataRequestDelegate, pairing a progress factor with its display
        /// string.
        /// </summary>
        public struct ProgressData
        {
            public float ProgressFactor;
            public string ProgressString;
        }

        public delegate ProgressData ProgressDataRequestDelegate();

        private enum QuestSelectorPhases
        {
            DEFAULT,
            WITH_ARROW
        }

        private enum RangedMobIndicatorStates
        {
            DEFAULT,
            VISIBLE
        }

        private enum SlotButtonPhases
        {
            DEFAULT,
            EMPTY
        }

        public enum ThreeDimensionalButtonTypes
        {
            DEFAULT,
            CRAFT,
            TOP_MOST,
            PICKUP,
            INTERACTION
        }

        private enum ThrowableSelectorPhases
        {
            DEFAULT,
            WITH_ARROW
        }

        public delegate float TimeRequestDelegate();

        private enum VirusGradeStates
        {
            DEFAULT,
            CONTAMINATION
        }

        private enum WeaponButtonPhases
        {
            DEFAULT,
            EQUIPPED
        }

        private enum WeaponProgressBarStates
        {
            DEFAULT,
            BROKEN
        }

        private enum WeaponSelectorPhases
        {
            DEFAULT,
            WITHOUT_ARROW
        }

        #endregion
    }
