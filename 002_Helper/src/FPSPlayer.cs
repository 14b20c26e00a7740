/*
 * Runs the local player's in-level life as one component, reachable through the static Instance
 * that Awake sets: hit points, damage and death, morale, satiation and energy upkeep, weather and
 * observer-mode effects, knockdown, insanity and quick-time sequences, and distance-based
 * activation of world objects. Awake wires inventory, store and outburst events and loads the
 * helper state. Start then restores saved hit points, weather and dropped-inventory bags, after
 * which Update drives every timed check by comparing its own next-time field against Time.time or
 * Time.realtimeSinceStartup. Damage flows from ApplyDamage into Die, which either offers
 * resurrection or passes through embraceDeath, showDelayedDeathBox and Update's death-box branch
 * to showDeathBox and ProcessPlayerDeath. Static flags such as bRaining, bThunderAndLightning and
 * IsObserverMode outlive the instance and are cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;

public class FPSPlayer : CachedMonoBehaviour
{
	public const double header = 0xF00DU;
	public const double newHeader = 0xDEADFEEDU;

	public const string globalSaveName = "global.bin";
	/// <summary>
	/// saveHelperState and loadHelperState both pass this relative name to Useful.SaveFile and
	/// Useful.LoadFile, so changing it leaves existing helper saves unreadable.
	/// </summary>
	public const string helperStateName = "helperState.bin";
	public const string fogOfWarDataName = "fogOfWar";
	public const string playerAccountName = "account.bin";
	public const string masterSpawnerName = "spawn.bin";
	public const string droppedItemsDataName = "droppedItems.bin";
	public const string constructionsName = "constructions.bin";
	public const string gameVersionFileName = "version.bin";

	/// <summary>
	/// Measured with realtimeSinceStartup in showDelayedDeathBox, so the DeathTimeScale slowdown
	/// does not stretch it. Update shows the DeathReasonController one second before this deadline
	/// and then moves the deadline 3 s further, so the death box comes about 6 real seconds after
	/// showDelayedDeathBox runs.
	/// </summary>
	public const float DeathDuration = 4f;
	public const float DeathFadeTime = 8f;
	/// <summary>
	/// Time.timeScale set by showDelayedDeathBox, so the world runs at 35% speed during the death
	/// sequence until Update's death-box branch puts the scale back to 1.
	/// </summary>
	public const float DeathTimeScale = 0.35f;

	/// <summary>
	/// When STORY mode starts with an unseen intro and this is true, Update skips StoryIntroWindow,
	/// marks the intro as seen, grants 10 s of observer mode and then resets the flag, so the skip
	/// applies only once.
	/// </summary>
	public static bool SkipSTORYIntro = false;

	/// <summary>
	/// Set between StartHorrificDeath and FinishHorrificDeath; while it is true
	/// canOpenSurvivalWindow refuses, so a day-survival report waits until the sequence ends.
	/// </summary>
	public static bool IsHorrificDeath = false;

	public static float StandaloneModeInteractiveObjectsRange = 160f;

	[HideInInspector]
	public GameObject[] children;

	public GameObject weaponCameraObj;

	[HideInInspector]
	public GameObject weaponObj;

	[HideInInspector]
	public GameObject painFadeObj;

	public GameObject levelLoadFadeObj;
	/// <summary>
	/// Read once by Start: when true, the new scene begins with ObserverModeDuration game hours of
	/// observer mode (converted to real seconds) plus one second. Start then clears it.
	/// showDeathBox sets it for non-suicide deaths in story modes.
	/// </summary>
	public static bool ObserverModeRequested = false;

	/// <summary>
	/// Update checks the Report flags in a fixed order (version mismatch, then corrupted global
	/// save, then corrupted save). While one is set it freezes time, shows one message box and
	/// returns early every frame, so no other gameplay logic runs until the box's callback clears
	/// the flag.
	/// </summary>
	public static bool ReportCorruptedGlobalSave = false;
	public static bool ReportCorruptedSave = false;
	public static bool ReportCorruptedSaveCheckpointRecovery = false;
	public static bool ReportSaveVersionsMismatch = false;
	public static bool ReportSuccessfulIAPTransactionsRecovery = false;
	public static bool ReportFailedIAPTransactionsRecovery = false;
	public static bool ReportCorruptedSpawnerSave = false;

	[HideInInspector]
	private AudioSource[] aSources;

	public Camera mainCamera;

	[HideInInspector]
	public Camera WeaponCamera;

	public Transform mainCamTransform;

	public Transform HorrorPlaceholder;
	public Transform[] TargetRayOrigins;

	public float hitPoints = 100f;
	public bool regenerateHealth = true;
	public float maxRegenHealth = 100f;

	/// <summary>
	/// Regenerated hit points per second; Update multiplies it by Time.deltaTime after
	/// healthRegenDelay. For example, vitality 2 and healthRegenMul 0.5 restore 1 hit point per
	/// second, and nothing while timeScale is 0.
	/// </summary>
	public float healthRegenRate
	{
		get
		{
			return GameClient.player.PlayerData.VitalityValue * healthRegenMul;
		}
	}

	/// <summary>
	/// Seconds of game time after timeLastDamaged before Update resumes regeneration; every
	/// ApplyDamage call, even a fully resisted one, restarts this wait.
	/// </summary>
	public float healthRegenDelay = 7f;

	/// <summary>
	/// Loaded from helperStateName in Awake and written back on application pause or quit and on a
	/// non-story death after helperState.ProcessPlayerDeath.
	/// </summary>
	private HelperState helperState = new HelperState();

	public float healthRegenMul;
	private float timeLastDamaged = 0f;

	/// <summary>
	/// Start forces both usePlayerHunger and usePlayerThirst to false, so Update applies hunger and
	/// thirst only if another script turns them back on after Start.
	/// </summary>
	public bool usePlayerHunger = false;
	private float maxHungerPoints = 100f;
	[HideInInspector]
	public float hungerPoints = 0f;
	public float hungerInterval = 7f;
	public float starveInterval = 3f;
	public float starveAmt = -5f;
	private float lastHungerTime = 0f;
	private float lastStarveTime = 0f;

	public bool usePlayerThirst = false;
	private float maxThirstPoints = 100f;
	[HideInInspector]
	public float thirstPoints = 0f;
	public float thirstInterval = 7f;
	public float thirstDamInterval = 3f;
	public float thirstDamAmt = -5f;
	private float lastThirstTime = 0f;
	private float lastThirstDamTime = 0f;

	/// <summary>
	/// Earliest Time.time at which ApplyDamage may play another pain sound; each sound pushes it
	/// 0.5 to 0.75 s ahead so rapid hits do not stack clips.
	/// </summary>
	private float gotHitTimer = -1f;

	/// <summary>
	/// Time scale saved when the pause hotkey freezes the game; the second press restores this
	/// value instead of assuming 1, so a slowed or sped-up scale survives a pause.
	/// </summary>
	private float pausedTime = 0f;

	[HideInInspector]
	public bool bulletTimeActive = false;
	private float zoomStopTime = 0f;

	public bool zoomed;

	private float zoomStart = -2f;
	/// <summary>
	/// Overwritten every Update from Ironsights.zoomMode: 0.4 for both, 0 for hold, 999 for toggle.
	/// </summary>
	private float zoomDelay = 0.4f;
	private bool zoomBtnState = true;
	private bool zoomStartState;
	private float zoomEnd;
	private bool zoomEndState;

	private bool crosshairTextureState = false;
	public Color PainColor = new Color(0.75f, 0f, 0f, 0.5f);
	public Texture2D aimingReticle;
	public Texture2D pickupReticle;
	public Texture2D swapReticle;
	public Texture2D noPickupReticle;

	public float painScreenKickAmt = 0.016f;
	public float bulletTimeSpeed = 0.35f;

	public AnimationCurve JammingProbabilityCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));
	public AnimationCurve DullingProbabilityCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));
	/// <summary>
	/// lowerArmorDurability samples this curve with how far durability has sunk below the threshold
	/// (0 at the threshold, 1 at zero durability) and clamps the result to 0..1. The default rises
	/// from 0 to 0.7.
	/// </summary>
	public AnimationCurve ArmorResistancesDecreaseCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 0.7f, 1f, 0f));

	public bool autoItemsPickup = true;
	public bool crosshairEnabled = true;
	private bool crosshairVisibleState = true;
	public bool useSwapReticle = true;

	/// <summary>
	/// Seconds between morale fade pulses, keyed by morale: 0.8 s at morale 0, growing to 15 s at
	/// morale 30, so the screen darkens more often as morale drops.
	/// </summary>
	public AnimationCurve MoraleFadePeriod = new AnimationCurve(new Keyframe(0f, 0.8f), new Keyframe(30f, 15f));
	/// <summary>
	/// Alpha of the black pain pulse by morale: 0.7 at 0 and 0.1 at 30. The key at 31 drops below
	/// 0.1, and Update treats any value under 0.1 as no pulse, so morale above about 30 never
	/// darkens the screen.
	/// </summary>
	public AnimationCurve MoraleFadeAlpha = new AnimationCurve(new Keyframe(0f, 0.7f), new Keyframe(30f, 0.1f), new Keyframe(31f, -1f));

	/// <summary>
	/// Radius handed each FixedUpdate to RadiationEffectController.UpdateRadiation around the
	/// player's position.
	/// </summary>
	public float NearbyAnomalyMaxDistance = 5f;
	/// <summary>
	/// ApplyDamage divides typed damage by 1 + VitalityValue * this value. With vitality 50 the
	/// divisor is 1.5, so a 30-point hit becomes 20 before the other modifiers apply.
	/// </summary>
	public float VitalityProtection = 0.01f;

	private Color pickupReticleColor = Color.white;
	private Color reticleColor = Color.white;

	/// <summary>
	/// Falls back to the Pickups/PlayerBag resource in Awake when unassigned. Start instantiates
	/// one per active recover-inventory task.
	/// </summary>
	public GameObject PlayerBagPrefab;

	private Texture2D pickupTex;

	[HideInInspector]
	public LayerMask rayMask;

	[HideInInspector]
	public bool restarting = false;

	[HideInInspector]
	public bool IsInitialized = false;

	[HideInInspector]
	public bool IsInBattleMode = false;

	[HideInInspector]
	public bool IsPickupObjectsIsUnderPlayerFeet = false;

	// Sound vars //
	public AudioClip painLittle,
					 painBig,
					 painDrown,
					 gasp,
					 catchBreath,
					 die,
					 dieDrown,
					 jumpfx,
					 enterBulletTimeFx,
					 exitBulletTimeFx;
	public AudioClip knockDownSound;
	public AudioClip knockDownRecoverySound;
	public AudioClip[] CraftSounds;
	public AudioClip ItemPickupSound;
	public AudioClip ThrowableWeaponSound;
	////

	public static bool IsDarkNight()
	{
		// Reads the flag from the player's data instead of a static, so it survives scene changes
		// along with the rest of PlayerData.
		return GameClient.player.PlayerData.IsDarkNight;
	}

	public static bool IsRaining()
	{
		return bRaining;
	}

	public void OnEffectsChanged()
	{
		// Only an active rain rebuilds the rain-drop particles; initializeRainDrops keeps an
		// existing object and only resets its play state.
		if(bRaining)
			initializeRainDrops();
	}

	/// <summary>
	/// Both this method and StopDarkNight do nothing without a player or when the flag already has
	/// the requested value.
	/// </summary>
	public void StartDarkNight()
	{
		if(!(GameClient.HasPlayer))
			return;

		if(GameClient.player.PlayerData.IsDarkNight)
			return;

		GameClient.player.PlayerData.IsDarkNight = true;
	}

	public void StopDarkNight()
	{
		if(!(GameClient.HasPlayer))
			return;

		if(!GameClient.player.PlayerData.IsDarkNight)
			return;

		GameClient.player.PlayerData.IsDarkNight = false;
	}

	/// <summary>
	/// Returns early when thunder is already running, so a second call neither extends the duration
	/// nor spawns a second lightning object.
	/// </summary>
	public void StartThunderAndLightning(float durationInSeconds)
	{
		if(bThunderAndLightning)
			return;

		if(!(GameClient.HasPlayer))
			return;

		bThunderAndLightning = true;

		PlayerData data = GameClient.player.PlayerData;
		// Stored as an absolute Time.time. Start can therefore resume with ThunderEffectEndTime -
		// Time.time remaining, and OnTimeSkipped can pull it earlier;
		// updateThunderAndLightningEffect stops the effect once the time is reached.
		data.ThunderEffectEndTime = Time.time + durationInSeconds;

		var resource = Resources.Load<GameObject>("Rain/Lightning");
		thunderGameObject = (GameObject)Instantiate(resource);
	}

	public void StopThunderAndLightning()
	{
		if(!bThunderAndLightning)
			return;

		if(!(GameClient.HasPlayer))
			return;

		bThunderAndLightning = false;

		PlayerData data = GameClient.player.PlayerData;
		// -1 marks no active thunder, so Start's ThunderEffectEndTime > Time.time test fails on
		// the next scene load.
		data.ThunderEffectEndTime = -1f;

		if(thunderGameObject != null)
		{
			Destroy(thunderGameObject);
			thunderGameObject = null;
		}
	}

	/// <summary>
	/// Ignored while rain is already active. Duration and fade times go into PlayerData, so a scene
	/// reload restarts rain with the remaining time through Start.
	/// </summary>
	public void StartRain(float durationInSeconds, float fadeInDuration, float fadeOutDuration)
	{
		if(bRaining)
			return;

		if(!(GameClient.HasPlayer))
			return;

		bRaining = true;

		PlayerData data = GameClient.player.PlayerData;
		// The start time anchors the fade-in that updateRainEffect computes. Start calls this
		// method again after a reload, so the fade-in replays from the moment of the reload.
		data.RainEffectStarTime = Time.time;
		data.RainEffectEndTime = Time.time + durationInSeconds;
		data.RainFadeInTime = fadeInDuration;
		data.RainFadeOutTime = fadeOutDuration;

		// Campfires and fireplaces are notified before any visual is spawned; StopRain makes the
		// matching false calls.
		Campfire.ProcessRaining(true);
		Fireplace.ProcessRaining(true);

		GameObject resource = null;

		// Low-end devices and compatibility mode load a separate lighter rain prefab; both are
		// expected to carry a RainController.
		if(Useful.IsJunkDevice() || globalPlayerData.Settings.IsInCompatibilityMode)
			resource = Resources.Load<GameObject>("Rain/Rain_LowEnd");
		else
			resource = Resources.Load<GameObject>("Rain/Rain");

		rainGameObject = (GameObject)Instantiate(resource);

		if(rainGameObject != null)
		{
			rainController = rainGameObject.GetComponent<RainController>();
			rainTransform = rainGameObject.transform;

			// Rain sound starts silent. updateRainEffect raises the volume factor from the fade-in
			// and fade-out timings.
			if(rainController)
				rainController.SetRainSoundVolumeFactor(0f);
		}

		initializeRainDrops();
	}

	/// <summary>
	/// Creates the screen rain-drop particles once and reuses them. Each call stops them and sets
	/// nextRainDropsCheckTime to now, so the next updateRainEffect decides at once whether the
	/// drops should play.
	/// </summary>
	private void initializeRainDrops()
	{
		if(rainDropsGameObject == null)
		{
			var resource = Resources.Load<GameObject>("Rain/RainDrops");
			rainDropsGameObject = (GameObject)Instantiate(resource);

			if(rainDropsGameObject != null)
			{
				Transform parent = rainDropsGameObject.transform;

				// Parented to the weapon camera and placed at its near clip plane, so the drops
				// follow the view and draw in front of the scene.
				parent.parent = WeaponCamera.transform;
				parent.localPosition = new Vector3(0f, 0f, WeaponCamera.nearClipPlane);
				parent.localRotation = Quaternion.identity;
				parent.localScale = Vector3.one;

				rainDropsParticleSystem = rainDropsGameObject.GetComponentInChildren<ParticleSystem>();
			}
		}

		if(rainDropsParticleSystem != null)
		{
			rainDropsParticleSystem.Stop(true);
			nextRainDropsCheckTime = Time.time;
			bRainDropEffectIsPlaying = false;
		}

		// Runs one rain update at once so position, volume and drop state are correct on the first
		// frame instead of waiting for the next Update.
		updateRainEffect(GameClient.player);
	}

	/// <summary>
	/// Moves the end time to now + fadeOutDuration and makes the fade-out window equally long, so
	/// updateRainEffect ramps volume linearly from 1 to 0. With 5 s, the volume is 0.5 at 2.5 s
	/// left, and StopRain runs at 0.
	/// </summary>
	public void StopRainWithFadeOut(float fadeOutDuration)
	{
		if(!bRaining)
			return;

		if(!(GameClient.HasPlayer))
			return;

		GameClient.player.PlayerData.RainEffectEndTime = Time.time + fadeOutDuration;
		GameClient.player.PlayerData.RainFadeOutTime = fadeOutDuration;

		updateRainEffect(GameClient.player);
	}

	/// <summary>
	/// Hard stop: clears both rain times to -1 so Start will not resume rain, tells fires the rain
	/// ended and destroys the drops and rain objects together with their cached components.
	/// </summary>
	public void StopRain()
	{
		if(!bRaining)
			return;

		if(!(GameClient.HasPlayer))
			return;

		bRaining = false;

		PlayerData data = GameClient.player.PlayerData;
		data.RainEffectStarTime = -1f;
		data.RainEffectEndTime = -1f;

		Campfire.ProcessRaining(false);
		Fireplace.ProcessRaining(false);

		if(rainDropsGameObject != null)
		{
			Destroy(rainDropsGameObject);
			rainDropsGameObject = null;
			rainDropsParticleSystem = null;
		}

		if(rainGameObject != null)
		{
			Destroy(rainGameObject);
			rainGameObject = null;
			rainTransform = null;
			rainController = null;
		}
	}

	public void OnFinishedNonDefaultFlashback(bool bSkipped)
	{
		// A skipped flashback blocks hotkeys for 0.3 s of game time; Update clears
		// hotKeysUnblockTime once Time.time passes it.
		if(bSkipped)
			hotKeysUnblockTime = Time.time + 0.3f;

		Update();	// This is to update hotkeys unblock state.
	}

	public float HP
	{
		get
		{
			return hitPoints;
		}
	}

	public HelperState HelperState
	{
		get
		{
			return helperState;
		}
	}

	/// <summary>
	/// Write-only. It toggles bit 27 of the main camera's culling mask; Start sets it from the
	/// grass setting only outside the base.
	/// </summary>
	public bool IsGrassVisible
	{
		set
		{
			if(value)
				mainCamera.cullingMask |= 1 << 27;
			else
				mainCamera.cullingMask &= ~(1 << 27);
		}
	}

	private bool
		bInvulnerable = false;

	/// <summary>
	/// GodMode forces the getter to true without touching bInvulnerable. The setter acts only on a
	/// real change: it refreshes the health display, plays the critical-health animation when
	/// protection ends, and sets invulnerabilityEndTime, which Update uses to switch protection
	/// off.
	/// </summary>
	public bool IsInvulnerable
	{
		get
		{
			if(GodMode)
				return true;

			return bInvulnerable;
		}
		set
		{
			if(bInvulnerable != value)
			{
				bInvulnerable = value;

				HUD.Instance.UpdateHealth();

				if(!bInvulnerable)
					HUD.Instance.PlayCriticalHealthChangeAnimation();

				// Setting true always starts a fresh window of PlayerInvulnerabilityDuration.
				// Because a repeated true is ignored, callers that want to restart the window set
				// false first, as InitiateInsaneWarp does.
				invulnerabilityEndTime = bInvulnerable ? Time.time + GameSettings.S.PlayerInvulnerabilityDuration : 0f;
			}
		}
	}

	private bool
		bKnockedDown = false;

	/// <summary>
	/// On every real change it requests StandUp, blocks gestures and marks a knockdown transition
	/// on the mouse look, then plays the knockdown or recovery clip at the camera if one is
	/// assigned.
	/// </summary>
	public bool IsKnockedDown
	{
		get
		{
			return bKnockedDown;
		}
		set
		{
			if(bKnockedDown != value)
			{
				bKnockedDown = value;

				StandUp = true;
				FPSGestures.AreGesturesBlocked = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsKnockDownInProgress = true;
				FPSWalkerComponent.SmoothMouseLookComponent.IsPlayerKnockedDown = bKnockedDown;

				if(bKnockedDown && knockDownSound != null)
					AudioSource.PlayClipAtPoint(knockDownSound, mainCamTransform.position);
				else if(!bKnockedDown && knockDownRecoverySound != null)
					AudioSource.PlayClipAtPoint(knockDownRecoverySound, mainCamTransform.position);
			}
		}
	}

	private bool
		bInsane = false;

	/// <summary>
	/// Setting true marks insanity and starts the warp sequence at once. Setting false only shows a
	/// message box, and bInsane stays true until its OK button is pressed, so morale upkeep stays
	/// paused until then.
	/// </summary>
	public bool IsInsane
	{
		get
		{
			return bInsane;
		}
		set
		{
			if(bInsane != value)
			{
				if(value)
				{
					bInsane = true;
					InitiateInsaneWarp();
				}
				else
				{
					UIMessageBoxSettings settings = new UIMessageBoxSettings();
					settings.Mode = UIMessageBox.Modes.OK;
					settings.Message = Locale.Instance.Get("UI/Messages/InsaneKnockdownRecovery");
					settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
					settings.OnLeftButtonClick = () =>
						{
							bInsane = false;
						};

					UIMessageBox.Show(settings);
				}
			}
		}
	}

	private bool
		bQTEMode;
	
	/// <summary>
	/// Changes only on a real transition. Turning it on closes any open windows first and starts
	/// the quick-time event when their closing animation ends; with no window open it starts at
	/// once. startQTE may switch the mode straight back off.
	/// </summary>
	public bool QTEMode
	{
		get
		{
			return bQTEMode;
		}
		set
		{
			if(bQTEMode != value)
			{
				bQTEMode = value;

				if(bQTEMode)
				{
					if(UIWindowsManager.TopWindow != null)
					{
						if(HUD.Instance != null)
							HUD.Instance.OnAllWindowsClosure();

						UIWindowsManager.OnAnimationsEnd = startQTE;
						UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
					}
					else
					{
						startQTE();
					}
				}
				else
				{
					stopQTE();
				}
			}
		}
	}

	/// <summary>
	/// Knocks the player down and blocks UI input; FinishHorrificDeath undoes the input block and
	/// kills the player if they are still alive.
	/// </summary>
	public void StartHorrificDeath()
	{
		IsHorrificDeath = true;
		IsKnockedDown = true;
		UI.IsInputBlocked = true;
	}

	public void FinishHorrificDeath()
	{
		IsHorrificDeath = false;
		UI.IsInputBlocked = false;

		// Annihilate runs only if neither death nor zero hit points has already been reached
		// during the sequence, so the player cannot die twice.
		if(!IsDead && hitPoints > 0f)
			Annihilate();
	}

	/// <summary>
	/// With no mob found it logs an error and resets bQTEMode directly, without the setter, so
	/// stopQTE does not run for a sequence that never started.
	/// </summary>
	private void startQTE()
	{
		BetterList<NearbyMobData> nearbyMobs = new BetterList<NearbyMobData>();
		AI.GetNPCSNearPlayer(225f, false, ref nearbyMobs);

		if(nearbyMobs.size == 0)
		{
			Debug.LogError("Can't start QTE mode - no mobs are nearby!");
			bQTEMode = false;

			return;
		}

		// The first entry of the returned buffer becomes the target; the size check above
		// guarantees at least one entry here.
		BetterAI.QTEMob = nearbyMobs.size > 0 ? nearbyMobs.buffer[0].Trans : null;

		CharacterDamage qteMobHealthComponent = BetterAI.QTEMob.GetComponent<CharacterDamage>();
		// The camera aims at the mob's position raised by MinDistanceToHead, or 1 unit when the
		// mob has no CharacterDamage.
		float minDistanceToHead = qteMobHealthComponent != null ? qteMobHealthComponent.MinDistanceToHead : 1f;

		FPSWalkerComponent.SmoothMouseLookComponent.transform.LookAt(BetterAI.QTEMob.position + Vector3.up * minDistanceToHead);

		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = true;
		HUD.Instance.Visible = false;
		StandUp = true;
		FPSGestures.AreGesturesBlocked = true;

		// Integer Random.Range excludes its upper bound, so the mode index is 0, 1 or 2.
		QTEModes mode = (QTEModes)UnityEngine.Random.Range(0, 3);
		QTEController.AddToScene(mode);
	}

	/// <summary>
	/// Reverses startQTE: destroys the controller object, shows the HUD again, clears the target
	/// mob and unblocks gestures and mouse look.
	/// </summary>
	private void stopQTE()
	{
		Destroy(QTEController.Instance.CachedGameObject);
		HUD.Instance.Visible = true;

		BetterAI.QTEMob = null;
		FPSGestures.AreGesturesBlocked = false;
		FPSWalkerComponent.SmoothMouseLookComponent.IsBlocked = false;
	}

	/// <summary>
	/// Becomes true only in ProcessPlayerDeath for non-story modes; story-mode deaths leave it
	/// false and resurrect in place.
	/// </summary>
	public bool IsDead
	{
		get;
		private set;
	}

	private bool
		bDying = false;

	public bool IsDying
	{
		get
		{
			return bDying;
		}
	}

	public bool IsRevived
	{
		get;
		private set;
	}

	public bool AreWeaponsBlocked
	{
		get;
		private set;
	}

	/// <summary>
	/// Static entry for sound events. It does nothing before Start has created Agression, otherwise
	/// it forwards the sound with the player's hearing modifier.
	/// </summary>
	public static void OnHeardSound(HeardSoundData data)
	{
		if(Instance == null || Instance.Agression == null)
			return;

		Instance.Agression.HearSound(data, Instance.noiseDetector.PlayerHearingModifier, true);
	}

	/// <summary>
	/// lastCraftSoundIndex is passed by reference, so Useful.GetRandomSound can track the previous
	/// pick across calls.
	/// </summary>
	public AudioClip GetRandomCraftSound()
	{
		return Useful.GetRandomSound(ref CraftSounds, ref lastCraftSoundIndex);
	}

	public bool Fire;
	public bool Reload;
	public bool PickItem;
	public bool StandUp;

	/// <summary>
	/// When true, SaveHelperData returns without writing, which covers both the pause and the quit
	/// save.
	/// </summary>
	public bool ForbidPlayerDataSave;

	[HideInInspector]
	public string LoadedLevelName = string.Empty;

	///////////////////////////////////////////////////////////////

	public Vector3 LastKnownPosition = Vector3.zero;
	[HideInInspector]
	public PlayerControlDisfunctionData DisfunctionData = new PlayerControlDisfunctionData();

	[NonSerialized]
	[HideInInspector]
	public DeathReason LastDeathReason = DeathReason.UNKNOWN;

	[NonSerialized]
	[HideInInspector]
	public bool IsInsideTheHouse = false;

	[NonSerialized]
	[HideInInspector]
	public bool IsInWater = false;

	[NonSerialized]
	[HideInInspector]
	public bool IsInPuddle = false;

	[NonSerialized]
	[HideInInspector]
	public WaterFreeZoneTrigger.ZoneTypes PuddleZoneType;

	[HideInInspector]
	public float LocationEntryTime = 0f;

	/// <summary>
	/// Zone from MiniMapWindow.ProcessPlayerMovement, refreshed every 0.1 s in Update. -1 is the
	/// starting value; in tutorial story mode water stays active only for zones -1 and 2.
	/// </summary>
	[NonSerialized]
	[HideInInspector]
	public int CurrentZoneIndex = -1;

	[NonSerialized]
	[HideInInspector]
	public bool HasPlayerCommitedSuicide = false;

	[NonSerialized]
	[HideInInspector]
	public float WaterDepth = 0f;

	[NonSerialized]
	[HideInInspector]
	public float WaterSpeedModifier = 1f;

	[HideInInspector]
	public FPSRigidBodyWalker FPSWalkerComponent;

	[HideInInspector]
	public CapsuleCollider Collision;

	[HideInInspector]
	public AgressionLevelSList Agression;

	private NoiseDetector noiseDetector;
	private GlobalPlayerData globalPlayerData;

	private Ironsights IronsightsComponent;
	private PlayerWeapons PlayerWeaponsComponent;
	private WeaponBehavior WeaponBehaviorComponent;
	private AudioSource otherfx;
    private bool pickUpBtnState = true;

	public static bool PlayerWasRessurected = false;

	/// <summary>
	/// Non-null exactly while the player is overweight, which IsOverweight reports. Arise nulls it
	/// before recomputing so a new debuff is built after death.
	/// </summary>
	private Debuffs.TimeDependentDebuff overweightDebuff = null;
	private Debuffs.BlackoutDebuff blackoutDebuff = null;
	private Debuffs.BlackoutDebuff lowEnergyDebuff = null;
	/// <summary>
	/// Created by Die and faded out by Arise or reused by ReturnToBase. delayedDeathFade and
	/// resurrectionFade are passed between the two stages of Update's death-box branch.
	/// </summary>
	private LevelLoadFade deathFade;
	private LevelLoadFade delayedDeathFade;
	private LevelLoadFade resurrectionFade;
	private LevelLoadFade loadingFade;

	public bool DEBUG_KEYS = true;                        // Set it to TRUE to turn on the debug keys for the player

	// This key will finish the current day
	public KeyCode finishDay = KeyCode.F9;

	// This key will initialize some test QTE
	public KeyCode QTETest = KeyCode.F10;

	// This key will make player to play KnockDown animation
	public KeyCode knockDown = KeyCode.F11;

	// These keys will take a screenshot
	public KeyCode takeOneScreenshot = KeyCode.L;
	public KeyCode takeOneScreenshotNoUI = KeyCode.N;
	public KeyCode takeScreenshot = KeyCode.X;
	public KeyCode takeScreenshotNoUI = KeyCode.V;

	public KeyCode toggleSomeUIPartsVisibility = KeyCode.Slash;
	public KeyCode hideAllUI = KeyCode.Alpha0;

	public bool useAxisInput;                            // should we use axis as an input?

	public KeyCode jump;                                 // jump toggle button

	public KeyCode zoom;                                 // zoom toggle button
	public KeyCode fireMode;                             // firing mode toggle button

	public KeyCode holsterWeapon;                        // Holster toggle button
	public KeyCode selectWeapon1;                        // Select weapon line 1 toggle button
	public KeyCode selectWeapon2;                        // Select weapon line 2 toggle button
	public KeyCode selectWeapon3;                        // Select weapon line 3 toggle button
	public KeyCode selectWeapon4;                        // Select weapon line 4 toggle button
	public KeyCode selectWeapon5;                        // Select weapon line 5 toggle button
	public KeyCode selectWeapon6;                        // Select weapon line 6 toggle button
	public KeyCode selectWeapon7;                        // Select weapon line 7 toggle button
	public KeyCode selectWeapon8;                        // Select weapon line 8 toggle button
	public KeyCode selectWeapon9;                        // Select weapon line 9 toggle button
	public KeyCode selectWeapon10;                       // Select weapon line 10 toggle button

	public KeyCode dropWeapon;                           // Drop the weapon in your hands

	public KeyCode use;                                 // pick up item toggle button

	public KeyCode moveObject;							 // context bound button for helper
	public KeyCode throwObject;							 // context bound button for helper

	public KeyCode enterBulletTime;

	public KeyCode restartScene;

	/// <summary>
	/// Game time when Update starts fading in the black loading screen that Start placed; 0 once
	/// done.
	/// </summary>
	private float loadingFadeInTime = 0f;

	/// <summary>
	/// Game time at which Update ends invulnerability; the IsInvulnerable setter keeps it in step.
	/// </summary>
	private float invulnerabilityEndTime = 0f;

	private float beltHotKeyEnableTime = 0f;
	private float weaponHotKeyEnableTime = 0f;
	private float hudShortcutHotKeyEnableTime = 0f;
	private float throwableWeaponHotKeyEnableTime = 0f;
	private float interactHotKeyEnableTime = 0f;
	private float useHintHotKeyEnableTime = 0f;
	private float knockDownHotKeyEnableTime = 0f;
	private float exitHotKeyEnableTime = 0f;
	private float confirmationHotKeyEnableTime = 0f;
	private float cancelHotKeyEnableTime = 0f;
	private float battleModeEndTime = 0f;
    /// <summary>
    /// Game time when a knockdown ends, 0 when none is pending. Morale and satiation upkeep are
    /// paused while it is non-zero; Die clears it for insanity.
    /// </summary>
    private float knockDownRecoveryTime = 0f;
	private float screenshotHotkeyEnableTime = 0f;
	private float UIPartsToggleHotkeyEnableTime = 0f;
	private float hideAllUIHotkeyEnableTime = 0f;
	private float lastResourcesUnloadTime = 0f;
	private float unusedAssetsUnloadTime = 0f;
	private float nextItemPickupSoundPlayTime = 0f;
	private float nextInventoryButtonHilightTime = 0f;
	private float nextIAPSynchronizationTime = 0f;
	/// <summary>
	/// Day numbers for which the secondary-map day-end sound already played at hour 0 and hour 12,
	/// so each sound plays once per day.
	/// </summary>
	private int daySoundPlayedAtNight = 0;
	private int daySoundPlayedAtDay = 0;

	/// <summary>
	/// Grace flag for the out-of-bounds check. The first failed check only sets it and waits
	/// PlayerOutOfBoundsCheckTimeLimit; a second failure in a row kills the player.
	/// </summary>
	private bool bOutOfBounds = false;

	/// <summary>
	/// Set by the pause hotkey. It keeps Update's freeze logic from restoring time scale 1 after UI
	/// closes while the player has paused.
	/// </summary>
	private bool bPaused = false;
	private bool bHiddenUIParts = false;
	private bool bReportedOverweight = false;
	private bool bCanInteractWithConstruction = false;
	private bool bCanInteractWithPuddle = false;

	private GameObject rainDropsGameObject = null;
	private GameObject rainGameObject = null;
	private GameObject thunderGameObject = null;
	private ParticleSystem rainDropsParticleSystem = null;
	private RainController rainController = null;
	private Transform rainTransform = null;
	private IInteractiveEntity currentInteractiveEntity = null;
	private PickupObject currentPickupObject = null;
	private Throwable currentThrowableObject = null;
	private float nextRainDropsCheckTime = 0f;
	private float deathBoxShowTime = 0f;
	private bool bShownDeathReasonController = false;
	private bool bRainDropEffectIsPlaying = false;
	private float observerModeFadeTime = 0f;

	private float nextCraftedItemsUpdateTime = 0f;
	private float nextFOWUpdateTime = 0f;
	private float nextGameTimeUpdate = 0f;
	private float nextHelperSystemTickTime = 0f;
	private float nextOutOfBoundsCheckTime = 0f;
	private float nextHouseCheckTime = 0f;
	private float nextWaterCheckTime = 0f;
	private float nextWaterDamageTime = 0f;
	private float nextMoralUpdateTime = 0f;
	private float nextMoraleFadeTime = 0f;
	private float nextSatiationUpdateTime = 0f;
	private float nextPlayerDamageTimeBecauseOfMorale = 0f;
	private float nextPlayerDamageTimeBecauseOfSatiation = 0f;
	private float nextTrapsTickTime = 0f;
	private float nextTravelledDistanceUpdateTime = 0f;

	/// <summary>
	/// weaponsUnblockTime uses real time because BlockWeapons measures from realtimeSinceStartup,
	/// so the block also expires while the game is frozen.
	/// </summary>
	private float weaponsUnblockTime = 0f;
	private float hotKeysUnblockTime = 0f;
	private System.Action weaponsUnblockAction = null;
	/// <summary>
	/// Non-null while an unload started by OnReceivedMemoryWarning is in progress; Update runs
	/// GC.Collect once it reports done and then clears it.
	/// </summary>
	private AsyncOperation resourcesUloadTimeOperation = null;

	[NonSerialized]
	private float NextArtUpdateTime = 0f;
	[NonSerialized]
	private float ArtUpdatePeriod = 0.1f;

	private G g;
	private DayController dayController;

	/// <summary>
	/// Reused each frame by UpdateObjectRangeActivation and LowerItemsDurability, and cleared after
	/// use, so these passes do not allocate new collections.
	/// </summary>
	private BetterList<AudioSource> audioSourcesList = new BetterList<AudioSource>();
	private BetterList<Item> tempItemsList = new BetterList<Item>();
	private BetterList<MobDistanceData> mobDataList = new BetterList<MobDistanceData>();
	/// <summary>
	/// Activation changes are collected here and applied after the walk over
	/// RespawnableObject.ActiveObjectsSet ends, so no object is switched while that set is still
	/// being enumerated.
	/// </summary>
	private Dictionary<RespawnableObject, bool> changedObjectsMap = new Dictionary<RespawnableObject, bool>();
	private HashSet<RecipeData.Types> compatibleRecipeTypes = new HashSet<RecipeData.Types>();

	public static bool IsObserverMode = false;

	private int lastCraftSoundIndex = -1;
	private int oldVirusGrade = -1;
	private bool bShowUI = true;
	private bool bCanMakeScreenshot = true;
	private bool bAllowThrowing = true;
	private bool bDisableOverweightDebuffUpdate = true;
	public static bool AreDebuffPopupsBlocked = false;
	public static bool DisableOverweight = false;

	/// <summary>
	/// Cached type so Update can test whether the top window is an info box without calling typeof
	/// each frame.
	/// </summary>
	private System.Type infoBoxType = typeof(UIInfoBox);

	public static FPSPlayer Instance
	{
		get;
		private set;
	}

	public static bool GodMode = false;	// Debug player invulnerability mode.

	/// <summary>
	/// Set by ProcessPlayerDeath in non-story modes and consumed by the next Start, which marks the
	/// new instance as revived.
	/// </summary>
	private static bool bPlayerDied = false;
	private static bool bRaining = false;
	private static bool bThunderAndLightning = false;

    private void Awake()
    {
		// Set first so code run from the rest of Awake, such as HUD.AddToScene, can already reach
		// the player through Instance.
		Instance = this;

		FPSWalkerComponent = GetComponent<FPSRigidBodyWalker>();
		Collision = GetComponent<CapsuleCollider>();
		globalPlayerData = GlobalPlayerData.S;
		dayController = DayController.S;
		g = G.S;

		// Game hours converted to real seconds once; updateObserverMode fades observer mode out
		// during this final stretch.
		observerModeFadeTime = DayController.GHoursToRSeconds(GameSettings.S.ObserverModeFadeTime);

		if(PlayerBagPrefab == null)
			PlayerBagPrefab = Resources.Load<GameObject>("Pickups/PlayerBag");

		// Setting sound volume for the AudioListener component
		AudioListener.volume = globalPlayerData.Settings.MuteSound ? 0f : globalPlayerData.Settings.MusicVolumePercent / 100f;

		LoadHelperData();
		// Subscriptions made here are undone in OnDestroy; the outburst one depends on
		// OutburstController existing at both times.
		GameClient.player.Inventory.onChange += onPlayerInventoryChanged;
		GameLauncher.AutoGameStartData = null;
		GameClient.player.PlayerData.InitializeSoomlaGoodsBalancesMap();
		Soomla.Store.StoreEvents.OnGoodBalanceChanged += onSoomlaItemBalanceChanged;
		HUD.AddToScene();

		if(OutburstController.S != null)
			OutburstController.S.OutburstEndCallback += onSurgeEnd;

		LoadingScreenController.ResetSavedIndicatorDegrees = false;
		LoadingScreenController.AddToScene();
		// Loading screen shown at 35% progress; Update destroys it when the loading fade begins.
		LoadingScreenController.Instance.Percent = 35;
    }

	/// <summary>
	/// Makes Update synchronize with the native social service again on the next frame in which
	/// that service is available.
	/// </summary>
	public static void ResetSocialServiceSynchronization()
	{
		bCompletedSocialServiceSynchronization = false;
	}

	/// <summary>
	/// Resets the statics that would otherwise carry over into the next scene's player, such as
	/// observer mode and weather flags.
	/// </summary>
	private void OnDestroy()
	{
		if(GameClient.HasPlayer)
			GameClient.player.Inventory.onChange -= onPlayerInventoryChanged;

		Soomla.Store.StoreEvents.OnGoodBalanceChanged -= onSoomlaItemBalanceChanged;

		if(OutburstController.S != null)
			OutburstController.S.OutburstEndCallback -= onSurgeEnd;

		LoadedLevelName = string.Empty;
		LocationEntryTime = 0f;

		Instance = null;
		PlayerWasRessurected = false;
		IsObserverMode = false;
		bRaining = false;
		bThunderAndLightning = false;
	}

	private void OnApplicationQuit()
	{
		if(Instance != null)
			SaveHelperData();
	}

	/// <summary>
	/// Saves only when the app is being paused, not when it resumes.
	/// </summary>
	private void OnApplicationPause(bool pauseStatus)
	{
		if(pauseStatus && Instance != null)
			SaveHelperData();
	}

	/// <summary>
	/// Ignored while an earlier unload is still pending. Otherwise it unloads at most once per 10
	/// real seconds, with lastResourcesUnloadTime 0 meaning never; Update follows up with a garbage
	/// collection.
	/// </summary>
	public void OnReceivedMemoryWarning()
	{
		if(resourcesUloadTimeOperation != null)	// If previous unload finished, but GC wasn't triggered.
			return;

		if(lastResourcesUnloadTime == 0f || Time.realtimeSinceStartup - lastResourcesUnloadTime >= 10f)
		{
			if(GridStreaming.S != null)	// Force unused chunks unload if it is not performed for now.
				GridStreaming.S.ForceUnusedChunksUnload();

			resourcesUloadTimeOperation = Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Store balance events update the player's goods and sync purchases at once; the periodic sync
	/// in Update is then pushed one second later to avoid a second sync right away.
	/// </summary>
	private void onSoomlaItemBalanceChanged(Soomla.Store.VirtualGood good, int balance, int amountAdded)
	{
		Player player = GameClient.player;

		player.PlayerData.ProcessSoomlaItemBalanceChange(good, balance);

		player.PlayerData.SynchronizeIAP();
		nextIAPSynchronizationTime = Time.time + 1f;
	}

	/// <summary>
	/// Pulls each active effect's end time earlier by the skipped seconds and runs its update at
	/// once. For example, rain ending in 100 s with 300 s skipped now lies in the past, so StopRain
	/// runs in this call.
	/// </summary>
	public void OnTimeSkipped(float seconds)
	{
		if(IsObserverMode)
		{
			GameClient.player.PlayerData.ObserverModeEndTime -= seconds;
			updateObserverMode(Time.time, GameClient.player, GameSettings.S);
		}

		if(bThunderAndLightning)
		{
			GameClient.player.PlayerData.ThunderEffectEndTime -= seconds;
			updateThunderAndLightningEffect(GameClient.player);
		}

		if(bRaining)
		{
			GameClient.player.PlayerData.RainEffectEndTime -= seconds;
			updateRainEffect(GameClient.player);
		}
	}

	/// <summary>
	/// Also moves LastKnownPosition, so the travelled-distance statistic in Update does not count
	/// the jump, and refreshes which constructions are active around the new spot.
	/// </summary>
	public void TeleportToPosition(Vector3 pos)
	{
		CachedTransform.position = pos;
		LastKnownPosition = pos;
		Camera.main.GetComponent<CameraKick>().TeleportToPosition(pos);
		Construction.UpdateDeactivatableConstructions();
	}

	/// <summary>
	/// Mouse look receives the same angles as the transform, so its own rotation does not pull the
	/// view back on the next frame.
	/// </summary>
	public void MoveAndRotate(Vector3 pos, Vector3 euler)
	{
		TeleportToPosition(pos);
		CachedTransform.eulerAngles = euler;
		FPSWalkerComponent.SmoothMouseLookComponent.SetRotation(euler);
	}

	/// <summary>
	/// The screen goes black at once and an auto-closing message follows (1 s, or a tap). All
	/// consequences run in the button callback: warp, morale and satiation reset, hit point loss,
	/// knockdown, and a fresh invulnerability window.
	/// </summary>
	public void InitiateInsaneWarp()
	{
		if(HUD.Instance != null)
			HUD.Instance.ResetPopupMessages();

		GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
		LevelLoadFade fade = obj.GetComponent<LevelLoadFade>();
		fade.ClearScreen(Color.black);

		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Mode = UIMessageBox.Modes.OK;
		settings.Message = Locale.Instance.Get("UI/Messages/InsanityOverwhelms");
		settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
		settings.AutoClosurePeriod = 1f;
		settings.AllowClosureViaScreenTap = true;
		GameClient.player.PlayerStatistics.TotalInsanitySeizuresCount++;

		settings.OnLeftButtonClick = () =>
			{
				if(globalPlayerData.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
				{
					int toLevel = 0;
					MiniMapWindow.GetCurrentMapData(CachedTransform.position, out toLevel);	// To avoid a lot of GetCurrentMapID() invokations.
					MasterSpawner.S.WarpInsanePlayer(toLevel);
				}

				IsInvulnerable = true;

				if(globalPlayerData.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
					TeleportToPosition(CachedTransform.position);	// Fix player position if it got stuck inside some objects when it was teleported.

				fade.FadeIn(4f);

				// Morale is set to an absolute value by passing the difference. On a secondary map
				// with hidden morale it is 100, otherwise a random value within the settings
				// range; current 5 and target 40 give ChangeMorale(+35).
				float moraleAfterSeizure = Useful.GetCurrentMapType() == MapTypes.SECONDARY && GameSettings.S.STORY2IsMoraleHidden ? 100f : UnityEngine.Random.Range(GameSettings.S.InsanityMinMoraleAfterSeizure, GameSettings.S.InsanityMaxMoraleAfterSeizure);
				GameClient.player.PlayerData.ChangeMorale(moraleAfterSeizure - GameClient.player.PlayerData.Morale, DeathReason.DEMORALIZATION);

				GameClient.player.PlayerData.ChangeSatiation(-GameSettings.S.InsanitySatiationReductionAfterSeizure, DeathReason.STARVATION);

				// Satiation first drops by the fixed reduction, then is raised back to the minimum
				// if it fell under it: 30 - 25 = 5 with minimum 10 ends at 10.
				if(GameClient.player.PlayerData.Satiation < GameSettings.S.InsanityMinSatiationAfterSeizure)
					GameClient.player.PlayerData.ChangeSatiation(GameSettings.S.InsanityMinSatiationAfterSeizure - GameClient.player.PlayerData.Satiation, DeathReason.STARVATION);

				// Only players above the minimum lose health, and never below it. With minimum 20
				// and reduction 30: 60 becomes 30, 30 becomes 20, 15 stays 15.
				if(hitPoints > GameSettings.S.InsanityMinHitPointsAfterSeizure)
					hitPoints = Mathf.Max(hitPoints - GameSettings.S.InsanityHealthReductionAfterSeizure, GameSettings.S.InsanityMinHitPointsAfterSeizure);

				IsKnockedDown = true;

				if(blackoutDebuff != null)
					blackoutDebuff.Clear(GameClient.player.PlayerData);

				knockDownRecoveryTime = Time.time + GameSettings.S.InsanityKnockdownRecoveryPeriod;

				// False then true restarts the invulnerability window, because the setter ignores
				// a true when protection is already on.
				IsInvulnerable = false;
				IsInvulnerable = true;
			};

		UIMessageBox.Show(settings);
	}

	/// <summary>
	/// Always returns true. A sanctuary sleep skips the black fade and the save and activates
	/// PlayerFatigue instead of resetting energy.
	/// </summary>
	public bool Sleep(SleepSettingsData data, bool bSanctuary)
	{
		LevelLoadFade fade = null;

		if(!bSanctuary)
		{
			GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
			fade = obj.GetComponent<LevelLoadFade>();
			fade.ClearScreen(Color.black);
		}

		if(HUD.Instance != null)
			HUD.Instance.OnAllWindowsClosure();

		UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.NONE, true);

		// Healing is capped at the smaller of the sleep's recovery cap and MaxHealth and applied
		// only for a gain of at least 1. Hit points 40, recovery 50, cap 70 and MaxHealth 100 give
		// a heal of 30.
		float newHitPoints = hitPoints + data.HitPointsRecovery;
		float newHitPointsUpperBound = Mathf.Min(data.MaxHitPointsRecovery, GameClient.player.PlayerData.MaxHealth);
		if(newHitPoints > newHitPointsUpperBound)
			newHitPoints = newHitPointsUpperBound;

		if(newHitPoints - hitPoints >= 1f)
			HealPlayer(newHitPoints - hitPoints);

		if(Useful.GetCurrentMapType() == MapTypes.PRIMARY || !GameSettings.S.STORY2IsMoraleHidden)
			GameClient.player.PlayerData.ChangeMorale(data.MoraleRecovery, DeathReason.SLEEP);

		// The floor is MinSatiationReduction but never below 0, and only a drop of 1 or more is
		// applied. Satiation 30, reduction 40, floor 10 gives -20; at satiation 5 with floor 10
		// nothing changes, so sleeping never raises satiation.
		float newSatiation = GameClient.player.PlayerData.Satiation - data.SatiationReduction;
		float newSatiationLowerBound = Mathf.Max(data.MinSatiationReduction, 0f);
		if(newSatiation < newSatiationLowerBound)
			newSatiation = newSatiationLowerBound;

		if(GameClient.player.PlayerData.Satiation - newSatiation >= 1f)
			GameClient.player.PlayerData.ChangeSatiation(newSatiation - GameClient.player.PlayerData.Satiation, DeathReason.SLEEP);

		GameClient.player.PlayerStatistics.TotalSleepHours += data.SleepingHours;
		DayController.S.SleepHours(data.SleepingHours);

		if(bSanctuary)
			PlayerFatigue.Activate(GameClient.player, false);
		else
		{
			DayController.S.SetEnergyFactor(1f * GameClient.player.PlayerData.Boosts.StaminaFactor);
			// The bag can be slept in again SleepingBagMinSleepDelay minutes of the day's clock after waking.
			GameClient.player.PlayerData.NextSleepTime = DayController.S.CurrentFullTime + GameSettings.S.SleepingBagMinSleepDelay;
			GameClient.S.saveData();
			fade.FadeIn(2f);
		}

		return true;
	}

	/// <summary>
	/// Writes under the current mode's dropped-inventory folder; loadDroppedInventory reads the
	/// same relative path.
	/// </summary>
	private bool saveDroppedInventory(ItemsStorage inventory, string inventoryName)
	{
		return Useful.SaveFile(GetDroppedInventoryFolder() + "/" + inventoryName, delegate(BinaryWriter writer)
			{
				inventory.Save(writer);
			});
	}

	public void PlayItemPickupSound(Vector3 position)
	{
		if(ItemPickupSound != null)
		{
			// Rate-limited on real time. 0 means never played, and each play blocks the next one
			// for ItemPickupSoundDelayTime seconds.
			if(nextItemPickupSoundPlayTime == 0f || Time.realtimeSinceStartup >= nextItemPickupSoundPlayTime)
			{
				AudioSource.PlayClipAtPoint(ItemPickupSound, position, 0.75f);
				nextItemPickupSoundPlayTime = Time.realtimeSinceStartup + GameSettings.S.ItemPickupSoundDelayTime;
			}
		}
	}

	private bool saveHelperState()
	{
		return Useful.SaveFile(helperStateName, delegate(BinaryWriter writer)
			{
				helperState.Save(writer);
			});
	}

	/// <summary>
	/// Pushes the next helper tick 10000 real seconds ahead. The first Update overwrites it with
	/// now + 1, so a call made before that frame has no lasting effect.
	/// </summary>
	public void PreventHelperTicking()
	{
		nextHelperSystemTickTime = Time.realtimeSinceStartup + 10000f;
	}

    /// <summary>
    /// Runs after Awake has loaded data: restores state from PlayerData, resumes weather, creates
    /// the noise and aggression helpers, rebuilds dropped bags outside the base, then sets up
    /// physics, the loading fade and the HUD.
    /// </summary>
    private void Start()
    {
		Player player = GameClient.player;
		Statistics.OnNewSession();

        mainCamera = Camera.main;
		mainCamTransform = mainCamera.transform;
		WeaponCamera = weaponCameraObj.GetComponent<Camera>();

		// -1 means no saved value, so hitPoints keeps its inspector default.
		if(player.PlayerData.SavedHitPoints != -1f)
			hitPoints = player.PlayerData.SavedHitPoints;

		// The extra second keeps observer mode from ending in the very first updateObserverMode
		// call when the converted duration is tiny.
		if(ObserverModeRequested)
			player.PlayerData.ObserverModeEndTime = Time.time + DayController.GHoursToRSeconds(GameSettings.S.ObserverModeDuration) + 1f;

		ObserverModeRequested = false;

		// A positive end time means observer mode was active when saved or was just requested;
		// updateObserverMode writes -1 when it ends.
		if(player.PlayerData.ObserverModeEndTime > 0f)
		{
			IsObserverMode = true;
			
			if(g != null)
				g.OnObserverModeChanged();
		}

		// Weather resumes only if its saved end time still lies ahead, with just the remaining
		// seconds; StartRain also resets the fade-in start to now.
		if(player.PlayerData.ThunderEffectEndTime > Time.time)
			StartThunderAndLightning(player.PlayerData.ThunderEffectEndTime - Time.time);

		if(player.PlayerData.RainEffectEndTime > Time.time)
			StartRain(player.PlayerData.RainEffectEndTime - Time.time, player.PlayerData.RainFadeInTime, player.PlayerData.RainFadeOutTime);

		int compatibilityModeVisibilityDistance = PlayerSettingsData.CompatibilityModeDistance;
		bool isInCompatibilityMode = globalPlayerData.Settings.IsInCompatibilityMode;
		// Compatibility mode on a non-junk device uses the fixed compatibility distance; every
		// other case uses the visibility distance from the settings.
		player.PlayerData.FogVisibilityDistance = isInCompatibilityMode && !Useful.IsJunkDevice() ? compatibilityModeVisibilityDistance : globalPlayerData.Settings.VisibilityDistance;
		noiseDetector = CachedGameObject.AddComponent<NoiseDetector>();

		// Created after the NoiseDetector is added because it takes that component's hearing range
		// and memory modifier.
		Agression = new AgressionLevelSList(CachedTransform, noiseDetector.PlayerHearingRange, noiseDetector.PlayerMemoryModifier);

		IronsightsComponent = GetComponent<Ironsights>();
		PlayerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		WeaponBehaviorComponent = PlayerWeaponsComponent.weaponOrder[PlayerWeaponsComponent.currentWeapon];
		aSources = GetComponents<AudioSource>();
		// The first AudioSource on the player becomes otherfx, whose pitch Update ties to the time
		// scale.
		otherfx = aSources[0];

		// A death in the previous scene, flagged by ProcessPlayerDeath, marks this instance as
		// revived and is consumed here.
		if(bPlayerDied)
		{
			bPlayerDied = false;
			IsRevived = true;
		}

		// Every spawn begins with PlayerInvulnerabilityDuration seconds of protection.
		IsInvulnerable = true;

		player.InventorySlots.ForceWeaponIndex(player.PlayerData.WeaponIndex);

		LoadedLevelName = Application.loadedLevelName;
		LocationEntryTime = Time.time;
		player.CurrentMap = LoadedLevelName;
		CripplingAnomaly.ResetCounters();

		// Bags exist only outside the base. Offline mode loads each bag's contents and transform
		// from its file; online mode uses only the stored position and an empty storage.
		if(!GameClient.S.IsAtBase)
		{
			IsGrassVisible = globalPlayerData.Settings.IsGrassVisible;

			List<TaskData> tasksListToRecoverInventory = new List<TaskData>();
			player.tasksManager.GetTasks(TaskTypes.RECOVER_INVENTORY, BaseTaskData.States.ACTIVE, player.LoadedLocationID, ref tasksListToRecoverInventory);
			for(int i = 0; i < tasksListToRecoverInventory.Count; i++)
			{
				TaskData recoverInventoryTask = tasksListToRecoverInventory[i];

				if(GameClient.S.IsOfflineMode())
				{
					DroppedItemsStorage droppedInventory = new DroppedItemsStorage();
					string fileName = GetDroppedInventoryFileName(recoverInventoryTask.UserIndex);
					// A missing file or an empty inventory creates no bag.
					if(loadDroppedInventory(droppedInventory, fileName))
					{
						if(droppedInventory.ItemsCount > 0)
						{
							GameObject newBagObj = (GameObject)Instantiate(PlayerBagPrefab);
							newBagObj.transform.parent = g.GetObjectParent(newBagObj);
							newBagObj.transform.position = droppedInventory.SpawnPosition;
							newBagObj.transform.rotation = Quaternion.Euler(droppedInventory.EulerAngles);

							PlayerBag playerBag = newBagObj.GetComponent<PlayerBag>();
							playerBag.DroppedInventory = droppedInventory;

							// Liquidation is set in real time from the task's remaining server
							// time; an already expired task gives a time in the past.
							TimeSpan diff = recoverInventoryTask.ExpirationTime - ServerTime.Now;
							playerBag.LiquidationTime = Time.realtimeSinceStartup + (float)diff.TotalSeconds;
						}
					}
				}
				else
				{
					Vector3 position;
					if(player.DroppedStorages.TryGetValue(recoverInventoryTask.UserIndex, out position))
					{
						GameObject newBagObj = (GameObject)Instantiate(PlayerBagPrefab);
						newBagObj.transform.parent = g.GetObjectParent(newBagObj);
						newBagObj.transform.position = position;

						PlayerBag playerBag = newBagObj.GetComponent<PlayerBag>();
						playerBag.DroppedInventory = new DroppedItemsStorage();

						TimeSpan diff = recoverInventoryTask.ExpirationTime - ServerTime.Now;
						playerBag.LiquidationTime = Time.realtimeSinceStartup + (float)diff.TotalSeconds;
					}
					else
						Debug.Log("Can't create player bag #" + recoverInventoryTask.UserIndex);
				}
			}
		}

		player.InventorySlots.ReEquipItems();

		// Overweight processing stays disabled until here, so inventory changes during loading do
		// not apply the debuff early; it runs again at the end of Start.
		bDisableOverweightDebuffUpdate = false;
		ProcessOverweightDebuff();

		// Permanent isolated radiation debuff; Arise applies an identical one after resurrection.
		Debuffs.RadiationDamage radiationDebuff = new Debuffs.RadiationDamage(0f, null, 0f, 100f, 0f, 0.5f, false);
		radiationDebuff.LastingForever = true;
		radiationDebuff.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDebuff);

		HUD.Instance.UpdateBelt(false);

		HUD.Instance.UpdateMorale(Mathf.RoundToInt(player.PlayerData.Morale));
		HUD.Instance.UpdateSatiation(Mathf.RoundToInt(player.PlayerData.Satiation));

		if(Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			HUD.Instance.UpdateVirusGrade(Debuffs.RadiationDamage.curRadationState);

		if(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder != null)
			PlaceholderPlacementController.AddToScene();

		Time.timeScale = 1f;

		// IgnoreLayerCollision is global in the physics engine, so these pairs stay non-colliding
		// for every object in the scene, not only the player.
		Physics.IgnoreLayerCollision(11, 12);
		Physics.IgnoreLayerCollision(12, 12);
		Physics.IgnoreLayerCollision(11, 9);
		Physics.IgnoreLayerCollision(9, 13);

		Physics.IgnoreLayerCollision(8, 2);
		Physics.IgnoreLayerCollision(8, 13);

		Physics.IgnoreLayerCollision(8, 12);
		Physics.IgnoreLayerCollision(8, 11);

		Physics.IgnoreLayerCollision(8, 10);
		Physics.IgnoreLayerCollision(8, 9);

		// The local name hides the field; this.levelLoadFadeObj is the prefab and the local is the
		// new instance.
		GameObject levelLoadFadeObj = (GameObject)Instantiate(this.levelLoadFadeObj);
		loadingFade = levelLoadFadeObj.GetComponent<LevelLoadFade>();

		loadingFade.ClearScreen(Color.black);
		// The black screen stays 0.7 s of game time before Update fades it in over 2 s.
		loadingFadeInTime = Time.time + 0.7f;

		HUD.Instance.Crosshair.spriteName = aimingReticle != null ? aimingReticle.name : null;

		pickupReticleColor.a = 1f;
		// A disabled crosshair gets alpha 0 at once. FixedUpdate then keeps the alpha at 0.5 or 0
		// from the weapon state.
		if(crosshairEnabled)
			reticleColor.a = 0.5f;
		else
		{
			reticleColor.a = 0f;
			HUD.Instance.Crosshair.color = reticleColor;
		}

		HUD.Instance.UpdateHealth();

		if(Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			HUD.Instance.UpdateVirusPercent();

		updateEnergy();

		// Hunger and thirst are always off after Start, whatever the inspector holds.
		usePlayerHunger = false;
		usePlayerThirst = false;

		ProcessOverweightDebuff();
    }

	/// <summary>
	/// Blocks the escape hotkey for 0.3 real seconds from now.
	/// </summary>
	public void IncreaseEscapeHotKeyEnableTime()
	{
		exitHotKeyEnableTime = Time.realtimeSinceStartup + 0.3f;
	}

	private void Update()
	{
		// Clears the hotkey block once its game-time deadline has passed.
		if(hotKeysUnblockTime > 0f && Time.time >= hotKeysUnblockTime)
			hotKeysUnblockTime = 0f;

		bool bWaitingForHotKeysUnblock = hotKeysUnblockTime > 0f;

		float gameTime = Time.time;
		float systemTime = Time.realtimeSinceStartup;

		// Finishes an unload started by OnReceivedMemoryWarning. The collection runs only after
		// the asset unload completes, and its time feeds the 10-second throttle.
		if(resourcesUloadTimeOperation != null && resourcesUloadTimeOperation.isDone)
		{
			System.GC.Collect();

			lastResourcesUnloadTime = systemTime;
			resourcesUloadTimeOperation = null;
		}

		//--- Story2
		MapTypes mapType = Useful.GetCurrentMapType();
		if(mapType == MapTypes.SECONDARY && UISounds.Instance.DayEndSound != null && dayController != null)
		{
			int curHour = dayController.CurrentHour;
			// Plays once at hour 0 and once at hour 12 per day. On day 5 at hour 0 the sound plays
			// and daySoundPlayedAtNight becomes 5, silencing it for the rest of that hour.
			if((curHour == 0 && GameClient.player.PlayerData.Day != daySoundPlayedAtNight) || (curHour == 12 && GameClient.player.PlayerData.Day != daySoundPlayedAtDay))
			{
				NGUITools.PlaySound(UISounds.Instance.DayEndSound);
				if(curHour == 0)
					daySoundPlayedAtNight = GameClient.player.PlayerData.Day;
				else
					daySoundPlayedAtDay = GameClient.player.PlayerData.Day;

			}
		}

		HUD hud = HUD.Instance;

		// Synchronizes with the native social service once, on the first frame in which it is
		// available; ResetSocialServiceSynchronization allows another run.
		if(!bCompletedSocialServiceSynchronization && NativeSocialServiceManager.IsAvailable)
		{
			NativeSocialServiceManager.SynchronizeData();
			bCompletedSocialServiceSynchronization = true;
		}

		// 0 disables this periodic unload. Once started it repeats every 1800 real seconds.
		if(unusedAssetsUnloadTime != 0f && systemTime >= unusedAssetsUnloadTime)
		{
			Resources.UnloadUnusedAssets();
			lastResourcesUnloadTime = systemTime;
			unusedAssetsUnloadTime = systemTime + 1800f;
		}

		if(ReportSaveVersionsMismatch)
		{
			if(Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/SaveVersionsMismatchMessage").Replace(@"\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () =>
					{
						Time.timeScale = 1f;
						ReportSaveVersionsMismatch = false;
					});
			}

			return;
		}
		else if(ReportCorruptedGlobalSave)
		{
			if(Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/CorruptedGlobalSaveMessage").Replace(@"\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () =>
					{
						Time.timeScale = 1f;
						ReportCorruptedGlobalSave = false;
					});
			}

			return;
		}
		else if(ReportCorruptedSave)
		{
			if(Time.timeScale != 0f)
			{
				Time.timeScale = 0f;
				UI.ShowSimpleMessageBox(Locale.Instance.Get(ReportCorruptedSaveCheckpointRecovery ?
																"UI/CorruptedSaveRecoveredFromCheckpointMessage" :
																"UI/CorruptedSaveMessage").Replace(@"\n", "\n"), UIMessageBox.BackgroundTypes.SUICIDE, () =>
					{
						Time.timeScale = 1f;
						ReportCorruptedSave = false;
						ReportCorruptedSaveCheckpointRecovery = false;
					});
			}

			return;
		}

		// Story modes show the intro window before anything else, unless STORY mode is skipping
		// it. The return keeps the rest of Update from running until the window's callback
		// restores time and starts 10 s of observer mode.
		if(globalPlayerData.IsStoryMode() && !GameClient.player.PlayerData.HasPlayerSeenIntro)
		{
			if(globalPlayerData.CurrentGameMode != CommonNetwork.GameModes.STORY || !SkipSTORYIntro)
			{
				if(Time.timeScale != 0f)
				{
					Time.timeScale = 0f;
					StoryIntroWindow.OnClosed = () =>
						{
							Time.timeScale = 1f;
							GameClient.player.PlayerData.HasPlayerSeenIntro = true;
							GameClient.player.PlayerData.ObserverModeEndTime = Time.time + 10f;
							ObserverModeRequested = false;
							IsObserverMode = true;

							if(g != null)
								g.OnObserverModeChanged();
						};

					UIWindowsManager.OpenWindow<StoryIntroWindow>(UIWindow.AnimationTypes.NONE, null, false);
				}

				return;
			}
		}

		// Same end state as closing the intro window, reached without showing it, and
		// SkipSTORYIntro is reset so it applies once.
		if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY && !GameClient.player.PlayerData.HasPlayerSeenIntro && SkipSTORYIntro)
		{
			GameClient.player.PlayerData.HasPlayerSeenIntro = true;
			GameClient.player.PlayerData.ObserverModeEndTime = Time.time + 10f;
			ObserverModeRequested = false;
			IsObserverMode = true;

			if(g != null)
				g.OnObserverModeChanged();
			
			SkipSTORYIntro = false;
		}

		CraftController craftController = CraftController.Instance;
		FatigueController fatigueController = FatigueController.Instance;
		IngameMenuController ingameMenuController = IngameMenuController.Instance;
		PlaceholderPlacementController placeholderPlacementController = PlaceholderPlacementController.Instance;
		UIWindow topWindow = UIWindowsManager.TopWindow;
		GameSettings settings = GameSettings.S;
		Player player = GameClient.player;
		bool bCustomizedStoryMode = globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY || globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL;

		// Any window, stacked window, animation or in-game menu counts as busy UI, which freezes
		// time below and blocks knockdown recovery.
		bool bUIBusy = UIWindowsManager.IsAnimating || !UIWindowsManager.IsStackEmpty || topWindow != null || ingameMenuController != null;

		// Multitouch is allowed when no placement controller is open and the crafting screen is
		// open or the UI is idle. An info box on top also allows it.
		bool allowMultitouch = placeholderPlacementController == null && (craftController != null || !bUIBusy);
		if(!allowMultitouch && topWindow != null && topWindow.GetType() == infoBoxType)
			allowMultitouch = true;

		UICamera.IsMultiTouchAllowed = allowMultitouch;

		bool isNonDefaultFlashbackPlaying = hud.IsNonDefaultFlashBackPlaying();

		// Automatic freezing is skipped during the death box, non-default flashbacks and crafting
		// speedup. Busy UI, an advertisement or the fatigue screen freeze time.
		if(deathBoxShowTime == 0f && !isNonDefaultFlashbackPlaying)
		{
			if(craftController == null || !craftController.IsCraftSpeedup)
			{
				bool bShouldFreezeGame = bUIBusy;
				if(!bShouldFreezeGame && GameLauncher.IsAdvertisementBeingShown)
					bShouldFreezeGame = true;

				if(!bShouldFreezeGame && fatigueController != null)
					bShouldFreezeGame = true;

				// Only exact 1 to 0 and 0 to 1 changes are made, so death slowdown and bullet-time
				// scales are left alone, and a hotkey pause is never undone.
				if(bShouldFreezeGame && Time.timeScale == 1f)
					Time.timeScale = 0f;
				else if(!bShouldFreezeGame && Time.timeScale == 0f && !bPaused)
					Time.timeScale = 1f;
			}
		}

		// One-time initialization; many timed checks below are gated on IsInitialized.
		if(!IsInitialized)
		{
			IsInitialized = true;
			nextHelperSystemTickTime = systemTime + 1f;
		}

		updateObserverMode(gameTime, player, settings);
		updateThunderAndLightningEffect(player);
		updateRainEffect(player);


		// First stage, one second before the deadline: shows the death reason overlay and moves
		// the deadline 3 real seconds later for the second stage.
		if(deathBoxShowTime > 0f && !bShownDeathReasonController && systemTime >= deathBoxShowTime - 1f)
		{
			DeathReasonController.AddToScene();
			bShownDeathReasonController = true;
			deathBoxShowTime = Time.realtimeSinceStartup + 3f;
		}
		else if(deathBoxShowTime > 0f && systemTime >= deathBoxShowTime && !hud.IsFlashBackPlaying())
		{
			// Story modes pass through this branch twice. While delayedDeathFade is set it plays
			// the resurrection flashback under a new black fade; once the flashback ends it
			// removes that fade, restores input and time and shows the death box.
			if(globalPlayerData.IsStoryMode())
			{
				DeathReasonController.RemoveFromScene();

				if(delayedDeathFade != null && hud != null)
				{
					delayedDeathFade.FadeIn(0f);
					delayedDeathFade = null;

					Time.timeScale = 0f;
					hud.ShowFlashBack("Resurrection", FlashbackTypes.RESURRECTION);

					GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
					resurrectionFade = obj.GetComponent<LevelLoadFade>();
					resurrectionFade.ClearScreen(Color.black);

					if(hud != null)
						hud.Visible = true;
				}
				else
				{
					// Reached on the second pass, after the resurrection flashback has finished.
					if(hud != null)
						hud.Visible = false;

					resurrectionFade.FadeIn(0.12f);
					resurrectionFade = null;

					UI.IsInputBlocked = false;
					WeaponBehavior.HideWeapon = false;
					Time.timeScale = 1f;
					deathBoxShowTime = 0f;
					bShownDeathReasonController = false;

					showDeathBox(LastDeathReason, HasPlayerCommitedSuicide);
				}
			}
			else
			{
				DeathReasonController.RemoveFromScene();
				bShownDeathReasonController = false;
				UI.IsInputBlocked = false;
				WeaponBehavior.HideWeapon = false;
				Time.timeScale = 1f;
				deathBoxShowTime = 0f;

				showDeathBox(LastDeathReason, HasPlayerCommitedSuicide);
			}
		}

		// Loading screen handoff: 0.7 s after Start, the black fade lifts over 2 s.
		if(loadingFadeInTime > 0f && gameTime >= loadingFadeInTime)
		{
			loadingFadeInTime = 0f;
			loadingFade.FadeIn(2f);
			// The level shows: the loading screen added in Awake goes.
			if(LoadingScreenController.Instance != null)
				Destroy(LoadingScreenController.Instance.CachedGameObject);
		}

		// Battle mode expires on game time, so frozen time extends it.
		if(IsInBattleMode && gameTime >= battleModeEndTime)
			IsInBattleMode = false;

		updateEnergy();

		// The hunger and thirst upkeep runs only while the player is alive, not dying and not
		// insane. Each interval adds 1 point. At the maximum, starvation or thirst damage is
		// passed to HealPlayer as a negative heal every damage interval.
		if(!bDying && !IsDead && !IsInsane)
		{
			if(usePlayerHunger)
			{
				// Apply hunger
				if(lastHungerTime + hungerInterval < gameTime)
					UpdateHunger(1f);

				// Apply starve damage
				if(hungerPoints == maxHungerPoints &&
					lastStarveTime + starveInterval < gameTime &&
					hitPoints > 0f)
				{
					// starveAmt is negative, so HealPlayer lowers hit points; HealPlayer ignores
					// calls once hit points are below 1.
					HealPlayer(starveAmt);

					if(hud != null)
						hud.StartPainEffect(PainColor, 0.75f, "DefaultMask");

					if(hitPoints < 1f)
						Die(DeathReason.STARVATION);

					timeLastDamaged = gameTime;
					lastStarveTime = gameTime;
				}
			}

			if(usePlayerThirst)
			{
				// Apply thirst
				if(lastThirstTime + thirstInterval < gameTime)
					UpdateThirst(1f);

				// Apply thirst damage
				if(thirstPoints == maxThirstPoints &&
					lastThirstDamTime + thirstDamInterval < gameTime &&
					hitPoints > 0f)
				{
					HealPlayer(thirstDamAmt);

					if(hud != null)
						hud.StartPainEffect(PainColor, 0.75f, "DefaultMask");

					if(hitPoints < 1f)
						Die(DeathReason.THIRST);

					timeLastDamaged = gameTime;
					lastThirstDamTime = gameTime;
				}
			}
		}

        // Knockdown recovery waits until no crafting, fatigue, placement or busy UI remains. It
        // ends insanity through the IsInsane setter, which shows the recovery message.
        if (craftController == null && fatigueController == null && placeholderPlacementController == null && !bUIBusy && knockDownRecoveryTime > 0f && gameTime >= knockDownRecoveryTime)
        {
            knockDownRecoveryTime = 0f;
            IsKnockedDown = false;
            IsInsane = false;
        }

		// Repeats the overweight highlight while ProcessOverweightDebuff keeps a next time
		// scheduled.
		if(nextInventoryButtonHilightTime != 0f && gameTime >= nextInventoryButtonHilightTime)
			hilightInventoryButton();

		// Purchase data is synchronized once per second of game time; store events push this
		// deadline back.
		if(gameTime >= nextIAPSynchronizationTime)
		{
			player.PlayerData.SynchronizeIAP();
			nextIAPSynchronizationTime = gameTime + 1f;
		}

		// Every 0.1 s, a 10-unit upward ray against mask 1024 decides whether the player is
		// indoors: the first collider hit must have "building" in its name.
		if(IsInitialized && !IsDead && gameTime >= nextHouseCheckTime)
		{
			LayerMask allExceptGlass = (LayerMask)1024;
			RaycastHit hit;
			IsInsideTheHouse = Physics.Raycast(CachedTransform.position, Vector3.up, out hit, 10f, allExceptGlass.value) && hit.collider.name.ToLower().Contains("building");
			nextHouseCheckTime = gameTime + 0.1f;
		}

		// Every 0.1 s while water is active. The out parameters update IsInWater, IsInPuddle,
		// WaterDepth and PuddleZoneType in place.
		if(IsInitialized && !IsDead && TasharenWater.IsActive && gameTime >= nextWaterCheckTime)
		{
			bool wasInWater = IsInWater;
			WaterSpeedModifier = GetWaterSpeedModifier(CachedTransform.position, out IsInWater, out IsInPuddle, out WaterDepth, ref PuddleZoneType);

			// The primary map ignores depth slowdown and instead deals 5 chemical damage per
			// second in water, through PlayerData and skipped in observer mode; the first tick
			// comes 1 s after entering.
			if(mapType == MapTypes.PRIMARY)
			{
				WaterSpeedModifier = 1f;

				if(IsInWater)
				{
					if(!wasInWater)
						nextWaterDamageTime = Time.time + 1f;
					else
						if(gameTime >= nextWaterDamageTime)
					{
						if(!IsObserverMode)
							player.PlayerData.ApplyDamage(null, 5f, Debuffs.DamageType.CHEMICAL, false, DeathReason.DROWN, false, false, 0f, new Color(0f, 0f, 0f, 0f));

						nextWaterDamageTime = Time.time + 1f;
					}
				}
			}

			nextWaterCheckTime = gameTime + 0.1f;
		}

		// Skipped in STORY and TUTORIAL. Each check first looks for ground below; the rays that
		// follow decide whether to kill, retry next frame, rescue by teleport, or wait once for a
		// grace period.
		if(!bCustomizedStoryMode && IsInitialized && !IsDead && gameTime >= nextOutOfBoundsCheckTime)
		{
			float newOutOfBoundsCheckPeriod = settings.PlayerOutOfBoundsCheckPeriod;

			if(isPlayerOutOfBounds())
			{
				RaycastHit hit;
				// Something on the layer IsWater treats as water above mid-height means the player
				// is under it: damage of hitPoints + 100 with no type, so no resistance applies
				// and death is certain.
				if(Physics.Raycast(CachedTransform.position + Vector3.up * Collision.height * 0.5f, Vector3.up, out hit, 50f, 1 << 4))
					ApplyDamage(null, hitPoints + 100f, Debuffs.DamageType.NOTYPE, DeathReason.DROWN, false);
				else if(Physics.Raycast(CachedTransform.position + Vector3.up * 20f, Vector3.down, out hit, 50f, 1 << 4))
					newOutOfBoundsCheckPeriod = 0f;
				else
				{
					Vector3 transform = CachedTransform.position;
					float rayDistance = settings.PlayerOutOfBoundsCheckRayDistance;
					transform.y += rayDistance * 2f;	// Player can't jump so high.

					// Looks for ground within twice the ray distance from far overhead; on a hit
					// the player is set 1.5 units above it and the grace flag is cleared.
					if(Physics.Raycast(transform, Vector3.down, out hit, rayDistance * 2f, 1 << 10))
					{
						bOutOfBounds = false;
						TeleportToPosition(hit.point + Vector3.up * 1.5f);
					}
					else
					{
						// Second failure in a row kills with FALL. The first failure only arms the
						// flag and delays the next check by the time limit.
						if(bOutOfBounds)
						{
							ApplyDamage(null, hitPoints + 100f, Debuffs.DamageType.NOTYPE, DeathReason.FALL, false);
							bOutOfBounds = false;
						}
						else
						{
							newOutOfBoundsCheckPeriod = settings.PlayerOutOfBoundsCheckTimeLimit;
							bOutOfBounds = true;
						}
					}
				}
			}
			else
				bOutOfBounds = false;

			nextOutOfBoundsCheckTime = gameTime + newOutOfBoundsCheckPeriod;
		}

		// Apply morale decrease and insanity
		if(IsInitialized && !IsInvulnerable && knockDownRecoveryTime == 0f && Time.timeScale > 0f && !bDying && !bInsane)
		{
			// This block and those below it run only after initialization, outside
			// invulnerability, knockdown, dying and insanity, and while time runs. Each morale
			// tick may lower morale, schedule morale damage, roll for insanity, and adjust the
			// blackout; it then sets the next tick time.
			if(gameTime >= nextMoralUpdateTime)
			{
				bool bMoraleReductionAllowed = !player.PlayerData.MoraleReductionBlock && !RadiationShelter.IsPlayerInsideShelter() && (mapType == MapTypes.PRIMARY || !settings.STORY2IsMoraleHidden);

				// The first tick, with nextMoralUpdateTime still 0, only schedules; morale drops
				// from day 3 on and never while building.
				if(nextMoralUpdateTime > 0f && bMoraleReductionAllowed)
				{
					if(player.PlayerData.Day > 2 && !player.IsBuilding)
						player.PlayerData.ChangeMorale(-settings.MoraleReductionPercent.CurValue, DeathReason.DEMORALIZATION);

					// Arms the morale damage timer below, starting this frame.
					if(settings.CriticalMoraleDamage.CurValue > 0f && player.PlayerData.Morale <= settings.CriticalMoralePercentToApplyDamage.CurValue)
						nextPlayerDamageTimeBecauseOfMorale = gameTime;
				}

				// When reduction is not allowed the tick simply repeats every 0.1 s.
				float newMoraleReductionPeriod = 0.1f;
				if(bMoraleReductionAllowed)
				{
					// This is a period, so multipliers below 1 speed up morale loss. A 60 s period
					// with boost factor 1 and night multiplier 0.5 drops morale every 30 s.
					newMoraleReductionPeriod = settings.MoraleReductionPeriod.CurValue * player.PlayerData.Boosts.MoraleDecreaseSpeedFactor;

					if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY2)
					{
						MapDescription mapDescription = MapsDescriptions.S.GetMapByID(globalPlayerData.CurrentMapID);
						if(mapDescription != null && mapDescription.MoraleDecreaseSpeedFactor != 0f)
							newMoraleReductionPeriod *= mapDescription.MoraleDecreaseSpeedFactor;
					}

					WeaponItem equippedWeapon = player.InventorySlots.GetWeapon(player.PlayerData.WeaponIndex);
					bool bSpecialWeaponEquipped = equippedWeapon != null && equippedWeapon.SpecialEffectDurabilityCost > 0f;

					// The night or rain multiplier applies at zero morale, or away from camp with
					// no special-effect weapon equipped at night or in rain outside a house.
					if(player.PlayerData.Morale <= 0.01f || (dayController != null && !player.PlayerData.IsAroundCamp && !bSpecialWeaponEquipped && (dayController.CurrentDayTime == TimeOfTheDay.Night || (IsRaining() && !IsInsideTheHouse))))
					{
						newMoraleReductionPeriod *= mapType == MapTypes.PRIMARY ? settings.FirstMapNightTimeMoraleReductionPeriodMultiplier.CurValue : settings.SecondMapNightTimeMoraleReductionPeriodMultiplier.CurValue;
					}

					if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY && player.PlayerData.Day <= settings.StoryModeMoraleReductionDecreseSpeedReductionMaxDay)
						newMoraleReductionPeriod *= (1f + settings.StoryModeMoraleReductionDecreseSpeedReductionPercent / 100f);

					if(settings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue >= 0f && player.PlayerData.Satiation <= settings.CriticalSatiationPercentToIncreaseMoraleReductionSpeed.CurValue)
						newMoraleReductionPeriod *= settings.CriticalSatiationMoralePeriodMultiplier.CurValue;
				}

				if(craftController == null && fatigueController == null && placeholderPlacementController == null)
				{
					if(!OutburstController.isInstantiated() || !OutburstController.S.IsStarted || !OutburstController.S.IsInOutburst)
					{
						// The insanity roll happens once per morale tick, only at zero morale, not
						// during an outburst, and not with UI or controllers open.
						// InsanityWarpProbability 5 gives a 5% chance per tick.
						if(!bUIBusy && player.PlayerData.Morale <= 0.01f && UnityEngine.Random.value * 100f <= settings.InsanityWarpProbability && !IsDead)
							IsInsane = true;
					}
				}

				// Turn on blackout debuff when morale is low.
				if(player.PlayerData.Morale <= settings.CriticalMoralePercentToCauseInsanity.CurValue)
				{
					// Blackout strength scales from 0.5 at zero morale to 1 at the critical value:
					// critical 20 and morale 10 give 0.75. The debuff is created once and then
					// upgraded.
					float newBlackoutDebuffDistance = player.PlayerData.Morale / settings.CriticalMoralePercentToCauseInsanity.CurValue * 0.5f + 0.5f;

					if(blackoutDebuff == null)
					{
						blackoutDebuff = new Debuffs.BlackoutDebuff(BlackoutTypes.DEFAULT, newBlackoutDebuffDistance, 10f, 0f, 1f, null, false);
						blackoutDebuff.LastingForever = true;
						blackoutDebuff.IsIsolated = true;
						player.PlayerData.ApplyDebuff(blackoutDebuff);
					}
					else
						blackoutDebuff.UpgradeDebuff(newBlackoutDebuffDistance);

					int morale = Mathf.RoundToInt(player.PlayerData.Morale);
					int criticalMorale = Mathf.RoundToInt(settings.CriticalMoralePercentToCauseInsanity.CurValue);

					// Warnings appear at three rounded morale levels. With critical 30: 30,
					// round(20) = 20, and 30 / 3 = 10 in integer division.
					if(morale == criticalMorale || morale == Mathf.RoundToInt(settings.CriticalMoralePercentToCauseInsanity.CurValue/1.5f) || morale == criticalMorale/3)
						hud.ShowPopupMessage(Locale.Instance.Get("UI/Messages/InsanityWarning"), 3f, UIColors.Instance.CriticalPlayerMoraleColor);
				}
				else if(blackoutDebuff != null)
				{
					blackoutDebuff.Clear(player.PlayerData);
					blackoutDebuff = null;
				}

				nextMoralUpdateTime = gameTime + newMoraleReductionPeriod;
			}

			// Applying morale fading effect
			if(gameTime >= nextMoraleFadeTime)
			{
				// Pulse strength and spacing come from the two morale curves; below 0.1 alpha it
				// waits for the next morale tick instead.
				float morale = player.PlayerData.Morale;
				float curPainAmount = MoraleFadeAlpha.Evaluate(morale);
				if(curPainAmount >= 0.1f)
				{
					if(hud != null)
						hud.StartPainEffect(new Color(0f, 0f, 0f, curPainAmount), 0.75f, "DefaultMask");

					nextMoraleFadeTime = gameTime + MoraleFadePeriod.Evaluate(morale);
				}
				else
					nextMoraleFadeTime = nextMoralUpdateTime;
			}

			// Satiation ticks like morale: the first tick only schedules, the value never goes
			// below 0, and falling to the critical percent arms starvation damage.
			if(gameTime >= nextSatiationUpdateTime)
			{
				if(nextSatiationUpdateTime > 0f)
				{
					player.PlayerData.Satiation -= settings.SatiationReductionPercent.CurValue;
					if(player.PlayerData.Satiation < 0f)
						player.PlayerData.Satiation = 0f;

					hud.UpdateSatiation(Mathf.RoundToInt(player.PlayerData.Satiation));

					if(settings.CriticalSatiationDamage.CurValue > 0f && player.PlayerData.Satiation <= settings.CriticalSatiationPercent.CurValue)
						nextPlayerDamageTimeBecauseOfSatiation = gameTime;
				}

				// STORY2 applies the map's factor, early STORY days apply the slow-down
				// percentage, and low morale can then multiply the period further.
				float newSatiationReductionPeriod = settings.SatiationReductionPeriod.CurValue;
				if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY2)
				{
					MapDescription mapDescription = MapsDescriptions.S.GetMapByID(globalPlayerData.CurrentMapID);
					if(mapDescription != null && mapDescription.SatiationDecreaseSpeedFactor != 0f)
						newSatiationReductionPeriod *= mapDescription.SatiationDecreaseSpeedFactor;
				}
				else if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY && player.PlayerData.Day <= settings.StoryModeSatiationReductionDecreseSpeedReductionMaxDay)
					newSatiationReductionPeriod *= (1f + settings.StoryModeSatiationReductionDecreseSpeedReductionPercent / 100f);

				if(settings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue >= 0f && player.PlayerData.Morale <= settings.CriticalMoralePercentToIncreaseSatiationReductionSpeed.CurValue)
					newSatiationReductionPeriod *= settings.CriticalMoraleSatiationPeriodMultiplier.CurValue;

				nextSatiationUpdateTime = gameTime + newSatiationReductionPeriod;
			}

			// The morale damage timer stops itself once morale rises above the damage threshold.
			// Otherwise it damages every CriticalMoraleDamagePeriod, though observer mode only
			// advances the timer.
			if(nextPlayerDamageTimeBecauseOfMorale > 0f && gameTime >= nextPlayerDamageTimeBecauseOfMorale)
			{
				if(player.PlayerData.Morale > settings.CriticalMoralePercentToApplyDamage.CurValue)
					nextPlayerDamageTimeBecauseOfMorale = 0f;
				else
				{
					if(!IsObserverMode)
						player.PlayerData.ApplyDamage(null, settings.CriticalMoraleDamage.CurValue, Debuffs.DamageType.PHYSICAL, false, DeathReason.DEMORALIZATION, false, false, 0f, new Color(0f, 0f, 0f, 0f));

					nextPlayerDamageTimeBecauseOfMorale = gameTime + settings.CriticalMoraleDamagePeriod.CurValue;
				}
			}

			// Same pattern as morale damage, driven by satiation and reported as starvation.
			if(nextPlayerDamageTimeBecauseOfSatiation > 0f && gameTime >= nextPlayerDamageTimeBecauseOfSatiation)
			{
				if(player.PlayerData.Satiation > settings.CriticalSatiationPercent.CurValue)
					nextPlayerDamageTimeBecauseOfSatiation = 0f;
				else
				{
					if(!IsObserverMode)
						player.PlayerData.ApplyDamage(null, settings.CriticalSatiationDamage.CurValue, Debuffs.DamageType.PHYSICAL, false, DeathReason.STARVATION, false, false, 0f, new Color(0f, 0f, 0f, 0f));

					nextPlayerDamageTimeBecauseOfSatiation = gameTime + settings.CriticalSatiationDamagePeriod.CurValue;
				}
			}
		}

		// Level-up rewards wait until no advertisement, window, menu, animation, input block or
		// gameplay controller is in the way, then are handed to the window and cleared.
		if(!GameLauncher.IsAdvertisementBeingShown && player.PlayerData.ReportLevelUp && player.PlayerData.ItemRewards != null && topWindow == null && ingameMenuController == null && !UI.IsInputBlocked &&
			!UIWindowsManager.IsAnimating && craftController == null && placeholderPlacementController == null && fatigueController == null)
		{
			LevelUpWindow.ItemRewards = player.PlayerData.ItemRewards;
			player.PlayerData.ReportLevelUp = false;
			player.PlayerData.ItemRewards = null;
			UIWindowsManager.OpenWindow<LevelUpWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}

		if(player.PlayerData.ReportDaySurvival && canOpenSurvivalWindow())
		{
			// A survival report loaded from a story save skips the survival window: the next day
			// starts directly, or after an optional visit to the skills window when skill points
			// are available.
			if(globalPlayerData.IsStoryMode() && player.PlayerData.DaySurvivalReportLoadedFromGameSave)
			{
				if(Useful.GetAvailableSkillsCount() == 0)
					player.StartNextDay();
				else
				{
					UIMessageBoxSettings settings2 = new UIMessageBoxSettings();
					settings2.Mode = UIMessageBox.Modes.YES_NO;
					settings2.Message = Locale.Instance.Get("UI/SurvivalMessageBox/Message");
					settings2.LeftButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/UpgradeSkills");
					settings2.RightButtonText = Locale.Instance.Get("UI/SurvivalMessageBox/Continue");
					settings2.OnLeftButtonClick = () =>
						{
							StoryModeSkillsWindow.OnClosed = () =>
								{
									player.StartNextDay();
								};
							UIWindowsManager.OpenWindow<StoryModeSkillsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
						};
					settings2.OnRightButtonClick = () =>
						{
							player.StartNextDay();
						};
					UIMessageBox.Show(settings2);
				}
			}
			else
			{
				SurvivalWindow.OnClosed = () =>
					{
						player.StartNextDay();
					};
				UIWindowsManager.OpenWindow<SurvivalWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
			}
		}

		// Debuffs tick every frame, independent of the timed checks.
		player.PlayerData.myDebuffsController.Tick();

		if(IsInitialized && gameTime >= nextFOWUpdateTime)
		{
			CurrentZoneIndex = MiniMapWindow.ProcessPlayerMovement();
			if(globalPlayerData.IsTutorialStoryMode())
			{
				// In tutorial story mode water is switched on only for zone -1 or 2 and off
				// elsewhere.
				bool bEnableWater = CurrentZoneIndex == -1 || CurrentZoneIndex == 2;
				if(TasharenWater.IsActive != bEnableWater)
					TasharenWater.Instance.SetActive(bEnableWater);
			}

			if(globalPlayerData.Settings.IsGrassVisible && globalPlayerData.Settings.GrassVisibilityDistance > 0)
					GrassGrid.CurrentZoneIndex = CurrentZoneIndex;
			nextFOWUpdateTime = gameTime + 0.1f;
		}

		// Counts real seconds of play; the first pass only schedules, so the counter starts one
		// second in.
		if(systemTime >= nextGameTimeUpdate)
		{
			if(nextGameTimeUpdate > 0f)
				player.PlayerStatistics.TotalGameTime++;

			nextGameTimeUpdate = systemTime + 1f;
		}

		// Adds the straight-line distance covered in each 0.1 s to three distance statistics;
		// TeleportToPosition moves LastKnownPosition too, so teleports add nothing.
		if(IsInitialized && gameTime >= nextTravelledDistanceUpdateTime)
		{
			float travelledDistance = Vector3.Distance(CachedTransform.position, LastKnownPosition);
			player.PlayerStatistics.TravelledDistance += travelledDistance;
			player.PlayerStatistics.TravelledDistancePerDay += travelledDistance;
			player.PlayerStatistics.CurrentPlaythroughTravelledDistance += travelledDistance;
			LastKnownPosition = CachedTransform.position;

			nextTravelledDistanceUpdateTime = gameTime + 0.1f;
		}		

		// Helper ticks use real time at HelperSystem's own UpdateDelay and stop after death.
		if(IsInitialized && !IsDead && systemTime >= nextHelperSystemTickTime)
		{
			HelperSystem.S.Tick();
			nextHelperSystemTickTime = systemTime + HelperSystem.S.UpdateDelay;
		}

		if(IsInitialized &&
			(gameTime >= nextCraftedItemsUpdateTime || Time.timeScale > 1f))	// Avoid lags in craft screen during speedup
		{
			player.UpdateCraftedItemsProgress();
			nextCraftedItemsUpdateTime = gameTime + 1f;
		}

		// Traps tick once per second; a trap whose Tick returns false is destroyed.
		if(IsInitialized && gameTime >= nextTrapsTickTime)
		{
			for(int i = 0; i < TrapTrigger.AllTraps.size; i++)
			{
				TrapTrigger trap = TrapTrigger.AllTraps[i];
				if(trap.TrapInstance != null && !trap.TrapInstance.Tick())
					Destroy(trap.CachedGameObject);
			}

			nextTrapsTickTime = gameTime + 1f;
		}

		if(bInvulnerable && gameTime >= invulnerabilityEndTime)
			IsInvulnerable = false;

		// The callback may block weapons again through BlockWeapons, which stores a new action;
		// that action is kept, and the finished one is dropped only when weapons stay unblocked.
		if(AreWeaponsBlocked && weaponsUnblockTime > 0f && systemTime >= weaponsUnblockTime)
		{
			AreWeaponsBlocked = false;
			weaponsUnblockTime = 0f;

			if(weaponsUnblockAction != null)
			{
				weaponsUnblockAction();

				if(!AreWeaponsBlocked)
					weaponsUnblockAction = null;
			}
		}

		// The pause hotkey toggles between the saved scale and 0.
		if(Input.GetKeyDown(globalPlayerData.HotKeySettings.PauseGame.Code))
		{
			if(Time.timeScale > 0f)
			{
				pausedTime = Time.timeScale;
				bPaused = true;
				Time.timeScale = 0f;
			}
			else
			{
				Time.timeScale = pausedTime;
				bPaused = false;
			}
		}

		// Pitch follows time scale, so otherfx plays slower during slowdowns and stops being
		// pitched at 0.
		otherfx.pitch = Time.timeScale;

        switch (IronsightsComponent.zoomMode)
        {
            case Ironsights.zoomType.both:
                zoomDelay = 0.4f;
                break;
            case Ironsights.zoomType.hold:
                zoomDelay = 0;
                break;
            case Ironsights.zoomType.toggle:
                zoomDelay = 999;
                break;
        }

		// Regeneration waits healthRegenDelay after the last damage. deltaTime is scaled, so
		// frozen time heals nothing.
		if(regenerateHealth && hitPoints < player.PlayerData.MaxHP && timeLastDamaged + healthRegenDelay < gameTime)
			HealPlayer(healthRegenRate * Time.deltaTime);

		// A new infection counts only on the change from grade 0 to above 0. oldVirusGrade starts
		// at -1, so the grade present on the first frame is never counted.
		int currentVirusGrade = Debuffs.RadiationDamage.curRadationState;
		if(oldVirusGrade == 0 && currentVirusGrade > 0)
			player.PlayerStatistics.TotalViralInfectionsCount++;

		// On the secondary map a grade change updates the HUD, with a popup unless this is the
		// first frame. The critical animation plays on any rise, including the first frame's
		// change from -1.
		if(mapType == MapTypes.SECONDARY && hud != null)
		{
			if(currentVirusGrade != oldVirusGrade)
			{
				hud.UpdateVirusGrade(currentVirusGrade);
				if(oldVirusGrade != -1)
					hud.ShowPopupMessage(Locale.Instance.Get("STORY2/VirusGradeMessage/" + currentVirusGrade), 1f, Color.white);
			}

			hud.UpdateVirusPercent();

			if(currentVirusGrade > oldVirusGrade)
				hud.PlayCriticalVirusChangeAnimation();
		}

		oldVirusGrade = currentVirusGrade;

		UpdateObjectRangeActivation();
	}

	/// <summary>
	/// Each frame it switches respawnable objects, constructions and anomalies on or off by squared
	/// distance to the player. It also ranks nearby mobs' audio priority by distance and decides
	/// whether displacement is allowed.
	/// </summary>
	private void UpdateObjectRangeActivation()
	{
		// g is still null while the level is being entered, and the pass needs it at the end.
		if(g == null)	// Entering level.
			return;

		bool displacementsAllowed = false;
		float sightDistance = globalPlayerData.Settings.VisibilityDistance;
		float sightDistance2 = sightDistance * sightDistance;

		// Mobs use a radius 15 units shorter than sight. Sight 100 gives mobs 85 units, compared
		// as 7225 against the squared distance.
		float prePreloadDistanceForMobs = sightDistance - 15f;
		float prePreloadDistanceForMobs2 = prePreloadDistanceForMobs * prePreloadDistanceForMobs;

		Vector3 playerPosition = CachedTransform.position;

		mobDataList.Clear();
		Transform objectTransform = null;
		GameObject objectGameObject = null;
		HashSet<Transform> lockedSet = SpawnRandomizerServer.LockedTransforms;	// For optimization purposes.
		HashSet<GameObject> crippledObjects = MasterSpawner.S.AllTriggerableObjects;	// For optimization purposes.

		bool bIsMob = false;
		bool bIsWithinRange = false;
		bool bObjectShouldBeActive = false;

		float distanceFromPlayer = 0f, distanceFromPlayer2 = 0f;

		// Squared distances are compared to squared radii, so no square root is taken per object.
		foreach(RespawnableObject respawnableObject in RespawnableObject.ActiveObjectsSet)
		{
			bIsMob = respawnableObject.GetObjectType() == RespawnableObject.Types.MOB;

			if(!bIsMob && !respawnableObject.CanBeDeactivated())
				continue;

			objectTransform = respawnableObject.transformRef;
			objectGameObject = respawnableObject.gameObjectRef;

			distanceFromPlayer = (objectTransform.position - playerPosition).sqrMagnitude;
			distanceFromPlayer2 = bIsMob ? prePreloadDistanceForMobs2 : sightDistance2;

			bIsWithinRange = distanceFromPlayer < distanceFromPlayer2;

			// Locked transforms that are inactive stay off even in range.
			if(bIsWithinRange && !objectGameObject.activeSelf && lockedSet.Contains(objectTransform))
				continue;

			// In-range mobs are recorded for audio ranking even if they cannot be deactivated.
			if(bIsMob)
			{
				if(bIsWithinRange)
					mobDataList.Add(new MobDistanceData(respawnableObject, distanceFromPlayer));

				if(!respawnableObject.CanBeDeactivated())
					continue;
			}

			// Objects listed in MasterSpawner's triggerable set are kept inactive even inside the
			// range.
			bObjectShouldBeActive = bIsWithinRange && !crippledObjects.Contains(objectGameObject);

			// When SwapLOD reports true no activation change is queued; otherwise only objects
			// whose state actually differs are queued.
			if(!respawnableObject.SwapLOD(bIsWithinRange) && objectGameObject.activeSelf != bObjectShouldBeActive)
				changedObjectsMap.Add(respawnableObject, bObjectShouldBeActive);
		}

		foreach(KeyValuePair<RespawnableObject, bool> pair in changedObjectsMap)
		{
			pair.Key.OnBeforeStateChange(pair.Value);
			pair.Key.gameObjectRef.SetActive(pair.Value);
		}

		changedObjectsMap.Clear();

		// Mobs are sorted by MobDistanceData.Comparator and their sources get 100, 101 and so on,
		// capped at 255. In Unity a lower priority value is kept first when voices run short.
		int audioPriority = 100;
		mobDataList.Sort(MobDistanceData.Comparator);
		MobDistanceData mobData = new MobDistanceData();

		for(int i = 0; i < mobDataList.size; i++)
		{
			mobData = mobDataList.buffer[i];
			mobData.Controller.GetAudioSources(ref audioSourcesList);

			for(int j = 0; j < audioSourcesList.size; j++)
				audioSourcesList[j].priority = audioPriority;	// A bit questionable implementation, but works quite nice.

			if(audioPriority < 255)
				audioPriority++;

			// Becomes true if any in-range mob reports IsInvisibleMob; the result is written to g
			// after the loops.
			if(!displacementsAllowed && mobData.Controller.IsInvisibleMob())
				displacementsAllowed = true;
		}

		// Constructions use the plain sight radius and have no lock or triggerable exceptions.
		foreach(Construction construction in Construction.AllDeactivatableConstructions)
		{
			objectTransform = construction.transformRef;
			objectGameObject = construction.gameObjectRef;

			if(objectTransform == null || objectGameObject == null)
				continue;

			distanceFromPlayer = (objectTransform.position - playerPosition).sqrMagnitude;
			bIsWithinRange = distanceFromPlayer < sightDistance2;

			if(objectGameObject.activeSelf != bIsWithinRange)
				objectGameObject.SetActive(bIsWithinRange);
		}

		float maxDistance = 0f;
		Anomalies.RandomAnomaly anomaly = null;

		for(int i = 0; i < Anomalies.RandomAnomaly.AnomaliesList.size; i++)
		{
			anomaly = Anomalies.RandomAnomaly.AnomaliesList[i];
			objectTransform = anomaly.CachedTransform;
			objectGameObject = anomaly.CachedGameObject;

			// Anomalies extend the radius by their own size before squaring: sight 100 and size 10
			// activate within 110 units.
			maxDistance = sightDistance + anomaly.mySize;
			maxDistance *= maxDistance;
			bIsWithinRange = (objectTransform.position - playerPosition).sqrMagnitude < maxDistance;

			if(bIsWithinRange && !objectGameObject.activeSelf && lockedSet.Contains(objectTransform))
				continue;

			bObjectShouldBeActive = bIsWithinRange && !crippledObjects.Contains(objectGameObject);

			if(objectGameObject.activeSelf != bObjectShouldBeActive)
				objectGameObject.SetActive(bObjectShouldBeActive);
		}

		g.IsDisplacementAllowed = displacementsAllowed;
		g.DisplaceCamera.enabled = displacementsAllowed;
	}

	/// <summary>
	/// Campfire-like constructions must belong to the player and be the closest of their kind, then
	/// fuel is looked for. Simple constructions decide for themselves, while traps and spawners
	/// never qualify. The player must also be near the required construction type.
	/// </summary>
	private bool canAccessConstruction(Construction construction)
	{
		RecipeData.Types constructionType = construction.GetConstructionType();
		bool bFuelAvailable = false;

		if(construction is ICampfireConstruction)
		{
			ICampfireConstruction campfireLikeConstruction = (ICampfireConstruction)construction;
			if(!GameClient.player.PlayerData.GetCampfires().Contains(campfireLikeConstruction))
				return false;

			ICampfireConstruction closestCampfireLikeConstruction = null;
			float unused = 0f;

			switch(constructionType)
			{
				case RecipeData.Types.CAMPFIRE:
					closestCampfireLikeConstruction = GameClient.player.PlayerData.GetClosestCampfire(Instance.CachedTransform.position, true, out unused);
					break;

				case RecipeData.Types.FIREPLACE:
					closestCampfireLikeConstruction = GameClient.player.PlayerData.GetClosestFireplace(Instance.CachedTransform.position, true, out unused);
					break;

				case RecipeData.Types.STOVE:
					closestCampfireLikeConstruction = Stove.GetNearest(Instance.CachedTransform.position, true, out unused);
					break;
			}

			if(closestCampfireLikeConstruction != campfireLikeConstruction)
				return false;

			// Fuel is any firewood or weapon item in the listed fuel types with ThermalPower above
			// 0.
			for(int i = 0; i < HUD.CampfireFuelTypesOrder.Length; i++)
			{
				Item.Types 	fuelType = HUD.CampfireFuelTypesOrder[i];
				List<Item> itemsList = GameClient.player.Inventory.GetItemsByType(fuelType);

				if(itemsList == null)
					continue;

				for(int j = 0; j < itemsList.Count; j++)
				{
					Item item = itemsList[j];
					float thermalPower = 0f;

					if(item.Type == Item.Types.FIREWOOD)
					{
						FirewoodItem firewoodItem = (FirewoodItem)item;
						thermalPower = firewoodItem.ThermalPower;
					}
					else if(item.Type == Item.Types.WEAPON)
					{
						WeaponItem weaponItem = (WeaponItem)item;
						thermalPower = weaponItem.ThermalPower;
					}

					if(thermalPower <= 0f)
						continue;

					bFuelAvailable = true;
					break;
				}
			}
		}
		else if(construction is SimpleConstruction)
		{
			SimpleConstruction simpleConstruction = (SimpleConstruction)construction;

			return simpleConstruction.IsInteractionPossible();
		}
		else if(construction is TrapTrigger || construction is SpawnerConstruct)
			return false;

		if(!GameClient.player.IsPlayerNearRequiredConstruction(constructionType))
			return false;

		// Without fuel, access still holds when some compatible recipe type has at least one
		// recipe in RecipesManager.
		if(!bFuelAvailable)
		{
			bool bRecipeIsBeingCrafted = false;
			RecipeData.GetCompatibleRecipeTypes(constructionType, ref compatibleRecipeTypes);

			RecipesManager recipesManager = RecipesManager.S;
			Player player = GameClient.player;

			foreach(RecipeData.Types recipeType in compatibleRecipeTypes)
			{
				BetterList<RecipeData> recipesList = null;
				if(!recipesManager.TypeRecipesMap.TryGetValue(recipeType, out recipesList))
					continue;

				bool isNonBlockingCraftType = !RecipeData.IsBlockingCraftType(recipeType);

				for(int j = 0; j < recipesList.size; j++)
				{
					RecipeData recipe = recipesList.buffer[j];
					bRecipeIsBeingCrafted = true;

					break;
				}
			}

			if(!bRecipeIsBeingCrafted)
				return false;
		}

		return true;
	}

	/// <summary>
	/// The zone type chooses the exchange map. The result is true when the inventory holds at least
	/// one item whose ID is a key of that map, and an unknown zone type gives false.
	/// </summary>
	private bool canInteractWithPuddle()
	{
		Dictionary<int, int> exchangeMap = null;

		switch(Instance.PuddleZoneType)
		{
			case WaterFreeZoneTrigger.ZoneTypes.ACID:
				exchangeMap = GameSettings.S.AcidPuddleExchangeMap;
				break;

			case WaterFreeZoneTrigger.ZoneTypes.WATER:
				exchangeMap = GameSettings.S.WaterPuddleExhchangeMap;
				break;
		}

		if(exchangeMap != null)
		{
			foreach(KeyValuePair<int, int> pair in exchangeMap)
			{
				List<Item> itemsList = GameClient.player.Inventory.GetItemsByID(pair.Key);
				if(itemsList != null && itemsList.Count > 0)
					return true;
			}
		}

		return false;
	}

	private static bool bCompletedSocialServiceSynchronization = false;

    /// <summary>
    /// Per physics step: updates radiation around the player, shows or hides the crosshair from the
    /// weapon state, restores the aiming reticle, and debounces the pick-up input.
    /// </summary>
    void FixedUpdate()
    {
		Anomalies.RadiationEffectController.UpdateRadiation(CachedTransform.position, NearbyAnomalyMaxDistance);

        // The crosshair is hidden while reloading or zoomed, except for melee swings and unarmed.
        // It returns once the reload has finished or the clip is full, and 0.2 s after zooming
        // stopped.
        if (IronsightsComponent.reloading || zoomed)
        {
            if (WeaponBehaviorComponent.meleeSwingDelay == 0 && !WeaponBehaviorComponent.unarmed && crosshairVisibleState)
            {
                HUD.Instance.Crosshair.Visible = false;
                crosshairVisibleState = false;
            }
        }
        else if ((WeaponBehaviorComponent.bulletsPerClip != WeaponBehaviorComponent.bulletsToReload && WeaponBehaviorComponent.reloadLastStartTime + WeaponBehaviorComponent.reloadLastTime < Time.time) || WeaponBehaviorComponent.bulletsPerClip == WeaponBehaviorComponent.bulletsToReload)
        {
            if (!crosshairVisibleState && zoomStopTime + 0.2f < Time.time)
            {
                HUD.Instance.Crosshair.Visible = true;
                crosshairVisibleState = true;
            }
        }

		// Alpha 0.5 shows the crosshair and alpha 0 hides it without touching its visibility flag.
		if(crosshairEnabled)
		{
            if (WeaponBehaviorComponent.showAimingCrosshair)
            {
                reticleColor.a = 0.5f;
                HUD.Instance.Crosshair.color = reticleColor;
            }
            else
            {
                reticleColor.a = 0f;
                HUD.Instance.Crosshair.color = reticleColor;
            }
		}
		else
		{
			reticleColor.a = 0f;
			HUD.Instance.Crosshair.color = reticleColor;
		}

		bool isLookingAtPickItem = false;
		RaycastHit outHit;
		bool autoPickup = false;

		if(autoPickup && 
			!IronsightsComponent.reloading && 
			!WeaponBehaviorComponent.lastReload && 
			!PlayerWeaponsComponent.switching &&
			(!FPSWalkerComponent.canRun || FPSWalkerComponent.inputY == 0) &&
			FPSWalkerComponent.sprintStopTime + 0.4f < Time.time)
		{
			if(!autoItemsPickup)
			{
				if(Physics.Raycast(mainCamTransform.position, (mainCamTransform.position + mainCamTransform.forward * (5 + FPSWalkerComponent.playerHeightMod * 0.25f) - mainCamTransform.position).normalized, out outHit, 2.1f + FPSWalkerComponent.playerHeightMod, (int)rayMask))
				{ // If there is something in front of us...
					if(outHit.collider.gameObject.tag == "Usable")
					{ // If the object is usable...
						HUD.Instance.CanPickItem = true;
						isLookingAtPickItem = true;

						if(pickUpBtnState && PickItem)
						{ // Ask the object to pick itself up
							outHit.collider.SendMessageUpwards("PickUpItem", SendMessageOptions.DontRequireReceiver);
							outHit.collider.SendMessageUpwards("ActivateObject", SendMessageOptions.DontRequireReceiver);

							pickUpBtnState = false;
							FPSWalkerComponent.cancelSprint = true;
						}

						if(pickUpBtnState)
						{
							if(outHit.collider.gameObject.GetComponent<WeaponPickup>())
							{
								WeaponItem weaponItem = (WeaponItem)outHit.collider.gameObject.GetComponent<WeaponPickup>().GetItemData();

								WeaponBehavior weaponBehavior = null;
								for(int i = 0; i < PlayerWeaponsComponent.weaponOrder.Length; i++)
								{
									WeaponBehavior w = PlayerWeaponsComponent.weaponOrder[i];
									if(w.WeaponType == weaponItem.WeaponType)
									{
										weaponBehavior = w;
										break;
									}
								}

								WeaponPickup weaponPickup = outHit.collider.gameObject.GetComponent<WeaponPickup>();

								if(PlayerWeaponsComponent.totalWeapons == PlayerWeaponsComponent.maxWeapons && weaponBehavior.addsToTotalWeaps)
								{ // If you have the maximum amount of weapons and you found a new one, therefore having to swap something...
									if(!weaponBehavior.haveWeapon && !weaponBehavior.dropWillDupe)
									{
										if(!useSwapReticle)
										{
											if(weaponPickup.weaponPickupReticle)
											{
												pickupTex = weaponPickup.weaponPickupReticle;
											}
											else
											{
												pickupTex = pickupReticle;
											}
										}
										else
										{
											pickupTex = swapReticle;
										}
									}
									else
									{
										if(!weaponPickup.removeOnUse)
										{ // aka, this is not ammo
											pickupTex = noPickupReticle;
										}
										else
										{
											if(weaponPickup.weaponPickupReticle)
											{
												pickupTex = weaponPickup.weaponPickupReticle;
											}
											else
											{
												pickupTex = pickupReticle;
											}
										}
									}
								}
								else if(!weaponBehavior.haveWeapon && !weaponBehavior.dropWillDupe || weaponPickup.removeOnUse)
								{ // Weapon is new or is ammo
									if(weaponPickup.weaponPickupReticle)
									{
										pickupTex = weaponPickup.weaponPickupReticle;
									}
									else
									{
										pickupTex = pickupReticle;
									}
								}
								else
								{ // weapon is a dupe and has to be removed
									pickupTex = noPickupReticle;
								}
							}
							else if(outHit.collider.gameObject.GetComponent<HealthPickup>())
							{
								HealthPickup healthPickup = outHit.collider.gameObject.GetComponent<HealthPickup>();

								if(healthPickup.healthPickupReticle)
								{
									pickupTex = healthPickup.healthPickupReticle;
								}
								else
								{
									pickupTex = pickupReticle;
								}
							}
							else if(outHit.collider.gameObject.GetComponent<AmmoPickup>())
							{
								AmmoPickup ammoPickup = outHit.collider.gameObject.GetComponent<AmmoPickup>();

								if(ammoPickup.ammoPickupReticle)
								{
									pickupTex = ammoPickup.ammoPickupReticle;
								}
								else
								{
									pickupTex = pickupReticle;
								}
							}
							else
							{
								pickupTex = pickupReticle;
							}
						}

						UpdateReticle(false);
					}
					else if(crosshairTextureState)
					{
						UpdateReticle(true);
					}
				}
				else
				{
					if(crosshairTextureState)
					{
						UpdateReticle(true);
					}
				}
			}
			else
			{
				if(crosshairTextureState)
				{
					UpdateReticle(true);
				}
			}
		}
		else
		{
			if(crosshairTextureState)
			{
				UpdateReticle(true);
			}
		}

		// The pick-up request is consumed. While the use key stays held pickUpBtnState remains
		// false, so one press picks up at most once.
		if(Input.GetKey(use) || PickItem)
		{
			pickUpBtnState = false;
			PickItem = false;
		}
		else
			pickUpBtnState = true;

		if(!isLookingAtPickItem)
			HUD.Instance.CanPickItem = false;
    }

    /// <summary>
    /// Starts a fade-to-black level load and disables every MonoBehaviour under the listed children
    /// so nothing keeps acting during the fade.
    /// </summary>
    public void Restart()
    { // Reset everything and restart the level!
        Time.timeScale = 1;

		GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
		obj.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2f, false, string.Empty, false);
		
        restarting = true;

        foreach (GameObject child in children)
        {
			foreach(MonoBehaviour child2 in child.GetComponentsInChildren<MonoBehaviour>())
                if (child2)
                    child2.enabled = false;
        }
    }

    /// <summary>
    /// False shows pickupTex in full alpha; true returns to the aiming reticle with the current
    /// reticle alpha. crosshairTextureState records which one is shown.
    /// </summary>
    private void UpdateReticle(bool reticleType)
    {
        if (!reticleType)
        {
			HUD.Instance.Crosshair.spriteName = pickupTex != null ? pickupTex.name : null;
			HUD.Instance.Crosshair.color = pickupReticleColor;
			crosshairTextureState = true;
        }
        else
        {
			HUD.Instance.Crosshair.spriteName = aimingReticle != null ? aimingReticle.name : null;
			HUD.Instance.Crosshair.color = reticleColor;
			crosshairTextureState = false;
        }
    }

    public void HealPlayer(float healAmt)
    {
		// Players below 1 hit point are treated as dead and cannot be healed back.
		if(hitPoints < 1f)
			return;

		// Overflow is clamped to MaxHP and healAmt becomes the real gain, which decides the
		// animation. At 90 of 100, a heal of 20 gives 10 and plays it. A negative amount lowers
		// hit points with no lower clamp here.
		if(hitPoints + healAmt > GameClient.player.PlayerData.MaxHP)
		{
			healAmt = GameClient.player.PlayerData.MaxHP - hitPoints;
			hitPoints = GameClient.player.PlayerData.MaxHP;
		}
		else
			hitPoints = hitPoints + healAmt;

		HUD.Instance.UpdateHealth();

		if(healAmt >= 5f)
			HUD.Instance.PlayCriticalHealthChangeAnimation();
    }

    /// <summary>
    /// Adds hunger up to maxHungerPoints and stamps the time Update measures the next interval
    /// from; UpdateThirst does the same for thirst.
    /// </summary>
    public void UpdateHunger(float hungerAmt)
    {
		if(hitPoints < 1f)
			return;

		if(hungerPoints + hungerAmt > maxHungerPoints)
		{
			hungerPoints = maxHungerPoints;
		}
		else
		{
			hungerPoints = hungerPoints + hungerAmt;
		}

		lastHungerTime = Time.time;
    }

    public void UpdateThirst(float thirstAmt)
    {
		if(hitPoints < 1f)
			return;

		if(thirstPoints + thirstAmt > maxThirstPoints)
		{
			thirstPoints = maxThirstPoints;
		}
		else
		{
			thirstPoints = thirstPoints + thirstAmt;
		}

		lastThirstTime = Time.time;
    }

	/// <summary>
	/// Monster hits enter battle mode even when invulnerable. Typed damage is scaled by
	/// resistances, shown, recorded and worn off armor; untyped negative damage heals. The method
	/// then updates hit points, health display, pain effects, sounds and camera kick, and calls Die
	/// below 1 hit point.
	/// </summary>
	public void ApplyDamage(Transform attacker, float damage, Debuffs.DamageType damageType, DeathReason source, bool bFromDebuff, CharacterDamage.DamageDirection damageDirection = CharacterDamage.DamageDirection.UNKNOWN_SIDE, bool bRangedAttack = false, Color? painColor = null)
    {
		if(source == DeathReason.MONSTER && damageType != Debuffs.DamageType.NOTYPE)
			SetBattleMode();

		if(IsInvulnerable)
			return;

		if (hitPoints < 1)
			return;

		if(damageType != Debuffs.DamageType.NOTYPE)
		{
			// The factor defaults to 1 when no modifier exists for the type. It is then multiplied
			// by full resistance, divided by the vitality term, and multiplied by the type's
			// boost. Modifier 0.8, resistance 0.9 and vitality 50 give 0.72 / 1.5 = 0.48, turning
			// 25 damage into 12.
			float bonusResistMod = 1f;

			Dictionary<Debuffs.DamageType, float> DamageModificators = GameClient.player.PlayerData.DamageModificators;
			if(!DamageModificators.TryGetValue(damageType, out bonusResistMod))
				bonusResistMod = 1f;

			bonusResistMod *= GameClient.player.PlayerData.FullResistance;
			bonusResistMod /= 1f + GameClient.player.PlayerData.VitalityValue * VitalityProtection;

			switch(damageType)
			{
				case Debuffs.DamageType.BIO:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.BioProtectionFactor;
					break;

				case Debuffs.DamageType.CHEMICAL:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.ChemicalProtectionFactor;
					bonusResistMod *= GameClient.player.PlayerData.Boosts.PoisonDamageFactor;
					break;

				case Debuffs.DamageType.ELECTRIC:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.ElectricalProtectionFactor;
					break;

				case Debuffs.DamageType.PSI:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.PsiProtectionFactor;
					break;

				case Debuffs.DamageType.RADIATION:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.RadiationProtectionFactor;
					break;

				case Debuffs.DamageType.TERMAL:
					bonusResistMod *= GameClient.player.PlayerData.Boosts.ThermalProtectionFactor;
					break;
			}

			damage *= bonusResistMod;

			// Starvation and demoralization hits never show a popup, and neither do hits under 2.
			if(damage >= 2 && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION)
				ShowPopupDamage(damage, damageType);

			if(damage > GameClient.player.PlayerStatistics.MaxTakenDamage)
				GameClient.player.PlayerStatistics.MaxTakenDamage = damage;

			GameClient.player.PlayerStatistics.TotalSustainedDamage += damage;

			if(damage > 0f && source == DeathReason.MONSTER && !bFromDebuff)
			{
				if(!bRangedAttack)
					HUD.Instance.ShowDamageMarks(damageDirection);
				else if(attacker != null)
					HUD.Instance.ShowRangedMobIndicator(attacker);
			}
		}
		else if(damage < 0f)	// Untyped negative damage is healing, boosted by medicine efficiency
			damage *= GameClient.player.PlayerData.Boosts.HealingMedicineEfficiencyFactor;

		timeLastDamaged = Time.time;

		// The hit points actually lost, never more than remained: 3 hit points and 10 damage give
		// 3. It decides the critical animation.
		float decreasedHp = hitPoints - damage >= 0f ? damage : hitPoints;

		hitPoints -= damage;
		if(hitPoints < 0)
			hitPoints = 0;
		
		if(damageType != Debuffs.DamageType.NOTYPE)
		{
			// On the secondary map armor worn in the seven artifact slots wears down on every
			// typed hit. Helmet, vest and body armor wear down only when they resist that type.
			if(Useful.GetCurrentMapType() == MapTypes.SECONDARY)
			{
				for(int i = 0; i < 7; i++)
				{
					Item item = GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.FirstArtifactSlot + i);
					if(item != null && item.Type == Item.Types.ARMOR)
						lowerArmorDurability((ArmorItem)item, damage);
				}
			}

			ArmorItem armorJacket = GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.Helmet) as ArmorItem;
			ArmorItem armorTop = GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.Vest) as ArmorItem;
			ArmorItem armorBody = GameClient.player.InventorySlots.GetItemForSlot((int)InventorySlots.MainSlotGroupIDs.Body) as ArmorItem;

			// Lowering armors durability
			if(armorJacket != null && armorJacket.HasResist(damageType))
				lowerArmorDurability(armorJacket, damage);

			if(armorTop != null && armorTop.HasResist(damageType))
				lowerArmorDurability(armorTop, damage);

			if(armorBody != null && armorBody.HasResist(damageType))
				lowerArmorDurability(armorBody, damage);
		}

		HUD.Instance.UpdateHealth();
		
		if(decreasedHp >= 5f)
			HUD.Instance.PlayCriticalHealthChangeAnimation();

		if(damage >= 2)
		{
			// A supplied pain color with alpha 0.02 or less suppresses the flash; callers pass a
			// transparent color to get damage without it.
			if(!painColor.HasValue || painColor.Value.a > 0.02f)
			{
				if(HUD.Instance != null)
					HUD.Instance.StartPainEffect(painColor.HasValue ? painColor.Value : PainColor, 0.75f, "DefaultMask");
			}
		}

		if(damage >= 2 && source != DeathReason.STARVATION && source != DeathReason.DEMORALIZATION)
		{
			if(!FPSWalkerComponent.holdingBreath)
			{
				if(Time.time > gotHitTimer)
				{
					if(painBig != null && painLittle != null)
					{
						// The big pain sound plays below 40 hit points or for hits above 30;
						// holding breath swaps in the drowning sound.
						if(hitPoints < 40 || damage > 30)
						{ // Play big pain sound
							AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);
							gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
						}
						else
						{ // Play standard pain sound
							AudioSource.PlayClipAtPoint(painLittle, mainCamTransform.position);
							gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
						}
					}
				}
			}
			else
			{
				if(Time.time > gotHitTimer)
				{
					if(painDrown != null)
					{
						AudioSource.PlayClipAtPoint(painDrown, mainCamTransform.position);
						gotHitTimer = Time.time + UnityEngine.Random.Range(0.5f, 0.75f);
					}
				}
			}

			// Small nonzero offsets are pushed out to 50 or -50, so a kick, when it happens, is
			// clearly visible on each axis.
			int DirX = UnityEngine.Random.Range(100, -100);
			if(DirX < 50 && DirX > 0)
			{
				DirX = 50;
			}
			if(DirX < 0 && DirX > -50)
			{
				DirX = -50;
			}

			int DirY = UnityEngine.Random.Range(100, -100);
			if(DirY < 50 && DirY > 0)
			{
				DirY = 50;
			}
			if(DirY < 0 && DirY > -50)
			{
				DirY = -50;
			}

			// damage / (painScreenKickAmt * 10), a third when zoomed, clamped to 0.15. With the
			// default 0.016 any 2-point hit already reaches 12.5, so unzoomed kicks use the full
			// 0.15.
			float headShake;
			if(zoomed)
			{
				headShake = damage / (painScreenKickAmt * 10) / 3;
			}
			else
			{
				headShake = damage / (painScreenKickAmt * 10);
			}

			headShake = Mathf.Clamp(headShake, 0, 0.15f);

			Kick(DirX, DirY, headShake);
		}

		if(hitPoints < 1)
			Die(source);
    }

	/// <summary>
	/// Drops invulnerability and zeroes hit points directly, so even protected players die; the
	/// suicide flag makes Die skip the resurrection window.
	/// </summary>
	public void Suicide()
	{
		IsInvulnerable = false;
		hitPoints = 0f;

		if(HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}

		if(painBig != null)
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);

		Die(DeathReason.SUICIDE, bSuicide: true);
	}

	/// <summary>
	/// Same as Suicide, but the death counts as GUNNED_DOWN and resurrection is offered.
	/// </summary>
	public void Annihilate()
	{
		IsInvulnerable = false;
		hitPoints = 0f;

		if(HUD.Instance != null)
		{
			HUD.Instance.UpdateHealth();
			HUD.Instance.PlayCriticalHealthChangeAnimation();
		}

		if(painBig != null)
			AudioSource.PlayClipAtPoint(painBig, mainCamTransform.position);

		Die(DeathReason.GUNNED_DOWN);
	}

    /// <summary>
    /// Slerps the camera's local rotation a fraction amt toward a rotation offset by the kick
    /// angles; amt 0.15 covers 15% of the offset at once.
    /// </summary>
    public void Kick(float kickUp, float kickSide, float amt)
    {
        Quaternion rot = Quaternion.Euler(mainCamTransform.localRotation.eulerAngles - new Vector3(kickUp, kickSide, 0));
        mainCamTransform.localRotation = Quaternion.Slerp(mainCamTransform.localRotation, rot, amt);
    }

	public void SetBattleMode()
	{
		IsInBattleMode = true;
		battleModeEndTime = Time.time + GameSettings.S.PlayerBattleModeDuration;
	}

	/// <summary>
	/// Dead players finish no day. Outside TUTORIAL the day's bonuses are granted first. STORY2
	/// goes straight to the next day, while other modes pool skill points and open the survival
	/// window now or from Update later.
	/// </summary>
	public void FinishCurrentDay()
	{
		if(Instance != null)
		{
			if(Instance.IsDead || Instance.hitPoints < 1f)
				return;
		}

		if(globalPlayerData.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
		{
			DayData dayBonus = DayBonusesData.S[GameClient.player.PlayerData.Day];
			if(dayBonus != null)
			{
				if(dayBonus.GetSkillPoints() > 0)
					GameClient.player.PlayerData.AddSkillPoints(dayBonus.GetSkillPoints(), CommonNetwork.CurrencyChangeReason.DAY_BONUS, true, true);

				if(dayBonus.GetGoldTokens() > 0)
					GameClient.player.PlayerData.AddGoldTokens(dayBonus.GetGoldTokens(), CommonNetwork.CurrencyChangeReason.DAY_BONUS, false);

				if(dayBonus.GetCrystals() > 0)
					GameClient.player.PlayerData.AddCrystals(dayBonus.GetCrystals(), CommonNetwork.CurrencyChangeReason.DAY_BONUS, false);
			}
		}

		if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY2)
			GameClient.player.StartNextDay();
		else
		{
			GameClient.player.PlayerData.DaySurvivalReportPooledSkillPoints = GameClient.player.PlayerData.AddPooledSkillPoints();
			GameClient.player.PlayerData.ReportDaySurvival = true;

			if(canOpenSurvivalWindow())
				openSurvivalWindow();
		}

		GameClient.player.tasksManager.OnDayChanged();
	}

	/// <summary>
	/// Only with no window, menu, controller, flashback, death, insanity, horrific death or input
	/// block, and after initialization.
	/// </summary>
	private bool canOpenSurvivalWindow()
	{
		if(GameLauncher.IsAdvertisementBeingShown)
			return false;

		return !UIWindowsManager.IsAnimating &&
				UIWindowsManager.TopWindow == null &&
				UIWindowsManager.IsStackEmpty &&
				QTEController.Instance == null &&
				CraftController.Instance == null &&
				PlaceholderPlacementController.Instance == null &&
				FatigueController.Instance == null &&
				IngameMenuController.Instance == null &&
				HUD.Instance != null &&
				!HUD.Instance.IsFlashBackPlaying() &&
				!IsHorrificDeath &&
				IsInitialized &&
				!IsDead &&
				!IsDying &&
				!IsInsane &&
				!UI.IsInputBlocked;
	}

	private void openSurvivalWindow()
	{
		SurvivalWindow.OnClosed = () =>
		{
			GameClient.player.StartNextDay();
		};
		UIWindowsManager.OpenWindow<SurvivalWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
	}

	public void ForceIAPSynchronization()
	{
		GameClient.player.PlayerData.SynchronizeIAP();
		nextIAPSynchronizationTime = Time.time + 1f;
	}

	private void onSurgeEnd()
	{
		GameClient.player.tasksManager.OnSurgeEnd();
	}

	/// <summary>
	/// Durability falls by DurabilityPerTakenDamage / (100 * ArmorDurabMultiplier) per point of
	/// damage. Per-damage value 2, multiplier 1 and damage 10 cost 0.2.
	/// </summary>
	private void lowerArmorDurability(ArmorItem armorItem, float damage)
	{
		if(armorItem != null && armorItem.Durability > 0f)
		{
			float threshold = GameSettings.S.ArmorDurabilityThreshold / 100f;
			// True when durability was already at or under the threshold before this hit, so the
			// broken-armor statistic is recorded only on the hit that crosses it.
			bool bWasAboveThreshold = armorItem.Durability <= threshold;

			armorItem.Durability -= (armorItem.DurabilityPerTakenDamage/(100f * GameClient.player.PlayerData.ArmorDurabMultiplier))*damage;

			if(armorItem.Durability < 0f)
				armorItem.Durability = 0f;

			// Below the threshold, resistances fall by the curve at 1 - durability / threshold.
			// Threshold 0.3 and durability 0.15 sample the curve at 0.5.
			if(armorItem.Durability <= threshold)
			{
				float normalizedThreshold = 1f - armorItem.Durability / threshold;
				armorItem.ResistancesDecreaseFactor = Mathf.Clamp01(ArmorResistancesDecreaseCurve.Evaluate(normalizedThreshold));
			}

			if(!bWasAboveThreshold && armorItem.Durability <= threshold)
				GameClient.player.PlayerStatistics.RegisterBrokenArmor(armorItem.ID);

			// Fully worn armor leaves its slot, yields its broken drop list if one is set, and
			// loses one from its amount.
			if(armorItem.Durability == 0f)
			{
				GameClient.player.InventorySlots.RemoveItem(armorItem);

				if(armorItem.BrokenDropListID >= 0)
					GameClient.player.GiveItemsFromChest(armorItem.BrokenDropListID, true);

				armorItem.Amount--;
			}
		}
	}

	private void updateEnergy()
	{
		// TUTORIAL always reports 100% energy; elsewhere the day controller's energy factor is
		// rounded to a percentage.
		int	energyPercent = globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.TUTORIAL ? 100 : Mathf.RoundToInt(dayController.GetEnergyFactor() * 100f);
		HUD.Instance.UpdateEnergy(energyPercent);

		// While the fatigue screen is open the low-energy blackout is neither added nor removed.
		// Outside it, one blackout debuff tracks energy below EnergyCriticalPercent.
		if(FatigueController.Instance == null)
		{
			GameSettings settings = GameSettings.S;
			Player player = GameClient.player;

			if(energyPercent < settings.EnergyCriticalPercent && lowEnergyDebuff == null)
			{
				lowEnergyDebuff = new Debuffs.BlackoutDebuff(BlackoutTypes.DEFAULT, 1f, 10f, 0f, 1f, null, false);
				lowEnergyDebuff.IsIsolated = true;
				lowEnergyDebuff.LastingForever = true;
				player.PlayerData.ApplyDebuff(lowEnergyDebuff);
			}
			else if(energyPercent >= settings.EnergyCriticalPercent && lowEnergyDebuff != null)
			{
				lowEnergyDebuff.Clear(player.PlayerData);
				lowEnergyDebuff = null;
			}
		}
	}

	/// <summary>
	/// When the end time passes, observer mode ends, the weapon saved before it is reselected if
	/// its index is above 0, and the index resets to -1. Before that, the strength factor stays at
	/// 1 until the last observerModeFadeTime seconds and then falls linearly: 4 s left of a 10 s
	/// fade gives 0.4.
	/// </summary>
	private void updateObserverMode(float currentTime, Player player, GameSettings settings)
	{
		if(IsObserverMode)
		{
			if(currentTime >= player.PlayerData.ObserverModeEndTime)
			{
				player.PlayerData.ObserverModeEndTime = -1f;
				IsObserverMode = false;

				if(player.PlayerData.WeaponIndexBeforeObserverMode > 0)
					PlayerWeaponsComponent.StartCoroutine(PlayerWeaponsComponent.SelectWeapon(player.PlayerData.WeaponIndexBeforeObserverMode, true, null));

				player.PlayerData.WeaponIndexBeforeObserverMode = -1;

				if(g != null)
					g.OnObserverModeChanged();
			}
			else
			{
				float timeLeft = player.PlayerData.ObserverModeEndTime - currentTime;
				float observerModeFactor = timeLeft <= observerModeFadeTime ? timeLeft / observerModeFadeTime : 1f;

				if(g != null)
					g.SetObserverModeFactor(observerModeFactor);
			}
		}
	}

	/// <summary>
	/// Thunder has no fade: it stops as soon as its end time is reached.
	/// </summary>
	private void updateThunderAndLightningEffect(Player player)
	{
		if(bThunderAndLightning && Time.time >= player.PlayerData.ThunderEffectEndTime)
			StopThunderAndLightning();
	}

	private void updateRainEffect(Player player)
	{
		if(bRaining)
		{
			if(Time.time >= player.PlayerData.RainEffectEndTime)
				StopRain();
			else
			{
				float timeLeft = 0f;
				float timePassed = 0f;

				// Drops are rechecked every 0.1 s and only when effects are allowed. They play
				// with at least 1 s of rain left and no building within 100 units straight above.
				if(globalPlayerData.Settings.AllowEffects && rainDropsParticleSystem != null && Time.time >= nextRainDropsCheckTime)
				{
					bool bShouldPlayRainDropsEffect = player.PlayerData.RainEffectEndTime - Time.time >= 1f;
					if(bShouldPlayRainDropsEffect)
					{
						LayerMask allExceptGlass = (LayerMask)1024;
						RaycastHit hit;
						bShouldPlayRainDropsEffect = !(Physics.Raycast(CachedTransform.position, Vector3.up, out hit, 100f, allExceptGlass.value) && hit.collider.name.ToLower().Contains("building"));
					}

					if(bShouldPlayRainDropsEffect != bRainDropEffectIsPlaying)
					{
						if(bShouldPlayRainDropsEffect)
							rainDropsParticleSystem.Play();
						else
							rainDropsParticleSystem.Stop(true);

						bRainDropEffectIsPlaying = bShouldPlayRainDropsEffect;
					}

					nextRainDropsCheckTime = Time.time + 0.1f;
				}

				// The rain object follows the camera horizontally but keeps its own height.
				if(rainTransform != null && mainCamTransform != null)
				{
					Vector3 rainPosition = mainCamTransform.position;
					rainPosition.y = rainTransform.position.y;

					rainTransform.position = rainPosition;
				}

				if(rainController != null)
				{
					float rainVolumeFactor = 1f;

					timeLeft = player.PlayerData.RainEffectEndTime - Time.time;
					timePassed = Time.time - player.PlayerData.RainEffectStarTime;

					// Fade-out wins over fade-in when both apply. End in 3 s with a 6 s fade-out
					// gives 0.5, which halves both the sound volume and each system's particle
					// limit.
					if(timeLeft <= player.PlayerData.RainFadeOutTime)
						rainVolumeFactor = timeLeft / player.PlayerData.RainFadeOutTime;
					else if(timePassed <= player.PlayerData.RainFadeInTime)
						rainVolumeFactor = timePassed / player.PlayerData.RainFadeInTime;

					rainController.SetRainSoundVolumeFactor(rainVolumeFactor);

					int defaultParticlesLimit = rainController.MaxParticlesLimit;
					for(int i = 0; i < rainController.RainParticleSystems.Length; i++)
						rainController.RainParticleSystems[i].maxParticles = Mathf.RoundToInt(defaultParticlesLimit * rainVolumeFactor);
				}
			}
		}

	}

	/// <summary>
	/// Scales hit points directly with no MaxHP clamp and no death check: 80 × 0.5 = 40.
	/// </summary>
	public void MulCurHP(float amount)
	{
		hitPoints *= amount;

		if(HUD.Instance != null)
			HUD.Instance.UpdateHealth();
		
		if(UIStatusBar.Instance != null)
			UIStatusBar.Instance.UpdateHealth();
	}

	/// <summary>
	/// Stops movement and ends insanity, crafting and placement, then remembers the current weapon
	/// for after observer mode. Outside suicide and TUTORIAL it opens the resurrection window;
	/// otherwise it goes straight to embraceDeath.
	/// </summary>
	private void Die(DeathReason reason, bool bSuicide = false)
	{
		bDying = true;
		LastDeathReason = reason;
		HasPlayerCommitedSuicide = bSuicide;

		if(!FPSWalkerComponent.drowning)
			AudioSource.PlayClipAtPoint(die, mainCamTransform.position);
		else
			AudioSource.PlayClipAtPoint(dieDrown, mainCamTransform.position);

		//--- Player death handler
		FPSWalkerComponent.inputX = 0f;
		FPSWalkerComponent.inputY = 0f;
		FPSWalkerComponent.cancelSprint = true;

		WeaponBehavior.HideWeapon = false;
		FPSGestures.AreGesturesBlocked = false;

        if (bInsane)
        {
            bInsane = false;
            knockDownRecoveryTime = 0f;
        }

		if(CraftController.Instance != null)
			CraftController.Instance.CraftCancelButton.onClickAction(CraftController.Instance.CraftCancelButton);

		if(PlaceholderPlacementController.Instance != null)
			PlaceholderPlacementController.Instance.CancelPlacementButton.onClickAction(PlaceholderPlacementController.Instance.CancelPlacementButton);

		// Index 0 is stored as -1, which updateObserverMode treats as no weapon to reselect.
		GameClient.player.PlayerData.WeaponIndexBeforeObserverMode = PlayerWeaponsComponent.currentWeapon > 0 ? PlayerWeaponsComponent.currentWeapon : -1;

		List<Item> resurrectionItemsList = GameClient.player.Inventory.GetItemsByType(Item.Types.RESURRECTION);
		if(!bSuicide && globalPlayerData.CurrentGameMode != CommonNetwork.GameModes.TUTORIAL)
		{
			GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
			deathFade = obj.GetComponent<LevelLoadFade>();
			deathFade.FadeAndLoadLevel(Color.black, 2f, false, string.Empty, true);

			IronsightsComponent.enabled = false;
			IronsightsComponent.VerticalBob.enabled = false;
			IronsightsComponent.HorizontalBob.enabled = false;
			PlayerWeaponsComponent.gameObject.SetActive(false);

			// The body is frozen in place and rotation until Arise restores the constraints.
			rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ;
			
			// Picks a resurrection item that needs no activation. One with activations left ends
			// the search; otherwise the last eligible item found is kept.
			Item resurrectionItem = null;

			if(resurrectionItemsList != null)
			{
				for(int i = 0; i < resurrectionItemsList.Count; i++)
				{
					if(resurrectionItemsList[i].RequiresActivation)
						continue;

					resurrectionItem = resurrectionItemsList[i];
					if(resurrectionItemsList[i].ActivationsCount > 0)
						break;	// Default item already exists, no need to check other items.
				}
			}

			bool bShouldShowAnAd = false;

			string resurrectionTime = string.Empty;
			if(GameClient.AreAdsAllowed)
			{
				TimeSpan timeSpan = TimeSpan.Zero;
				// An ad is offered only with synced server time, initialized ads, client
				// permission and the player's ad cooldown met. A pending cooldown shows its
				// remaining hours under the message.
				bShouldShowAnAd = Useful.WasServerTimeEverSyncked() && GameLauncher.IsUnityAdsInitialized && GameClient.S.CanShowAdvertisement(true) && GameClient.player.PlayerData.CanShowAd(AdActionTypes.RESURRECTION, out timeSpan);
				if(!bShouldShowAnAd && timeSpan != TimeSpan.Zero)
					resurrectionTime = string.Format(Locale.Instance.Get("UI/Resurrection/AdRefreshTime"), timeSpan.Hours.ToString());
			}

			ResurrectionWindowSettings settings = new ResurrectionWindowSettings();
			settings.Message = Locale.Instance.Get(Useful.GetCurrentMapType() == MapTypes.PRIMARY ? "UI/Resurrection/Message_STORY1" : "UI/Resurrection/Message");
			settings.BottomMessage = resurrectionTime;
			settings.AllowCloseButton = false;
			settings.InputBlockingTime = 1f;

			if(resurrectionItem != null)
			{
				settings.LeftButtonText = Locale.Instance.Get("UI/Global/Cancel");
				settings.RightButtonText = Locale.Instance.Get("UI/Inventory/UseItem");
				settings.OnRightButtonClick = () =>
					{
						resurrectionItem.Amount--;
						ressurrectPlayer(reason, bSuicide, true);
					};

				settings.OnLeftButtonClick = () =>
				{
					embraceDeath(reason, bSuicide);
				};

				settings.OnCloseButtonClick = settings.OnLeftButtonClick;
			}
			else
			{
				settings.UseLeftTextureButton = true;

				if(bShouldShowAnAd)
				{
					settings.UseLeftTextureButton = true;
					settings.CenterLeftTexture = true;
					settings.LeftTextureButtonIconPath = "Info";
					settings.LeftTextureButtonIconName = "TV";
					settings.CloseWindowOnLeftButtonClick = false;
					settings.OnLeftButtonClick = () =>
						{
							Useful.ShowAdvertisement(true, () =>
								{
									UIWindowsManager.OnAnimationsEnd = () =>
									{
										DateTime serverTime = Useful.GetCurrentTime();
										GameClient.player.PlayerData.NextResurrectionAdTime = serverTime.AddHours(GameSettings.S.AdCooldownResurrectionHours);
										ressurrectPlayer(reason, bSuicide, true);

										AnalyticsEventsManager.TrackAdEvent(AdEventTypes.RESURRECTION, AdEventStatusTypes.AD_SHOWN);
									};
									UIWindowsManager.CloseWindow(UIWindowsManager.GetOpenedWindow<ResurrectionWindow>(), UIWindow.AnimationTypes.FADE_AND_SCALE, false);
								}, bSkipped =>
									{
										if(bSkipped)
										{
											UIWindowsManager.OnAnimationsEnd = () =>
											{
												embraceDeath(reason, bSuicide);
											};
											UIWindowsManager.CloseWindow(UIWindowsManager.GetOpenedWindow<ResurrectionWindow>(), UIWindow.AnimationTypes.FADE_AND_SCALE, false);

											AnalyticsEventsManager.TrackAdEvent(AdEventTypes.RESURRECTION, AdEventStatusTypes.AD_CANCELLED);
										}
										else
										{
											UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/NoAdOffer"));
											AnalyticsEventsManager.TrackAdEvent(AdEventTypes.RESURRECTION, AdEventStatusTypes.NO_OFFER);
										}
									});
						};
				}
				else
				{
					settings.LeftTextureButtonIconName = "golden_token";
					settings.LeftButtonText = GameSettings.S.PlayerResurrectionCostInGoldTokens.ToString();
					// The window closes on this button only when enough tokens are held. Otherwise
					// it stays open while the shop opens, and closing the shop rechecks the
					// balance.
					settings.CloseWindowOnLeftButtonClick = globalPlayerData.GoldTokens >= GameSettings.S.PlayerResurrectionCostInGoldTokens;
					settings.OnLeftButtonClick = () =>
						{
							resurrectPlayerWithGoldTokens(GameSettings.S.PlayerResurrectionCostInGoldTokens, reason, bSuicide, settings);
						};
				}

				settings.CloseWindowOnRightButtonClick = false;
				settings.RightButtonText = Locale.Instance.Get("UI/Global/Cancel");
				// Cancel asks for confirmation before accepting death, and the window stays open
				// meanwhile.
				settings.OnRightButtonClick = () =>
					{
						UI.ShowConfirmationMessageBox(Locale.Instance.Get("UI/Messages/DeathConfirmation"), () =>
							{
								embraceDeath(reason, bSuicide);
							});
					};
			}

			// The resurrection window opens once every other window has closed.
			if(UIWindowsManager.IsStackEmpty)
				ResurrectionWindow.Show(settings);
			else
			{
				UIWindowsManager.OnAnimationsEnd = () =>
				{
					ResurrectionWindow.Show(settings);
				};

				UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
			}
		}
		else
		{
			embraceDeath(reason, bSuicide);
		}
	}

	/// <summary>
	/// Too few tokens open the shop on special offers and return false; enough tokens are spent and
	/// the player is resurrected.
	/// </summary>
	private bool resurrectPlayerWithGoldTokens(int cost, DeathReason reason, bool bSuicide, ResurrectionWindowSettings settings)
	{
		if(globalPlayerData.GoldTokens < cost)
		{
			ShopWindow.RequestedFilter = ShopWindow.Filters.SPECIAL_IAP_ITEMS;
			ShopWindow.SpecialShopMode = true;
			ShopWindow.OnClosed = () =>
			{
				settings.CloseWindowOnLeftButtonClick = globalPlayerData.GoldTokens >= cost;
			};

			UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
			return false;
		}

		globalPlayerData.SpendCurrency(CommonNetwork.CurrencyType.GOLD_TOKENS, cost, CommonNetwork.CurrencyChangeReason.CONTINUE);
		ressurrectPlayer(reason, bSuicide, true);
		return true;
	}

	/// <summary>
	/// When the player-level resurrection fails, the death proceeds normally through embraceDeath.
	/// </summary>
	private void ressurrectPlayer(DeathReason reason, bool bSuicide, bool bPremiumResurrection = false)
	{
		if(!GameClient.player.ResurrectPlayer(bPremiumResurrection, 0))
			embraceDeath(reason, bSuicide);
		else
		{
			bDying = false;
			Agression.ForgetAllSounds();	// To avoid monsters standing next to the player being already mad at him.
		}
	}

	/// <summary>
	/// Shows the delayed death box right away if no window is open, otherwise after all windows
	/// finish closing.
	/// </summary>
	private void embraceDeath(DeathReason reason, bool bSuicide)
	{
		if(UIWindowsManager.IsStackEmpty)
			showDelayedDeathBox(reason, bSuicide);
		else
		{
			UIWindowsManager.OnAnimationsEnd = () =>
			{
				showDelayedDeathBox(reason, bSuicide);
			};

			UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
		}
	}

	/// <summary>
	/// Starts an 8-second fade, knocks the player down, blocks input, hides the weapon and slows
	/// time. Update takes over from deathBoxShowTime.
	/// </summary>
	private void showDelayedDeathBox(DeathReason reason, bool bSuicide)
	{
		GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
		delayedDeathFade = obj.GetComponent<LevelLoadFade>();
		delayedDeathFade.FadeAndLoadLevel(Color.black, 8f, false, string.Empty, true);

		IsKnockedDown = true;
		UI.IsInputBlocked = true;
		WeaponBehavior.HideWeapon = true;

		Time.timeScale = DeathTimeScale;
		deathBoxShowTime = Time.realtimeSinceStartup + DeathDuration;
	}

	/// <summary>
	/// STORY2 skips ProcessPlayerDeath and returns to the menu when the death window closes. Other
	/// modes process the death first, then resurrect in story modes or restart the game otherwise.
	/// </summary>
	private void showDeathBox(DeathReason reason, bool bSuicide)
	{
		bDying = false;
		WeaponBehavior.HideWeapon = false;

		bool bIsStoryMode = globalPlayerData.IsStoryMode();

		if(globalPlayerData.CurrentGameMode == CommonNetwork.GameModes.STORY2)
		{
			FPSGestures.AreGesturesBlocked = false;
			DeathWindow.OnClosed = () =>
				{
					Useful.ReturnToGameMenu();
				};
		}
		else
		{
			ProcessPlayerDeath(reason, bSuicide, bOnQuit: false);

			if(bIsStoryMode)
			{
				DeathWindow.OnClosed = () =>
				{
					ressurrectPlayer(reason, bSuicide, bPremiumResurrection: false);
				};
			}
			else
			{
				DeathWindow.OnClosed = () =>
				{
					GameClient.player.RestartGame(true);
				};
			}
		}

		// Suicide never opens the death window. Non-suicide story deaths run the closing callback
		// at once, so resurrection follows without a window; other modes open DeathWindow.
		if(bSuicide)
		{
			if(globalPlayerData.IsStoryMode())
				UI.ShowStoryModeRevivalChoiceWindow(true);
			else
				Useful.ReturnToGameMenu();
		}
		else
		{
			if(globalPlayerData.IsStoryMode())
			{
				ObserverModeRequested = true;

				if(DeathWindow.OnClosed != null)
				{
					DeathWindow.OnClosed();
					DeathWindow.OnClosed = null;
				}
			}
			else
				UIWindowsManager.OpenWindow<DeathWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
		}
	}

	/// <summary>
	/// Records the death, drops the inventory outside story modes, clears debuffs and radiation and
	/// updates statistics. Non-story deaths save helper state and mark the player dead; story
	/// deaths apply the penalty instead.
	/// </summary>
	public void ProcessPlayerDeath(DeathReason reason, bool bSuicide, bool bOnQuit)
	{
		bool bIsStoryMode = globalPlayerData.IsStoryMode();

		DeathDescription deathDescription = new DeathDescription();
		deathDescription.Reason = reason;
		deathDescription.DTime = DateTime.Now;
		deathDescription.Position = CachedTransform.position;
		GameClient.player.Die(GameClient.player.LoadedLocationID, deathDescription, !bIsStoryMode);
		// Outside the story modes the inventory stays behind in a bag where the player fell, kept until recovered.
		if(!bIsStoryMode)
		{
			// The dropped inventory is saved under its ServerID, the same index Start later reads
			// back for offline recovery.
			DroppedItemsStorage droppedInventory = dropInventoryItems();
			if(droppedInventory != null)
				saveDroppedInventory(droppedInventory, GetDroppedInventoryFileName(droppedInventory.ServerID));
		}

		ProcessOverweightDebuff();	// Player might be dead and inventory can be cleared.
		GameClient.player.tasksManager.OnPlayerDeath();

		GameClient.player.PlayerData.myDebuffsController.ClearDebuffs(bIsStoryMode);
		GameClient.player.PlayerData.RadiationLevel = 0f;
		if(HUD.Instance != null)
			HUD.Instance.ResetPopupMessages();

		if(globalPlayerData.IsSurvivalMode())
		{
			globalPlayerData.ResetPurchasedForVirtualCurrencyIAPContainers(globalPlayerData.CurrentGameMode);
			GameClient.player.PlayerData.IsInPurgatory = true;
		}

		GameClient.player.PlayerData.LastPlaythroughSkillsPoints = GameClient.player.PlayerStatistics.CurrentPlaythroughSkillsPoints;
		// Days survived count completed days: dying on day 6 records 5.
		GameClient.player.PlayerData.LastPlaythroughSurvivedDays = GameClient.player.PlayerData.Day - 1;

		if(!bIsStoryMode)
		{
			helperState.ProcessPlayerDeath();
			saveHelperState();

			IsDead = true;
			bPlayerDied = true;
		}

		// Suicides are excluded from every death counter, and the global data is saved right after
		// counting.
		if(!bSuicide)
		{
			globalPlayerData.DeathsCount++;
			switch(globalPlayerData.CurrentGameMode)
			{
				case CommonNetwork.GameModes.STORY:
					globalPlayerData.Story1ModeCurrentDeathsCount++;
					break;

				case CommonNetwork.GameModes.STORY2:
					globalPlayerData.Story2ModeCurrentDeathsCount++;
					break;

				case CommonNetwork.GameModes.TUTORIAL:
					globalPlayerData.TutorialModeCurrentDeathsCount++;
					break;
			}

			globalPlayerData.SaveData();

			GameClient.player.PlayerStatistics.TotalDeathsCount++;
		}

		FPSGestures.AreGesturesBlocked = false;
		bulletTimeActive = false;

		// When quitting, the story penalty is applied and the player is resurrected at once, so
		// the saved state is already revived.
		if(bIsStoryMode)
		{
			ApplyDeathPenalty(bOnQuit);

			if(bOnQuit)
				ressurrectPlayer(reason, bSuicide, bPremiumResurrection: false);
		}
	}

	/// <summary>
	/// Moves the player to the best resurrection zone and wears down items at home and in default
	/// warehouses. It also puts out every fire, spawner and trap and forfeits pooled skill points.
	/// </summary>
	private void ApplyDeathPenalty(bool bOnQuit)
	{
		Player player = GameClient.player;
		ResurrectionZone resurrectionZone = ResurrectionZone.GetOptimalZone();

		if(resurrectionZone != null)
		{
			Vector3 destination = resurrectionZone.transform.position;
			Instance.TeleportToPosition(destination);

			// Chunks near the destination are loaded unless the game is quitting.
			if(!bOnQuit && GridStreaming.S != null)
				GridStreaming.S.LoadChunksNearPoint(destination);
		}

		// The weapons object is active only while durability is lowered, then switched off again.
		PlayerWeaponsComponent.gameObject.SetActive(true);

		// Expiring items skip StandaloneDeathPenaltyItemsExpirationHours game hours in real
		// seconds; others lose the configured percentage of durability.
		float expirationTime = DayController.GHoursToRSeconds(GameSettings.S.StandaloneDeathPenaltyItemsExpirationHours);
		float durabilityCost = GameSettings.S.StandaloneDeathPenaltyItemsDurabilityCostPercent / 100f;

		LowerItemsDurability(player.Inventory, expirationTime, durabilityCost);

		for(int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++)
		{
			WarehouseTrigger warehouseConstruction = WarehouseTrigger.AllWarehouses[i];
			ItemsStorage inventory = warehouseConstruction.Warehouse;

			if(inventory == null || warehouseConstruction.Type != WarehouseTrigger.Types.DEFAULT)
				continue;

			LowerItemsDurability(inventory, expirationTime, durabilityCost);
		}

		PlayerWeaponsComponent.gameObject.SetActive(false);

		foreach(Campfire campfire in Campfire.AllCampfires)
		{
			if(campfire.IsActive)
				campfire.Extinguish();
		}

		foreach(Fireplace fireplace in Fireplace.AllFireplaces)
		{
			if(fireplace.IsActive)
				fireplace.Extinguish();
		}

		foreach(SpawnerConstruct spawnerConstruct in SpawnerConstruct.AllSpawnerConstructs)
			spawnerConstruct.Extinguish();

		foreach(Stove stove in Stove.AllStoves)
		{
			if(stove.IsActive)
				stove.Extinguish();
		}

		foreach(TrapTrigger trap in TrapTrigger.AllTraps)
			trap.Extinguish();

		player.PlayerData.PooledSkillPoints = 0;

		// Creature health is reset only when the game continues.
		if(!bOnQuit)
			CharacterDamage.ResetHealth();
	}

	/// <summary>
	/// Items with remaining activations, non-sellable items without activation, premium items and
	/// the exception are kept; every other item gets amount 0. Removing the equipped weapon also
	/// clears the weapon saved for observer mode.
	/// </summary>
	private void removeNonCriticalItemsFromStorage(ItemsStorage itemsStorage, Item exception = null, Item equippedWeapon = null)
	{
		itemsStorage.Lock();

		List<Item> items = itemsStorage.GetItemsListAccess();
		for(int i = 0; i < items.Count; i++)
		{
			Item item = items[i];

			if((item.ActivationsCount > 0 && !item.RequiresActivation) || // Item is important.
				(!item.IsSellable && !item.RequiresActivation) ||
				item.IsPremium ||
				item == exception)
				continue;

			if(equippedWeapon != null && item.ID == equippedWeapon.ID)
			{
				GameClient.player.PlayerData.WeaponIndexBeforeObserverMode = -1;
				equippedWeapon = null;
			}

			item.Amount = 0;
			i--;
		}

		itemsStorage.Unlock();
	}

	/// <summary>
	/// Premium items and equipped armor or weapons (nonzero SlotID) are spared. Candidates are
	/// collected into tempItemsList before any item changes, and the list is cleared afterward for
	/// reuse.
	/// </summary>
	public void LowerItemsDurability(ItemsStorage itemsStorage, float expirationTime, float durabilityCost)
	{
		List<Item> items = itemsStorage.GetItemsListAccess();
		
		for(int i = 0; i < items.Count; i++)
		{
			Item item = items[i];

			if(item.IsPremium || (item.SlotID != 0 && (item.Type == Item.Types.ARMOR || item.Type == Item.Types.WEAPON)))
				continue;

			if(item.Expires || item.CanLowerDurability())
				tempItemsList.Add(item);
		}

		for(int i = 0; i < tempItemsList.Count; i++)
		{
			Item item = tempItemsList[i];

			if(item.Expires)
				item.OnTimeSkipped(expirationTime);
			else
				item.LowerDurability(durabilityCost);
		}

		tempItemsList.Clear();
	}

	/// <summary>
	/// Resets debuffs, radiation and characteristics, then recomputes overweight from scratch.
	/// Health, morale and satiation are restored, along with protection, weapons, physics and the
	/// radiation debuff. It ends by entering observer mode.
	/// </summary>
	public void Arise(bool bPremiumResurrection)
	{
		Player player = GameClient.player;
		player.PlayerData.myDebuffsController.ClearDebuffs(globalPlayerData.IsStoryMode());
		player.PlayerData.RadiationLevel = 0f;
		player.PlayerData.ResetCharacteristics();
		overweightDebuff = null;
		ProcessOverweightDebuff();

		// MaxHP 120 at 30% gives 36 hit points.
		hitPoints = Mathf.Round(player.PlayerData.MaxHP * (GameSettings.S.PlayerHitPointsAfterResurrection / 100f));
		// Morale and satiation are both set to 50 by passing the difference from their current
		// values.
		player.PlayerData.ChangeMorale(-player.PlayerData.Morale + 50f, DeathReason.UNKNOWN);
		player.PlayerData.ChangeSatiation(-player.PlayerData.Satiation + 50f, DeathReason.UNKNOWN);

		HUD hud = HUD.Instance;
		hud.Visible = true;
		hud.UpdateHealth();

		IsInvulnerable = true;
		IsKnockedDown = false;

		IronsightsComponent.enabled = true;
		IronsightsComponent.VerticalBob.enabled = true;
		IronsightsComponent.HorizontalBob.enabled = true;
		PlayerWeaponsComponent.gameObject.SetActive(true);

		// Fly mode keeps the vertical position frozen; otherwise every constraint set by Die is
		// lifted.
		rigidbody.constraints = FPSWalkerComponent.flyMode ? RigidbodyConstraints.FreezePositionY : RigidbodyConstraints.None;
		FPSWalkerComponent.SmoothMouseLookComponent.enabled = true;

		if(deathFade != null)
		{
			deathFade.FadeIn(2f);
			deathFade = null;
		}

		hud.ClearPainEffects();

		Debuffs.RadiationDamage radiationDebuff = new Debuffs.RadiationDamage(0f, null, 0f, 100f, 0f, 0.5f, false);
		radiationDebuff.LastingForever = true;
		radiationDebuff.IsIsolated = true;
		player.PlayerData.myDebuffsController.ApplyDebuff(radiationDebuff);

		// Premium resurrection gets the full observer duration plus one second; others get 10
		// seconds.
		player.PlayerData.ObserverModeEndTime = Time.time + (bPremiumResurrection ? DayController.GHoursToRSeconds(GameSettings.S.ObserverModeDuration) + 1f : 10f);
		ObserverModeRequested = false;
		IsObserverMode = true;

		if(g != null)
			g.OnObserverModeChanged();
	}

	/// <summary>
	/// Never out of bounds in a puddle. Otherwise a downward ray from mid-height that hits nothing
	/// on mask 1024 within PlayerOutOfBoundsCheckRayDistance means out.
	/// </summary>
	private bool isPlayerOutOfBounds()
	{
		if(IsInPuddle)
			return false;

		Vector3 start = CachedTransform.position + Vector3.up * Collision.height * 0.5f;
		LayerMask allToIgnore = (LayerMask)1024;

		return !Physics.Raycast(start, Vector3.down, GameSettings.S.PlayerOutOfBoundsCheckRayDistance, (int)allToIgnore);
	}

	/// <summary>
	/// Casts 100 units down from 50 above against mask 1040 and reports water only when the first
	/// hit is on layer 4, so another masked collider above the water hides it.
	/// </summary>
	private bool IsWater(Vector3 position, out RaycastHit hitInfo)
	{
		LayerMask allComplicated = (LayerMask)1040;

		if(Physics.Raycast(position + Vector3.up * 50f, Vector3.down, out hitInfo, 100f, (int)allComplicated))
			return hitInfo.collider.gameObject.layer == 4;

		return false;
	}

	// Returns 0f when waterDepth >= GameSettings.S.WaterMaxDepth, 1f otherwise.
	public float GetWaterSpeedModifier(Vector3 position, out bool bInWater, out bool bInPuddle, out float waterDepth, ref WaterFreeZoneTrigger.ZoneTypes zoneType)
	{
		waterDepth = 0f;

		RaycastHit waterHit = new RaycastHit();
		// On a bridge there is no water and no puddle.
		bool bPlayerCanSwim = BridgeTrigger.IsAnyBridgeEntered();

		// The primary map always takes the water path. Elsewhere only players outside a water-free
		// zone do, and the zone check, when it runs, fills zoneType.
		if(!bPlayerCanSwim && (Useful.GetCurrentMapType() == MapTypes.PRIMARY || !WaterFreeZoneTrigger.IsPlayerInWaterFreeZone(out zoneType)))
		{
			bInWater = IsWater(position, out waterHit);
			bInPuddle = false;

			// Depth is the distance from the water surface down to ground or terrain.
			if(bInWater && Physics.Raycast(waterHit.point, Vector3.down, out waterHit, 100f, (1 << 10) | (1 << 0)))	// 10 - ground, 0 - default (Terrains).
			{
				waterDepth = waterHit.distance;
				return waterHit.distance >= GameSettings.S.WaterMaxDepth ? 0f : 1f;
			}
		}
		else
		{
			bInWater = false;
			// Inside a water-free zone, water under the player counts as a puddle, and puddles
			// never slow movement.
			bInPuddle = !bPlayerCanSwim && IsWater(position, out waterHit);
		}

		return 1f;
	}

	/// <summary>
	/// Reuses the death fade to load the purgatory scene when one exists; otherwise a new fade does
	/// it.
	/// </summary>
	public void ReturnToBase()
	{
		if(deathFade != null)
		{
			deathFade.LoadLevel("purgatory");
			deathFade = null;
		}
		else
		{
			GameObject obj = (GameObject)Instantiate(levelLoadFadeObj);
			obj.GetComponent<LevelLoadFade>().FadeAndLoadLevel(Color.black, 2f, false, "purgatory", false);
		}
	}

	public void OnPickedDroppedItems()
	{
		SynchronizeWeapons();
	}

	public void SynchronizeWeapons()
	{
		PlayerWeapons playerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		playerWeaponsComponent.SynchronizeWeapons(true);
	}

	public void ResetWeapons()
	{
		PlayerWeapons playerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		playerWeaponsComponent.ResetWeapons();
	}

	/// <summary>
	/// Null selects weapon index 0. Otherwise every weapon entry from index 1 holding this item is
	/// selected, unless bCheckIfAlreadySelected finds it already current.
	/// </summary>
	public void SwitchWeapon(WeaponItem weaponItem, bool bCheckIfAlreadySelected = false)
	{
		PlayerWeapons playerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		if(weaponItem == null)
			playerWeaponsComponent.StartCoroutine(playerWeaponsComponent.SelectWeapon(0, false, null));
		else
		{
			for(int i = 1; i < playerWeaponsComponent.weaponOrder.Length; i++)
			{
				WeaponBehavior weaponBehavior = playerWeaponsComponent.weaponOrder[i];
				if(weaponBehavior.WeaponItem == weaponItem)
				{
					if(bCheckIfAlreadySelected && weaponBehavior.weaponNumber == playerWeaponsComponent.currentWeapon)
						return;

					playerWeaponsComponent.StartCoroutine(playerWeaponsComponent.SelectWeapon(weaponBehavior.weaponNumber, false, null));
				}
			}
		}
	}

	/// <summary>
	/// Index 0 is skipped, as in SwitchWeapon, so only weapons tied to items are matched.
	/// </summary>
	public WeaponBehavior FindWeapon(WeaponItem weaponItem)
	{
		if(weaponItem == null)
			return null;

		PlayerWeapons playerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
		for(int i = 1; i < playerWeaponsComponent.weaponOrder.Length; i++)
		{
			WeaponBehavior weaponBehavior = playerWeaponsComponent.weaponOrder[i];
			if(weaponBehavior.WeaponItem == weaponItem)
				return weaponBehavior;
		}

		return null;
	}

	/// <summary>
	/// Every inventory change refreshes the belt and currencies and recomputes overweight.
	/// </summary>
	private void onPlayerInventoryChanged()
	{
		HUD.Instance.UpdateBelt(false);

		if(UIStatusBar.Instance != null)
		{
			UIStatusBar.Instance.UpdateSoftCurrency();
			UIStatusBar.Instance.UpdateHardCurrency();
		}

		ProcessOverweightDebuff();
	}

	/// <summary>
	/// Notifies tasks, adds statistics and grants book skill points. Items with IDs of 0 or more
	/// are registered as picked, after which the item may be auto-equipped.
	/// </summary>
	public void OnItemPickup(Item item, int amount, bool bShowPickupMessage = true)
	{
		Player player = GameClient.player;
		player.tasksManager.OnItemPickup(item, amount, false);

		player.PlayerStatistics.TotalFoundItems++;
		player.PlayerStatistics.TotalPickedItemsWeight += item.Weight * amount;

		if(item.Type == Item.Types.BOOK)
		{
			BookItem bookItem = (BookItem)item;
			if(bookItem.SkillPoints > 0)
				player.PlayerData.AddSkillPoints(bookItem.SkillPoints, CommonNetwork.CurrencyChangeReason.DAY_BONUS, true, true);
		}

		bool bIsWeapon = item.Type == Item.Types.WEAPON;
		if(item.ID >= 0)
		{
			if(bIsWeapon)
				player.PlayerStatistics.RegisterPickedWeapon(item.ID);
			else
				player.PlayerStatistics.RegisterPickedItem(item.ID);
		}

		if(bShowPickupMessage)
			UI.ShowPickedItemPopupMessage(item.ID, amount);

		player.AutoEquipItem(item);
	}

	/// <summary>
	/// Only the first characteristic is shown, as "title : value" when it has a value.
	/// </summary>
	public void ShowPopupDebuff(Debuffs.BaseDebuff deb)
	{
		if(AreDebuffPopupsBlocked)
			return;

		BetterList<ItemCharacteristic> debuffsList = new BetterList<ItemCharacteristic>();
		deb.GetCharacteristics(ref debuffsList);

		if(debuffsList.size > 0)
		{
			string title = debuffsList[0].Title;

			if(debuffsList[0].Value.Length > 0)
				title += " : " + debuffsList[0].Value;

			if(HUD.Instance != null)
				HUD.Instance.ShowPopupMessage(title, 1f, UIColors.Instance.DebuffMessageColor);
		}
	}

	public void ShowPopupDamage(float amount, Debuffs.DamageType type)
	{
		string popupText;
		Color color;
		if(amount > 0)
		{
			// Type 255 maps to the NOTYPE text key. Negative amounts show as healing with the sign
			// removed.
			string typeKey = type == (Debuffs.DamageType)255 ? "NOTYPE" : type.ToString();
			popupText = Locale.Instance.Get("UI/Characteristics/Debuffs/" + typeKey + "Damage") + " " + Mathf.RoundToInt(amount);
			color = UIColors.Instance.DamageMessageColor;
		}
		else
		{
			popupText = Locale.Instance.Get("UI/Characteristics/Debuffs/Healing") + " " + Mathf.RoundToInt(-amount);
			color = UIColors.Instance.HealingMessageColor;
		}

		if(HUD.Instance != null)
			HUD.Instance.ShowPopupMessage(popupText, 1f, color);
	}

	/// <summary>
	/// Belt slots 0 to 6 map to the seven UseBeltSlot hotkeys; any other index returns
	/// KeyCode.Question.
	/// </summary>
	public KeyCode GetSlotInteractionHotKey(int slotIndex)
	{
		KeyCode hotKey = KeyCode.Question;

		// globalPlayerData is fetched lazily, so this works even before Awake.
		if(globalPlayerData == null)
			globalPlayerData = GlobalPlayerData.S;

		switch(slotIndex)
		{
			case 0:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot1.Code;
				break;

			case 1:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot2.Code;
				break;

			case 2:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot3.Code;
				break;

			case 3:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot4.Code;
				break;

			case 4:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot5.Code;
				break;

			case 5:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot6.Code;
				break;

			case 6:
				hotKey = globalPlayerData.HotKeySettings.UseBeltSlot7.Code;
				break;
		}

		return hotKey;
	}

	public bool CanPickObject(out PickupObject pickupObject, out Throwable throwableObject)
	{
		pickupObject = currentPickupObject;
		throwableObject = currentThrowableObject;

		return currentPickupObject != null || currentThrowableObject != null;
	}

	public bool CanInteractWithConstruction(out IInteractiveEntity interactiveEntity)
	{
		interactiveEntity = currentInteractiveEntity;
		return bCanInteractWithConstruction;
	}

	public bool CanInteractWithPuddle()
	{
		return bCanInteractWithPuddle;
	}

	public void ResetCurrentInteractiveEntity()
	{
		currentInteractiveEntity = null;
	}

	public bool IsOverweight()
	{
		return (overweightDebuff != null);
	}

	/// <summary>
	/// Capacity is StrengthValue * 1000. Speed is 0.9 raised to round((weight / capacity - 1) *
	/// 20): strength 10 and weight 12000 give 0.9^4 ≈ 0.66. From 44 steps, about 3.2 times
	/// capacity, the factor is below 0.01 and becomes 0.
	/// </summary>
	public void ProcessOverweightDebuff()
	{
		// Stays disabled until Start clears the flag, so calls during loading are ignored.
		if(bDisableOverweightDebuffUpdate)
			return;

		if(GameClient.player.Inventory.CurrentWeight > GameClient.player.PlayerData.StrengthValue * 1000f && !DisableOverweight)
		{
			// Just over capacity rounds to 0 steps, giving factor 1: the debuff exists and
			// IsOverweight is true, but speed is unchanged.
			float speedFactor = Mathf.Pow(0.9f, Mathf.Round((GameClient.player.Inventory.CurrentWeight / (GameClient.player.PlayerData.StrengthValue * 1000f) - 1f) * 20f));
			if(speedFactor < 0.01f)
				speedFactor = 0f;

			// The warning is shown once per overweight stretch. A factor of 0 stops the highlight
			// and re-arms the warning.
			if(!bReportedOverweight && speedFactor != 0f)
			{
				if(HUD.Instance != null)
				{
					HUD.Instance.ShowPopupMessage(Locale.Instance.Get("UI/Overweight"), 3f, UIColors.Instance.CriticalPlayerMoraleColor);
					HUD.Instance.PlayInventoryButtonAnimation();
				}

				bReportedOverweight = true;
			}
			else if(bReportedOverweight && speedFactor == 0f)
			{
				bReportedOverweight = false;
				stopInventoryButtonHilight();
			}

			if(speedFactor == 0f)
				stopInventoryButtonHilight();
			else
				hilightInventoryButton();

			// The debuff is created once and upgraded afterwards; dropping back under capacity
			// clears it and the warning state.
			if(overweightDebuff == null)
			{
				overweightDebuff = new Debuffs.SlowdownDebuff(speedFactor, 10000f, 0f, 0.3f, null, false);
				overweightDebuff.IsIsolated = true;
				overweightDebuff.LastingForever = true;
				GameClient.player.PlayerData.ApplyDebuff(overweightDebuff);
			}
			else
				overweightDebuff.UpgradeDebuff(speedFactor);
		}
		else
		{
			stopInventoryButtonHilight();

			if(overweightDebuff != null)
			{
				overweightDebuff.Clear(GameClient.player.PlayerData);
				overweightDebuff = null;
				bReportedOverweight = false;
			}
		}

		if(HUD.Instance != null)
			HUD.Instance.UpdateWeight(overweightDebuff != null);
	}

	/// <summary>
	/// Adds a 3-second highlight if none is showing and schedules the next one
	/// InventoryOverweightIndicationPeriod + 3 s later, which Update picks up.
	/// </summary>
	private void hilightInventoryButton()
	{
		if(nextInventoryButtonHilightTime == 0f || Time.time >= nextInventoryButtonHilightTime)
		{
			if(UIHilight.Instance == null)
			{
				QuestTaskDescriptor.UIHilightTypes hilightType = QuestTaskDescriptor.UIHilightTypes.BOTTOM;
				UIHilight.AddToScene(QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON, hilightType, -1, 3f);
			}

			nextInventoryButtonHilightTime = Time.time + GameSettings.S.InventoryOverweightIndicationPeriod + 3f;
		}
	}

	/// <summary>
	/// Stops the repeat and removes the highlight only if it belongs to the inventory button.
	/// </summary>
	private void stopInventoryButtonHilight()
	{
		nextInventoryButtonHilightTime = 0f;

		if(UIHilight.Instance != null && UIHilight.Instance.HilightedElementType == QuestTaskDescriptor.UIHilightedElementTypes.HUD_INVENTORY_BUTTON)
			UIHilight.RemoveFromScene();
	}

	public DroppedItemsStorage dropInventoryItems()
	{
		return dropInventoryItems(CachedTransform.position, CachedTransform.eulerAngles);
	}

	public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles)
	{
		DroppedItemsStorage droppedInventory = null;

		TaskData recoverInventoryTask;
		// The recover-inventory task is produced but not passed on.
		droppedInventory = GameClient.player.dropInventoryItems(position, eulerAngles, out recoverInventoryTask);
		return droppedInventory;
	}

	/// <summary>
	/// Returns the first of indices 0 to 255 with no file, or 256 when all of them exist.
	/// </summary>
	public int getAvailableDroppedInventoryIndex()
	{
		int i = 0;
		for(; i < 256; i++)
		{
			string fileName = NativePlugin.GetDocumentsDirectory() + GetDroppedInventoryFolder() + "/" + GetDroppedInventoryFileName(i);

			if(!Useful.IsFileExists(fileName))
				return i;
		}

		return i;
	}

	/// <summary>
	/// True only when the file was read and parsed.
	/// </summary>
	private bool loadDroppedInventory(ItemsStorage droppedInventory, string inventoryName)
	{
		return (Useful.LoadFile(GetDroppedInventoryFolder() + "/" + inventoryName,
			delegate(BinaryReader reader)
			{
				return loadDroppedInventory(droppedInventory, reader);
			}) == DeserializationResults.LOADED_DATA);
	}

	/// <summary>
	/// The documents' folder the mode's dropped inventories are kept in: STORY2 files are grouped by map ID, other
	/// modes by mode name.
	/// </summary>
	public static string GetDroppedInventoryFolder()
	{
		CommonNetwork.GameModes gameMode = GlobalPlayerData.S.CurrentGameMode;
		return (gameMode == CommonNetwork.GameModes.STORY2) ? MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID) : gameMode.ToString();
	}

	/// <summary>
	/// Names depend on the loaded level and index: index 3 on level L1 gives L1_droppedItems.bin_3.
	/// </summary>
	public static string GetDroppedInventoryFileName(int index)
	{
		return Application.loadedLevelName + "_droppedItems.bin" + "_" + index;
	}

	private bool loadHelperState()
	{
		return (Useful.LoadFile(helperStateName,
			delegate(BinaryReader reader)
			{
				return processHelperStateLoading(helperState, reader);
			}) == DeserializationResults.LOADED_DATA);
	}

	public void SaveHelperData()
	{
		if(ForbidPlayerDataSave)
			return;

		saveHelperState();
	}

	public void LoadHelperData()
	{
		loadHelperState();
	}

	/// <summary>
	/// Always true, so the load result depends only on Useful.LoadFile; both load helpers work this
	/// way.
	/// </summary>
	private bool processHelperStateLoading(HelperState helperState, BinaryReader reader)
	{
		helperState.Load(reader);
		return true;
	}

	private bool loadDroppedInventory(ItemsStorage droppedInventory, BinaryReader reader)
	{
		droppedInventory.Load(reader);
		return true;
	}

	/// <summary>
	/// Weapons stay blocked for blockDuration real seconds, after which Update unblocks them and
	/// runs unblockAction.
	/// </summary>
	public void BlockWeapons(float blockDuration, System.Action unblockAction)
	{
		AreWeaponsBlocked = true;
		weaponsUnblockAction = unblockAction;
		weaponsUnblockTime = Time.realtimeSinceStartup + blockDuration;
	}
}
