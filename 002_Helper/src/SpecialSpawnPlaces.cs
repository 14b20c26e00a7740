/*
 * Spawns copies of a Resources prefab at randomly chosen child transforms and hands each copy to
 * the spawn system for delayed spawning. The last awakened component is exposed through a static
 * Instance, which is cleared on destroy. Each copy is optionally dropped onto the ground by
 * raycast, parented, and registered as a streaming object using the distance, angle, aggression
 * and sound settings below.
 */
using UnityEngine;
using System; 
using Pathfinding;

// Component used to spawn objects within the special space of a game object.
// This space is defined by transforms represented by gizmos. Each gizmo position
// is the space of possible spawns. One randomly chosen gizmo houses the 
// instantiation process.
public class SpecialSpawnPlaces : ChildrenGizmos
{
#region gui_fields

	[HideInInspector]
	[SerializeField]
	public float SpawnAgression = 0f;
	[HideInInspector]	
	[SerializeField]
	public bool CheckAngle;
	[HideInInspector]	
	[SerializeField]
	public bool HasSoundAggression = false;
	[HideInInspector]
	[SerializeField]
	public float SpawnMaxCos = .7f;
	[HideInInspector]
	[SerializeField]
	public float SpawnMinDist = 25;
	[HideInInspector]
	[SerializeField]
	public float SpawnMaxHeightOffset = 20 ;
	[HideInInspector]
	[SerializeField]
	public bool  SpawnAlignToGround = true;
	[HideInInspector]
	[SerializeField]
	public float SoundAggressionHearingRange = 100;
	[HideInInspector]
	[SerializeField]
	public float SoundAggressionMemoryTime = 20;
	[HideInInspector]
	[SerializeField]
	public float SoundAggressionPoints = 100;

#endregion

	/// <summary>
	/// Set in Awake and nulled in OnDestroy. With several components, only the latest awakened one
	/// is kept.
	/// </summary>
	public static SpecialSpawnPlaces Instance { get; private set;}

	public Transform GetRandomChild ()
	{
		int childCount = CachedTransform.childCount;
		// The upper bound is exclusive, so every child can be picked.
		int childIndex = UnityEngine.Random.Range(0, childCount);
		
		return CachedTransform.GetChild (childIndex);
	}

	// Spawn the given prefab in a random child position
	public void SpawnObject (string prefabPath, int amount)
	{
		if(prefabPath == null || prefabPath.Length == 0)
		{
			Debug.LogError("Special spawn places - can't spawn object, because prefab is invalid!");
			return;
		}

		GameObject prefab = Resources.Load<GameObject>(prefabPath);
		if(prefab != null)
		{
			// Spawn objects
			for(int i = 0; i < amount; i++)
			{
				// Each copy picks its own child, so several copies can share one spot.
				Transform position = GetRandomChild();
				GameObject go = (GameObject)GameObject.Instantiate(prefab);
				Transform transform = go.transform;

				RaycastHit hit;
				// Only colliders on layer 10 are hit.
				int mask = 1 << 10;

				Vector3 pos = position.position;

				// align Y
				if(SpawnAlignToGround)
				{
					if(Physics.Raycast(pos, -Vector3.up, out hit, Mathf.Infinity, mask))
					{
						// Lifted 0.1 units above the hit point.
						pos = hit.point + Vector3.up * 0.1f;
					}
					else
					{
						// On a miss the child's own position is kept.
						Debug.LogWarning("Special spawn places - can't align y - raycast fail");
					}
				}

				transform.position = pos;
				transform.parent = G.S.GetObjectParent(go);

				StreamingObject streamingObject = SpawnRandomizerServer.RegisterPrefabObject(go, prefabPath);
				streamingObject.MaxHeight = SpawnMaxHeightOffset;
				// Squared here, so 25 becomes 625.
				streamingObject.MinDisappearSqrDist = SpawnMinDist * SpawnMinDist;
				streamingObject.CheckAngle = CheckAngle;
				streamingObject.MaxDotValue = SpawnMaxCos;
				streamingObject.StartAgression = SpawnAgression;
				// The sound source is the player's position at spawn time.
				if(HasSoundAggression && FPSPlayer.Instance != null)
					streamingObject.SoungAgressionData = new HeardSoundData(SoundAggressionHearingRange, FPSPlayer.Instance.CachedTransform.position, SoundAggressionMemoryTime, SoundAggressionPoints, true);

				SpawnRandomizerServer.DelayItemSpawn(streamingObject);
			}
		}
		else
		{
			Debug.LogError("Special spawn places - failed to load prefab " + prefabPath);
		}
	}

	void Awake()
	{
		Instance = this;
	}

	void OnDestroy()
	{
		Instance = null;
	}
}
