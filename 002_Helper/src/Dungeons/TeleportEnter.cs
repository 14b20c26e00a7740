/*
 * Teleports the local player on entering the box, and saves or restores the box together with its
 * target. Save writes the trigger-box data first and the target after it, and Load reads them back
 * in that order.
 */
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
			// Only the FPS player's own transform, on the Player layer, sets it off.
			if (col.gameObject.layer != (int)CollisionLayer.Player || FPSPlayer.Instance == null ||
				col.transform != FPSPlayer.Instance.CachedTransform)
				return;
			FPSPlayer.Instance.TeleportToPosition(TargetPosition);
			FPSPlayer.Instance.CachedTransform.rotation = Quaternion.Euler(0f, TargetYaw, 0f);
		}

		public void DestroyMe()
		{
			// Taken out of SpawnRandomizerServer.LockedTransforms before the object is destroyed,
			// so that set does not keep this transform.
			SpawnRandomizerServer.LockedTransforms.Remove(CachedTransform);
			Destroy(CachedGameObject);
		}

		public void Save(BinaryWriter writer)
		{
			SavedTriggerBox.Save(writer, version, this);
			UsefulServer.SerializeVector3(writer, TargetPosition);
			writer.Write(TargetYaw);
		}

		public static TeleportEnter Load(BinaryReader reader)
		{
			TeleportEnter teleport = SavedTriggerBox.Load<TeleportEnter>(reader);
			teleport.TargetPosition = UsefulServer.DeSerializeVector3(reader);
			teleport.TargetYaw = reader.ReadSingle();
			return teleport;
		}
	}
}
