/*
 * Keeps a static registry of every anomaly in the scene and acts as the hub for each anomaly's
 * optional controller components. Awake registers the anomaly, looks up the controllers on the
 * same object, gives each a back reference and links some of them through delegates. Most instance
 * properties forward to one controller and return a fixed default when it is absent. Static
 * methods run over the registry for distance queries, minimap positions, NPC deaths, heard sounds
 * and artifact reactions. A separate static map counts how many times each ID is currently inside
 * an anomaly trigger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

#pragma warning disable 219
#pragma warning disable 168

namespace Anomalies
{
	public class RandomAnomaly : CachedMonoBehaviour
	{
		/// <summary>
		/// Registry of live anomalies: Awake adds each one and OnDestroy removes it, so the static
		/// queries below only see registered instances.
		/// </summary>
		public static BetterList<RandomAnomaly> AnomaliesList = new BetterList<RandomAnomaly>();
		/// <summary>
		/// Maps an ID to the number of anomaly triggers it is currently inside; an ID is present
		/// only while its count is at least 1.
		/// </summary>
		static Dictionary<int, int> enteredAnomaliesMap = new Dictionary<int, int>();

		/// <summary>
		/// The loop runs as many times as there were entries at the start.
		/// </summary>
		public static void ReGenerateAnomalies()
		{
			int nCount = AnomaliesList.size;
			int nIndex = 0;
			for (int i = 0; i < nCount; i++)
			{
				// The index moves on only when the anomaly has no generator; after a successful
				// regeneration the same slot is read again on the next pass.
				if (!AnomaliesList[nIndex].ReGenerateMe())
					++nIndex;
			}
		}

		/// <summary>
		/// Returns false when this object has no RandomAnomalyGenerator; nothing is changed in that
		/// case.
		/// </summary>
		public bool ReGenerateMe()
		{
			RandomAnomalyGenerator generator = gameObject.GetComponent<RandomAnomalyGenerator>();
			if (generator == null)
				return false;

			generator.ReAwake();
			return true;
		}

		private AnomalyBonusesController myBonuses;
		private AnomalyPrefabsController myPrefabs;
		private AnomalyConditionsController myConditions;
		private AnomalyGrowCurveController myGrowth;
		private RadiationEffectController myRadiationEffect;
		private AnomalyPassiveVisualsController myPassiveVisuals;
		private AnomalyEffectsController myEffects;
		private AnomalyMovementController myMovement;
		private AnomalyCollisionController myCollision;
		private AnomalyShadowController myShadows;

		public AudioSource AnomalyAudioSource;
		public AudioSource PlayerDamageAudioSource;
			
		//artifacts
		[NonSerialized]
		public List<int> ArtifactReactionIDs = new List<int>();
		
		public float DamageGrowCoeff
		{
			get
			{
				if (myGrowth == null)
				{
					return 1f;
				}
				return myGrowth.DamageGrowCoeff;
			}
		}
		
		public float DebuffsRefreshPeriod
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.DebuffsRefreshPeriod;
				}
				return 0f;
			}
		}
		
		/// <summary>
		/// Combines the growth curve value n and the aggression a as n + a - n*a. For example, n =
		/// 0.5 and a = 0.5 give 0.75. With both values in [0, 1] the result also stays in [0, 1],
		/// and it is never lower than either input.
		/// </summary>
		public float GrowCurveValue
		{
			get
			{
				float agressionGrow = 0f;
				if (myConditions != null)
				{
					agressionGrow = myConditions.Agression;
				}
				float normalGrow = 0f;
				
				if(myGrowth != null)
				{
					normalGrow = myGrowth.GrowCurveValue;
				}
				return normalGrow + agressionGrow - normalGrow*agressionGrow;
			}
		}
		
		/// <summary>
		/// Uses the growth controller's size first, then the collision controller's original size,
		/// and logs an error and returns 0 only when both are missing.
		/// </summary>
		public float mySize
		{
			get
			{
				if (myGrowth != null)
				{
					return myGrowth.mySize;
				}
				if (myCollision != null)
				{
					return myCollision.OrigSize;
				}
				Debug.LogError("WTF? Anomaly without collision?!?! " + name);
				return 0f;
			}
		}
		
		/// <summary>
		/// Has no null check. It relies on Awake having destroyed any anomaly without a collision
		/// controller.
		/// </summary>
		public float OrigSize
		{
			get
			{
				return myCollision.OrigSize;
			}
		}
		
				
		public Vector3 OrigScale
		{
			get
			{
				return myCollision.OrigScale;
			}
		}
				
		
		public bool StopEffects
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.StopEffects;
				}
				
				return true;
			}
		}
		
		public bool OnCooldown
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.OnCooldown;
				}
				return false;
			}
		}
		
		public bool OnRealCooldown
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.RealCooldown;
				}
				return false;
			}
		}
		
		public float CooldownTime
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.CooldownTime;
				}
				return 0.001f;//rough fix, or some time dependant things may break
			}
		}
		
		public bool MayDropItem
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.MayDropItem;
				}
				return true;
			}
		}
		
		public BetterList<AnomalyVictimData> VictimsList
		{
			get
			{
				return myCollision.victimsList;
			}
		}
		
		public float LastCooldownTime
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.LastCooldownTime;
				}
				return 0;
			}
		}
		
		/// <summary>
		/// Requires a main camera. The point counts as visible only if it is in front of the camera
		/// (z &gt; 0) and strictly inside the viewport's 0–1 range on both axes. A point exactly on
		/// a screen edge counts as not visible.
		/// </summary>
		public bool IsVisibleByPlayer
		{
			get
			{
				Vector3 posOnScreen = Camera.main.WorldToViewportPoint(CachedTransform.position);
				return  (posOnScreen.z > 0 && posOnScreen.x > 0 && posOnScreen.x < 1 && posOnScreen.y > 0 && posOnScreen.y < 1); 
			}
		}
		
		public bool EffectsEndInAnomaly
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.EffectsEndInAnomaly;
				}
				return false;
			}
		}
		
		public Vector3 MyScale
		{
			get
			{
				if (myGrowth != null)
				{
					return myGrowth.MyScale;
				}
				return Vector3.one;
			}
		}
		
		public bool ItemDropped
		{
			get
			{
				if (myBonuses != null)
				{
					return myBonuses.itemDropped;
				}
				return true;
			}
		}
		
		public bool BonusOnCooldown
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.BonusOnCooldown;
				}
				return false;
			}
		}
		
		public bool BonusOnKill
		{
			get
			{
				if (myConditions != null)
				{
					return myConditions.BonusOnKill;
				}
				return false;
			}
		}
		
		/// <summary>
		/// Returns null unless a conditions controller exists, uses the craft system and has not
		/// finished crafting.
		/// </summary>
		public List<AnomalyCraftCircle> CraftCircles
		{
			get
			{
				if (myConditions != null && myConditions.IsCraftSystem && !myConditions.DoneCrafting)
				{
					return myConditions.CraftCircles;
				}
				return null;
			}
		}
		
		/// <summary>
		/// When spontaneous explosion is enabled, scales growth against the explosion threshold.
		/// For example, GrowCurveValue 0.3 with SpontaniousExplosionGrowth 0.6 gives 0.5. A zero
		/// threshold falls back to the raw value, which avoids dividing by zero.
		/// </summary>
		public float GrowthRelative
		{
			get
			{
				if (myConditions != null && myConditions.UseSpontaniousExplosion && myConditions.SpontaniousExplosionGrowth != 0)
				{
					return GrowCurveValue/myConditions.SpontaniousExplosionGrowth;
				}
				return GrowCurveValue;
			}
		}
		
		public bool IsDetectable = true;
		
		public float MaxScale
		{
			get
			{
				if (myGrowth != null)
				{
					return myGrowth.ScaleModCurve.Evaluate(1f);
				}
				return 1f;
			}
		}
		
		public Collider MyCollider
		{
			get
			{
				return myCollision.collision;
			}
		}
		
		public bool IsRadioactive()
		{
			return myRadiationEffect != null;
		}
		
		public void NutLeftAnomaly(Collider col)
		{
			if (myEffects != null)
			{
				myEffects.NutLeft(col);
			}
		}
		

		
		/// <summary>
		/// Reference count per ID. Entering twice gives 2, one exit gives 1, and a second exit
		/// removes the key. An exit for an ID that is not in the map is ignored.
		/// </summary>
		public static void OnAnomalyTrigger(bool bEntered, int ID)
		{
			if (bEntered)
			{
				if (!enteredAnomaliesMap.ContainsKey(ID))
					enteredAnomaliesMap.Add(ID, 1);
				else
					++enteredAnomaliesMap[ID];
			}
			else
			{
				int value = 0;
				if (enteredAnomaliesMap.TryGetValue(ID, out value))
				{
					if (value > 1)
						--enteredAnomaliesMap[ID];
					else
						enteredAnomaliesMap.Remove(ID);
				}
			}
		}

		public static int GetEnteredAnomaliesCount(int ID)
		{
			int value = 0;
			return enteredAnomaliesMap.TryGetValue(ID, out value) ? value : 0;
		}
		
		/// <summary>
		/// Measures horizontal distance only, because fromPosition's height is replaced with each
		/// anomaly's height; the parameter is a copy, so the caller's vector is unchanged. Returns
		/// float.MaxValue when no detectable anomaly is on screen.
		/// </summary>
		public static float GetNearestVisibleAnomalySqrDistance(Vector3 fromPosition)
		{
			float sqrDist = float.MaxValue;
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];				
								
				fromPosition.y = anomaly.CachedTransform.position.y;
				float curSqrDist = (fromPosition - anomaly.CachedTransform.position).sqrMagnitude;

				
				if (!anomaly.IsDetectable)
				{
					continue;
				}
				
				if (curSqrDist < sqrDist && anomaly.IsVisibleByPlayer)
				{
					sqrDist = curSqrDist;
				}
			}
			
			return sqrDist;
		}
		
		
		/// <summary>
		/// Compares and returns the horizontal distance to the anomaly's edge: the centre distance
		/// minus mySize, clamped at 0, rather than a squared value. For example, centre distance 5
		/// and size 2 give 3, and a point inside gives 0. Returns float.MaxValue with a null
		/// anomaly when nothing qualifies.
		/// </summary>
		public static float GetNearestAnomalySqrDistance(Vector3 fromPosition, float maxDistance, bool bRadioactiveOnly, out RandomAnomaly nearestAnomaly)
		{
			
			float sqrDist = float.MaxValue;
			nearestAnomaly = null;
			
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				
				if (bRadioactiveOnly && !anomaly.IsRadioactive())
				{
					continue;
				}
				
				fromPosition.y = anomaly.CachedTransform.position.y;
				float curSqrDist = Mathf.Max((fromPosition - anomaly.CachedTransform.position).magnitude - anomaly.mySize, 0);
				
				if (!anomaly.IsDetectable)
				{
					continue;
				}
				
				if (curSqrDist < sqrDist)
				{
					sqrDist = curSqrDist;
					nearestAnomaly = anomaly;
				}
			}
			
			return sqrDist;
		}
		
		/// <summary>
		/// Clears the list and refills it with the position of every registered anomaly, whether or
		/// not it is detectable.
		/// </summary>
		public static void GetMiniMapAnomalyPositions(ref BetterList<Vector3> positionsList)
		{			
			positionsList.Clear();
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				positionsList.Add(anomaly.CachedTransform.position);
			}
		}

		public static void OnNPCDeath(GameObject go)
		{
			for (int i = 0; i < AnomaliesList.size; i++)
			{
				RandomAnomaly anomaly = AnomaliesList.buffer[i];
				anomaly.EnemyDied(go);
			}
		}
		
		/// <summary>
		/// Walks the victim list backwards so that RemoveAt does not shift entries that have not
		/// been checked yet.
		/// </summary>
		protected virtual void EnemyDied(GameObject go)
		{
			if (myCollision != null)
			{
				for (int i = myCollision.victimsList.size - 1; i >= 0; --i)
				{
					AnomalyVictimData data = myCollision.victimsList.buffer[i];
					if(data.VictimObject == go)
					{
						SomeoneKilled = true;
						myCollision.victimsList.RemoveAt(i);
					}
				}
			}
			
			if (myMovement != null)
			{
				myMovement.EnemyDied(go);
			}
		}
		
		public bool SomeoneKilled;
		
		protected byte version;
		
		/// <summary>
		/// Registration happens before the collision check. An object destroyed for lacking
		/// collision is removed again in OnDestroy.
		/// </summary>
		protected virtual void Awake()
		{
			AnomaliesList.Add(this);
						
			myBonuses = CachedGameObject.GetComponent<AnomalyBonusesController>();
			myPrefabs = CachedGameObject.GetComponent<AnomalyPrefabsController>();
			myConditions = CachedGameObject.GetComponent<AnomalyConditionsController>();
			myGrowth = CachedGameObject.GetComponent<AnomalyGrowCurveController>();
			myRadiationEffect = CachedGameObject.GetComponent<RadiationEffectController>();
			myPassiveVisuals = CachedGameObject.GetComponent<AnomalyPassiveVisualsController>();
			myEffects = CachedGameObject.GetComponent<AnomalyEffectsController>();
			myMovement = CachedGameObject.GetComponent<AnomalyMovementController>();
			myCollision = CachedGameObject.GetComponent<AnomalyCollisionController>();
			myShadows = CachedGameObject.GetComponent<AnomalyShadowController>();
			
			if (myCollision == null)
			{
				UnityEngine.Object.Destroy(gameObject);
				return;
			}
			
			myCollision.myAnomaly = this;
			
			if (myEffects != null)
			{
				myEffects.myAnomaly = this;
				// When a victim leaves the collision area, its effects are removed through the
				// effects controller.
				myCollision.onAnomalyExit = myEffects.UnsetEffects;
			}
			
			if (myGrowth != null)
			{
				myGrowth.mySize = myCollision.OrigSize;
			}
			if (myMovement != null)
			{
				myMovement.MyAnomaly = this;
			}

			if (myPassiveVisuals != null)
			{
				myPassiveVisuals.myAnomaly = this;
			}
			
			if (myBonuses != null)
			{
				myBonuses.myAnomaly = this;
			}
			
			if (myPrefabs != null)
			{
				myPrefabs.myAnomaly = this;
			}
			
			if (myShadows != null)
			{
				myShadows.MyAnomaly = this;
			}
			
			if (myConditions != null)
			{
			
				myConditions.myAnomaly = this;
				// Screw-nut hits on the collider go to the conditions controller. When effects
				// exist, conditions can also trigger effect refreshes, screw-nut effects and AOE
				// explosions.
				myCollision.onScrewNut = myConditions.OnScrewNut;
				if (myEffects != null)
				{
					myConditions.refreshEffects = myEffects.RefreshEffects;
					myConditions.screwNutEffects = myEffects.OnScrewNut;
					myConditions.aoeActivation = myEffects.AOEExplosion;
				}
			}
			
			if (myRadiationEffect != null)
			{
				myRadiationEffect.MyAnomaly = this;
			}
			
			if (myGrowth != null)
			{
				myGrowth.myAnomaly = this;
			}
			
			Useful.SetLayer(22, CachedTransform);// myAnomalyLayer

		}
		
		/// <summary>
		/// Removes effects from every victim still inside before the anomaly leaves the registry,
		/// so no victim keeps an effect from a destroyed anomaly.
		/// </summary>
		void OnDestroy()
		{
			if (myCollision != null && myEffects != null)
			{
				BetterList<AnomalyVictimData> vlist = myCollision.victimsList;
				
				for (int i = 0; i < vlist.size; i++)
				{
					myEffects.UnsetEffects(vlist[i]);
				}
				
			}
			AnomaliesList.Remove(this);
		}
		
		[NonSerialized]
		[HideInInspector]
		public int AnomalyID = -1;
		
		void HearSound(HeardSoundData data)
		{
			if (myConditions != null)
			{
				myConditions.HearSound(data);
			}
		}
		
		void HearShots(HeardSoundData data)
		{
			if (myConditions != null)
			{
				myConditions.HearShots(data);
			}
		}
		
		/// <summary>
		/// Only anomalies whose object is active hear sounds, while PrecesShots forwards shots to
		/// all anomalies.
		/// </summary>
		public static void ProcessSounds(HeardSoundData data)
		{
			foreach (RandomAnomaly anomaly in AnomaliesList)
			{
				if (anomaly.CachedGameObject.activeSelf)
				{
					anomaly.HearSound(data);
				}
			}
		}
		
		public static void PrecesShots(HeardSoundData data)
		{
			foreach (RandomAnomaly anomaly in AnomaliesList)
			{
				anomaly.HearShots(data);
			}
		}
		
		/// <summary>
		/// Record layout: a version byte, a flag for the conditions controller, then
		/// LastCooldownTime and the aggression value as floats only when the flag is true. Load
		/// must read the fields in this same order.
		/// </summary>
		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			
			bool isCond = myConditions != null;
			writer.Write(isCond);
			if (isCond)
			{
				writer.Write(myConditions.LastCooldownTime);
				writer.Write(myConditions._agression);
			}
		}
		
		/// <summary>
		/// The version byte is read to keep the stream aligned. When the flag is true, a conditions
		/// controller must be present on this anomaly.
		/// </summary>
		public void Load(BinaryReader reader)
		{
			byte datVersion = reader.ReadByte();
			
			bool isCond = reader.ReadBoolean();
			if (isCond)
			{
				myConditions.LastCooldownTime = reader.ReadSingle();
				myConditions._agression = reader.ReadSingle();
			}
		}
		
		/// <summary>
		/// Adds one feeling term for each anomaly that reacts to this artifact's ID and is within
		/// the maximum squared distance. Each term is 1 - (d - min)/(max - min). For example, with
		/// min 4, max 20 and d 12, the term is 1 - 8/16 = 0.5, and two such anomalies reach 1. The
		/// method returns 1 as soon as the sum reaches 1.
		/// </summary>
		public static float GetArtifactReactions(ArtifactItem artI, Vector3 position)
		{
		    Vector3 posXZ = position;
			
			float tFeeling = 0;
			float deltaFeelingSqrDist = Mathf.Abs(artI.AnomalyFeelingMaxSqrDistance - artI.AnomalyFeelingMinSqrDistance);
			for (int i = 0; i < AnomaliesList.size; i++)
		    {
        		RandomAnomaly anomaly = AnomaliesList.buffer[i];
				
				if (anomaly.ArtifactReactionIDs.Contains(artI.ID))
				{
					posXZ.y = anomaly.CachedTransform.position.y;
					// Before measuring, the horizontal offset is shifted by half the anomaly's
					// size on x and z.
					Vector3 dirToAnomaly = (anomaly.CachedTransform.position - posXZ) - new Vector3(anomaly.mySize/2f, 0f, anomaly.mySize/2f);
					
					float sqrDistanceToAnomaly = dirToAnomaly.sqrMagnitude;
					if (sqrDistanceToAnomaly > artI.AnomalyFeelingMaxSqrDistance)
					{
						continue;
					}
					tFeeling += (1 - (sqrDistanceToAnomaly - artI.AnomalyFeelingMinSqrDistance)/deltaFeelingSqrDist);
					
					if (tFeeling >= 1)
					{
						return 1f;
					}
				}
		    }
			return tFeeling;
		}
	}
	
	
}
