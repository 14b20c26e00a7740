/*
 * Runs the quest dialog flow in the HUD's info box and handles some HUD upkeep. embedQuestDialogs
 * fetches numbered dialog parts through getDialogPart and rewires the settings' button callback on
 * each click. The order is intro parts, then the quest message, then outro parts. It ends with
 * either the original button action or, through embedStoryFinale, a yes/no story choice that saves
 * and loads the start scene. The shared dialogIndex field counts parts and is reset to 0 for each
 * chain. The other methods refresh the inventory button icon, trim artifact slots to what the
 * equipment allows, and release subscriptions and textures when the HUD is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;

public partial class HUD : CachedMonoBehaviour, ISupportGamePad {
    /// <summary>
    /// Turns the info box settings into a click-driven dialog. It returns at once for a null
    /// descriptor. With no intro and no outro, only the story-finale check runs.
    /// </summary>
    void embedQuestDialogs(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest, bool bQuestAcitvation) {
        if (descriptor == null) return;

        // dialogIndex is a field shared by both chains and their handlers, so it must start at 0
        // before part 0 is fetched.
        dialogIndex = 0;
        string introIconPostfix = string.Empty;
        string outroIconPostfix = string.Empty;
        // Activation uses BEFORE_START and AFTER_START parts; otherwise BEFORE_FINISH and
        // AFTER_FINISH are used.
        DialogTypes introDialogType = bQuestAcitvation ? DialogTypes.BEFORE_START : DialogTypes.BEFORE_FINISH;
        DialogTypes outroDialogType = bQuestAcitvation ? DialogTypes.AFTER_START : DialogTypes.AFTER_FINISH;
        AudioClip introVoiceOver = null;
        AudioClip outroVoiceOver = null;
        // Both part 0 texts are fetched up front. The outro handlers always show the already-held
        // outro, then prefetch the next part.
        string intro = getDialogPart(quest.ID, introDialogType, dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, out introVoiceOver);
        string outro = getDialogPart(quest.ID, outroDialogType, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);

        // The original button action and message are saved so they can be restored once the dialog
        // parts run out.
        System.Action dialogEndAction = settings.OnButtonClick;
        string questMessage = settings.Message;

        if (intro.Length > 0) {
            settings.Message = intro;
            settings.ButtonText = locale.Get("UI/Dialogs/Next");
            settings.CustomIconPostfix = introIconPostfix;
            playDialogSound(introVoiceOver);
            // The window must stay open while Next steps through the parts.
            settings.CloseWindowOnActionButtonClick = false;
            
            settings.OnButtonClick = delegate {
                dialogIndex++;
                // If the fetched part is empty, getDialogPart leaves introIconPostfix as it was
                // and returns a null voice-over.
                intro = getDialogPart(quest.ID, introDialogType, dialogIndex, descriptor.DialogNPCID, ref introIconPostfix, out introVoiceOver);
                playDialogSound(introVoiceOver);
                if (introIconPostfix.Length > 0)
                    UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, introIconPostfix);
                if (intro.Length > 0) {
                    UIInfoBox.Instance.MessageLabel.text = intro;
                } else {
                    // Once the intro is exhausted, the quest's own message is shown, along with
                    // its icon from MessageIconPath or the default info texture for the message
                    // type.
                    UIInfoBox.Instance.MessageLabel.text = questMessage;
                    
                    bool bIconSet = false;
                    if (descriptor.MessageIconPath.Length > 0) {
                        string iconNameFolder = "/" + descriptor.MessageIconPath;
                        if (iconNameFolder.Length > 0) {
                            UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, iconNameFolder);
                            bIconSet = true;
                        }
                    }
                    if (!bIconSet) UI.LoadInfoTexture(UIInfoBox.Instance.DynamicTexture, settings.MessageType);

                    // With no outro, the story finale may take over the buttons. Otherwise the
                    // button reverts to OK, closes the window and runs the saved action.
                    if (outro.Length == 0) {
                        if (!embedStoryFinale(settings, descriptor, quest)) {
                            UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
                            settings.CloseWindowOnActionButtonClick = true;
                            settings.OnButtonClick = dialogEndAction;
                        }
                    } else {
                        // The outro chain restarts counting at 0. Part 0 is already in outro, so
                        // the first outro click shows it and fetches part 1.
                        dialogIndex = 0;
                        settings.OnButtonClick = delegate {
                            // The outro handler shows the part already held in outro, with its
                            // voice-over, and then prefetches the next one. An empty result means
                            // the current click showed the last part, so the button switches to OK.
                            UIInfoBox.Instance.MessageLabel.text = outro;
                            playDialogSound(outroVoiceOver);
                            if (outroIconPostfix.Length > 0)
                                UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
                            dialogIndex++;
                            outro = getDialogPart(quest.ID, outroDialogType, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);
                            if (outro.Length == 0) {
                                UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
                                settings.CloseWindowOnActionButtonClick = true;
                                settings.OnButtonClick = dialogEndAction;
                            }
                        };
                    }
                }
            };
        } else if (outro.Length > 0) {
            // With no intro, the quest message stays visible and the first Next click shows outro
            // part 0.
            settings.ButtonText = locale.Get("UI/Dialogs/Next");
            settings.CloseWindowOnActionButtonClick = false;
            settings.OnButtonClick = delegate {
                UIInfoBox.Instance.MessageLabel.text = outro;
                playDialogSound(outroVoiceOver);
                if (outroIconPostfix.Length > 0)
                    UI.LoadDynamicTexture(UIInfoBox.Instance.DynamicTexture, outroIconPostfix);
                dialogIndex++;
                outro = getDialogPart(quest.ID, outroDialogType, dialogIndex, descriptor.DialogNPCID, ref outroIconPostfix, out outroVoiceOver);
                if (outro.Length == 0) {
                    UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
                    settings.CloseWindowOnActionButtonClick = true;
                    settings.OnButtonClick = dialogEndAction;
                }
            };
        } else {
            // The return value is not needed here: if no finale applies, the settings keep their
            // original message and button action.
            embedStoryFinale(settings, descriptor, quest);
        }
    }

    /// <summary>
    /// Assigns the clip to the dialog audio source and plays it. The clip may be null when no
    /// voice-over resource exists.
    /// </summary>
    void playDialogSound(AudioClip clip) {
        DialogsSource.clip = clip;
        DialogsSource.Play();
    }

    /// <summary>
    /// Takes over the box only in story mode for a CHOICE task, and returns true when it does. Yes
    /// and No both lead to an OK screen with the matching choice message, followed by
    /// finishGameAction. Returns false and changes nothing otherwise.
    /// </summary>
    bool embedStoryFinale(UIInfoBoxSettings settings, QuestTaskDescriptor descriptor, QuestTaskData quest) {
        if (globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY && descriptor.TaskType == TaskTypes.CHOICE) {
            UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.YES_NO);
            settings.CloseWindowOnRightActionButtonClick = false;
            UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Yes");
            UIInfoBox.Instance.RightActionButton.Text = locale.Get("UI/Global/No");

            // Completes the quest, saves helper data, game data and a checkpoint, and shows the
            // fade and loading screen. Only after all that does it start loading the "start"
            // scene.
            System.Action finishGameAction = delegate {
                quest.State = BaseTaskData.States.COMPLETED;
                player.tasksManager.CompleteQuestTask(quest);
                ShowCheckpointSaveIndicator();
                FPSPlayer.Instance.SaveHelperData();
                GameClient.S.saveData();
                GameClient.S.SaveCheckpoint(true, true);
                UIFade.AddToScene();
                LoadingScreenController.ResetSavedIndicatorDegrees = true;
                LoadingScreenController.AddToScene();
                LoadingScreenController.Instance.PanelDepth = 205;
                Application.LoadLevelAsync("start");
            };

            // Yes passes true to GetQuestChoiceMessage; the No handler below is identical except
            // it passes false.
            settings.OnButtonClick = delegate {
                UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK);
                UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
                UIInfoBox.Instance.MessageLabel.text = UI.GetQuestChoiceMessage(quest.ID, true);
                settings.CloseWindowOnActionButtonClick = true;
                settings.OnButtonClick = finishGameAction;
            };
            // The right button does not close the window (set above), so the box stays open to
            // show the choice result.
            settings.OnRightButtonClick = delegate {
                UIInfoBox.Instance.ChangeMode(UIMessageBox.Modes.OK);
                UIInfoBox.Instance.ActionButton.Text = locale.Get("UI/Global/Ok");
                UIInfoBox.Instance.MessageLabel.text = UI.GetQuestChoiceMessage(quest.ID, false);
                settings.CloseWindowOnActionButtonClick = true;
                settings.OnButtonClick = finishGameAction;
            };

            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a locale key and returns the localized part with a colored speaker-name prefix. It
    /// also sets iconPostfix and voiceOver. An empty result means the part does not exist or the
    /// NPC is missing; callers treat it as the end of the chain. With bVerifyOnly, only the raw
    /// text is returned.
    /// </summary>
    string getDialogPart(int questID, DialogTypes dialogType, int n, int dialogNPC, ref string iconPostfix, out AudioClip voiceOver, bool bVerifyOnly = false) {
        voiceOver = null;
        // The enum name goes into the key, so quest "Q1", BEFORE_START, part 2 gives
        // "Q1/BEFORE_START/2".
        string key = QuestTaskIdentifiers.S.GetValue(questID) + "/" + dialogType + "/" + n;

        bool bNPC = true;
        // Lookup order is the bare key (NPC), then key/N (NPC), then key/P, which is assumed to be
        // a player line without checking.
        if (!locale.ContainsKey(key)) {
            if (locale.ContainsKey(key + "/N")) {
                key = key + "/N";
            } else {
                key = key + "/P";
                bNPC = false;
            }
        }
        
        string text = locale.Get(key, string.Empty);
        // For an empty text, iconPostfix is left untouched and voiceOver stays null.
        if (!bVerifyOnly && text.Length > 0) {
            NPCData npc = bNPC ? NPCsManager.S[dialogNPC] : null;

            // An NPC line without a resolvable NPC yields an empty string, which ends the dialog
            // chain.
            if (bNPC && npc == null) {
                Debug.LogError("Can't show dialog part, because dialog NPC is not specified for quest " + QuestTaskIdentifiers.S.GetValue(questID) + "!");
                return string.Empty;
            }

            string colorToSet = bNPC ? encodedNPCColor : encodedPlayerColor;
            string characterName = bNPC ? npc.Title : locale.Get("UI/Dialogs/Player");
            // "[-]" closes the color markup, so only the speaker name is colored, e.g.
            // "<color>Trader[-]: Hello".
            text = colorToSet + characterName + "[-]: " + text;

            iconPostfix = "/NPCs/" + (bNPC ? npc.IconName : "player");

            // Slashes become underscores and the first underscore becomes "--". For example,
            // "Q1/BEFORE_START/2/N" becomes "Q1--BEFORE_START_2_N". Resources.Load returns null if
            // no such clip exists.
            string audioKey = key.Replace('/', '_');
            int firstUnderline = audioKey.IndexOf('_');
            if (firstUnderline != -1)
                audioKey = audioKey.Substring(0, firstUnderline) + "--" + audioKey.Substring(firstUnderline+1, audioKey.Length-firstUnderline-1);
            voiceOver = Resources.Load<AudioClip>("VoiceOver/Dialogs/" + audioKey);
        }
        return text;
    }

    /// <summary>
    /// Shows the equipped backpack's icon, or else the default backpack's shop item icon. If
    /// neither exists, the button icon is left unchanged.
    /// </summary>
    void updateInventoryButtonTexture() {
        Item item = player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
        if (item == null)
            item = shopManager.GetAnyShopItem(player.PlayerData.DefaultBackpackID);
        if (item != null) {
            InventoryButton.DynamicIconSubFolder = "Items";
            InventoryButton.DynamicIcon = item.IconName;
        }
    }

    /// <summary>
    /// Artifact slots 40 to 46 are trimmed to one base slot plus the extra slots granted by the
    /// equipped helmet, vest and backpack.
    /// </summary>
    void updateArtifactSlots() {
        ArmorItem helmet = (ArmorItem) player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
        ArmorItem vest = (ArmorItem) player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
        BackpackItem backpack = (BackpackItem) player.InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);
        int totalAdditionalSlots = 0;
        if (helmet != null)
            totalAdditionalSlots += helmet.AdditionalArtifactSlots;
        if (vest != null)
            totalAdditionalSlots += vest.AdditionalArtifactSlots;
        if (backpack != null)
            totalAdditionalSlots += backpack.AdditionalArtifactSlots;

        for (int i = 40; i < 47; i++) {
            // Slot 40 is always kept. For example, a total of 2 extra slots keeps 40, 41 and 42
            // and clears 43 to 46.
            bool bRemoveItem = i - 40 >= 1 + totalAdditionalSlots;
            if (bRemoveItem) {
                Item removedItem = player.InventorySlots.GetItemForSlot(i);
                if (removedItem != null) {
                    player.InventorySlots.RemoveItem(removedItem);
                    // A removed backpack-type item is replaced in the same slot by the first
                    // default backpack found in the inventory, if any.
                    if (removedItem.EquipmentType == Item.EquipmentTypes.BACKPACK) {
                        List<Item> itemsByID = player.Inventory.GetItemsByID(player.PlayerData.DefaultBackpackID);
                        if (itemsByID != null && itemsByID.Count > 0)
                            player.InventorySlots.InsertItem(itemsByID[0], i, true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Unhooks every handler this HUD registered, but player events only when a player still
    /// exists. It also frees the UI textures and stops the connection-check coroutine.
    /// </summary>
    void OnDestroy() {
        if (GameClient.HasPlayer) {
            player.Inventory.onChange -= onPlayerInventoryChanged;
            player.Inventory.onItemAdded -= onItemAddedToPlayerInventory;
            player.InventorySlots.onSlotChanged -= onPlayerInventorySlotsChanged;
            player.InventorySlots.onWeaponIndexChanged -= onPlayerInventoryWeaponIndexChanged;
            player.tasksManager.OnQuestTaskCompletion -= onQuestTaskCompletion;
            player.tasksManager.OnQuestTaskDeliveryStart -= onQuestTaskDeliveryStart;
            player.PlayerData.myDebuffsController.OnAppliedDebuff -= onAppliedPlayerDebuff;
            player.PlayerData.myDebuffsController.OnClearedDebuff -= onRemovedPlayerDebuff;
        }

        UITexturesManager.Unload(FishCatchingTexture);
        UITexturesManager.Unload(BlackoutTexture);
        UITexturesManager.Unload(FlashbackTexture);
        UITexturesManager.Unload(LeftFlashbackFiller);
        UITexturesManager.Unload(RightFlashbackFiller);
        UITexturesManager.Unload(MapDynamicTexture);
        UITexturesManager.Unload(BrokenArmorIndicator);
        UITexturesManager.Unload(BrokenArmorPlateIndicator);
        UITexturesManager.Unload(JoystickBackground);
        UITexturesManager.Unload(Joystick);
        UITexturesManager.Unload(SaveIndicatorTexture);
        UITexturesManager.Unload(SaveIndicatorOverlayTexture);

        if (DayController.S != null)
            DayController.S.OnTimeOfTheDayChanged -= OnTimeOfTheDayChanged;

        // The radiation controller handler is removed only on secondary maps, where the controller
        // is expected to exist.
        if (Useful.GetCurrentMapType() == MapTypes.SECONDARY && Debuffs.RadiationController.Contoroller != null)
            Debuffs.RadiationController.Contoroller.OnActivated -= onRadiationControllerActivated;

        if (activeTask != null)
            activeTask.onProgressChanged -= updateTaskProgress;

        if (this.serverConnectionCheckCoroutine != null) {
            base.StopCoroutine(this.serverConnectionCheckCoroutine);
            this.serverConnectionCheckCoroutine = null;
        }

        UICamera.RemoveGlobalEventCallback(onGlobalUIEvent);
        UICamera.onScreenResize -= onScreenResize;

        IsTreasureDetectorAllowed = false;
        // Clearing the static Instance keeps other code from reaching a destroyed HUD.
        Instance = null;
    }
}
