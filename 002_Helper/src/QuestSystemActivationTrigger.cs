/*
 * A one-shot trigger, created only from save data, that switches quest tasks on the first time the
 * player walks into it and then destroys itself. Awake removes it in survival mode or when quests
 * are already allowed. Start removes any instance whose IsLoaded flag was not set by Load. Save
 * and Load write and read the same fields in the same order.
 */
using UnityEngine;
using System.IO;

public class QuestSystemActivationTrigger : CachedMonoBehaviour 
{
#region Constants
#endregion

#region Shared properties
#endregion

#region Instance properties
	public bool IsLoaded;
	private byte version = 1;
#endregion

#region Instance methods
	private void Awake()
	{
		if (GlobalPlayerData.S.IsSurvivalMode() || GameClient.player.PlayerData.AreQuestTasksAllowed)
		{
			Destroy(CachedGameObject);
		}
	}

	private void Start()
	{
		// Load sets IsLoaded right after AddComponent, before Start runs, so only loaded triggers
		// survive.
		if (!IsLoaded)
		{
			Destroy(CachedGameObject);
			return;
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == Layers.PlayerLayerIndex)
		{
			// The refresh request plus an immediate Tick lets the task manager pick up quests at
			// once; the HUD is told about the active task only when the player is initialized.
			GameClient.player.PlayerData.AreQuestTasksAllowed = true;
			GameClient.player.tasksManager.RefreshQuestsRequest = true;
			GameClient.player.tasksManager.Tick();

			if (HUD.Instance != null && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized)
			{
				HUD.Instance.ProcessActiveTask(true);
			}
			Destroy(CachedGameObject);
		}
	}

	public void Save(BinaryWriter writer)
	{
		// Layout: version byte, name, position, Euler angles, scale, box center and box size.
		writer.Write(version);
		NewStringSaver.Save(CachedTransform.name, writer);
		UsefulServer.SerializeVector3(writer, CachedTransform.position);
		UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
		UsefulServer.SerializeVector3(writer, CachedTransform.localScale);
		BoxCollider collider = CachedGameObject.GetComponent<BoxCollider>();
		UsefulServer.SerializeVector3(writer, collider.center);
		UsefulServer.SerializeVector3(writer, collider.size);
	}

	public static QuestSystemActivationTrigger Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();

		GameObject gameObject = new GameObject();
		Transform objTransform = gameObject.transform;
		// Data older than version 1 stores the name in the older string format.
		objTransform.name = version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
		objTransform.position = UsefulServer.DeSerializeVector3(reader);
		objTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
		objTransform.localScale = UsefulServer.DeSerializeVector3(reader);
		BoxCollider collider = gameObject.AddComponent<BoxCollider>();
		collider.isTrigger = true;
		collider.center = UsefulServer.DeSerializeVector3(reader);
		collider.size = UsefulServer.DeSerializeVector3(reader);

		QuestSystemActivationTrigger trigger = gameObject.AddComponent<QuestSystemActivationTrigger>();

		objTransform.parent = G.S.GetObjectParent(gameObject);
		SpawnRandomizerServer.LockedTransforms.Add(objTransform);

		trigger.IsLoaded = true;
		return trigger;
	}
#endregion
}
