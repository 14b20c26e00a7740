/*
 * Drives a first-person fishing rod as a per-frame state machine. CastRod checks the aim with
 * raycasts and starts the pull phase. Update then eases the Rod transform to the pull pose and
 * launches the lure. It eases on to the cast pose, rolls for a bite, and after a catch eases back
 * through the reel phase. The shared Reel holds line length, feathering and the casting flag,
 * which Update uses to move the lure under simple gravity and to hold it on the line. stopFishing
 * resets the attempt when the player walks or turns too far or a deadline passes.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;


public class FishingRod : CachedMonoBehaviour
{
    public Transform Rodpos_idle;
    public Transform Rodpos_pull;
    public Transform Rodpos_cast;
    public Transform Rod;
    public Transform RodEnd;

    public LineRenderer lineLine;

    public GameObject Castpoint;
    public GameObject LurePrefab;

    /// <summary>
    /// Percent values, divided by 100 when rolled; assigned in Awake only when the fishing-rod slot
    /// holds an item.
    /// </summary>
    FishingRodData RodData;

    /// <summary>
    /// lineLength sits at 0.5 between casts and is capped at 50 by Update; featherFactor is forced
    /// to 1 while casting and to 0 otherwise.
    /// </summary>
    Reel reel = new Reel();
    
    Lure lure;
    FishController linkedFish;
    /// <summary>
    /// Drop list for a catch with no nearby fish; -1 means none pending.
    /// </summary>
    int linkedDropListID = -1;
    
    /// <summary>
    /// bPull, bCast and bReel mark the three rod animations; Update clears each once the Rod comes
    /// within 0.01 of its target pose.
    /// </summary>
    bool bPull = false;
    bool bCast = false;
    bool bReel = false;
    bool bFishBite = false;

    bool bCaught = false;

    /// <summary>
    /// Time.time of the bite roll, or 0 for none; a value 1000 s ahead parks the roll while still
    /// counting as an attempt in progress.
    /// </summary>
    float fishBiteTime = 0.0f;
    /// <summary>
    /// Time.time at which the attempt ends, or 0 for no deadline.
    /// </summary>
    float fishingEndTime = 0.0f;
    /// <summary>
    /// Pose at cast time; Update copies the current height into it each frame, so only horizontal
    /// movement counts toward the walk-away limit.
    /// </summary>
    Vector3 castPlayerPosition = Vector3.zero;
    Vector3 castPlayerForwardVector = Vector3.zero;

	Vector3 castPlayerCameraPosition = Vector3.zero;
	Vector3 castPlayerCameraForwardVector = Vector3.zero;

    /// <summary>
    /// Lure velocity in units per second, integrated in Update.
    /// </summary>
    Vector3 lureForces = Vector3.zero;

    /// <summary>
    /// Rod tip, seven sagging midpoints, then the lure.
    /// </summary>
    Vector3[] linePoints = new Vector3[9];

    float lureRadius = 0.1f;

    /// <summary>
    /// When true, cast distance comes from a camera raycast and the horizontal drag and spring
    /// terms in Update are skipped.
    /// </summary>
    public static bool ManualDistanceControlMode = true;

	/// <summary>
	/// Static check usable without a rod: fails on the STALKER_ATMOSPHERE map or in a water-free
	/// zone, then needs a layer-4 hit either along the camera ray or, on a miss, straight down from
	/// a point FishingDefaultCastDistance ahead of the camera and 10 units up.
	/// </summary>
	public static bool IsFishingAllowed()
	{
		MapTypes mapType = Useful.GetCurrentMapType();
		if (mapType == MapTypes.STALKER_ATMOSPHERE)
			return false;

		// проверка водных зон
		WaterFreeZoneTrigger.ZoneTypes currentZone = WaterFreeZoneTrigger.ZoneTypes.WATER;
		if (WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out currentZone))
			return false;

		RaycastHit hit;
		if (!Physics.Raycast(FPSPlayer.Instance.mainCamTransform.position, FPSPlayer.Instance.mainCamTransform.forward, out hit, GameSettings.S.FishingMaxCastDistance))
		{
			Vector3 newPosition = FPSPlayer.Instance.mainCamTransform.position + (FPSPlayer.Instance.mainCamTransform.forward * GameSettings.S.FishingDefaultCastDistance) + Vector3.up * 10.0f;
			if (!Physics.Raycast(newPosition, Vector3.down, out hit))
            {
				return false;
            }
		}

		if (hit.collider.gameObject.layer != 4)
			return false;

		// если вода слишком маленькая, то закидывать не можем
		if (Physics.Raycast(hit.point, Vector3.down, out hit, 100, 1025))
        {
			// Reached only if the depth ray hits within 100 units; when it misses, depth is not
			// checked and the cast is allowed.
			if (hit.distance < GameSettings.S.FishingMinWaterDepth)
				return false;
        }

		return true;
	}

	/// <summary>
	/// Does nothing while any phase flag is set. With line out, the press cancels the attempt
	/// instead of casting. bCasted is true only when a new pull phase actually starts.
	/// </summary>
	public void CastRod(out bool bCasted)
	{
		bCasted = false;
		if(bPull == true || bCast == true || bReel == true)
		{
			return;
		}

		// Every reset puts lineLength back to 0.5, so anything longer means line is out.
		if (reel.lineLength > 0.5f)
		{
			stopFishing();
			return;
		}

		bool bTooShallow = false;
		bool bFishingPossible = isFishingPossible(out bTooShallow);
		
		if (!bFishingPossible)
        {
			// isFishingPossible sets bTooShallow only for the depth failure; every other failure
			// shows the no-water message.
			string msg = bTooShallow ? Locale.Instance.Get("UI/Fishing/CantFishTooShallow") : Locale.Instance.Get("UI/Fishing/CantFishNoWater");
			HUD.Instance.ShowInfoMessage(msg, 2.0f);
			return;
        }

		reel.lineLength = 0.5f;
		reel.featherFactor = 1.0f;

		bPull = true;
		// Snapshots of player and camera pose, read later by the launch and walk-away checks.
		castPlayerPosition = FPSPlayer.Instance.CachedTransform.position;
		castPlayerForwardVector = FPSPlayer.Instance.CachedTransform.forward;

		castPlayerCameraPosition = FPSPlayer.Instance.mainCamTransform.position;
		castPlayerCameraForwardVector = FPSPlayer.Instance.mainCamTransform.forward;

		fishBiteTime = 0.0f;
		fishingEndTime = 0.0f;

		bCasted = true;

		if (UISounds.Instance.FishingRodCasting != null)
			NGUITools.PlaySound(UISounds.Instance.FishingRodCasting);
	}

    /// <summary>
    /// Releases a linked fish so it is not left marked as bitten while the rod is inactive.
    /// </summary>
    private void OnDisable()
    {
		if (linkedFish != null)
        {
			linkedFish.OnSlipped();
			linkedFish.HasBitten = false;
		}

		linkedDropListID = -1;
	}

	private void OnDestroy()
	{
		// The lure is instantiated without a parent in Awake, so it is not destroyed with the rod
		// and must be removed here.
		if (lure != null && lure.CachedGameObject != null)
			Object.Destroy(lure.CachedGameObject);
	}

	// Use this for initialization
	void Awake()
	{
		// One lure per rod, hidden until the pull phase ends.
		GameObject LureGameObject = ((GameObject)Instantiate(LurePrefab));
		lure = LureGameObject.GetComponent<Lure>();

		lineLine.enabled = false;
        lure.CachedGameObject.SetActive(false);

		WeaponItem rodItem = (WeaponItem)GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.FishingRod);
		if (rodItem != null)
			RodData = rodItem.RodData;
    }
	
	// Update is called once per frame
	void Update()
	{
		if (fishingEndTime > 0.0f && Time.time > fishingEndTime)
		{
			if (!bCaught)
                HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Fishing/FishSlippedOut"), 1.0f, Color.red, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
			stopFishing();
		}



		// Bite roll: chance of a catch falls with squared distance to the nearest fish, with the
		// rod's default probability as a fallback.
		if(fishBiteTime > 0.0f)
		{
			if (Time.time > fishBiteTime)
			{
				float sqrFishDistance = 0.0f;
				FishController nearestFish = FishController.GetNearest(lure.CachedTransform.position, out sqrFishDistance);
				
				FishTypes catchedFishType = FishTypes.SMALL;
				bool caught = false;

				if(nearestFish != null && sqrFishDistance <= GameSettings.S.SqrFishingMaxFishDistance)
				{
					float prob = 1.0f;
					if(sqrFishDistance > GameSettings.S.SqrFishingGuaranteedCatchDistance)
					{
						// Linear fall-off in squared distance: 1 inside the guaranteed radius, 0
						// at the maximum. Example: guaranteed 4, max 16, fish at 10 gives 1 - 6/12
						// = 0.5.
						prob -= (sqrFishDistance - GameSettings.S.SqrFishingGuaranteedCatchDistance) / (GameSettings.S.SqrFishingMaxFishDistance - GameSettings.S.SqrFishingGuaranteedCatchDistance);
					}
					
					caught = ((prob == 1.0f) || (UnityEngine.Random.value <= prob));
				}

                if (!caught)
                {
                    // Gives a chance of a catch even when no fish is near or the first roll
                    // failed.
                    float defaultProb = RodData.DefaultFishingProbability / 100.0f;
                    caught = ((defaultProb == 1.0f) || (UnityEngine.Random.value <= defaultProb));
                }

                if (caught)
                {
                    // A single draw picks the type: at or below the poisonous share gives
                    // POISONOUS; otherwise the smaller of the weed and large thresholds is tested
                    // first. Example: poison 10, weed 20, large 50, draw 0.35 gives LARGE. A draw
                    // above every threshold stays SMALL.
                    float typeValue = UnityEngine.Random.value;
                    
                    if (typeValue <= RodData.PoisonousFishProbability / 100.0f)
                    {
                        catchedFishType = FishTypes.POISONOUS;
                    }
                    else
                    {
                        float largeFishProbValue = RodData.LargeFishProbability / 100.0f;
                        float weedProbValue = RodData.WeedProbability / 100.0f;

                        if (largeFishProbValue > weedProbValue)
                        {
                            if (typeValue <= weedProbValue)
                                catchedFishType = FishTypes.WEED;
                            else if (typeValue <= largeFishProbValue)
                                catchedFishType = FishTypes.LARGE;
                        }
                        else
                        {
                            if (typeValue <= largeFishProbValue)
                                catchedFishType = FishTypes.LARGE;
                            else if (typeValue <= weedProbValue)
                                catchedFishType = FishTypes.WEED;
                        }
                    }

                    if (nearestFish != null)
                        nearestFish.FishType = catchedFishType;
                }

				if (caught)
				{
					// A real fish handles its own catch through OnCaught; with no fish, the
					// default drop list goes to UI.ProcessCaughtFish.
					linkedFish = nearestFish;
					if (nearestFish == null)
						linkedDropListID = GameSettings.S.FishingDefaultDropList;
					
					if (linkedFish != null)
					{
						linkedFish.OnCaught();
						linkedFish = null;
					}
					else
					{
						UI.ProcessCaughtFish(linkedDropListID);
						linkedDropListID = -1;
					}

					// Zeroing both timers keeps this block from running again, and bReel starts
					// the return animation.
					bCaught = true;
					bReel = true;
					fishBiteTime = 0.0f;
                    fishingEndTime = 0.0f;
					
					if (UISounds.Instance.FishingBite != null)
					NGUITools.PlaySound(UISounds.Instance.FishingBite);
				}
				else
				{
					// A failed roll is parked far ahead so the attempt still counts as active
					// until its deadline.
					fishBiteTime = Time.time + 1000.0f;
				}

				// Ends the attempt 1.1 s later; bCaught decides whether the slipped popup appears
				// at that point.
				if (fishingEndTime == 0.0f)
					fishingEndTime = Time.time + 1.1f;
			}
		}

		// Pull pose reached: show the line and lure at Castpoint and launch along the player's
		// forward at the default cast distance.
		if (bPull && Vector3.Distance(Rod.localPosition, Rodpos_pull.localPosition) < 0.01f)
		{
			bPull = false;
			bCast = true;
			lineLine.enabled = true;
			lure.CachedGameObject.SetActive(true);
			lure.CachedTransform.position = Castpoint.transform.position;
			lureForces = castPlayerForwardVector * GameSettings.S.FishingDefaultCastDistance;

			if (ManualDistanceControlMode)
			{
				RaycastHit hitPoint = new RaycastHit();
				// Manual mode aims at the camera ray hit (mask 16) instead; because the forward
				// vector is unit length, the launch speed equals the hit distance.
				if (Physics.Raycast(castPlayerCameraPosition, castPlayerCameraForwardVector, out hitPoint, GameSettings.S.FishingMaxCastDistance, 16))
				{
					lureForces = castPlayerCameraForwardVector * hitPoint.distance;
				}
			}

			reel.lineLength = 0.5f;
			// casting keeps featherFactor at 1 so the line pays out as the lure flies.
			reel.casting = true;
			reel.featherFactor = 1.0f;
		}
		else if (bPull)
		{
			// Lerp by deltaTime*5 eases toward the pose without ever reaching it exactly, which is
			// why every phase ends on the 0.01 distance test.
			Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_pull.localPosition, Time.deltaTime * 5.0f);
			Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_pull.localRotation, Time.deltaTime * 5.0f);
		}

		if (bCast && Vector3.Distance(Rod.localPosition, Rodpos_cast.localPosition) < 0.01f)
		{
			bCast = false;

			float fishBiteProbability = RodData.FishBiteProbability / 100.0f;
			// On success the bite roll comes 1 s later; on failure the roll is parked and the
			// attempt ends after 1.1 s with the slipped popup.
			if (fishBiteProbability >= 1.0f || UnityEngine.Random.value <= fishBiteProbability)
			{
				fishBiteTime = Time.time + 1.0f;
            }
			else
            {
                fishBiteTime = Time.time + 1000.0f;
                fishingEndTime = Time.time + 1.1f;
            }
		}
		else if (bCast)
		{
			Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_cast.localPosition, Time.deltaTime * 5.0f);
			Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_cast.localRotation, Time.deltaTime * 5.0f);
		}

		// Reel pose reached: line reset and lure returned to Castpoint, ready for the idle check
		// below.
		if (bReel && Vector3.Distance(Rod.localPosition, Rodpos_pull.localPosition) < 0.01f)
		{
			bReel = false;

			reel.lineLength = 0.5f;
			reel.casting = false;
			lure.CachedTransform.position = Castpoint.transform.position;
			lureForces = FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.FishingDefaultCastDistance;
		}
		else if (bReel)
		{
			Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_pull.localPosition, Time.deltaTime * 5.0f);
			Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_pull.localRotation, Time.deltaTime * 5.0f);
		}

		if(bPull == false && bCast == false && bReel == false)
		{
			// With no roll pending, the rod returns to idle and line and lure hide once it
			// arrives; otherwise walking or turning past the limits cancels the attempt.
			if (fishBiteTime == 0 && bFishBite == false)
			{
				Rod.localPosition = Vector3.Lerp(Rod.localPosition, Rodpos_idle.localPosition, Time.deltaTime * 5.0f);
				Rod.localRotation = Quaternion.Slerp(Rod.localRotation, Rodpos_idle.localRotation, Time.deltaTime * 5.0f);

				if (Vector3.Distance(Rod.localPosition, Rodpos_idle.localPosition) < 0.01f)
				{
					lineLine.enabled = false;
					lure.CachedGameObject.SetActive(false);
				}

			}
			else
			{
				castPlayerPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
				float position_offset_sqrlength = (FPSPlayer.Instance.CachedTransform.position - castPlayerPosition).sqrMagnitude;
				
				if (position_offset_sqrlength >= GameSettings.S.SqrFishingMaxDistanceOffset)
				{
					stopFishing();
				}
				else
				{
					if (Vector3.Angle(castPlayerForwardVector, FPSPlayer.Instance.CachedTransform.forward) > GameSettings.S.FishingMaxRotationOffset)
						stopFishing();
				}
			}
		}

		if (reel.casting)
		{
			reel.featherFactor = 1.0f;
		}
		else
		{
			reel.featherFactor = 0.0f;

		}

		// Reaching the 50-unit cap also ends casting, which drops featherFactor to 0 on the next
		// frame.
		if (reel.lineLength > 50.0f)
		{
			reel.lineLength = 50.0f;
			reel.casting = false;
		}

		// Above y = 0 gravity is 10 per second squared; at or below it, gravity is 4 and sinking
		// is held to at most 2 per second.
		if (lure.CachedTransform.position.y > 0.0f)
		{
			lureForces.y -= Time.deltaTime * 10.0f;
		}
		else
		{
			lureForces.y -= Time.deltaTime * 4.0f;
			if (lureForces.y < -2.0f)
			{
				lureForces.y = -2.0f;
			}

			if (!ManualDistanceControlMode)
			{
				lureForces.x -= lureForces.x * Time.deltaTime * 8.0f;
				lureForces.z -= lureForces.z * Time.deltaTime * 8.0f;
			}
		}

		Vector3 oldLurePosition = lure.CachedTransform.position;
		lure.CachedTransform.position = lure.CachedTransform.position + lureForces * Time.deltaTime;

		float length = Vector3.Distance(RodEnd.position, lure.CachedTransform.position);
		if (length > reel.lineLength && bCast == false)
		{
			float diff = length - reel.lineLength;

			float diff2 = diff * reel.featherFactor;

			reel.lineLength += diff2;

			if (reel.casting)
			{
				lureForces.x *= reel.featherFactor;
				lureForces.z *= reel.featherFactor;
			}

			Vector3 closeRod = RodEnd.transform.position - lure.CachedTransform.position;
			Vector3 desiredLurePosition = RodEnd.transform.position - (closeRod.normalized * reel.lineLength);
			if (!ManualDistanceControlMode)
				lureForces += (desiredLurePosition - lure.CachedTransform.position) * 3.0f;

			lure.CachedTransform.position = desiredLurePosition;
		}
		else if (fishBiteTime != 0.0f && Mathf.Abs(length - reel.lineLength) < GameSettings.S.FishingLineSpillLimit)
		{
			// While a bite is pending and the line is nearly taut, line slowly spills out at
			// FishingLineSpillSpeed.
			reel.lineLength += GameSettings.S.FishingLineSpillSpeed * Time.deltaTime;
		}
		// y = 0 is a floor for the lure, and reaching it stops all motion.
		if (lure.CachedTransform.position.y < 0.0f)
		{
			Vector3 tempVec = lure.CachedTransform.position;
			tempVec.y = 0.0f;
			lure.CachedTransform.position = tempVec;
			lureForces = Vector3.zero;
		}

		if (reel.casting == false && !ManualDistanceControlMode)
		{
			lureForces -= (oldLurePosition - lure.CachedTransform.position) * Time.deltaTime * 10.0f;
		}

		// Slack sets the sag: the straight distance subtracted from line length, clamped at 0.
		float lineHeight = reel.lineLength - Vector3.Distance(RodEnd.position, lure.CachedTransform.position);
		if (lineHeight < 0)
			lineHeight = 0;

		Vector3 lineDiretion = lure.CachedTransform.position - RodEnd.position;

		linePoints[0] = RodEnd.position;
		// Sag fractions 0.2, 0.35, 0.45 and 0.5 rise and fall symmetrically. With 2 units of slack
		// the midpoint hangs 1 unit below the straight line, then pointAbove lifts it above any
		// surface.
		linePoints[1] = pointAbove(RodEnd.position + lineDiretion * 0.125f - Vector3.up * lineHeight * 0.20f);
		linePoints[2] = pointAbove(RodEnd.position + lineDiretion * 0.25f - Vector3.up * lineHeight * 0.35f);
		linePoints[3] = pointAbove(RodEnd.position + lineDiretion * 0.375f - Vector3.up * lineHeight * 0.45f);
		linePoints[4] = pointAbove(RodEnd.position + lineDiretion * 0.50f - Vector3.up * lineHeight * 0.50f);
		linePoints[5] = pointAbove(RodEnd.position + lineDiretion * 0.625f - Vector3.up * lineHeight * 0.45f);
		linePoints[6] = pointAbove(RodEnd.position + lineDiretion * 0.75f - Vector3.up * lineHeight * 0.35f);
		linePoints[7] = pointAbove(RodEnd.position + lineDiretion * 0.875f - Vector3.up * lineHeight * 0.20f);
		linePoints[8] = lure.CachedTransform.position;

		lineLine.SetVertexCount(9);
		lineLine.SetPosition(0, linePoints[0]);
		lineLine.SetPosition(1, linePoints[1]);
		lineLine.SetPosition(2, linePoints[2]);
		lineLine.SetPosition(3, linePoints[3]);
		lineLine.SetPosition(4, linePoints[4]);
		lineLine.SetPosition(5, linePoints[5]);
		lineLine.SetPosition(6, linePoints[6]);
		lineLine.SetPosition(7, linePoints[7]);
		lineLine.SetPosition(8, linePoints[8]);
	}

    /// <summary>
    /// Like IsFishingAllowed but with no map check. In non-manual mode it casts one downward ray
    /// from 10 ahead of and 10 above the rod tip. The manual fallback also starts from the rod tip,
    /// and it reports shallow water separately.
    /// </summary>
    bool isFishingPossible(out bool bTooShallow)
    {
		bTooShallow = false;

		// проверка водных зон
		WaterFreeZoneTrigger.ZoneTypes currentZone = WaterFreeZoneTrigger.ZoneTypes.WATER;
		if (WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out currentZone))
			return false;

		Vector3 castPosition = ManualDistanceControlMode ? FPSPlayer.Instance.mainCamTransform.position : (RodEnd.position + (FPSPlayer.Instance.mainCamTransform.forward * 10.0f) + Vector3.up * 10.0f);
        Vector3 rayDirection = ManualDistanceControlMode ? FPSPlayer.Instance.mainCamTransform.forward : Vector3.down;
        float rayDistance = ManualDistanceControlMode ? GameSettings.S.FishingMaxCastDistance : 100.0f;

        RaycastHit hit;
        if (!Physics.Raycast(castPosition, rayDirection, out hit, rayDistance))
        {
            if (ManualDistanceControlMode)
            {
                castPosition = RodEnd.position + (FPSPlayer.Instance.mainCamTransform.forward * GameSettings.S.FishingDefaultCastDistance) + Vector3.up * 10.0f;
                if (!Physics.Raycast(castPosition, Vector3.down, out hit))
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        if (hit.collider.gameObject.layer != 4)
            return false;

        // если вода слишком маленькая, то закидывать не можем
        if (Physics.Raycast(hit.point, Vector3.down, out hit, 100, 1025))
        {
            if (hit.distance < GameSettings.S.FishingMinWaterDepth)
            {
                bTooShallow = true;
                return false;
            }
        }

        return true;
    }

	/// <summary>
	/// Resets the attempt but leaves the phase flags alone, so a running animation finishes. The
	/// 0.5 line length lets the next CastRod press start a fresh cast.
	/// </summary>
	void stopFishing()
	{
		if (bFishBite)
		{
			bFishBite = false;
			linkedFish.HasBitten = false;
			linkedFish.OnSlipped();
			linkedFish = null;
		}

		bCaught = false;

		fishBiteTime = 0.0f;
		fishingEndTime = 0.0f;
		reel.lineLength = 0.5f;
		reel.casting = false;
		lure.CachedTransform.position = Castpoint.transform.position;
		lureForces = FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.FishingDefaultCastDistance;
	}

	Vector3 pointAbove(Vector3 pointIn)
	{
		// The ray starts 99 up and is 99 long, so it only finds mask-1 surfaces above the point.
		// It returns the highest one, offset 0.05 along its normal; with no such surface the point
		// is unchanged.
		Ray ray = new Ray(pointIn + Vector3.up * 99.0f, -Vector3.up);
		RaycastHit hit = new RaycastHit();
		int mask = 1;
		if (Physics.Raycast(ray, out hit, 99.0f, mask))
		{
			return hit.point + hit.normal * 0.05f;
		}
		else
		{
			return pointIn;
		}
	}
}

/// <summary>
/// Plain mutable holder read and written only by FishingRod.Update, CastRod and stopFishing.
/// </summary>
public class Reel
{
	public float lineLength = 0.5f;
	public float featherFactor = 1.0f;
	public bool casting = false;
}
