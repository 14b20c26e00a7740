/*
 * Shows a localized message, either as a blocking info box or as a timed HUD notice, when the
 * player walks into this trigger while its linked quest is active. Only instances built by Load
 * stay alive; any other instance is destroyed in Start. If the interface is busy when the player
 * enters, the message is held as pending, and Update retries every tenth of a second until it can
 * be shown or the player leaves. Save and Load persist the placement, collider, flags and text
 * settings, including the pending state.
 */
using System.IO;
using UnityEngine;
using Helper;

public class MessageTrigger : CachedMonoBehaviour
{
    public bool IsSingleShot = true;
    public bool IsBlocking;
    public int LinkedQuestID = -1;
    public string LocalizationKey = string.Empty;
    public Helper.MessageTypes BlockingMessageType = Helper.MessageTypes.QUEST;
    public float InfoMessageDuration = 4f;
    private bool bActive = true;
    private FPSPlayer fpsPlayer;
    /// <summary>
    /// Zero means no retry is scheduled; any other value is the time of the next retry in Update.
    /// </summary>
    private float nextUpdateTime;
    private bool bShowMessage;
    private bool isLoaded;
    private bool bEntered;
    private byte version = 1;

    private void Start()
    {
        fpsPlayer = FPSPlayer.Instance;
        if (!isLoaded)
        {
            Destroy(CachedGameObject);
        }
        else if (LinkedQuestID >= 0)
        {
            QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(LinkedQuestID);
            // Triggers for tutorial quests are deactivated outside QuestAssault mode, so they
            // never receive trigger events there.
            if (descriptor.IsTutorialQuest && GlobalPlayerData.S.CurrentGameMode != CommonNetwork.GameModes.QuestAssault)
            {
                CachedGameObject.SetActive(false);
            }
        }
    }

    private void OnTriggerEnter(Collider col)
    {
        if (isLoaded && col.gameObject.layer == Layers.PlayerLayerIndex)
        {
            bEntered = true;
            if (areConditionsMet())
            {
                if (canMessageBeShown())
                {
                    showMessage();
                }
                else
                {
                    bShowMessage = true;
                    nextUpdateTime = Time.time + .1f;
                }
            }
        }
    }

    private void OnTriggerExit(Collider col)
    {
        if (bEntered && col.gameObject.layer == Layers.PlayerLayerIndex)
        {
            bEntered = false;
            bShowMessage = false;
            // Leaving the trigger cancels any pending message and stops the retries.
            nextUpdateTime = 0f;
        }
    }

    private void Update()
    {
        if (nextUpdateTime != 0f && Time.time >= nextUpdateTime)
        {
            if (bShowMessage && canMessageBeShown())
            {
                bShowMessage = false;
                nextUpdateTime = 0f;
                showMessage();
            }
            else
            {
                // The retry is rescheduled for as long as the interface stays busy.
                nextUpdateTime = Time.time + .1f;
            }
        }
    }

    private bool areConditionsMet()
    {
        if (!bActive)
        {
            return false;
        }

        if (LinkedQuestID >= 0)
        {
            bool bIsLinkedQuestActive = false;
            // The link passes only if the quest is among the player's current quest tasks; a
            // trigger without a link always passes once bActive holds.
            foreach (QuestTaskData activeTask in GameClient.player.tasksManager.QuestTasks)
            {
                if (activeTask.ID == LinkedQuestID)
                {
                    bIsLinkedQuestActive = true;
                    break;
                }
            }
            if (!bIsLinkedQuestActive)
            {
                return false;
            }
        }
        return true;
    }

    private bool canMessageBeShown()
    {
        if (GameLauncher.IsAdvertisementBeingShown)
        {
            return false;
        }

        // Every listed condition must hold: no advertisement, window, animation or listed
        // controller is open, a HUD exists and is not already showing an info message, and the
        // player is alive, initialized and outside battle mode.
        return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null && FatigueController.Instance == null && IngameMenuController.Instance == null && HUD.Instance != null && !HUD.Instance.IsInfoMessageBeingShown() && !FPSPlayer.IsHorrificDeath && fpsPlayer != null && fpsPlayer.IsInitialized && !fpsPlayer.IsDead && !fpsPlayer.IsDying && !fpsPlayer.IsInBattleMode;
    }

    private void showMessage()
    {
        if (IsBlocking)
        {
            UI.ShowSimpleInfoBox(Locale.Instance.Get(LocalizationKey), BlockingMessageType);
        }
        else
        {
            HUD.Instance.ShowInfoMessage(Locale.Instance.Get(LocalizationKey), InfoMessageDuration);
        }
        if (IsSingleShot)
        {
            // A single-shot trigger disarms itself after the first display, and because bActive is
            // saved it stays disarmed after reloading.
            bActive = false;
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        NewStringSaver.Save(name, writer);
        UsefulServer.SerializeVector3(writer, CachedTransform.position);
        UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
        BoxCollider col = gameObject.GetComponent<BoxCollider>();
        UsefulServer.SerializeVector3(writer, col.center);
        UsefulServer.SerializeVector3(writer, col.size);
        // The five flags are packed into one byte, and Load unpacks them by position, so this
        // order must match the indexes there.
        UsefulServer.SerializeBoolsToByte(writer, IsSingleShot, IsBlocking, bShowMessage, bActive, col.isTrigger);
        writer.Write(LinkedQuestID);
        NewStringSaver.Save(LocalizationKey, writer);
        writer.Write((byte)BlockingMessageType);
        writer.Write(InfoMessageDuration);
    }

    public static MessageTrigger Load(BinaryReader reader)
    {
        byte version = reader.ReadByte();
        // Version 0 records use the obsolete string format for both the name and LocalizationKey.
        GameObject go = new GameObject(version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader));
        go.layer = 2;
        Transform t = go.transform;
        t.position = UsefulServer.DeSerializeVector3(reader);
        t.eulerAngles = UsefulServer.DeSerializeVector3(reader);
        BoxCollider col = go.AddComponent<BoxCollider>();
        col.center = UsefulServer.DeSerializeVector3(reader);
        col.size = UsefulServer.DeSerializeVector3(reader);
        MessageTrigger message = go.AddComponent<MessageTrigger>();
        bool[] boolArray = UsefulServer.DeSerializeBoolsToByte(reader);
        message.IsSingleShot = boolArray[0];
        message.IsBlocking = boolArray[1];
        message.bShowMessage = boolArray[2];
        message.bActive = boolArray[3];
        col.isTrigger = boolArray[4];
        message.LinkedQuestID = reader.ReadInt32();
        message.LocalizationKey = version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        message.BlockingMessageType = (Helper.MessageTypes)reader.ReadByte();
        message.InfoMessageDuration = reader.ReadSingle();
        // A message that was pending at save time resumes its retries right after loading.
        if (message.bShowMessage)
        {
            message.nextUpdateTime = Time.time + .1f;
        }
        // Marks the instance as loaded so that Start keeps it; Start runs after Load returns, so
        // the flag is already set when it is checked.
        message.isLoaded = true;
        SpawnRandomizerServer.LockedTransforms.Add(t);
        return message;
    }
}
