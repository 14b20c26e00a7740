using System.IO;
using UnityEngine;

namespace Dungeons
{
	/// <summary>
	/// A dungeon entrance: a trigger box that moves the player to TargetPosition, facing
	/// TargetYaw. Saved with the map's spawn data.
	/// </summary>
	public class TeleportEnter : CachedMonoBehaviour
	{
		private static byte version = 1;

		public Vector3 TargetPosition;
		public float TargetYaw;

		protected virtual void OnTriggerEnter(Collider col)
		{
			if (col.gameObject.layer != (int)CollisionLayer.Player || FPSPlayer.Instance == null ||
				col.transform != FPSPlayer.Instance.CachedTransform)
				return;
			FPSPlayer.Instance.TeleportToPosition(TargetPosition);
			FPSPlayer.Instance.CachedTransform.rotation = Quaternion.Euler(0f, TargetYaw, 0f);
		}

		public void DestroyMe()
		{
			SpawnRandomizerServer.LockedTransforms.Remove(CachedTransform);
			Destroy(CachedGameObject);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			NewStringSaver.Save(name, writer);
			UsefulServer.SerializeVector3(writer, CachedTransform.position);
			UsefulServer.SerializeVector3(writer, CachedTransform.eulerAngles);
			BoxCollider box = CachedGameObject.GetComponent<BoxCollider>();
			UsefulServer.SerializeVector3(writer, box != null ? box.center : Vector3.zero);
			UsefulServer.SerializeVector3(writer, box != null ? box.size : Vector3.one);
			UsefulServer.SerializeVector3(writer, TargetPosition);
			writer.Write(TargetYaw);
		}

		public static TeleportEnter Load(BinaryReader reader)
		{
			reader.ReadByte();
			GameObject go = new GameObject(NewStringSaver.Load(reader));
			Transform transform = go.transform;
			transform.position = UsefulServer.DeSerializeVector3(reader);
			transform.eulerAngles = UsefulServer.DeSerializeVector3(reader);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = UsefulServer.DeSerializeVector3(reader);
			box.size = UsefulServer.DeSerializeVector3(reader);
			box.isTrigger = true;
			TeleportEnter teleport = go.AddComponent<TeleportEnter>();
			teleport.TargetPosition = UsefulServer.DeSerializeVector3(reader);
			teleport.TargetYaw = reader.ReadSingle();
			SpawnRandomizerServer.LockedTransforms.Add(transform);
			return teleport;
		}
	}
}
