using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Helper
{
  [ExecuteInEditMode]
  public class HelperGroup : CachedMonoBehaviour, ISerializable
  {
    //Helper this group belongs to
    public HelperSystem Owner = null;
    //Flag indicating whether this group can be triggered once or many times
    public bool IsSingleShot = true;
    //Flag indicating whether this group must be removed upon player's death
    public bool IsPermanent = true;
    //Flag indicating that this condition group is critical and must be preloaded
    public bool IsCritical = false;
    //Flag indicating that this helper group must be processed always, even in insignificant state(tutorial, etc)
    public bool IsSpecial = false;
    //Flag indicating whether to offer iap shop purchase feature
    public bool OfferPurchase = false;
    //Flag indicating whether to offer automatic/manual pickup mode change
    public bool OfferLootModeChange = false;
    //Flag indicating whether this helper group must be skipped in tutorial mode
    public bool DisableInTutorialMode = false;
    //Flag indicating whether this helper group is insignificant(goes to mouse locked state, like hint, etc)
    public bool IsInsignificant = true;
    //Platform this helper is allowed to run on
    public PlatformTypes PlatformType;
    //Flag indicating whether to show a message or not
    public bool ShowMessage = true;
    //Flag indicating whether special contracts cooldown must be injected as message parameter - for special contracts only
    public bool InjectSpecialContractsCooldown = false;
    //Level this helper must be active in
    public MapTypes MapType = MapTypes.ANY;
    //Type of info messagebox background to use in case of special helper group
    public UIInfoBox.BackgroundTypes MessageBackgroundType;
    //Message type to use in logs coloring
    public MessageTypes MessageType;
    //UI element type to hilight in this message
    public QuestTaskDescriptor.UIHilightedElementTypes HilightElementType = QuestTaskDescriptor.UIHilightedElementTypes.NONE;
    //Hilighting type to use
    public QuestTaskDescriptor.UIHilightTypes HilightType = QuestTaskDescriptor.UIHilightTypes.BOTTOM;
    //ID of the element to hilight
    public int HilightTargetID = HelperData.AnyID;
    //Duration to show hilighting in seconds
    public float HilightDuration = 3.0f;
    //Duration to show a message in seconds
    public float MessageDuration = 4.0f;
    //Localization key to use for a message
    public string MesageLocalizationKey = string.Empty;
    //Sound to play
    public string SoundName = string.Empty;
    //Volume percent of the sound to play
    public int SoundVolumePercent = 100;
    //Condition groups to process
    public List<HelperConditionsGroup> ConditionGroupsList = new List<HelperConditionsGroup>();
    //Operations to apply to all condition groups
    public List<Operations> OperationsList = new List<Operations>();

    // Unique identifier of the group, referenced in the savegame file
    public int UniqueID;

    //Version number of the binary save file format
    private byte version = 10;

    /// <summary>
    /// TriggerTime comes from Time.time and is restored from save state through ApplyState.
    /// </summary>
    private float TriggerTime = 0;
    private int TriggerCounter = 0;
    //Flag indicating whether this group was triggered before.
    //IsTriggered() method resets input data after group tiggering, that's why IsTriggered() can't be
    //called twice within one update cycle. To bypass this restrinction I use this flag
    private bool bWasTriggered = false;

    /// <summary>
    /// While HelperSystem loads, Load reads UniqueID from the file, so a fresh ID here would be
    /// overwritten and would waste the counter.
    /// </summary>
    private void Awake()
    {
      // Reset helper system will assign ID to helper group upon loading
      if (!HelperSystem.IsHelperSystemLoading) {
        UniqueID = HelperSystem.GetUniqueHelperGroupID();
      }
    }

    /// <summary>
    /// The trigger counter and save state change only when the result flips and only on a real run.
    /// A dry run evaluates without recording anything.
    /// </summary>
    public bool IsTriggered(bool bDryRun)
    {
      bool newResult = GetEvaluationResult(bDryRun);
      // The counter also rises when the result flips back to false, so it counts transitions, not
      // firings.
      if (!bDryRun && bWasTriggered != newResult)
      {
        bWasTriggered = newResult;
        TriggerTime = Time.time;
        TriggerCounter++;

        // Register state for serialization
        FPSPlayer.Instance.HelperState.RegisterTriggeredGroup(this, TriggerTime, TriggerCounter);
      }

      return newResult;
    }

    public float GetTriggerTime()
    {
      return TriggerTime;
    }

    public int GetTriggerCounter()
    {
      return TriggerCounter;
    }

    public void ApplyState(HelperGroupState state)
    {
      TriggerTime = state.TriggerTime;
      TriggerCounter = state.TriggerCounter;
    }

    /// <summary>
    /// Groups are chained pairwise with OperationsList[i - 1], which must hold at least Count - 1
    /// entries or the index throws. A null group counts as true.
    /// </summary>
    private bool GetEvaluationResult(bool bDryRun)
    {
      bool result = ConditionGroupsList.Count > 0 ? (ConditionGroupsList[0] != null ? ConditionGroupsList[0].GetEvaluationResult(bDryRun) : true) : false;
      if (ConditionGroupsList.Count < 2)
        return result;

      bool nextResult = false;
      for (int i = 1; i < ConditionGroupsList.Count; i++)
      {
        HelperConditionsGroup group = ConditionGroupsList[i];
        nextResult = group != null ? group.GetEvaluationResult(bDryRun) : true;

        Operations operation = OperationsList[i - 1];
        // Workaround to allow or operation for last condition groups in a group only
        bool lastGroup = operation != Operations.OR || i == (ConditionGroupsList.Count - 1);
        if (!HelperData.Compare(result, nextResult, operation) && lastGroup)
          return false;
        result = nextResult;
      }

      return true;
    }

    /// <summary>
    /// Only pads with AND and never trims extra operations. Save writes no more than Count - 1
    /// operations.
    /// </summary>
    public void SynchOperationsList()
    {
      // Fill missing operations, if there are more condition groups then operations available
      while ((ConditionGroupsList.Count - 1) > OperationsList.Count)
        OperationsList.Add(Operations.AND);
    }

    /// <summary>
    /// Version 10 layout: each optional field in Load is gated by the version that added it, so new
    /// fields must be appended with a new version gate.
    /// </summary>
    public void Save(BinaryWriter writer)
    {
      writer.Write(version);
      writer.Write(IsCritical);
      writer.Write(IsSingleShot);
      writer.Write(IsPermanent);
      writer.Write(IsSpecial);
      writer.Write(OfferPurchase);
      writer.Write(OfferLootModeChange);
      writer.Write(DisableInTutorialMode);
      writer.Write(IsInsignificant);
      writer.Write((byte)PlatformType);
      writer.Write(UniqueID);
      writer.Write(ShowMessage);
      writer.Write(InjectSpecialContractsCooldown);
      writer.Write((byte)MessageBackgroundType);
      writer.Write((byte)MessageType);
      writer.Write((byte)MapType);
      writer.Write((byte)HilightElementType);
      // Hilightable element info must be saved only if there is an element - it saves 5 bytes per helper :)
      if (HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
      {
        writer.Write((byte)HilightType);
        writer.Write(HilightTargetID);
        writer.Write(HilightDuration);
      }
      writer.Write(MessageDuration);
      writer.Write(MesageLocalizationKey);
      writer.Write(SoundName);
      writer.Write(SoundVolumePercent);
      // With no groups this is -1, and Load then reads no operations.
      int operationCount = Mathf.Min(OperationsList.Count, ConditionGroupsList.Count - 1);
      writer.Write(operationCount);
      for (int i = 0; i < operationCount; i++)
        writer.Write((byte)OperationsList[i]);

      writer.Write(ConditionGroupsList.Count);
      for (int i = 0; i < ConditionGroupsList.Count; i++)
      {
        HelperConditionsGroup group = ConditionGroupsList[i];
        bool hasGroup = group != null;
        // Null entries are kept as a false flag so group positions still line up with the
        // operations.
        writer.Write(hasGroup);
        if (hasGroup)
        {
          writer.Write(group.name);
          group.Save(writer);
        }
      }
    }

    public void Load(BinaryReader reader)
    {
      OperationsList.Clear();
      ConditionGroupsList.Clear();

      // Older files lack later fields, which then keep their field defaults.
      byte fileVersion = reader.ReadByte();
      if (fileVersion >= 6)
        IsCritical = reader.ReadBoolean();
      IsSingleShot = reader.ReadBoolean();
      IsPermanent = reader.ReadBoolean();
      IsSpecial = reader.ReadBoolean();
      if (fileVersion >= 4)
        OfferPurchase = reader.ReadBoolean();
      if (fileVersion >= 5)
        OfferLootModeChange = reader.ReadBoolean();
      if (fileVersion >= 8)
        DisableInTutorialMode = reader.ReadBoolean();
      if (fileVersion >= 9)
        IsInsignificant = reader.ReadBoolean();
      if (fileVersion >= 7)
        PlatformType = (PlatformTypes)reader.ReadByte();
      UniqueID = reader.ReadInt32();
      ShowMessage = reader.ReadBoolean();
      if (fileVersion >= 10)
        InjectSpecialContractsCooldown = reader.ReadBoolean();
      if (fileVersion >= 3)
        MessageBackgroundType = (UIInfoBox.BackgroundTypes)reader.ReadByte();
      MessageType = (MessageTypes)reader.ReadByte();
      if (fileVersion >= 1)
        MapType = (MapTypes)reader.ReadByte();
      // Files before version 2 have no highlight data at all.
      if (fileVersion >= 2)
      {
        HilightElementType = (QuestTaskDescriptor.UIHilightedElementTypes)reader.ReadByte();
        if (HilightElementType != QuestTaskDescriptor.UIHilightedElementTypes.NONE)
        {
          HilightType = (QuestTaskDescriptor.UIHilightTypes)reader.ReadByte();
          HilightTargetID = reader.ReadInt32();
          HilightDuration = reader.ReadSingle();
        }
      }
      MessageDuration = reader.ReadSingle();
      MesageLocalizationKey = reader.ReadString();
      SoundName = reader.ReadString();
      SoundVolumePercent = reader.ReadInt32();
      int operationCount = reader.ReadInt32();
      for (int i = 0; i < operationCount; i++)
      {
        Operations operation = (Operations)reader.ReadByte();
        OperationsList.Add(operation);
      }
      int groupCount = reader.ReadInt32();
      for (int i = 0; i < groupCount; i++)
      {
        bool hasGroup = reader.ReadBoolean();
        if (hasGroup)
        {
          string groupName = reader.ReadString();
          GameObject obj = new GameObject(groupName);
          HelperConditionsGroup group = obj.AddComponent<HelperConditionsGroup>();
          // Condition groups become child objects of this group, so GetComponentsInChildren finds
          // them.
          group.CachedTransform.parent = CachedTransform;
          group.Owner = this;
          // The group is added before Load, so a failing read leaves a partly loaded group in the
          // list.
          ConditionGroupsList.Add(group);
          group.Load(reader);
        }
        else
          ConditionGroupsList.Add(null);
      }
    }
  }
}
