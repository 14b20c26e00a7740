/*
 * Runs one equipped weapon of the first-person player. Each FixedUpdate reads movement and fire
 * input to start, cancel or finish reloads, decide canShoot from sprint and climb state, and blend
 * the sprint pose. Each Update animates premium shader scrolling, the laser scope, muzzle flash
 * and light fade and auto-attack charging, then calls Fire. Fire checks ammo, fire rate, jamming
 * and water, then starts the FireOneShot coroutine, which casts rays or sphere sweeps and sends
 * hits through HitObject or processInteractiveObjectHit into damage, durability loss and hit
 * sounds. Shared fields such as bulletsLeft, shootStartTime, canShoot and
 * IronsightsComponent.reloading link these paths together.
 */
using UnityEngine;
using System.Collections;
using System;

public class WeaponBehavior : CachedMonoBehaviour
{
    /// <summary>
    /// Scales the extra arrow damage from a full draw, giving 1 + 1.1 × fireHoldMult. Update also
    /// uses it as the cutoff above which the auto-attack indicator fill drops back to 0.
    /// </summary>
    private const float FullyChargedBowDamageMultiplier = 1.1f;

    /// <summary>
    /// Layer indices are compared with GameObject.layer in the hit and auto-attack switches. Where
    /// a LayerMask is needed they are shifted as 1 &lt;&lt; index, for example 1 &lt;&lt; 13 for
    /// the NPC ray.
    /// </summary>
    private const int BREAKABLE_LAYER_INDEX = 9;
    private const int INTERACTIVE_OBJECT_LAYER_INDEX = 10;
    private const int NPC_LAYER_INDEX = 13;
    private const int BREAKABLE_OBJECT_LAYER_INDEX = 19;
    private const int FARMING_LAYER_INDEX = 29;
    private const int TREE_LAYER_INDEX = 30;
    /// <summary>
    /// Unlike the index constants above, this is already a bit mask. It is OR'd straight into
    /// bulletMask for shot rays and melee sweeps, with no shift.
    /// </summary>
    private const int TERRAIN_LAYER_MASK = 16;
    /// <summary>
    /// Minimum dot product between the weapon's forward and the normalized direction to a farming
    /// object for a melee swing to include it. 0.64 is the cosine of about 50°, so the cone is
    /// roughly 100° wide.
    /// </summary>
    private const float MELEE_GRASS_DOT_PRODUCT_THRESHOLD = 0.64f;
    /// <summary>
    /// Throttle for the NPC-layer raycast in Update: after each cast the next one waits 0.1 s, so
    /// there are at most ten per second.
    /// </summary>
    private const float DRAG_OBSTRUCTIONS_RAY_CAST_DELAY = 0.1f;
    /// <summary>
    /// Seconds a target must stay selected before auto-attack fires. NPCs with CharacterDamage
    /// (bMob) need 0.5 s and every other target needs 1 s.
    /// </summary>
    private const float CHARACTER_AUTO_ATTACK_DETECTION_TIME = 0.5f;
    private const float DEFAULT_AUTO_ATTACK_DETECTION_TIME = 1f;

    public bool haveWeapon;
    [HideInInspector]
    public int weaponNumber;
    [HideInInspector]
    public GameObject playerObj;
    [HideInInspector]
    public GameObject weaponObj;
    [HideInInspector]
    public GameObject cameraObj;
    [HideInInspector]
    public GameObject ammoGuiObj;
    [HideInInspector]
    public bool dropWillDupe;
    /// <summary>
    /// Start adopts the slot's item only when its WeaponType matches this value. The value also
    /// routes bows and fishing rods onto their own paths in FireOneShot and IsAutoAttackPossible.
    /// </summary>
    public WeaponItem.Types WeaponType = WeaponItem.Types.MELEE;
    public Item.EquipmentTypes EquipmentType = Item.EquipmentTypes.OTHER;
    public bool showAimingCrosshair = true;
    public bool droppable = true;
    public bool addsToTotalWeaps = true;
    public float weaponUnzoomZPosition;
    public float weaponZoomZPosition;
    public float weaponSprintZPosition;

    public float weaponUnzoomXPosition = -0.02f;
    public float weaponUnzoomYPosition = 0.0127f;
    public float weaponZoomXPosition = -0.07f;
    public float weaponZoomYPosition = 0.032f;
    public float weaponSprintXPosition = 0.075f;
    public float weaponSprintYPosition = 0.0075f;
    public bool PistolSprintAnim;

    private Transform myTransform;
    private Transform mainCamTransform;
    private LineRenderer laserScopeRenderer;

    /// <summary>
    /// Raised while a fishing-rod cast waits out meleeSwingDelay, so a FireOneShot started during
    /// that wait does nothing.
    /// </summary>
    private bool bBlockFire;

    public bool canZoom = true;
    public float zoomFOV = 55f;

    [HideInInspector]
    public bool shooting = false;
    [HideInInspector]
    public bool sprintAnimState;
    [HideInInspector]
    public bool sprintState;
    /// <summary>
    /// Time the weapon last came out of the sprint-lowered state. Fire waits recoveryTimeAmt (0.4 s
    /// for rifles, 0.2 s for pistols) past it before a shot.
    /// </summary>
    private float recoveryTime;
    private float horizontal;
    private float vertical;

    /// <summary>
    /// Reset at the start of each FireOneShot. HitObject counts Flesh-tagged hits with it, so among
    /// several pellets only the first flesh impact spawns effects.
    /// </summary>
    private int hitCount;

    /// <summary>
    /// Update smooth-damps gunAngles toward gunAnglesTarget over about 0.14 s, using gunAngleVel as
    /// the per-axis velocity, and writes the result to the local euler angles.
    /// </summary>
    [HideInInspector]
    public Vector3 gunAnglesTarget = Vector3.zero;
    [HideInInspector]
    public Vector3 gunAngles = Vector3.zero;
    private Vector3 gunAngleVel = Vector3.zero;

    public float swayAmountUnzoomed = 1f;
    public float swayAmountZoomed = 1f;

    public float sprintBobAmountX = 1f;
    public float sprintBobAmountY = 1f;

    public float walkBobAmountX = 1f;
    public float walkBobAmountY = 1f;

    public bool fireModeSelectable;
    private bool fireModeState;

    public bool semiAuto;
    /// <summary>
    /// Latched after a semi-auto shot and cleared in Update once the trigger is let go, which gives
    /// exactly one shot per press.
    /// </summary>
    private bool semiState;
    /// <summary>
    /// Set when a shot is refused underwater. It keeps Update from calling Fire again until
    /// FixedUpdate sees the trigger released.
    /// </summary>
    private bool waterFireState;

    /// <summary>
    /// Recomputed every FixedUpdate from sprint, climb and reload state. Fire, FireOneShot, the
    /// laser scope and the sprint animation all read it.
    /// </summary>
    private bool canShoot = true;
    public int projectileCount = 1;
    public bool fireableUnderwater = true;

    public bool unarmed;
    /// <summary>
    /// Zero marks a ranged weapon throughout the class. A positive value marks melee (including
    /// fishing rods) and is the wait between starting the swing and testing for hits.
    /// </summary>
    public float meleeSwingDelay;
    /// <summary>
    /// Radius of both the OverlapSphere that finds farming objects and the SphereCastAll that finds
    /// melee victims, measured from the camera.
    /// </summary>
    public float meleeSwingRadius = 0.6f;
    /// <summary>
    /// Together with meleeSwingExtra, this shapes the pause that FireOneShot puts into a melee
    /// animation so that one swing lasts about one fire-rate interval.
    /// </summary>
    public float meleeSwingTime = 0.33f;
    public float meleeSwingExtra = 0.8f;
    public float fireAnimSpeed = 1f;
    public int force = 200;
    public LayerMask bulletMask;
    /// <summary>
    /// Flips on every melee swing, alternating between the right-hand and left-hand swing
    /// animations.
    /// </summary>
    private bool swingSide;

    [System.NonSerialized]
    [HideInInspector]
    public WeaponItem WeaponItem;

    [System.NonSerialized]
    [HideInInspector]
    public WeaponData Data;

    /// <summary>
    /// Time of the last shot, or -1 before any. Fire rate, barrel smoke, muzzle light delay and
    /// automatic reload are all measured from it.
    /// </summary>
    [HideInInspector]
    public float shootStartTime = -1f;

    /// <summary>
    /// When bulletsToReload equals bulletsPerClip, Reload refills the whole clip at once. A smaller
    /// bulletsToReload (clamped in Start) makes Reload load that many rounds per pass and restart
    /// itself, as with shells.
    /// </summary>
    public int bulletsPerClip = 30;
    public int bulletsToReload = 50;
    public int maxAmmo = 999;
    private int bulletsNeeded;
    [HideInInspector]
    public int bulletsReloaded;

    [System.NonSerialized]
    [HideInInspector]
    public int bulletsLeft = -1;
    
    public float reloadTime = 1.75f;
    public float reloadAnimSpeed = 1.15f;
    public float shellRldAnimSpeed = 0.7f;
    private float reloadStartTime;
    private bool sprintReloadState;
    private float reloadEndTime;
    private float recoveryTimeAmt;

    public float readyAnimSpeed = 1f;
    public float readyTime = 0.6f;
    public float readyTimeAmt = 0.6f;
    /// <summary>
    /// Set when the ready animation starts during a switch. Fire and automatic reload wait
    /// readyTime past it, so the weapon cannot act while it is being raised.
    /// </summary>
    private float startTime;
    [HideInInspector]
    public float reloadLastStartTime;
    [HideInInspector]
    public float reloadLastTime = 1.2f;
    [HideInInspector]
    public bool lastReload;
    /// <summary>
    /// Re-armed whenever the trigger is up, so the empty click or underwater click plays once per
    /// press and not every tick.
    /// </summary>
    private bool cantFireState;

    private Color muzzleSmokeColor = Color.white;
    public float muzzleSmokeAlpha = 0.25f;

    public ParticleEmitter barrelSmokeParticles;
    [HideInInspector]
    public Transform barrelSmokePos;
    /// <summary>
    /// Shots in the current burst. It resets 0.25 s after the last shot, or on release for
    /// automatic weapons. Barrel smoke needs barrelSmokeShots of them, and recoil growth starts
    /// past shotsBeforeRecoil.
    /// </summary>
    private int bulletsJustFired;
    public int barrelSmokeShots;
    public ParticleEmitter muzzleSmokeParticles;

    public float shotSpread;
    private float shotSpreadAmt;

    /// <summary>
    /// Alpha the muzzle flash loses per second in Update. Start picks the value from the fire mode
    /// and projectileCount.
    /// </summary>
    private float muzzleFlashReduction = 6.5f;
    [HideInInspector]
    public Color muzzleFlashColor = new Color(1f, 1f, 1f, 0f);

    public float muzzleLightDelay = 0.1f;
    public float muzzleLightReduction = 100f;

    [HideInInspector]
    public Quaternion kickRotation;
    public float kickUp = 7f;
    public float kickSide = 2f;
    public float kickBackAmtUnzoom = -0.025f;
    public float kickBackAmtZoom = -0.0175f;
    private float kickUpAmt;
    private float kickSideAmt;

    /// <summary>
    /// These feed recoil into SmoothMouseLook in WeaponKick. With useRecoilIncrease the climb and
    /// the SprayDirection cone both grow once bulletsJustFired passes shotsBeforeRecoil.
    /// </summary>
    public bool useViewClimb;
    public bool useRecoilIncrease;
    public float viewClimbUp = 1f;
    public float viewClimbSide = 1f;
    public float viewClimbRight = 0.75f;
    public int shotsBeforeRecoil = 4;
    public float viewKickIncrease = 1.75f;
    public float aimDirRecoilIncrease = 2f;

    /// <summary>
    /// SpawnShell instantiates both prefabs. The rigidbody shell gets the ejection impulse and a
    /// ShellEjection that tracks the mesh copy.
    /// </summary>
    public GameObject shellPrefabRB;
    public GameObject shellPrefabMesh;
    public Transform shellEjectPosition;
    public Vector3 shellEjectDirection = new Vector3(0f, 0f, 0f);
    public Vector3 shellScale = new Vector3(1f, 1f, 1f);
    public float shellForce = 0.2f;
    public float shellEjectDelay;
    public float shellUp = 0.75f;
    public float shellSide = 1f;
    public float shellForward = 0.1f;
    public float shellRotateUp = 0.25f;
    public float shellRotateSide = 0.25f;
    public int shellDuration = 5;

    public AnimationClip FireAnimation;
    public AnimationClip ReloadAnimation;
    public AnimationClip ReadyAnimation;
    public AnimationClip NeutralAnimation;

    /// <summary>
    /// OnEnable takes these from weaponObj: AudioSource 0 plays shots and AudioSource 1 plays
    /// reload, ready, click and break sounds. weaponObj therefore needs at least two sources.
    /// </summary>
    private AudioSource firefx;
    private AudioSource otherfx;
    public AudioClip fireSnd;
    public AudioClip silencedFireSnd;
    public AudioClip reloadSnd;
    public AudioClip reloadLastSnd;
    public AudioClip noammoSnd;
    public AudioClip readySnd;
    public AudioClip breakingSnd;
    public AudioClip[] BarrelHitSounds;
    public AudioClip[] BushHitSounds;
    public AudioClip[] DoorHitSounds;
    public AudioClip[] FenceHitSounds;
    public AudioClip[] GrassHitSounds;
    public AudioClip[] MushroomHitSounds;
    public AudioClip[] NPCHitSounds;
    public AudioClip[] PipeHitSounds;
    public AudioClip[] RockHitSounds;
    public AudioClip[] StaticsHitSounds;
    public AudioClip[] TreeHitSounds;

    /// <summary>
    /// Draw-and-release state for a bow pull. initializeData and CancelWeaponPull always reset
    /// these flags together with the hold timers.
    /// </summary>
    [HideInInspector]
    public bool fireOnReleaseState = false;
    [HideInInspector]
    public bool doReleaseFire = false;

    [HideInInspector]
    public bool pullAnimState = false;
    [HideInInspector]
    public bool releaseAnimState = false;

    public float pullTime = 0.6f;
    private float pullTimer = 0.5f;
    public float releaseTime = 0.05f;
    private float releaseTimer = 0.5f;

    /// <summary>
    /// fireHoldMult is fireHoldTimer / maxHoldTime and runs from 0 to 1. At 1 an arrow's damage
    /// multiplier becomes 1 + 1.1 × 1 = 2.1.
    /// </summary>
    [HideInInspector]
    public float fireHoldTimer = 0f;
    [HideInInspector]
    public float fireHoldMult = 0f;

    public float maxHoldTime = 1f;

    public AudioClip pullSnd;
    public float PullAnimSpeed = 0.8f;

    //==================

    AmmoItem ammoData;

    /// <summary>
    /// Reads and writes Amount on the current ammo stack. With no stack it reads 0 and drops
    /// writes, so ammo-- on an empty weapon has no effect.
    /// </summary>
    public int ammo
    {
        get
        {
            return Ammo != null ? Ammo.Amount : 0;                
        }
        set
        {
            if (Ammo != null)
            {
                Ammo.Amount = value;
            }
        }
    }

    /// <summary>
    /// Keeps the cached stack while it still has rounds. Once that stack is empty or unset, it
    /// walks SupportedAmmoIDs in order and takes the first inventory item of the first ID that has
    /// any, or null. For example, with IDs [A, B] and A used up, B's first stack is chosen.
    /// </summary>
    public AmmoItem Ammo
    {
        get
        {
            if (ammoData == null || ammoData.Amount <= 0)
            {
                ammoData = null;
                for (int i = 0; i < WeaponItem.SupportedAmmoIDs.Count; i++)
                {
                    int ammoID = WeaponItem.SupportedAmmoIDs[i];
                    var items = GameClient.player.Inventory.GetItemsByID(ammoID);
                    if (items != null && items.Count > 0)
                    {
                        ammoData = (AmmoItem)items[0];
                        break;
                    }
                }
            }
            return ammoData;
        }
    }
    
    /// <summary>
    /// True while the player is paralyzed or in a QTE. It blocks automatic reload, shots and the
    /// empty click.
    /// </summary>
    bool IsParalyzed
    {
        get
        {
            return GameClient.player.PlayerData.IsParalyzed || FPSPlayer.Instance.QTEMode;
        }
    }
    
    /// <summary>
    /// Target found in the previous Update. A different non-null target restarts the auto-attack
    /// timer.
    /// </summary>
    GameObject oldAutoAttackTarget;
    /// <summary>
    /// Time the current auto-attack target was first seen, where 0 means no timing is running.
    /// OnEnable clears it.
    /// </summary>
    float autoAttackDetectionTime;
    bool bRecoverBow;
    float nextTargetDistanceCheckTime;
    
    float premiumWeaponScrollInitialDelay;
    float premiumWeaponScrollDelay;
    static int rustFactorShaderProperty = -1;
    /// <summary>
    /// Shader property IDs shared by all instances and looked up once; -1 means the lookup has not
    /// happened yet.
    /// </summary>
    static int premiumShaderUSpeedPropertyID = -1;
    static int premiumShaderVSpeedPropertyID = -1;
    static int premiumShaderInitialDelayPropertyID = -1;
    static int premiumShaderDelayPropertyID = -1;
    static int premiumShaderScrollingFactorPropertyID = -1;
    Vector2 premiumWeaponUVScrollSpeed = Vector2.zero;
    MaterialPropertyBlock premiumWeaponPropertyBlock;
    Vector4 premiumWeaponScrollingFactor = Vector4.zero;
    /// <summary>
    /// Premium scroll phase: -1 means not started, 0 means scrolling this frame, and a positive
    /// value is the time the next pass begins.
    /// </summary>
    float premiumWeaponScrollingRestartTime = -1f;
    
    /// <summary>
    /// bWeaponJammed blocks Fire and makes Reload run a jam-clearing pass. bWeaponShouldJam forces
    /// the next ranged Fire to jam again. It is cleared only when that pass completes, on a
    /// switch-in, or in OnDisable, so a jam-clear interrupted by sprinting jams again.
    /// </summary>
    bool bWeaponJammed;
    bool bWeaponShouldJam;

    #region Effects variables

    /// <summary>
    /// Last clip index used for each surface, passed by ref to Useful.GetRandomSound. -1 means that
    /// surface has not been hit yet.
    /// </summary>
    int lastBarrelHitSoundIndex = -1;
    int lastBushHitSoundIndex = -1;
    int lastDoorHitSoundIndex = -1;
    int lastFenceHitSoundIndex = -1;
    int lastGrassHitSoundIndex = -1;
    int lastMushroomHitSoundIndex = -1;
    int lastNPCHitSoundIndex = -1;
    int lastPipeHitSoundIndex = -1;
    int lastRockHitSoundIndex = -1;
    int lastStaticsHitSoundIndex = -1;
    int lastTreeHitSoundIndex = -1;
    #endregion

    #region Damage Type
    /// <summary>
    /// Passed to CharacterDamage.ApplyDamage for every NPC hit made by this weapon.
    /// </summary>
    public Debuffs.DamageType damageType;
	#endregion
    
    /// <summary>
    /// Filled in OnEnable from playerObj and weaponObj, so both must be assigned before the
    /// component is enabled.
    /// </summary>
    FPSPlayer FPSPlayerComponent;
    FPSRigidBodyWalker FPSWalkerComponent;
    GlobalPlayerData globalPlayerData;
    PlayerWeapons PlayerWeaponsComponent;
    Ironsights IronsightsComponent;
    WeaponEffects WeaponEffectsComponent;
    Debuffs.DebuffsManager MyDebuffsManager;
    AudioSource[] aSources = new AudioSource[0];
    /// <summary>
    /// Static and shared by every weapon. While set, FixedUpdate hides the model and treats the
    /// weapon as unarmed, and IsAutoAttackPossible refuses targets.
    /// </summary>
    public static bool HideWeapon = false;

    /// <summary>
    /// Takes the item from the matching equipment slot and sizes the clip from its magazine. It
    /// applies the item's melee timings, where -1 keeps the inspector value, then prepares flash,
    /// ammo, animation speeds and pose for an armed weapon.
    /// </summary>
    void Start()
	{
        WeaponItem wi = GameClient.player.InventorySlots.GetItemForSlot(EquipmentType) as WeaponItem;

        // A slot item of a different weapon type is ignored, which leaves WeaponItem as it was
        // (null, or the fists item built by initializeFists).
        if (wi != null && wi.WeaponType == WeaponType)
        {
            WeaponItem = wi;

            bulletsPerClip = WeaponItem.ActualMagazineSize;
            bulletsToReload = bulletsPerClip;
        }

        initializeFists();
        // A weapon first taken in hand learns its item only here, so its model is loaded now.
        if (Data == null)
            initializeData();

        if (WeaponItem != null)
        {
            if (WeaponItem.MeleeSwingDelay != -1f)
            {
                meleeSwingDelay = WeaponItem.MeleeSwingDelay;
            }

            if (WeaponItem.MeleeSwingTime != -1f)
            {
                meleeSwingTime = WeaponItem.MeleeSwingTime;
            }

            if (WeaponItem.MeleeSwingExtra != -1f)
            {
                meleeSwingExtra = WeaponItem.MeleeSwingExtra;
            }

            // Premium items read their scroll speeds from the material here. Data must already
            // exist for that, which is why this comes after initializeData.
            if (WeaponItem.IsPremium)
            {
                extractPremiumScrollingData();  
            }
        }
        
        if (!unarmed)
		{
			myTransform = transform;

            mainCamTransform = Camera.main.transform;

			// Ranged weapons hide the flash and keep its tint as the base color. bulletsLeft is
			// clamped to the smaller of ammo and clip size: -1 becomes 0, and 40 with ammo 12 and
			// clip 30 becomes 12.
			if (meleeSwingDelay == 0f)
			{
                if (Data.MuzzleFlash != null)
                {
                    Data.MuzzleFlash.renderer.enabled = false;
                    muzzleFlashColor = Data.MuzzleFlash.renderer.material.GetColor("_TintColor");
                }

			    if (Data.MuzzleLightSource)
			    {
			        Data.MuzzleLightSource.enabled = false;
			    }

			    bulletsLeft = Mathf.Clamp(bulletsLeft, 0, Mathf.Min(ammo, bulletsPerClip));
			}
			else
			{
				// Melee weapons start with a full clip, so Fire's out-of-rounds check never stops
				// them.
				bulletsLeft = bulletsPerClip;
			}

		    // Semi-auto with one projectile fades at 3.5/s, full-auto with one projectile at
		    // 6.5/s, and multi-projectile weapons at 2/s. At 6.5/s a flash of 0.45 alpha is gone
		    // in about 0.07 s.
		    if (semiAuto)
		    {
		        if (projectileCount < 2)
		        {
		            muzzleFlashReduction = 3.5f;
		        }
		        else
		        {
		            muzzleFlashReduction = 2f;
		        }
		    }
		    else
		    {
		        if (projectileCount < 2)
		            muzzleFlashReduction = 6.5f;
		        else
		        {
		            muzzleFlashReduction = 2f;
		        }
		    }

			shootStartTime = -1f;
			shotSpreadAmt = shotSpread;
			gunAngles = gunAnglesTarget;
			myTransform.localEulerAngles = gunAngles;

            // A negative speed plays the sprint clip in reverse. FixedUpdate later sets ±2 (rifle)
            // or ±4 (pistol) to move into or out of the sprint pose.
            animation["RifleSprinting"].speed = -1.5f;
            if (PistolSprintAnim)
                animation["PistolSprinting"].speed = -1.5f;

            Animation weaponAnimation = Data.WeaponMesh.animation;
			if (weaponAnimation != null)
			{
                if (FireAnimation != null)
                {
                    weaponAnimation[FireAnimation.name].speed = fireAnimSpeed;
                }

                if (ReloadAnimation != null)
                { 
				    weaponAnimation[ReloadAnimation.name].speed = reloadAnimSpeed;
                }

                if (ReadyAnimation != null && weaponAnimation != null)
                {
                    weaponAnimation[ReadyAnimation.name].speed = readyAnimSpeed;
                }
                
                // Only shell-by-shell weapons speed up their neutral clip; FixedUpdate plays it
                // when a shell reload is interrupted.
                if (bulletsToReload != bulletsPerClip)
                {
                    if (NeutralAnimation != null)
                    {
                        weaponAnimation[NeutralAnimation.name].speed = 1.5f;
                    }
                }
			}

			bulletsToReload = Mathf.Clamp (bulletsToReload, 0, bulletsPerClip);
		}

        // Unarmed and melee weapons cannot zoom, so FPSPlayerComponent.zoomed checks elsewhere
        // combine with meleeSwingDelay == 0.
        if (unarmed || meleeSwingDelay > 0f)
		{
			canZoom = false;
		}
	}
	
	/// <summary>
	/// Collects the audio sources and sibling components and rebuilds Data for an armed weapon.
	/// When the weapon is enabled more than 2 s into the level as part of a weapon switch, it
	/// cancels any reload or jam and plays the ready sound and animation.
	/// </summary>
	void OnEnable()
    {
        // Index 1 is the secondary source and index 0 the firing source; fewer than two
        // AudioSources on weaponObj throws here.
        aSources = weaponObj.GetComponents<AudioSource>();
        otherfx = aSources[1];
        firefx = aSources[0];

        autoAttackDetectionTime = 0f;

        FPSPlayerComponent = playerObj.GetComponent<FPSPlayer>();
        FPSWalkerComponent = playerObj.GetComponent<FPSRigidBodyWalker>();

        globalPlayerData = GlobalPlayerData.S;
        PlayerWeaponsComponent = weaponObj.GetComponent<PlayerWeapons>();
        IronsightsComponent = playerObj.GetComponent<Ironsights>();
        WeaponEffectsComponent = weaponObj.GetComponent<WeaponEffects>();

        initializeFists();
        premiumWeaponScrollingFactor = Vector4.zero;

        if (!unarmed)
		{
			initializeData();

            // The 2-second guard keeps the ready sound and animation from playing for weapons
            // enabled while the scene is starting up.
            if (Time.timeSinceLevelLoad > 2f && PlayerWeaponsComponent.switching)
            {
                StopCoroutine("Reload");
                IronsightsComponent.reloading = false;
                
                bWeaponShouldJam = false;
                bWeaponJammed = false;
                
                otherfx.volume = 1f;
                otherfx.pitch = 1f * Time.timeScale;
                otherfx.clip = readySnd;
                otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);
                // Backdated one frame so that Fire and automatic reload measure readyTime from the
                // start of the ready animation.
                startTime = Time.time - Time.deltaTime;

				myTransform = transform;

				gunAngles = gunAnglesTarget;
				myTransform.localEulerAngles = gunAngles;

                if (ReadyAnimation != null && Data.WeaponMesh.animation != null)
                {
                    Data.WeaponMesh.animation[ReadyAnimation.name].speed = readyAnimSpeed;
                    Data.WeaponMesh.animation.CrossFade(ReadyAnimation.name, 0.35f, PlayMode.StopAll);
                }
			}
		}
	}

    /// <summary>
    /// Clears jam and scroll state. For non-fist weapons it destroys the instantiated model and
    /// laser scope so that OnEnable, Start or Update can build them again. An arrow still on the
    /// string is destroyed as well.
    /// </summary>
    void OnDisable()
    {
        bWeaponJammed = false;
        bWeaponShouldJam = false;
        premiumWeaponScrollingRestartTime = -1f;
        
        // Fists are skipped because their Data is found among existing children by
        // initializeFists, not instantiated by initializeData.
        if (Data != null && weaponNumber != 0)
        {
            Destroy(Data.CachedGameObject);
            Data = null;
            MyDebuffsManager = null;

            if (laserScopeRenderer != null)
            {
                Destroy(laserScopeRenderer.gameObject);
                laserScopeRenderer = null;
            }
        }
        
        if (TheArrow != null)
        {
            Destroy(TheArrow.gameObject);
            TheArrow = null;
        }
    }

	/// <summary>
	/// Resets the bow draw state. Then, for a non-fist weapon with an item, it instantiates
	/// Resources/Weapons/&lt;WeaponPrefabName&gt; as Data under this transform and shows the
	/// silencer, collimating scope or laser scope models that match the item's modifiers.
	/// </summary>
	void initializeData()
	{
        releaseAnimState = false;
		fireOnReleaseState = false;
		pullAnimState = false;
        bRecoverBow = false;
        fireHoldTimer = 0f;
        fireHoldMult = 0f;

        if (WeaponItem != null && weaponNumber != 0)
        {
            // If the load fails, an error is logged and Data keeps its previous value, which is
            // null after OnDisable. Update then retries every frame while Data is null.
            GameObject weaponPrefab = Resources.Load<GameObject>("Weapons/" + WeaponItem.WeaponPrefabName);
            if (weaponPrefab == null)
            {
                Debug.LogError("Weapon prefab '" + WeaponItem.WeaponPrefabName + "' can't be loaded!");
            }
            else
            {
                GameObject go = (GameObject)GameObject.Instantiate(weaponPrefab);
                Data = go.GetComponent<WeaponData>();

                MyDebuffsManager = Data.GetComponent<Debuffs.DebuffsManager>();
                

                // The model is placed at identity local pose under this transform, so it follows
                // the weapon's sway and kick rotations.
                Data.CachedTransform.parent = CachedTransform;
                Data.CachedTransform.localPosition = Vector3.zero;
                Data.CachedTransform.localRotation = Quaternion.identity;
                Data.CachedTransform.localScale = Vector3.one;

                // The silencer model is visible exactly when the item has a SILENCER modifier.
                // FireOneShot makes the same check to pick the silenced sound.
                if (Data.Silencer != null)
                {
                    Data.Silencer.SetActive(WeaponItem.GetModifier(WeaponModifierItem.Types.SILENCER) != null);
                }

                if (Data.ColliminatingScope != null)
                {
                    WeaponModifierItem scope = WeaponItem.GetModifier(WeaponModifierItem.Types.SCOPE);
                    Data.ColliminatingScope.SetActive(scope != null && scope.ScopeType == WeaponModifierItem.ScopeTypes.COLLIMNATING_SCOPE);
                }

                if (Data.LaserScope != null)
                {
                    WeaponModifierItem scope = WeaponItem.GetModifier(WeaponModifierItem.Types.SCOPE);
                    Data.LaserScope.SetActive(scope != null && scope.ScopeType == WeaponModifierItem.ScopeTypes.LASER_SCOPE);
                }
            }
        }
    }

    /// <summary>
    /// Runs only for slot 0 while Data is missing. It takes the WeaponData already under this
    /// object and builds a fresh WeaponItem from the GameSettings defaults.
    /// </summary>
    void initializeFists()
    {
        if (weaponNumber == 0 && Data == null && CachedGameObject != null)
        {
            Data = CachedGameObject.GetComponentInChildren<WeaponData>();
            if (Data != null)
            {
                MyDebuffsManager = Data.GetComponent<Debuffs.DebuffsManager>();
            }

            WeaponItem = ItemsFactory.CreateItem<WeaponItem>();

            WeaponItem.IconName = "unarmed_weapon";
            WeaponItem.BaseRange = GameSettings.S.DefaultWeaponRange.CurValue;
            WeaponItem.BaseMinDamage = GameSettings.S.DefaultWeaponMinDamage.CurValue;
            WeaponItem.BaseMaxDamage = GameSettings.S.DefaultWeaponMaxDamage.CurValue;
            // Accuracy and recoil settings are percentages and are turned into fractions, so 75
            // becomes 0.75.
            WeaponItem.BaseAccuracy = GameSettings.S.DefaultWeaponAccuracy.CurValue / 100f;
            WeaponItem.BaseFireRate = GameSettings.S.DefaultWeaponFireRate.CurValue;
            WeaponItem.BaseRecoil = GameSettings.S.DefaultWeaponRecoil.CurValue / 100f;            
            WeaponItem.BaseShotSoundRange = GameSettings.S.DefaultWeaponSoundRange.CurValue;
            WeaponItem.BaseShotSoundAgressionPoints = GameSettings.S.DefaultWeaponSoundAgressionPoints.CurValue;
            WeaponItem.BaseShotSoundMemoryTime = GameSettings.S.DefaultWeaponSoundMemoryTime.CurValue;
            WeaponItem.HeadShotMultiplier = GameSettings.S.DefaultWeaponHeadShotMultiplier.CurValue;
            WeaponItem.RecalculateCharacteristics();
        }
    }    

    /// <summary>
    /// Looks up the shader property IDs once, then reads U and V scroll speeds and both delays from
    /// the weapon's shared material. Update uses them to drive _ScrollingFactor.
    /// </summary>
    void extractPremiumScrollingData()
    {
        if (premiumShaderUSpeedPropertyID == -1)
        {
            premiumShaderUSpeedPropertyID = Shader.PropertyToID("_USpeed");
        }
        if (premiumShaderVSpeedPropertyID == -1)
        {
            premiumShaderVSpeedPropertyID = Shader.PropertyToID("_VSpeed");
        }
        if (premiumShaderInitialDelayPropertyID == -1)
        {
            premiumShaderInitialDelayPropertyID = Shader.PropertyToID("_InitialDelay");
        }
        if (premiumShaderDelayPropertyID == -1)
        {
            premiumShaderDelayPropertyID = Shader.PropertyToID("_Delay");
        }
        if (premiumShaderScrollingFactorPropertyID == -1)
        {
            premiumShaderScrollingFactorPropertyID = Shader.PropertyToID("_ScrollingFactor");
        }
        
        // Without a renderer or material the speeds stay at zero, and Update's scroll pass then
        // ends at once and waits premiumWeaponScrollDelay.
        if (Data != null && Data.WeaponMeshRenderer != null && Data.WeaponMeshRenderer.sharedMaterial != null)
        {            
            Material mat = Data.WeaponMeshRenderer.sharedMaterial;
            float uSpeed = mat.GetFloat(premiumShaderUSpeedPropertyID);
            float vSpeed = mat.GetFloat(premiumShaderVSpeedPropertyID);
            premiumWeaponUVScrollSpeed = new Vector2(uSpeed, vSpeed);
            premiumWeaponScrollDelay = mat.GetFloat(premiumShaderDelayPropertyID);
            premiumWeaponScrollInitialDelay = mat.GetFloat(premiumShaderInitialDelayPropertyID);
        }
    }

    /// <summary>
    /// Fire counts as pressed while the HUD fire button is held or FPSPlayer.Fire has been set.
    /// </summary>
    bool isFiring(HUD hud, FPSPlayer fpsPlayer, bool bPressed)
    {
        bool bFire = (hud.FireButton.IsPressed || fpsPlayer.Fire);        
        return bFire;
    }

	/// <summary>
	/// Runs only while game time advances. It syncs model visibility with HideWeapon and observer
	/// mode, reads movement and fire input, and for a living armed player handles reload
	/// interruption, automatic and manual reload, canShoot, the empty click and barrel smoke, then
	/// blends the sprint animation.
	/// </summary>
	void FixedUpdate()
	{
		if (Time.timeScale > 0f && Time.deltaTime > 0f)
		{
            bool b = !HideWeapon && !FPSPlayer.IsObserverMode;
            // unarmed is rewritten here on every tick, so the inspector value only matters before
            // the first FixedUpdate.
            unarmed = !b;

            if (Data != null && Data.CachedGameObject.activeSelf != b)
            {
                Data.CachedGameObject.SetActive(b);
            }
            
            horizontal = FPSWalkerComponent.inputX;
			vertical = FPSWalkerComponent.inputY;

            HUD hud = HUD.Instance;
            FPSPlayer fpsPlayer = FPSPlayer.Instance;
            bool bPressed = isFiring(hud, fpsPlayer, true);
            // The one-shot request from FPSPlayer is consumed here; bPressed keeps it for the rest
            // of this tick.
            fpsPlayer.Fire = false;

            if (!unarmed)
            {
                if (FPSPlayerComponent.hitPoints >= 1f)
                {
                    // lastReload stays true for reloadLastTime seconds after the final shell goes
                    // in. With 1.2 s, a shell loaded at t=5.0 blocks until t=6.2.
                    if (reloadLastStartTime + reloadLastTime > Time.time)
                    {
                        lastReload = true;
                    }
                    else
                    {
                        lastReload = false;
                    }

                    // A reload is interrupted when sprinting with movement input (unless fire is
                    // held, the last-shell lockout is on or sprint is cancelled). It is also
                    // interrupted when fire is pressed during a shell reload after at least twice
                    // bulletsToReload rounds went in, or when the walker hides the weapon.
                    if (FPSWalkerComponent.sprintActive && !bPressed && !lastReload && !FPSWalkerComponent.cancelSprint && (Mathf.Abs(horizontal) > 0f || Mathf.Abs(vertical) > 0f) || (bPressed && bulletsToReload != bulletsPerClip && IronsightsComponent.reloading && bulletsReloaded >= bulletsToReload * 2 || FPSWalkerComponent.hideWeapon))
                    {
                        if (IronsightsComponent.reloading)
                        {
                            IronsightsComponent.reloading = false;
                            StopCoroutine("Reload");

                            bWeaponJammed = false;

                            if (bulletsToReload != bulletsPerClip)
                            {
                                bulletsReloaded = 0;
                            }

                            if (bulletsToReload != bulletsPerClip)
                            {
                                Data.WeaponMesh.animation[NeutralAnimation.name].speed = 1.5f;
                                Data.WeaponMesh.animation.Play(NeutralAnimation.name, PlayMode.StopAll);
                            }

                            // Jumping every camera reload clip to its end stops the camera
                            // animation together with the reload.
                            Camera.main.animation["CameraReloadMP5"].normalizedTime = 1f;
                            Camera.main.animation["CameraReloadAK47"].normalizedTime = 1f;
                            Camera.main.animation["CameraReloadPistol"].normalizedTime = 1f;
                            Camera.main.animation["CameraReloadSingle"].normalizedTime = 1f;
                            Camera.main.animation["CameraSwitch"].normalizedTime = 1f;

                            // A magazine reload interrupted after half of reloadTime still pays
                            // off: with 1.75 s, interrupting after 0.875 s fills the clip at once,
                            // and sprintReloadState allows this once per sprint. An earlier
                            // interrupt drops the sound and plays the reload clip backwards at
                            // 1.5× speed.
                            if (bulletsToReload == bulletsPerClip && reloadStartTime + (reloadTime / 2f) < Time.time && !sprintReloadState)
                            {
                                bulletsLeft = Mathf.Min(ammo, bulletsPerClip);
                                sprintReloadState = true;
                            }
                            else
                            {
                                otherfx.clip = null;

                                if (bulletsToReload == bulletsPerClip)
                                {
                                    Data.WeaponMesh.animation[ReloadAnimation.name].speed = -reloadAnimSpeed * 1.5f;
                                    Data.WeaponMesh.animation.CrossFade(ReloadAnimation.name, 0.35f, PlayMode.StopAll);
                                }
                            }
                        }
                    }
                    else if (bulletsLeft <= 0 && WeaponItem != null && shootStartTime + WeaponItem.ActualFireRate < Time.time && canShoot && !IsParalyzed && ammo > bulletsLeft && !IronsightsComponent.reloading && !PlayerWeaponsComponent.switching && startTime + readyTime < Time.time)
                    {
                        // Automatic reload starts when the clip is empty, the fire-rate interval
                        // has passed, spare ammo exists, nothing is reloading or switching and
                        // readyTime has elapsed.
                        StartCoroutine("Reload");
                        if (ReadyAnimation != null)
                        {
                            if (bulletsToReload == bulletsPerClip)
                            {
                                Data.WeaponMesh.animation[ReloadAnimation.name].speed = reloadAnimSpeed;
                            }

                            Data.WeaponMesh.animation[ReadyAnimation.name].speed = readyAnimSpeed;
                        }
                    }

                    // The reload key works only when weapons are unblocked, no reload is running,
                    // the clip is not full, the fire-rate interval has passed and fire is not
                    // held.
                    if (Input.GetKey(globalPlayerData.HotKeySettings.Reload.Code) || fpsPlayer.Reload)
                    {
                        if (!fpsPlayer.AreWeaponsBlocked && !FPSPlayer.IsObserverMode && !IronsightsComponent.reloading && bulletsLeft < Mathf.Min(new int[] { bulletsPerClip }) && shootStartTime + WeaponItem.ActualFireRate < Time.time && !bPressed)
                        {
                            fpsPlayer.Reload = false;
                            StartCoroutine("Reload");
                        }
                    }

                    if (!FPSWalkerComponent.hideWeapon)
                    {
                        IronsightsComponent.climbMove = 0f;

                        // Any of these conditions means the weapon is held raised. The rising edge
                        // of sprintState stamps recoveryTime so that Fire waits recoveryTimeAmt
                        // first.
                        if (!FPSWalkerComponent.sprintActive || FPSWalkerComponent.crouched || (FPSPlayerComponent.zoomed && meleeSwingDelay == 0f) || (Mathf.Abs(horizontal) > 0f && Mathf.Abs(vertical) < 1f) || FPSWalkerComponent.cancelSprint || (!FPSWalkerComponent.grounded && FPSWalkerComponent.jumping) || FPSWalkerComponent.fallingDistance > 0.75f || bPressed)
                        {
                            if (!sprintState)
                            {
                                recoveryTime = Time.time;
                                sprintState = true;
                            }
                            canShoot = true;
                            sprintReloadState = false;
                        }
                        else if (!FPSPlayerComponent.useAxisInput && (Input.GetKey(globalPlayerData.HotKeySettings.MoveForward.Code) || Input.GetKey(globalPlayerData.HotKeySettings.MoveBack.Code)) ||
                            FPSPlayerComponent.useAxisInput && Mathf.Abs(FPSWalkerComponent.inputY) > 0.1f)
                        {
                            // Sprinting with forward or back input lowers the weapon. Only a
                            // zoomed ranged weapon that is not reloading may still shoot.
                            sprintState = false;

                            if (IronsightsComponent.reloading)
                            {
                                canShoot = false;
                            }
                            else if (FPSPlayerComponent.zoomed && meleeSwingDelay == 0f)
                            {
                                canShoot = true;
                            }
                            else
                            {
                                canShoot = false;
                            }
                        }
                        else
                        {
                            if (!sprintState)
                            {
                                recoveryTime = Time.time;
                                sprintState = true;
                            }
                            canShoot = true;
                        }
                    }
                    else
                    {
                        // Hiding the weapon drops any bow draw. Climbing lowers it by climbMove
                        // (-0.4 ranged, -1.4 melee) and forbids shooting; otherwise it stays
                        // usable.
                        CancelWeaponPull();
                        if (!FPSWalkerComponent.lowerGunForClimb)
                        {
                            if (!sprintState)
                            {
                                recoveryTime = Time.time;
                                sprintState = true;
                            }
                            canShoot = true;
                        }
                        else
                        {
                            if (meleeSwingDelay == 0f)
                            {
                                IronsightsComponent.climbMove = -0.4f;
                            }
                            else
                            {
                                IronsightsComponent.climbMove = -1.4f;
                            }

                            canShoot = false;
                            sprintState = false;
                        }
                    }

                    if (bPressed)
                    {
                        // The click needs a ranged weapon with no rounds in the clip and none in
                        // stock, once per press, while the sprint clip's normalized time is below
                        // 0.35. The HUD is told the weapon is out of ammo.
                        if (cantFireState && meleeSwingDelay == 0f && canShoot && !IsParalyzed && bulletsLeft <= 0 && ammo <= 0)
                        {
                            if ((!PistolSprintAnim && animation["RifleSprinting"].normalizedTime < 0.35f) || PistolSprintAnim && animation["PistolSprinting"].normalizedTime < 0.35f)
                            {
                                otherfx.volume = 1f;
                                otherfx.pitch = 1f;
                                otherfx.clip = noammoSnd;
                                otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);
                                shooting = false;
                                cantFireState = false;

                                hud.WeaponIsOutOfAmmo();
                            }
                        }
                    }
                    else
                    {
                        cantFireState = true;
                        waterFireState = false;
                    }

                    fireModeState = true;

                    // Within 0.25 s of a shot and after at least barrelSmokeShots in the burst,
                    // smoke is emitted when the trigger is released, a reload starts, or the next
                    // shot is due while held.
                    if (barrelSmokePos && shootStartTime + 0.25f > Time.time && barrelSmokeParticles && bulletsJustFired >= barrelSmokeShots)
                    {
                        if (!bPressed || IronsightsComponent.reloading || (shootStartTime + WeaponItem.ActualFireRate < Time.time && bPressed))
                        {
                            barrelSmokeParticles.transform.position = barrelSmokePos.position;
                            barrelSmokeParticles.Emit();
                        }
                    }

                    if (shootStartTime + 0.25f <= Time.time)
                    {
                        bulletsJustFired = 0;
                    }
                }

                // Leaves the sprint pose (negative speed) while shooting is allowed, or when
                // hidden, crouched, lowered, reloading or sprint is cancelled; otherwise it enters
                // the pose. normalizedTime is clamped to the end the clip plays from, and
                // sprintAnimState makes each transition happen once.
                if (canShoot && !IsParalyzed || (FPSWalkerComponent.hideWeapon || FPSWalkerComponent.crouched || FPSWalkerComponent.midPos < FPSWalkerComponent.standingCamHeight || IronsightsComponent.reloading || FPSWalkerComponent.cancelSprint))
                {
                    if (sprintAnimState)
                    {
                        PlayerWeaponsComponent.sprintSwitchTime = Time.time;

                        if (!PistolSprintAnim)
                        {
                            if (animation["RifleSprinting"].normalizedTime > 1f)
                            {
                                animation["RifleSprinting"].normalizedTime = 1f;
                            }
                            animation["RifleSprinting"].speed = -2f;
                            animation.CrossFade("RifleSprinting", 0.35f, PlayMode.StopAll);
                        }
                        else
                        {
                            if (animation["PistolSprinting"].normalizedTime > 1f)
                            {
                                animation["PistolSprinting"].normalizedTime = 1f;
                            }
                            animation["PistolSprinting"].speed = -4f;
                            animation.CrossFade("PistolSprinting", 0.35f, PlayMode.StopAll);
                        }
                        sprintAnimState = false;
                    }
                }
                else
                {
                    if (!sprintAnimState)
                    {
                        PlayerWeaponsComponent.sprintSwitchTime = Time.time;

                        if (!PistolSprintAnim)
                        {
                            if (animation["RifleSprinting"].normalizedTime < 0f)
                            {
                                animation["RifleSprinting"].normalizedTime = 0f;
                            }
                            animation["RifleSprinting"].speed = 2f;
                            animation.CrossFade("RifleSprinting", 0.35f, PlayMode.StopAll);
                        }
                        else
                        {
                            if (animation["PistolSprinting"].normalizedTime < 0f)
                            {
                                animation["PistolSprinting"].normalizedTime = 0f;
                            }
                            animation["PistolSprinting"].speed = 4f;
                            animation.CrossFade("PistolSprinting", 0.35f, PlayMode.StopAll);
                        }
                        sprintAnimState = true;

                        // Leaving a switch while still reloading brings the reload clip back in
                        // after the sprint crossfade has replaced it.
                        if (PlayerWeaponsComponent.switching && IronsightsComponent.reloading)
                        {
                            Data.WeaponMesh.animation.CrossFade(ReloadAnimation.name, 0.35f, PlayMode.StopAll);
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Runs every frame. It hides the model while time is stopped with a FatigueController present
    /// and advances premium UV scrolling. For a living armed player it rebuilds a missing Data,
    /// maintains the laser scope, fades flash and light, runs auto-attack charging, decides whether
    /// to call Fire and smooth-damps the gun angles.
    /// </summary>
    void Update()
    {
        if (Time.timeScale == 0f && FatigueController.Instance != null && Data != null && Data.CachedGameObject != null && Data.CachedGameObject.activeSelf)
        {
            Data.CachedGameObject.SetActive(false);
        }

        FPSPlayer p = FPSPlayer.Instance;
        // Scroll cycle: wait the initial delay (none if it is under 0.0001), move U and V by speed
        // × deltaTime, and once every moving axis passes 1, hold at 1 for premiumWeaponScrollDelay
        // before resetting both to 0. With speed (0.5, 0), U passes 1 after about 2 s.
        if (WeaponItem != null && WeaponItem.IsPremium)
        {
            if (premiumWeaponScrollingRestartTime == -1f)
            {
                premiumWeaponScrollingRestartTime = premiumWeaponScrollInitialDelay > 0.0001f ? Time.time + premiumWeaponScrollInitialDelay : 0f;
            }
            if (premiumWeaponScrollingRestartTime > 0f && Time.time >= premiumWeaponScrollingRestartTime)
            {
                premiumWeaponScrollingRestartTime = 0f;
                premiumWeaponScrollingFactor = Vector4.zero;
            }
            if (premiumWeaponScrollingRestartTime == 0f)
            {
                float deltaTime = Time.deltaTime;
                float u = premiumWeaponScrollingFactor.x + deltaTime * premiumWeaponUVScrollSpeed.x;
                float v = premiumWeaponScrollingFactor.y + deltaTime * premiumWeaponUVScrollSpeed.y;
                if ((u > 1f || premiumWeaponUVScrollSpeed.x <= 0.0001f) && (v > 1f || premiumWeaponUVScrollSpeed.y <= 0.0001f))
                {
                    premiumWeaponScrollingRestartTime = Time.time + premiumWeaponScrollDelay;
                }
                else
                {
                    premiumWeaponScrollingRestartTime = 0f;
                }
                premiumWeaponScrollingFactor.x = Mathf.Clamp01(u);
                premiumWeaponScrollingFactor.y = Mathf.Clamp01(v);

                if (Data != null && Data.WeaponMeshRenderer != null && Data.WeaponMeshRenderer.sharedMaterial != null)
                {
                    if (premiumWeaponPropertyBlock == null)
                    {
                        premiumWeaponPropertyBlock = new MaterialPropertyBlock();
                    }
                    // A MaterialPropertyBlock changes only this renderer's _ScrollingFactor and
                    // leaves the shared material used by other weapons untouched.
                    premiumWeaponPropertyBlock.Clear();
                    premiumWeaponPropertyBlock.SetVector(premiumShaderScrollingFactorPropertyID, premiumWeaponScrollingFactor);
                    Data.WeaponMeshRenderer.SetPropertyBlock(premiumWeaponPropertyBlock);
                }
            }
        }

        if (Time.timeScale > 0f)
        {
            // Both sources follow timeScale, so sounds slow down together with slow motion.
            otherfx.pitch = 1f * Time.timeScale;
            firefx.pitch = 1f * Time.timeScale;

            if (meleeSwingDelay == 0f)
                if (Time.time >= nextTargetDistanceCheckTime)
                {
                    int layerMask = 1 << NPC_LAYER_INDEX;

                    RaycastHit[] hits = Physics.RaycastAll(mainCamTransform.position, CachedTransform.forward, 100f, layerMask);

                    float d = float.PositiveInfinity;
                    for (int i = 0; i < hits.Length; i++)
                    {
                        RaycastHit hit = hits[i];
                        if (hit.distance < d)
                            d = hit.distance;
                    }

                    nextTargetDistanceCheckTime = Time.time + DRAG_OBSTRUCTIONS_RAY_CAST_DELAY;
                }

            if (!unarmed && FPSPlayerComponent.hitPoints > 0)
            {
                // Data can be null after OnDisable or a failed prefab load; both initializers are
                // retried every frame until one yields a model.
                if (Data == null)
                {
                    initializeFists();
                    initializeData();
                }

                // The laser prefab is instantiated under LaserScopeHook the first time it is
                // needed. On later frames it shows only while shooting is allowed and the player
                // is not reloading, switching or zoomed.
                if (WeaponItem != null && Data != null && Data.LaserScopeHook != null)
                {
                    WeaponModifierItem scope = WeaponItem.GetModifier(WeaponModifierItem.Types.SCOPE);
                    if (scope != null && scope.ScopeType == WeaponModifierItem.ScopeTypes.LASER_SCOPE)
                    {
                        if (laserScopeRenderer == null)
                        {
                            GameObject go = Resources.Load<GameObject>("LaserScopes/LaserScope");
                            if (go == null)
                            {
                                Debug.LogError("Failed to load weapon laser scope prefab!");
                            }
                            else
                            {                                
                                GameObject laserScopeGO = (GameObject)GameObject.Instantiate(go);
                                Transform t = laserScopeGO.transform;
                                t.parent = Data.LaserScopeHook;
                                t.localPosition = Vector3.zero;
                                t.localRotation = Quaternion.identity;
                                t.localScale = Vector3.one;

                                laserScopeRenderer = laserScopeGO.GetComponent<LineRenderer>();
                            }
                        }
                        else
                        {
                            laserScopeRenderer.enabled = canShoot && !IronsightsComponent.reloading && !PlayerWeaponsComponent.switching && !FPSPlayerComponent.zoomed;
                        }

                        RaycastHit hit;
                        // The beam's far point (index 1, local Z) is moved to whatever a ray along
                        // the weapon's forward hits. On a miss it keeps its last length.
                        if (Physics.Raycast(Data.LaserScopeHook.position, transform.forward, out hit))
                        {
                            laserScopeRenderer.SetPosition(1, new Vector3(0f, 0f, hit.distance));
                        }
                    }
                }

                if (Data != null && Data.MuzzleFlash && Data.MuzzleFlash.renderer.enabled)
				{
                    if (muzzleFlashColor.a > 0f)
					{
                        // With alpha 0.45 and a reduction of 6.5/s, the flash takes about four
                        // frames at 60 fps and is then hidden by the else branch.
                        muzzleFlashColor.a -= muzzleFlashReduction * Time.deltaTime;                        
                        Data.MuzzleFlash.renderer.material.SetColor("_TintColor", muzzleFlashColor);
                    }
					else
					{
                        Data.MuzzleFlash.renderer.enabled = false;
                    }
                }

                if (Data != null && Data.MuzzleLightSource && Data.MuzzleLightSource.enabled)
                {
                    if (Data.MuzzleLightSource.intensity > 0.0f)
                    {
                        // The light holds intensity 8 for muzzleLightDelay after a shot, then
                        // falls by muzzleLightReduction per second. At 100/s it goes from 8 to 0
                        // in 0.08 s and is then switched off.
                        if (shootStartTime + muzzleLightDelay < Time.time)
                            Data.MuzzleLightSource.intensity -= muzzleLightReduction * Time.deltaTime;
                    }
                    else
                    {
                        Data.MuzzleLightSource.enabled = false;
                    }
                }

                HUD hud = HUD.Instance;
                // Starts true while fire is held. A ripe auto-attack also sets it below, and Fire
                // is called on it.
                bool bStopAutoAttackAction = p != null && isFiring(hud, p, false);
                // Auto-attack runs only while fire is not held. A target has to stay selected for
                // its delay before a shot, and switching targets restarts the timer.
                if (globalPlayerData.Settings.EnableAutoAttack)
                {
                    GameObject go = null;
                    bool bAutoAttack = false;
                    bool bMob = false, bCantInteract = false;
                    if (!bStopAutoAttackAction)
                    {
                        if (IsAutoAttackPossible(out go, out bMob, out bCantInteract))
                        {
                            bAutoAttack = true;
                        }
                    }
                    // Shows the blocked indicator for a target that exists but must not be hit,
                    // such as a dead entity or a quest-locked farm object.
                    hud.AutoAttackBlockedIndicator.Visible = bCantInteract;

                    if (!bAutoAttack)
                    {
                        autoAttackDetectionTime = 0f;
                        hud.AutoAttackIndicator.fillAmount = 0f;
                    }
                    else if (bAutoAttack)
                    {
                        if (oldAutoAttackTarget != null && go != oldAutoAttackTarget)
                        {
                            autoAttackDetectionTime = 0f;
                        }

                        // For an NPC first seen at t=10.0, the shot comes on the first frame at or
                        // after t=10.5, and the indicator fill is 0.5 at t=10.25.
                        float autoAttackDetectionDelay = bMob ? CHARACTER_AUTO_ATTACK_DETECTION_TIME : DEFAULT_AUTO_ATTACK_DETECTION_TIME;

                        // On the first frame with a target only the timer is stamped, so no shot
                        // fires on the frame the target appears.
                        if (autoAttackDetectionTime == 0f)
                        {
                            autoAttackDetectionTime = Time.time;
                            bAutoAttack = false;
                        }
                        else if (autoAttackDetectionTime + autoAttackDetectionDelay > Time.time)
                        {
                            bAutoAttack = false;
                        }

                        float units = (Time.time - autoAttackDetectionTime) / autoAttackDetectionDelay;
                        // The fill runs 0→1 across the delay. Once it passes 1.1, which happens
                        // only while a target stays selected, it reads 0.
                        hud.AutoAttackIndicator.fillAmount = units > FullyChargedBowDamageMultiplier ? 0f : units;
                    }

                    // Stored every frame, including null, so a lost target followed by a new one
                    // counts as a fresh detection.
                    oldAutoAttackTarget = go;

                    if (bAutoAttack)
                    {
                        bStopAutoAttackAction = true;
                    }
                }
                else
                {
                    // With auto-attack off in the settings, no detection state carries over to
                    // when it is switched back on.
                    autoAttackDetectionTime = 0f;
                }

                bool fDragRelease = false;
                if (fDragRelease && ammo > 0 && !FPSWalkerComponent.holdingObject && Data != null && Data.WeaponMesh != null)
                {
                    var weaponAnima = Data.WeaponMesh.animation;
                    var cameraAnima = mainCamTransform.animation;

                    if (bStopAutoAttackAction && Time.time - shootStartTime > this.WeaponItem.ActualFireRate && releaseTimer + releaseTime < Time.time)
                    {
                        if (fireHoldTimer < maxHoldTime)
                        {
                            fireHoldTimer += Time.deltaTime;
                            fireHoldMult = fireHoldTimer / maxHoldTime;
                        }

                        if (!pullAnimState && !releaseAnimState)
                        {
                            if (weaponAnima["Pull"])
                            {
                                weaponAnima["Pull"].layer = 1;
                                weaponAnima.Rewind("Pull");
                                weaponAnima["Pull"].speed = PullAnimSpeed;
                                weaponAnima.CrossFade("Pull", 0.35f, PlayMode.StopSameLayer);
                            }

                            cameraAnima.Rewind ("CameraSwitch");
                            cameraAnima["CameraSwitch"].speed = 2.5f;
                            cameraAnima.CrossFade("CameraSwitch", 0.1f, PlayMode.StopSameLayer);
                            
                            if (pullSnd)
                            {
                                otherfx.volume = 1f;
                                otherfx.clip = pullSnd;
                                otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);
                            }

                            pullTimer = Time.time;
                            pullAnimState = true;
                            fireOnReleaseState = true;
                            doReleaseFire = false;
                            releaseAnimState = true;
                            SetArrow();
                        }
                    }
                    else if (fireOnReleaseState && pullTimer + pullTime < Time.time && startTime + readyTimeAmt < Time.time)
                    {
                        pullAnimState = false;
                        releaseTimer = Time.time;

                        weaponAnima["Fire"].time = 0f;
                        weaponAnima["Fire"].layer = 1;
                        weaponAnima.Rewind("Fire");
                        weaponAnima["Fire"].speed = fireAnimSpeed;
                        weaponAnima.CrossFade("Fire", 0.15f, PlayMode.StopAll);

						cameraAnima.Rewind ("CameraSwitch");
                        cameraAnima["CameraSwitch"].speed = 2.5f;
                        cameraAnima.CrossFade("CameraSwitch", 0.1f, PlayMode.StopSameLayer);

                        fireOnReleaseState = false;
                    }

                    if (!fireOnReleaseState && releaseTimer + releaseTime < Time.time && releaseAnimState)
                    {
                        if (TheArrow != null)
                        {
                            var throwable = TheArrow.GetComponent<Throwable>();
                            if (throwable != null)
                            {
                                throwable.ArrowDamageMultiplier = 1f + FullyChargedBowDamageMultiplier * fireHoldMult;
                                throwable.ArrowCurrentAATarget = PlayerWeaponsComponent.CurrentAATarget;
                                throwable.ArrowCurrentAAOffset = PlayerWeaponsComponent.CurrentAAOffset;
                            }

                            fireHoldTimer = 0f;
                        }

                        doReleaseFire = true;
                        otherfx.Stop();

                        releaseAnimState = false;
                        if (ReadyAnimation != null)
                        {
                            bRecoverBow = true;
                        }
                    }
				}

                // A shot is attempted while bStopAutoAttackAction holds (fire held or auto-attack
                // ripe), unless an underwater refusal is still latched.
                if (((bStopAutoAttackAction && !fDragRelease) || (fDragRelease && doReleaseFire)) && !waterFireState)
				{
				    if (p != null)
                    {
                        p.Fire = false;
                    }

                    // Semi-auto weapons call Fire only until semiState latches. Full-auto calls it
                    // every frame and relies on Fire's fire-rate check.
                    if (semiAuto)
					{
						if (!semiState)
						{                              
							Fire();

                            semiState = true;
						}
					}
					else
					{
						Fire();
					}
				}
				else
				{
					// Releasing the trigger unlatches semi-auto, and for full-auto it ends the
					// burst so recoil growth starts over.
					semiState = false;

                    if (!semiAuto)
					{
						bulletsJustFired = 0;
					}
				}

                // shooting is true only from Fire until the fire-rate interval runs out. For
                // example, with rate 0.1 it clears on the first frame more than 0.1 s after the
                // shot.
                if (WeaponItem != null && shootStartTime + WeaponItem.ActualFireRate > Time.time)
				{
					shooting = false;
				}

				if (bRecoverBow && Data != null && Data.WeaponMesh != null)
				{
					Animation weaponAnima = Data.WeaponMesh.animation;

                    if (weaponAnima != null && !weaponAnima.isPlaying)
                    {
                        weaponAnima.CrossFade(ReadyAnimation.name, 0.35f, PlayMode.StopAll);
                        bRecoverBow = false;
                    }
				}
			}
			
			// The smoothing uses smoothDeltaTime so that frame-time spikes do not jolt the held
			// weapon.
			if (Time.deltaTime > 0f && !unarmed && gunAngles != gunAnglesTarget)
			{
				gunAngles.x = Mathf.SmoothDampAngle(gunAngles.x, gunAnglesTarget.x, ref gunAngleVel.x, 0.14f, Mathf.Infinity, Time.smoothDeltaTime);
				gunAngles.y = Mathf.SmoothDampAngle(gunAngles.y, gunAnglesTarget.y, ref gunAngleVel.y, 0.14f, Mathf.Infinity, Time.smoothDeltaTime);
				gunAngles.z = Mathf.SmoothDampAngle(gunAngles.z, gunAnglesTarget.z, ref gunAngleVel.z, 0.14f, Mathf.Infinity, Time.smoothDeltaTime);
				myTransform.localEulerAngles = gunAngles;
			}
		}
	}

	/// <summary>
	/// Shows the muzzle flash for one shot. Out of water it lights the muzzle light at intensity 8
	/// and emits tinted smoke. The flash is white, or the water color while holding breath, with
	/// alpha 0.4–0.5 and a random roll about its forward axis. Update fades it afterwards.
	/// </summary>
	void MuzzFlash()
	{
        if (Data.MuzzleFlash)
        {
            if (!FPSWalkerComponent.holdingBreath)
            {
                if (Data.MuzzleLightSource)
                {
                    Data.MuzzleLightSource.enabled = true;
                    Data.MuzzleLightSource.intensity = 8f;
                }

                if (muzzleSmokeParticles)
                {
                    muzzleSmokeColor.a = muzzleSmokeAlpha;
                    muzzleSmokeParticles.renderer.material.SetColor("_TintColor", muzzleSmokeColor);
                    muzzleSmokeParticles.transform.position = Data.MuzzleFlash.transform.position;
                    muzzleSmokeParticles.Emit();
                }
            }

            if (!FPSWalkerComponent.holdingBreath)
            {
                muzzleFlashColor.r = 1f;
                muzzleFlashColor.g = 1f;
                muzzleFlashColor.b = 1f;
            }
            else
            {
                muzzleFlashColor.r = PlayerWeaponsComponent.waterMuzzleFlashColor.r;
                muzzleFlashColor.g = PlayerWeaponsComponent.waterMuzzleFlashColor.g;
                muzzleFlashColor.b = PlayerWeaponsComponent.waterMuzzleFlashColor.b;
            }
            // A random alpha and roll per shot keep rapid fire from showing an identical flash
            // every time.
            muzzleFlashColor.a = UnityEngine.Random.Range(0.4f, 0.5f);
            Data.MuzzleFlash.renderer.material.SetColor("_TintColor", muzzleFlashColor);
            Data.MuzzleFlash.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360f, Vector3.forward);
            Data.MuzzleFlash.renderer.enabled = true;                
        }
	}

	/// <summary>
	/// Coroutine: after shellEjectDelay it spawns the physics and mesh shells at the eject point,
	/// pushes the physics one along a randomized local direction, links the two through
	/// ShellEjection and parents both to the weapon.
	/// </summary>
	IEnumerator SpawnShell()
    {
        if (shellEjectDelay > 0f)
		{
			yield return new WaitForSeconds(shellEjectDelay);
		}

		GameObject shell = Instantiate(shellPrefabRB, shellEjectPosition.position, shellEjectPosition.transform.rotation) as GameObject;
		GameObject shell2 = Instantiate(shellPrefabMesh, shellEjectPosition.position, shellEjectPosition.transform.rotation) as GameObject;
        shell2.transform.localScale = shellScale;

		// Each axis is randomized inside a band: side 70–110% of shellSide, up 60–110% of shellUp
		// and forward 40–60% of shellForward. TransformDirection then turns the result into world
		// space.
		shellEjectDirection = new Vector3(shellSide * 0.7f + shellSide * 0.4f * UnityEngine.Random.value, shellUp * 0.6f + shellUp * 0.5f * UnityEngine.Random.value, shellForward * 0.4f + shellForward * 0.2f * UnityEngine.Random.value);

		if (shell.rigidbody)
		{
            shell.rigidbody.AddForce(transform.TransformDirection(shellEjectDirection) * shellForce, ForceMode.Impulse);
		}

        ShellEjection ShellEjectionComponent = shell.GetComponent<ShellEjection>();
        ShellEjectionComponent.playerObj = playerObj;
        ShellEjectionComponent.lerpShell = shell2.transform;
        ShellEjectionComponent.gunObj = transform.gameObject;

        shell.transform.parent = transform;
        shell2.transform.parent = transform;
    }
    
    /// <summary>
    /// Decides whether auto-attack may target a collider. NPCs defer to
    /// CharacterDamage.CanAutoAttack and set bMob. Interactive, farming and tree layers count only
    /// for melee and only for a live EntityController. bCantInteract marks things that exist but
    /// must not be struck.
    /// </summary>
    bool canObjectBeHitAutomatically(Collider collider, Vector3 direction, bool bMeleeWeapon, out bool bMob, out bool bCantInteract)
    {
        bMob = false;
        bCantInteract = false;
        
        if (collider == null)
        {
            return false;
        }
        
        GameObject go = collider.gameObject;
        if (go == null)
        {
            return false;
        }
        
        switch (go.layer)
        {
            case NPC_LAYER_INDEX:
                CharacterDamage characterDamage = go.GetComponent<CharacterDamage>();
                if (characterDamage != null)
                {
                    bMob = true;
                    // Passes whether a Torchlight instance exists; the character sets
                    // bCantInteract itself.
                    return characterDamage.CanAutoAttack(Torchlight.Instance != null, out bCantInteract);
                }
                break;
                
            case INTERACTIVE_OBJECT_LAYER_INDEX:
            case FARMING_LAYER_INDEX:
            case TREE_LAYER_INDEX:
                // Objects with an ObjectInteractionTrigger or NonInteractiveObject on the collider
                // (the trigger also on its parent) are refused and flagged so the blocked
                // indicator appears.
                if (bMeleeWeapon)
                {
                    ObjectInteractionTrigger oiTrigger = go.GetComponent<ObjectInteractionTrigger>();
                    if (oiTrigger == null)
                    {
                        Transform t = collider.transform.parent;
                        if (t != null)
                        {
                            oiTrigger = t.GetComponent<ObjectInteractionTrigger>();
                        }
                    }
                    if (oiTrigger != null)
                    {
                        bCantInteract = true;
                        return false;
                    }

                    if (go.GetComponent<NonInteractiveObject>() != null)
                    {
                        bCantInteract = true;
                        return false;
                    }

                    EntityController entity = go.GetComponent<EntityController>();
                    if (entity == null)
                    {
                        Transform t = collider.transform.parent;
                        if (t != null)
                        {
                            entity = t.GetComponent<EntityController>();
                        }
                    }                    
                    if (entity == null)
                    {
                        return false;
                    }
                    
                    // A destroyed entity (HP 0 or less) is refused and flagged, so the player is
                    // not prompted to hit a dead object.
                    if (entity.HP <= 0f)
                    {
                        bCantInteract = true;
                        return false;
                    }
                    
                    var farming = entity.CachedGameObject.GetComponent<FarmingController>();
                    if (farming != null)
                    {
                        // Farming objects tied to a quest can be hit only once that quest is taken
                        // or completed; otherwise the blocked indicator shows.
                        if (farming.RequiredQuestID != -1)
                        {
                            if (!GameClient.player.PlayerData.IsQuestTakenOrCompleted(farming.RequiredQuestID))
                            {
                                bCantInteract = true;
                                return false;
                            }
                        }

                        // An invulnerable barrel, pipe or power source is refused when it cannot
                        // show an indicator or drop items on hit, or when the fists are used.
                        // Every other farming object qualifies.
                        if (farming.IsInvulnerable)
                        {
                            if (!farming.CanShowIndicator || !farming.CanDropItemsOnHit || weaponNumber == 0)
                            {
                                if (farming.Type == EntityController.EntityTypes.BARREL || farming.Type == EntityController.EntityTypes.PIPE || farming.Type == EntityController.EntityTypes.POWER_SOURCE)
                                {
                                    bCantInteract = true;
                                    return false;
                                }
                            }
                        }
                        return true;
                    }
                    
                    // Trees qualify unless invulnerable, and in that case the blocked indicator is
                    // raised.
                    var tree = entity.CachedGameObject.GetComponent<TreeController>();
                    if (tree != null)
                    {
                        bCantInteract = tree.IsInvulnerable;
                        return !bCantInteract;
                    }

                }
                // Entities that are neither farming nor tree objects, and all of these layers for
                // ranged weapons, fall through to false.
                break;
        }
        
        return false;
    }
    
    /// <summary>
    /// Finds a target for auto-attack. Bows qualify whenever the crosshair is in auto-aim mode,
    /// with no target returned. Ranged weapons cast a ray to ActualRange, and melee weapons look
    /// for farming objects and then sweep.
    /// </summary>
    public bool IsAutoAttackPossible(out GameObject go, out bool bMob, out bool bCantInteract)
    {
        go = null;
        bMob = false;
        bCantInteract = false;
        
        HUD hud = HUD.Instance;
        FPSPlayer fpsPlayer = FPSPlayer.Instance;
        // Any of these states (hidden, observer, dead or dying, insane, weapons blocked, fishing
        // rod, disabled fire button) rules out auto-attack before any physics query.
        if (HideWeapon || FPSPlayer.IsObserverMode || FPSPlayer.IsHorrificDeath || fpsPlayer == null || fpsPlayer.IsInsane || fpsPlayer.IsDead || fpsPlayer.IsDying || fpsPlayer.AreWeaponsBlocked || WeaponType == WeaponItem.Types.FISHING_ROD || hud == null || hud.FireButton.IsDisabled)
        {
            return false;
        }

        if (WeaponType == WeaponItem.Types.BOW) {
            return hud.CrosshairType == HUD.CrosshairTypes.AUTO_AIM;
        }

        Vector3 direction = myTransform.forward;
        RaycastHit hit = new RaycastHit();
        // Ranged aim goes from the camera toward the auto-aim target plus its offset when one
        // exists, otherwise along the weapon's forward, using bulletMask.
        if (meleeSwingDelay == 0f)
        {
            if (PlayerWeaponsComponent.CurrentAATarget != null)
            {
                direction = PlayerWeaponsComponent.CurrentAATarget.position + PlayerWeaponsComponent.CurrentAAOffset - mainCamTransform.position;
            }

            if (Physics.Raycast(mainCamTransform.position, direction, out hit, WeaponItem.ActualRange, bulletMask))
            {
                if (canObjectBeHitAutomatically(hit.collider, direction, false, out bMob, out bCantInteract))
                {
                    go = hit.collider.gameObject;
                    return true;
                }
            }
        }
        else
        {
            // Farming objects inside the swing radius and within the facing cone are checked
            // first, so nearby grass wins over anything further down the sweep.
            int grassLayerMask = (1 << FARMING_LAYER_INDEX) | (1 << TREE_LAYER_INDEX);
            Collider[] grassColliders = Physics.OverlapSphere(mainCamTransform.position, meleeSwingRadius, grassLayerMask);
            foreach (var collider in grassColliders)
            {
                FarmingController farmingController = collider.GetComponent<FarmingController>();
                if (farmingController != null)
                {
                    Vector3 dir = (farmingController.CachedTransform.position - myTransform.position).normalized;
                    float dotProduct = Vector3.Dot(dir, myTransform.forward);
                    if (dotProduct >= MELEE_GRASS_DOT_PRODUCT_THRESHOLD && dotProduct <= 1f && canObjectBeHitAutomatically(collider, direction, true, out bMob, out bCantInteract))
                    {
                        go = collider.gameObject;
                        return true;
                    }
                }
            }

            // The sweep reaches ActualRange × (1 + playerHeightMod / 2): a range of 2 with
            // heightMod 0.5 sweeps 2.5. Victims are tried in the order returned, and the plain ray
            // is used only when the sweep finds nothing.
            RaycastHit[] victims = Physics.SphereCastAll(mainCamTransform.position, meleeSwingRadius, direction, WeaponItem.ActualRange + WeaponItem.ActualRange * FPSWalkerComponent.playerHeightMod / 2f, bulletMask);
            if (victims.Length > 0)
            {
                for (int v = 0; v < victims.Length; v++)
                {
                    RaycastHit victim = victims[v];
                    if (canObjectBeHitAutomatically(victim.collider, direction, true, out bMob, out bCantInteract))
                    {
                        go = victim.collider.gameObject;
                        return true;
                    }
                }
            }
            else if (Physics.Raycast(mainCamTransform.position, direction, out hit, WeaponItem.ActualRange, bulletMask))
            {
                if (canObjectBeHitAutomatically(hit.collider, direction, true, out bMob, out bCantInteract))
                {
                    go = hit.collider.gameObject;
                    return true;
                }
            }
        }
        
        return false;
    }

    /// <summary>
    /// Entry point for every shot attempt. It puts the player in battle mode, refuses on several
    /// blockers and the fire-rate interval, may jam a ranged weapon, only clicks underwater when
    /// the weapon cannot fire there, and otherwise starts FireOneShot and stamps shootStartTime.
    /// </summary>
    void Fire()
    {
        FPSPlayer fpsPlayer = FPSPlayer.Instance;
        if (fpsPlayer != null)
        {
            fpsPlayer.SetBattleMode();
        }

        // Blocks: an empty ranged clip, a latched semi-auto shot, the last-shell lockout, a jam,
        // any open UI window, or blocked gestures. Battle mode has already been set even when the
        // shot is refused.
        if((meleeSwingDelay == 0f && bulletsLeft <= 0) || (semiAuto && semiState) || lastReload || bWeaponJammed || UIWindowsManager.TopWindow != null || FPSGestures.AreGesturesBlocked)
        {
            return;
        }
		
		// With a rate of 0.15 and a last shot at t=3.00, the next attempt is allowed only after
		// t=3.15.
		if (shootStartTime + WeaponItem.ActualFireRate > Time.time)
		{
			return;
		}

        // Jam checks apply only to ranged weapons. A pending jam or NoShooting jams outright, and
        // at or below the durability threshold the chance comes from JammingProbabilityCurve.
        if (meleeSwingDelay == 0f && fpsPlayer != null)
        {
            float threshold = getWeaponDurabilityThreshold();
            if (WeaponItem.Durability <= threshold || GameClient.player.PlayerData.NoShooting || bWeaponShouldJam)
            {
                bool bJam = false;
                if (bWeaponShouldJam)
                {
                    bJam = true;
                }
                else if (GameClient.player.PlayerData.NoShooting)
                {
                    bJam = true;
                }
                else
                {
                    // n measures wear below the threshold: a threshold of 0.2 with durability 0.05
                    // gives n = 0.75, and a durability of exactly 0 gives n = 1.
                    float n = 1f - WeaponItem.Durability / threshold;
                    float jamProbability = Mathf.Clamp01(fpsPlayer.JammingProbabilityCurve.Evaluate(n));
                    bJam = UnityEngine.Random.value <= jamProbability;
                }
                if (bJam)
                {
                    // The NoShooting text is shown only when the jam is not a forced repeat. A
                    // repeated jam reports as jammed.
                    HUD.Instance.ShowMessage(new HUD.MessageData(!bWeaponShouldJam && GameClient.player.PlayerData.NoShooting ? "UI/BlockedRangedWeapons" : "UI/WeaponJammed", 0.0f, false), true);
                    bWeaponJammed = true;
                    bWeaponShouldJam = true;
                    // The jam is cleared by a Reload pass in jammed mode, which plays the magazine
                    // animation but leaves bulletsLeft unchanged.
                    StartCoroutine("Reload");
                    return;
                }
            }
        }

        // While holding breath, a weapon not fireable underwater, or one lowered for swimming,
        // only clicks once per press and latches waterFireState.
        if (FPSWalkerComponent.holdingBreath && (!fireableUnderwater || FPSWalkerComponent.lowerGunForSwim))
        {
            if (cantFireState && meleeSwingDelay == 0f)
            {
                otherfx.volume = 1f;
                otherfx.pitch = 1f;
                otherfx.clip = noammoSnd;
                otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);
                cantFireState = false;                    
                waterFireState = true;
            }
        }
        else if ((bulletsToReload == bulletsPerClip && !IronsightsComponent.reloading) ||
            (!IronsightsComponent.reloading && bulletsToReload != bulletsPerClip && bulletsLeft > 0) ||
            (IronsightsComponent.reloading && bulletsToReload != bulletsPerClip && bulletsLeft >= bulletsToReload * 2 && reloadEndTime + reloadTime < Time.time))
		{
			// Shots are allowed for magazine weapons not reloading, for shell weapons not
			// reloading with rounds left, or during a shell reload once the clip holds at least
			// twice bulletsToReload and reloadTime has passed since the last shell.
			if (canShoot && !IsParalyzed && !PlayerWeaponsComponent.switching)
			{
                // Recovery after leaving sprint: rifles wait 0.4 s and pistols 0.2 s before the
                // first shot.
                if (!PistolSprintAnim)
                {
                    recoveryTimeAmt = 0.4f;
                }
				else
				{
                    recoveryTimeAmt = 0.2f;
				}

                // Firing a shell weapon resets its per-reload shell count.
                if (bulletsToReload != bulletsPerClip)
					bulletsReloaded = 0;

				// This timing gate is checked after canShoot. A failing gate leaves shootStartTime
				// unchanged, so the next frame tries again.
				if (recoveryTime + recoveryTimeAmt < Time.time && startTime + readyTime < Time.time)
				{
					StartCoroutine("FireOneShot");
					StopCoroutine("Reload");

					IronsightsComponent.reloading = false;
					otherfx.clip = null;

                    if (meleeSwingDelay == 0f)
					{
						MuzzFlash();
                        bulletsJustFired++;
					}

					// Backdated by a twentieth of the frame time, about 0.8 ms at 60 fps.
					shootStartTime = Time.time - Time.deltaTime / 20f;
					shooting = true;
				}
			}
		}
	}

	/// <summary>
	/// Coroutine for one attack. It plays the fire sound, alerts AI, then spends a round and kicks
	/// (ranged), casts a rod, or swings (melee). After that it detects hits projectileCount times,
	/// charges durability, waits out the animation and checks for a broken weapon.
	/// </summary>
	IEnumerator FireOneShot()
    {
        if (canShoot && !IsParalyzed && !bBlockFire)
		{
			// A bow needs ammo and a freshly nocked arrow. WeaponData.StartArrow receives
			// FreeArrow as the callback that launches it.
			if (WeaponType == WeaponItem.Types.BOW)
			{
				if (ammo <= 0)
				{
					if (noammoSnd != null)
					{
						firefx.clip = noammoSnd;
						firefx.PlayOneShot(firefx.clip, 0.9f / firefx.volume);
					}
					yield break;
				}
				if (!SetArrow ())
				{
					Debug.LogError("Could not shoot arrow for some reason");
					yield break;
				}
				Data.StartArrow(FreeArrow);
			}

			WeaponModifierItem silencer = WeaponItem.GetModifier(WeaponModifierItem.Types.SILENCER);
            // The silenced clip is used only when the item has a silencer and a silenced clip is
            // assigned; otherwise the normal shot sound plays.
            firefx.clip = silencer != null && silencedFireSnd != null ? silencedFireSnd : fireSnd;
            
            firefx.pitch = UnityEngine.Random.Range(0.96f * Time.timeScale, 1f * Time.timeScale);
            firefx.PlayOneShot(firefx.clip, 0.9f / firefx.volume);

            // The AI hearing event carries the item's range, memory time and aggression, with
            // aggression scaled by the player's silencer multiplier when a player exists.
            float agr = WeaponItem.ActualShotSoundAgressionPoints;
            if (GameClient.HasPlayer)
                agr *= GameClient.player.PlayerData.SilencerMult;
            HeardSoundData myShotSnd = new HeardSoundData(WeaponItem.ActualShotSoundRange, FPSWalkerComponent.myTransform.position, WeaponItem.ActualShotSoundMemoryTime, agr, false);
            AI.OnHeardSound(myShotSnd);

            hitCount = 0;
            string animaName = string.Empty;

            if (meleeSwingDelay == 0f)
			{
                Anomalies.RandomAnomaly.PrecesShots(myShotSnd);
                var weaponAnima = Data.WeaponMesh.animation;
                weaponAnima.Rewind(FireAnimation.name);
                weaponAnima[FireAnimation.name].speed = fireAnimSpeed;
                weaponAnima.CrossFade(FireAnimation.name, 0.35f, PlayMode.StopAll);

                WeaponKick();
                
                // The clip and the inventory stack each lose one. The ammo setter does nothing
                // when no stack remains.
                bulletsLeft--;
                ammo--;
            }
			else
			{
                if (Data.FishingRod != null)
                {
                    bool bCast = false;
                    Data.FishingRod.CastRod(out bCast);
                    if (bCast)
                    {
                        processDurabilityChange(1f, true);
                    }

                    // Blocks further casts until meleeSwingDelay passes; durability drops only
                    // when CastRod reports a real cast.
                    bBlockFire = true;
                    yield return new WaitForSeconds(meleeSwingDelay);
                    bBlockFire = false;
                }
                else if (swingSide)
				{
                    // Bows skip the camera swing animations but still alternate the weapon's swing
                    // animation.
                    if (WeaponType != WeaponItem.Types.BOW)
                    {
                        var cameraAnima = Camera.main.animation;
                        cameraAnima.Rewind("CameraMeleeSwingRight");
                        cameraAnima["CameraMeleeSwingRight"].speed = 1.7f;
                        cameraAnima.CrossFade("CameraMeleeSwingRight", 0.35f, PlayMode.StopAll);
                    }
                    animaName = "MeleeSwingRight";

                    Animation weaponAnima = Data.WeaponMesh.animation;
                    weaponAnima.Rewind(animaName);
                    weaponAnima[animaName].speed = fireAnimSpeed;
                    weaponAnima.CrossFade(animaName, 0.1f, PlayMode.StopAll);

                    swingSide = false;
                }
				else 
				{
                    if (WeaponType != WeaponItem.Types.BOW)
                    {
                        var cameraAnima = Camera.main.animation;
                        cameraAnima.Rewind("CameraMeleeSwingLeft");
                        cameraAnima["CameraMeleeSwingLeft"].speed = 1.6f;
                        cameraAnima.CrossFade("CameraMeleeSwingLeft", 0.35f, PlayMode.StopAll);
                    }
                    animaName = "MeleeSwingLeft";

                    Animation weaponAnima = Data.WeaponMesh.animation;
                    weaponAnima.Rewind(animaName);
                    weaponAnima[animaName].speed = fireAnimSpeed;
                    weaponAnima.CrossFade(animaName, 0.1f, PlayMode.StopAll);

                    swingSide = true;
                }

				// Hit detection happens after this delay, so hits land partway through the swing
				// animation.
				yield return new WaitForSeconds(meleeSwingDelay);
			}

			bool bHit = false;
			bool bChangeDurability = false;
            bool bPreventDurabilityChange = false;
			Vector3 hitPoint = Vector3.zero;
			float durabilityModifier = 1f;
            SurfaceTypes surfaceType = SurfaceTypes.NONE;

            // Bows and fishing rods skip ray hit detection; arrows resolve their own hits after
            // FreeArrow.
            if (WeaponType != WeaponItem.Types.BOW && WeaponType != WeaponItem.Types.FISHING_ROD)
			{
				// Each projectile gets its own spray direction, so the pellets of a
				// multi-projectile weapon scatter independently.
				for (float i = 0; i < projectileCount; i++)
				{
                    surfaceType = SurfaceTypes.NONE;

					Vector3 direction = myTransform.forward;
					RaycastHit hit = new RaycastHit();

                    if (meleeSwingDelay == 0f)
					{
                        if (PlayerWeaponsComponent.CurrentAATarget != null)
                        {
                            direction = PlayerWeaponsComponent.CurrentAATarget.position + PlayerWeaponsComponent.CurrentAAOffset - mainCamTransform.position;
                        }
						else
						{
							direction = SprayDirection();
						}

                        // Terrain is added to bulletMask so shots stop at the ground and leave
                        // impact effects there.
                        if (Physics.Raycast(mainCamTransform.position, direction, out hit, WeaponItem.ActualRange, bulletMask | TERRAIN_LAYER_MASK))
						{
                            HitObject(hit, direction, false, out surfaceType, out durabilityModifier);
							hitPoint = hit.point;
							bHit = true;
						}
					}
					else
					{
                        // The first farming object inside the facing cone is struck and ends the
                        // grass search. The sweep below still runs afterwards.
                        int grassLayerMask = (1 << FARMING_LAYER_INDEX) | (1 << TREE_LAYER_INDEX);
                        Collider[] grassColliders = Physics.OverlapSphere(mainCamTransform.position, meleeSwingRadius, grassLayerMask);
                        foreach (var collider in grassColliders)
                        {
                            FarmingController farmingController = collider.GetComponent<FarmingController>();
                            if (farmingController != null)
                            {
                                Vector3 dir = (farmingController.CachedTransform.position - myTransform.position).normalized;
                                float dotProduct = Vector3.Dot(dir, myTransform.forward);
                                if (dotProduct >= MELEE_GRASS_DOT_PRODUCT_THRESHOLD && dotProduct <= 1f)
                                {
                                    bChangeDurability = processInteractiveObjectHit(collider, dir, out surfaceType, out durabilityModifier);
                                    hitPoint = farmingController.CachedTransform.position;
                                    bHit = true;
                                    break;
                                }
                            }
                        }

                        RaycastHit[] victims = Physics.SphereCastAll(mainCamTransform.position, meleeSwingRadius, direction, WeaponItem.ActualRange + WeaponItem.ActualRange * FPSWalkerComponent.playerHeightMod / 2f, bulletMask | TERRAIN_LAYER_MASK);
						if (victims.Length > 0)
						{
							for (int v = 0; v < victims.Length; v++)
							{
								RaycastHit victim = victims[v];
                                bool bChange = HitObject(victim, direction, true, out surfaceType, out durabilityModifier);

                                // Once any victim sets bChangeDurability it stays set, so every
                                // later victim in the sweep also costs durability.
                                if (!bChangeDurability)
								{
									bChangeDurability = bChange;
								}

                                // Each swept victim charges durability and plays its sound right
                                // away. Three victims mean three charges.
                                processDurabilityChange(durabilityModifier, bChangeDurability);
                                playHitSound(victim.point, surfaceType);
							}
                            // Stops the end-of-shot durability charge from doubling what the sweep
                            // loop already charged.
                            bPreventDurabilityChange = true;
						}
						else if (Physics.Raycast(mainCamTransform.position, direction, out hit, WeaponItem.ActualRange, bulletMask | TERRAIN_LAYER_MASK))
						{
                            bool bChange = HitObject(hit, direction, true, out surfaceType, out durabilityModifier);

                            if (!bChangeDurability)
							{
								bChangeDurability = bChange;
							}

							hitPoint = hit.point;
							bHit = true;
						}
					}

					// One sound per projectile, at the last hit point with the last surface type
					// set in this pass.
					if (bHit)
					{
                        playHitSound(hitPoint, surfaceType);
					}
				}
			}

            // Attacks with fists (slot 0) are not reported to the task system.
            if (weaponNumber != 0)
            {
                GameClient.player.tasksManager.OnPlayerAttacked(WeaponItem);
            }

            if (!bPreventDurabilityChange)
                processDurabilityChange(durabilityModifier, bChangeDurability);

            if (Data.WeaponMesh.animation != null)
			{
                // If the swing animation would finish before the next swing is allowed, it runs to
                // meleeSwingTime, freezes, then resumes. With rate 1.2, a 0.9 s clip, speed 1 and
                // extra 0.2: 1.2 > 0.7, so it freezes for 1.2 − 0.9 + 0.2 = 0.5 s.
                if (meleeSwingDelay != 0f && meleeSwingTime > meleeSwingDelay && WeaponItem.ActualFireRate > Data.WeaponMesh.animation[animaName].length / fireAnimSpeed - meleeSwingExtra)
				{
					yield return new WaitForSeconds(meleeSwingTime - meleeSwingDelay);

					float wTime = WeaponItem.ActualFireRate - Data.WeaponMesh.animation[animaName].length / fireAnimSpeed + meleeSwingExtra;
                    Data.WeaponMesh.animation[animaName].speed = 0f;
					
					yield return new WaitForSeconds(wTime);

                    Data.WeaponMesh.animation[animaName].speed = fireAnimSpeed;
				}
                else if (meleeSwingDelay == 0f)
				{
					// A ranged shot's coroutine lasts as long as its fire animation, so
					// processBrokenWeapon runs only after the animation ends.
					yield return new WaitForSeconds(Data.WeaponMesh.animation[FireAnimation.name].length / fireAnimSpeed);
				}
			}

            // Run after the animation so a weapon that broke on this attack is handled once the
            // motion has finished.
            processBrokenWeapon();
		}
	}

    /// <summary>
    /// Farming, tree and NPC layers always take priority. Interactive-layer objects do only when
    /// they or their parent carry an ObjectInteractionTrigger or EntityController.
    /// </summary>
    bool doesTargetHavePriority(GameObject go)
    {
        int layer = go.layer;
        if (layer == FARMING_LAYER_INDEX || 
            layer == TREE_LAYER_INDEX || 
            layer == NPC_LAYER_INDEX)
        {
            return true;
        }
        else if (layer == INTERACTIVE_OBJECT_LAYER_INDEX)
        {
            Transform t = go.transform.parent;
            if (go.GetComponent<ObjectInteractionTrigger>() != null || go.GetComponent<EntityController>() != null ||
                (t != null && (t.GetComponent<ObjectInteractionTrigger>() != null || t.GetComponent<EntityController>() != null)))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// A non-fist weapon with durability left loses it on every ranged shot, but for melee only
    /// when a hit asked for it.
    /// </summary>
    void processDurabilityChange(float durabilityModifier, bool bChangeDurability)
    {
        if (WeaponItem.Durability > 0f && weaponNumber != 0 && (meleeSwingDelay == 0 || bChangeDurability))
		{
			// In tutorial story mode, sticks do not wear until the configured story quest task is
			// completed.
			if (GlobalPlayerData.S.IsTutorialStoryMode() && WeaponItem.WeaponType == WeaponItem.Types.STICK && !GameClient.player.PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredForBreakingSticks))
			{
				return;
            }

            // Cost = DurabilityPerAttack × modifier / (100 × WeaponDurabMultiplier). For example,
            // 2 × 1.5 / (100 × 1) = 0.03 per attack.
            float durabilityCost = WeaponItem.DurabilityPerAttack * durabilityModifier / (100f * GameClient.player.PlayerData.WeaponDurabMultiplier);
			
			LowerDurability(durabilityCost, false);
        }
    }
	
	/// <summary>
	/// Subtracts the cost, floors the result at 0, and on the first crossing of the jam or dull
	/// threshold plays the breaking sound and counts a broken weapon. It can also run the
	/// broken-weapon handling at once.
	/// </summary>
	public void LowerDurability(float cost, bool bProcessBrokenWeapon)
	{
		float threshold = getWeaponDurabilityThreshold();
		
		// Checked before subtracting so the crossing is reported once. With threshold 0.2, going
		// from 0.22 to 0.19 reports it, and later drops below 0.2 do not.
		bool needToCheckForBroken = WeaponItem.Durability <= threshold;
			
		WeaponItem.Durability -= cost;

        if (WeaponItem.Durability < 0f)
        {
            WeaponItem.Durability = 0f;
        }
		
		if (!needToCheckForBroken && WeaponItem.Durability <= threshold)
		{
			if (breakingSnd != null)
			{
				otherfx.volume = 1f;
				otherfx.pitch = 1f;
				otherfx.clip = breakingSnd;
				otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);
			}
			
			GameClient.player.PlayerStatistics.RegisterBrokenWeapons(WeaponItem.ID);
		}
		
		if (bProcessBrokenWeapon)
		{
			processBrokenWeapon();
		}
	}
    
    /// <summary>
    /// Acts only at exactly 0 durability while the item is still held. Rechargeable weapons try a
    /// battery first; otherwise Useful.ProcessBrokenWeapon takes over.
    /// </summary>
    void processBrokenWeapon()
    {
        if (WeaponItem.Durability == 0f && WeaponItem.Amount > 0)
        {
            if (WeaponItem.IsRechargeable)
            {
                var batteriesList = GameClient.player.Inventory.GetItemsByType(Item.Types.BATTERY);
                if (batteriesList != null)
                {
                    BatteryItem battery = null;
                    for (int i = 0; i < batteriesList.Count; i++)
                    {
                        BatteryItem bItem = (BatteryItem)batteriesList[i];
                        // Batteries waiting for activation are skipped, and the strongest
                        // remaining one wins: between 40 and 75, the 75 is chosen.
                        if (bItem.RequiresActivation)
                        {
                            continue;
                        }
                        
                        if (battery == null || bItem.BatteryAmount > battery.BatteryAmount)
                        {
                            battery = bItem;
                        }
                    }
                    if (battery != null)
                    {
                        // BatteryAmount is a percentage, so 75 restores durability to 0.75.
                        WeaponItem.Durability = battery.BatteryAmount / 100f;
                        
                        // A rechargeable battery stays in the inventory but must be activated
                        // again (ActivationsCount goes from 0 to 1). A disposable one loses one
                        // from its Amount.
                        if (battery.IsRechargeable)
                        {
                            battery.RequiresActivation = true;
                            if (battery.ActivationsCount == 0)
                            {
                                battery.ActivationsCount++;
                            }
                            
                            if (HUD.Instance != null)
                            {
                                string message = string.Format(Locale.Instance.Get("UI/BatteryDischarged"), battery.Title);
                                HUD.Instance.ShowPopupMessage(message, 2f, UIColors.Instance.ExpiredItemMessageColor, "Items", battery.IconName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT);
                            }
                        }
                        else
                        {
                            battery.Amount--;
                            
                            if (HUD.Instance != null)
                            {
                                HUD.Instance.ShowPopupMessage(battery.Title, 2f, UIColors.Instance.ExpiredItemMessageColor, "Items", battery.IconName, string.Empty, "strikeout", UIPopupLabel.IconAlignTypes.LEFT);
                            }
                        }
                        return;
                    }
                }
            }
            
            // Reached when the weapon is not rechargeable or no usable battery exists.
            Useful.ProcessBrokenWeapon(WeaponItem);
        }
    }

    /// <summary>
    /// Ranged weapons use the jamming threshold and melee weapons the dulling threshold, both
    /// percentages converted to fractions: 20 becomes 0.2.
    /// </summary>
    float getWeaponDurabilityThreshold()
    {
        float threshold = meleeSwingDelay == 0f ? GameSettings.S.RangedWeaponsJammingDurabilityThreshold : GameSettings.S.MeleeWeaponsDullingDurabilityThreshold;
        return threshold / 100f;
    }

    /// <summary>
    /// Picks the hit-sound array in playHitSound; NONE plays nothing.
    /// </summary>
    enum SurfaceTypes
    {
        NONE,
        BUSH,
        GRASS,
        NPC,
        ROCK,
        STATIC,
        TREE,
        MUSHROOM,
        FENCE,
        DOOR,
        PIPE,
        BARREL
    }
    
    /// <summary>
    /// Applies one hit according to its layer: NPC damage with a headshot test, melee-only entity
    /// hits, and damage to breakable objects. Ranged weapons then draw a tracer, and impact effects
    /// follow. Returns whether the hit should cost durability.
    /// </summary>
    bool HitObject(RaycastHit hit, Vector3 direction, bool bMeleeWeapon, out SurfaceTypes surfaceType, out float durabilityModifier)
    {
        bool needToChangeDurability = false;
        surfaceType = SurfaceTypes.NONE;
        durabilityModifier = 1f;

        switch (hit.collider.gameObject.layer)
        {
		case NPC_LAYER_INDEX:
            // Observer mode and invincible characters take no damage, leave the surface as NONE
            // and cost no durability.
            if (!FPSPlayer.IsObserverMode && hit.collider.gameObject.GetComponent<CharacterDamage>())
            {
                CharacterDamage characterDamage = hit.collider.gameObject.GetComponent<CharacterDamage>();

                if (!characterDamage.IsInvincible)
                {
                    // Counts as a headshot when the hit point is at least MinDistanceToHead above
                    // the collider origin: an origin at y 0, a value of 1.5 and a hit at 1.6
                    // counts.
                    bool bHeadshot = hit.point.y - hit.collider.transform.position.y >= characterDamage.MinDistanceToHead;
                    float damage = calculateDamage(bHeadshot);

                    characterDamage.ApplyDamage(damage, direction, mainCamTransform, damageType, 0, true);

                    // Debuffs on the weapon model are applied to every damaged character.
                    if(MyDebuffsManager != null)
                       MyDebuffsManager.ProcessAttack(characterDamage);

                    if (bHeadshot)
                    {
                        GameClient.player.PlayerStatistics.TotalHeadshotsCount++;
                        HUD.Instance.Show3DLabel(characterDamage.CachedTransform.position, characterDamage.Height*0.5f, false, Locale.Instance.Get("UI/HeadshotMesage"), UIColors.Instance.HeadshotMessageColor, 0.2f);
                    }

                    // Statistics and the injured-bot task update only for positive damage; a
                    // rounded 0 records nothing.
                    if (damage > 0f)
                    {
                        GameClient.player.tasksManager.OnPlayerInjuredBot();
                        if (damage > GameClient.player.PlayerStatistics.MaxInflictedDamage)
                        {
                            GameClient.player.PlayerStatistics.MaxInflictedDamage = damage;
                        }

                        GameClient.player.PlayerStatistics.TotalInflictedDamage += damage;
                    }

                    surfaceType = SurfaceTypes.NPC;
                    needToChangeDurability = true;
                }
            }
			break;
                
		case INTERACTIVE_OBJECT_LAYER_INDEX:
        case FARMING_LAYER_INDEX:
        case TREE_LAYER_INDEX:
            // Ranged shots that hit entities on these layers have no effect beyond impact visuals.
            if (bMeleeWeapon)
            {
                needToChangeDurability = processInteractiveObjectHit(hit.collider, direction, out surfaceType, out durabilityModifier);
            }
            break;
				
		case BREAKABLE_LAYER_INDEX:
            if (hit.collider.gameObject.GetComponent<AppleFall>())
            {
                hit.collider.gameObject.GetComponent<AppleFall>().ApplyDamage(calculateDamage());
                surfaceType = SurfaceTypes.STATIC;
                // Hitting AppleFall objects never costs durability, unlike the breakable-object
                // layer below.
                needToChangeDurability = false;
            }
			break;

        case BREAKABLE_OBJECT_LAYER_INDEX:
            if (hit.collider.gameObject.GetComponent<BreakableObject>())
            {
                hit.collider.gameObject.GetComponent<BreakableObject>().ApplyDamage(calculateDamage());
                surfaceType = SurfaceTypes.STATIC;
                needToChangeDurability = true;
            }
            else if(hit.collider.gameObject.GetComponent<ExplosiveObject>())
            {
                hit.collider.gameObject.GetComponent<ExplosiveObject>().ApplyDamage(calculateDamage());
                surfaceType = SurfaceTypes.STATIC;
                needToChangeDurability = true;
            }
            else if (hit.collider.gameObject.GetComponent<MineExplosion>())
            {
                hit.collider.gameObject.GetComponent<MineExplosion>().ApplyDamage(calculateDamage());
                surfaceType = SurfaceTypes.STATIC;
                needToChangeDurability = true;
            }
			break;

		default:
			break;

        }
        
        // Ranged weapons with a muzzle draw a tracer toward the hit, using the water variant while
        // holding breath.
        if (meleeSwingDelay == 0 && Data.MuzzleFlash != null)
        {
            if (!FPSWalkerComponent.holdingBreath)
            {
                WeaponEffectsComponent.BulletTracers(direction, Data.MuzzleFlash.transform, false);
            }
            else
            {
                WeaponEffectsComponent.BulletTracers(direction, Data.MuzzleFlash.transform, true);
            }
        }

        // Flesh-tagged colliders get impacts only on the first flesh hit of a FireOneShot and
        // never get bullet marks; other surfaces get both every time.
        if (hit.collider.gameObject.tag == "Flesh")
        {
        	if (!FPSPlayer.IsObserverMode)
        	{
        		hitCount++;
        		if (hitCount < 2)
        		{
                    WeaponEffectsComponent.ImpactEffects(hit);
        		}
        	}
        }
        else
        {
            WeaponEffectsComponent.ImpactEffects(hit);
            WeaponEffectsComponent.BulletMarks(hit);
        }

       return needToChangeDurability;
    }
    
    /// <summary>
    /// Finds the EntityController on the collider or its parent, registers the hit, maps the entity
    /// to a hit-sound surface, triggers hit reactions and applies damage scaled by the entity's
    /// multiplier. Returns true whenever an entity is found.
    /// </summary>
    bool processInteractiveObjectHit(Collider collider, Vector3 direction, out SurfaceTypes surfaceType, out float durabilityModifier)
    {
        surfaceType = SurfaceTypes.NONE;
        durabilityModifier = 1f;
        
        Transform t = collider.transform;
        // t ends on whichever transform holds the entity, and the farming and tree controllers are
        // looked up there, not on the collider.
        EntityController entity = t.GetComponent<EntityController>();
        if (entity == null)
        {
            t = collider.transform.parent;
            if (t != null)
            {
                entity = t.GetComponent<EntityController>();
            }
        }
        if (entity == null)
        {
            return false;
        }

        GameClient.player.PlayerStatistics.InteractiveObjectHitsCount++;

        FarmingController farmingController = t.GetComponent<FarmingController>();
        TreeController treeController = t.GetComponent<TreeController>();
        
        // Fists register as FISTS here, but use NONE for the damage multiplier and optimal-weapon
        // checks below.
        EntityController.RegisterHit(entity.Type, weaponNumber == 0 ? WeaponItem.Types.FISTS : WeaponItem.WeaponType);
        entity.ProcessHit();

        // Beams, foundations, roofs and walls share the fence sounds, and power sources use the
        // static sounds.
        switch (entity.Type)
        {
            case EntityController.EntityTypes.BARREL:
                surfaceType = SurfaceTypes.BARREL;
                break;

            case EntityController.EntityTypes.BEAM:
                surfaceType = SurfaceTypes.FENCE;
                break;

            case EntityController.EntityTypes.BUSH:
                surfaceType = SurfaceTypes.BUSH;
                break;

            case EntityController.EntityTypes.DOOR:
                surfaceType = SurfaceTypes.DOOR;
                break;

            case EntityController.EntityTypes.FENCE:
                surfaceType = SurfaceTypes.FENCE;
                break;

            case EntityController.EntityTypes.FOUNDATION:
                surfaceType = SurfaceTypes.FENCE;
                break;

            case EntityController.EntityTypes.GRASS:
                surfaceType = SurfaceTypes.GRASS;
                break;

            case EntityController.EntityTypes.MUSHROOM:
                surfaceType = SurfaceTypes.MUSHROOM;
                break;

            case EntityController.EntityTypes.PIPE:
                surfaceType = SurfaceTypes.PIPE;
                break;

            case EntityController.EntityTypes.POWER_SOURCE:
                surfaceType = SurfaceTypes.STATIC;
                break;

            case EntityController.EntityTypes.ROCK:
                surfaceType = SurfaceTypes.ROCK;
                break;
                
            case EntityController.EntityTypes.ROOF:
                surfaceType = SurfaceTypes.FENCE;
                break;

            case EntityController.EntityTypes.TREE:
                surfaceType = SurfaceTypes.TREE;
                break;

            case EntityController.EntityTypes.WALL:
                surfaceType = SurfaceTypes.FENCE;
                break;
        }


        // A multiplier of 0 means the entity takes no damage from this weapon type, and the damage
        // block below is skipped.
        float weaponTypeMultiplier = entity.GetDamageMultiplier(weaponNumber == 0 ? WeaponItem.Types.NONE : WeaponItem.WeaponType);
        
        // Fists keep a durability modifier of 1, and they never wear anyway because
        // processDurabilityChange skips slot 0.
        if (weaponNumber != 0)
        {
            durabilityModifier = entity.GetDurabilityModifier(WeaponItem.WeaponType);
        }
        
        // Farming OnHit fires for non-fist hits on bushes, mushrooms and rocks, or on invulnerable
        // objects that support it. Otherwise a tree controller gets OnHit.
        if (weaponNumber != 0 && farmingController != null && (farmingController.Type == EntityController.EntityTypes.BUSH || 
            farmingController.Type == EntityController.EntityTypes.MUSHROOM || 
            farmingController.Type == EntityController.EntityTypes.ROCK || (farmingController.IsInvulnerable && farmingController.IsInvulnerabilitySupported())))
        {
            farmingController.OnHit();
        }
        else if (treeController != null)
        {
            treeController.OnHit();
        }
        
        if (weaponTypeMultiplier != 0)
        {
            float damage = calculateDamage(damageMultiplicator: weaponTypeMultiplier);

            if (farmingController != null)
            {
                farmingController.ApplyDamage(damage);
            }
            else if (treeController != null)
            {
                treeController.ApplyDamage(damage, direction);
            }

            if (damage > GameClient.player.PlayerStatistics.MaxInflictedDamage)
            {
                GameClient.player.PlayerStatistics.MaxInflictedDamage = damage;
            }
            
            GameClient.player.PlayerStatistics.TotalInflictedDamage += damage;
        }
        

        // Weapon suggestions appear for non-farming entities or vulnerable farming ones with
        // indicators, and outside the tutorial unless it is over. Doors suggest an axe or pickaxe,
        // and other entities name the type IsOptimalWeaponType returns.
        if (farmingController == null || (!farmingController.IsInvulnerable && farmingController.CanShowIndicator))
        {
            if (HUD.Instance != null)
            {
                if (!GlobalPlayerData.S.IsTutorialStoryMode() || GameClient.player.PlayerData.IsTutorialOver)
                {
                    WeaponItem.Types wType = WeaponItem.Types.NONE;
                    if (HUD.Instance != null)
                    {
                        if (entity.Type == EntityController.EntityTypes.DOOR)
                        {
                            if (WeaponItem.WeaponType != WeaponItem.Types.AXE && WeaponItem.WeaponType != WeaponItem.Types.PICKAXE)
                            {
                                string msg = string.Format(Locale.Instance.Get("UI/InteractiveObjectsSuggestions/" + entity.Type), Locale.Instance.Get("UI/OptimalWeaponTypes/AxeOrPickaxe"));
                                HUD.Instance.ShowInfoMessage(msg);
                            }
                        }
                        else if (!entity.IsOptimalWeaponType(weaponNumber == 0 ? WeaponItem.Types.NONE : WeaponItem.WeaponType, out wType))
                        {
                            string weaponTitle = Locale.Instance.Get("UI/OptimalWeaponTypes/" + wType);
                            string msg = string.Format(Locale.Instance.Get("UI/InteractiveObjectsSuggestions/" + entity.Type), weaponTitle);

                            HUD.Instance.ShowInfoMessage(msg);
                        }
                    }
                }
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Adds a random base damage scaled by the item modifier and the multiplier to a random ammo
    /// damage. It then applies dulling and melee scaling, the headshot multiplier and a boost
    /// factor, and rounds. For example, 10 + 5 ammo = 15, a headshot ×2 gives 30, and a factor of
    /// 1.1 gives 33.
    /// </summary>
    float calculateDamage(bool bHeadshot = false, float damageMultiplicator = 1f)
    {
        float weaponDamage = Useful.RandomRange(WeaponItem.BaseMinDamage, WeaponItem.BaseMaxDamage) * WeaponItem.DamageModifier * damageMultiplicator;

        float threshold = getWeaponDurabilityThreshold();
        // Dulling applies to melee at or below the threshold: with threshold 0.2 and durability
        // 0.1, n is 0.5, and a curve value of 0.3 leaves 70% of the weapon part.
        if (meleeSwingDelay != 0f && WeaponItem.Durability <= threshold)
        {
            float n = 1f - WeaponItem.Durability / threshold;
            float dullingFactor = Mathf.Clamp01(1f - FPSPlayer.Instance.DullingProbabilityCurve.Evaluate(n));
            weaponDamage *= dullingFactor;
        }

        // The player's melee multiplier scales only the weapon part; ammo damage is added
        // afterwards.
        if (meleeSwingDelay != 0f)
        {
            weaponDamage *= GameClient.player.PlayerData.MeleeDamageMultiplier;
        }

        // Ammo damage comes from the current stack whenever one exists, so melee weapons with
        // supported ammo in stock also add it.
        AmmoItem ammo = Ammo;
        
        float ammoDamage = ammo != null ? Useful.RandomRange(ammo.MinDamage, ammo.MaxDamage) : 0f;
        
        float damage = weaponDamage + ammoDamage;
        
        if (bHeadshot)
        {
			damage *= WeaponItem.HeadShotMultiplier;
        }
        
		// Ranged weapons always use the ranged factor. Melee uses the unarmed factor for slot 0
		// and the weapon factor otherwise.
		float factor = weaponNumber == 0 ? GameClient.player.PlayerData.Boosts.UnarmedDamageFactor : GameClient.player.PlayerData.Boosts.WeaponDamageFactor;
		if (meleeSwingDelay == 0f)
		{
			factor = GameClient.player.PlayerData.Boosts.RangedWeaponDamageFactor;
		}
        return Mathf.Round(damage * factor);
    }

    /// <summary>
    /// Chooses the surface's clip array and returns when it is missing or empty. Otherwise it asks
    /// Useful.GetRandomSound for a clip, passing the surface's last-index tracker, and plays it at
    /// the hit point.
    /// </summary>
    void playHitSound(Vector3 point, SurfaceTypes surfaceType)
    {
        AudioClip[] sounds = null;
        switch (surfaceType)
        {
            case SurfaceTypes.BARREL:
                sounds = BarrelHitSounds;
                break;
            case SurfaceTypes.BUSH:
                sounds = BushHitSounds;
                break;
            case SurfaceTypes.DOOR:
                sounds = DoorHitSounds;
                break;
            case SurfaceTypes.FENCE:
                sounds = FenceHitSounds;
                break;
            case SurfaceTypes.GRASS:
                sounds = GrassHitSounds;
                break;
            case SurfaceTypes.MUSHROOM:
                sounds = MushroomHitSounds;
                break;
            case SurfaceTypes.NPC:
                sounds = NPCHitSounds;
                break;
            case SurfaceTypes.PIPE:
                sounds = PipeHitSounds;
                break;
            case SurfaceTypes.ROCK:
                sounds = RockHitSounds;
                break;
            case SurfaceTypes.STATIC:
                sounds = StaticsHitSounds;
                break;
            case SurfaceTypes.TREE:
                sounds = TreeHitSounds;
                break;
        }
        if (sounds == null || sounds.Length == 0)
        {
            return;
        }
        AudioClip sound = null;
        switch (surfaceType)
        {
            case SurfaceTypes.BARREL:
                sound = Useful.GetRandomSound(ref sounds, ref lastBarrelHitSoundIndex);
                break;
            case SurfaceTypes.BUSH:
                sound = Useful.GetRandomSound(ref sounds, ref lastBushHitSoundIndex);
                break;
            case SurfaceTypes.DOOR:
                sound = Useful.GetRandomSound(ref sounds, ref lastDoorHitSoundIndex);
                break;
            case SurfaceTypes.FENCE:
                sound = Useful.GetRandomSound(ref sounds, ref lastFenceHitSoundIndex);
                break;
            case SurfaceTypes.GRASS:
                sound = Useful.GetRandomSound(ref sounds, ref lastGrassHitSoundIndex);
                break;
            case SurfaceTypes.MUSHROOM:
                sound = Useful.GetRandomSound(ref sounds, ref lastMushroomHitSoundIndex);
                break;
            case SurfaceTypes.NPC:
                sound = Useful.GetRandomSound(ref sounds, ref lastNPCHitSoundIndex);
                break;
            case SurfaceTypes.PIPE:
                sound = Useful.GetRandomSound(ref sounds, ref lastPipeHitSoundIndex);
                break;
            case SurfaceTypes.ROCK:
                sound = Useful.GetRandomSound(ref sounds, ref lastRockHitSoundIndex);
                break;
            case SurfaceTypes.STATIC:
                sound = Useful.GetRandomSound(ref sounds, ref lastStaticsHitSoundIndex);
                break;
            case SurfaceTypes.TREE:
                sound = Useful.GetRandomSound(ref sounds, ref lastTreeHitSoundIndex);
                break;
        }
        
        // Multi-projectile weapons play at 0.35 so several pellet hits are not loud together.
        // Other full-auto weapons play at 0.8 and single-shot semi-auto at 1.
        float soundVolume = 1f;
        if (projectileCount > 1)
        {
            soundVolume = 0.35f;
        }
        else if (!semiAuto)
        {
            soundVolume = 0.8f;
        }
        AudioSource.PlayClipAtPoint(sound, point, soundVolume);
    }
    
    /// <summary>
    /// Coroutine. A magazine reload or jam clear waits reloadTime, then clears the jam or fills the
    /// clip. A shell reload loads bulletsToReload per pass and restarts itself until the clip is
    /// full or ammo runs out.
    /// </summary>
    IEnumerator Reload()
	{
		if (Time.timeSinceLevelLoad > 2f)
		{
			horizontal = FPSWalkerComponent.inputX;
			vertical = FPSWalkerComponent.inputY;

            // Refused in the first 2 s of a level and while sprinting with strong movement input
            // (over 0.75), unless sprint is cancelled or the weapon is jammed.
            if (!FPSWalkerComponent.sprintActive || (!(Mathf.Abs(horizontal) > 0.75f) && !(Mathf.Abs(vertical) > 0.75f) || FPSWalkerComponent.cancelSprint || bWeaponJammed))
			{
				if (!FPSWalkerComponent.hideWeapon)
				{
					// Needs spare ammo beyond the clip, since ammo counts the whole stack, or a
					// jam to clear.
					if (ammo > bulletsLeft || bWeaponJammed)
					{
                        FPSPlayerComponent.zoomed = false;

                        // Magazine reloads and jam clears play the full reload sound and
                        // animations once, up front.
                        if (bulletsToReload == bulletsPerClip || bWeaponJammed)
						{
							otherfx.volume = 1f;
							otherfx.pitch = 1f * Time.timeScale;
							otherfx.clip = reloadSnd;
							otherfx.Play();

							var cameraAnima = Camera.main.animation;
							if (!PistolSprintAnim)
                            {
								// Assault rifles and snipers use the AK camera clip, other rifles
								// the MP5 clip, and pistol-style weapons the pistol clip.
								if (WeaponType == WeaponItem.Types.ASSAULT_RIFLE || WeaponType == WeaponItem.Types.SNIPER)
                                {
									cameraAnima.Rewind("CameraReloadAK47");
									cameraAnima["CameraReloadAK47"].speed = 1f;
									cameraAnima.CrossFade("CameraReloadAK47", 0.35f, PlayMode.StopAll);
								}
                                else
                                {
									cameraAnima.Rewind("CameraReloadMP5");
									cameraAnima["CameraReloadMP5"].speed = 1f;
									cameraAnima.CrossFade("CameraReloadMP5", 0.35f, PlayMode.StopAll);
                                }
                            }
                            else
                            {
								cameraAnima.Rewind("CameraReloadPistol");
								cameraAnima["CameraReloadPistol"].speed = 1f;
								cameraAnima.CrossFade("CameraReloadPistol", 0.35f, PlayMode.StopAll);
							}
							Animation weaponAnima = Data.WeaponMesh.animation;
							weaponAnima.Rewind (ReloadAnimation.name);
							weaponAnima[ReloadAnimation.name].speed = reloadAnimSpeed;
							weaponAnima.CrossFade (ReloadAnimation.name, 0.35f, PlayMode.StopAll);
						}

                        // The shared reloading flag is what FixedUpdate, Fire and the laser scope
                        // check to see that a reload is running.
                        IronsightsComponent.reloading = true;
						reloadStartTime = Time.time;

                        // The first pass of a shell reload (bulletsReloaded 0) skips the wait and
                        // loads at once. Later passes and magazine reloads wait reloadTime.
                        if ((bulletsToReload != bulletsPerClip && bulletsReloaded > 0) || (bulletsToReload == bulletsPerClip || bWeaponJammed))
						{
							yield return new WaitForSeconds(reloadTime);
						}

                        // bulletsNeeded is measured before loading and used below to spot the
                        // final shell.
                        if (!bWeaponJammed)
                            bulletsNeeded = bulletsPerClip - bulletsLeft;

                        // A jam-clear pass ends here without touching bulletsLeft.
                        if (bWeaponJammed)
						{
                            IronsightsComponent.reloading = false;
							bWeaponJammed = false;
                            bWeaponShouldJam = false;
                        }
						else if (bulletsToReload == bulletsPerClip)
                        {
                            IronsightsComponent.reloading = false;
                            // The clip fills to the smaller of stock and clip size: ammo 45 with
                            // clip 30 gives 30, and ammo 12 gives 12.
                            bulletsLeft = Mathf.Min(ammo, bulletsPerClip);
                        }
                        else
                        {
							// bulletsReloaded grows only when spare rounds cover a whole
							// increment, and it feeds the reload-interrupt and fire conditions.
							if (ammo - bulletsLeft >= bulletsToReload)
							{
								bulletsReloaded += bulletsToReload;
							}
							// With clip 6, 4 loaded, increment 1 and ammo 20, this yields 5; that
							// is still under 6, so another pass starts.
							bulletsLeft = Mathf.Min(new int[] { bulletsLeft + bulletsToReload, ammo, bulletsPerClip });

							if (bulletsLeft < Mathf.Min(ammo, bulletsPerClip))
							{
								StartCoroutine("Reload");
							}
							else
							{
								IronsightsComponent.reloading = false;
								bulletsReloaded = 0;
							}

							// The final pass plays the last-shell sound at normal speed and starts
							// the lastReload lockout. It is detected when at most one increment
							// was needed or no spare ammo remains.
							if (bulletsNeeded <= bulletsToReload || ammo - bulletsLeft <= 0)
							{
								otherfx.clip = reloadLastSnd;
								Data.WeaponMesh.animation[ReloadAnimation.name].speed = 1f;
								reloadLastStartTime = Time.time;
                                IronsightsComponent.reloading = false;
                            }
                            else
                            {
								otherfx.clip = reloadSnd;
								Data.WeaponMesh.animation[ReloadAnimation.name].speed = shellRldAnimSpeed;
							}
							otherfx.volume = 1f;
                            otherfx.pitch = UnityEngine.Random.Range(0.95f * Time.timeScale, 1f * Time.timeScale);
							otherfx.PlayOneShot(otherfx.clip, 1f / otherfx.volume);

							Data.WeaponMesh.animation.Rewind (ReloadAnimation.name);
							Data.WeaponMesh.animation.CrossFade (ReloadAnimation.name, 0.35f, PlayMode.StopAll);

							Animation cameraAnima = Camera.main.animation;
							cameraAnima.Rewind("CameraReloadSingle");
							cameraAnima["CameraReloadSingle"].speed = 1f;
							cameraAnima.CrossFade("CameraReloadSingle", 0.35f, PlayMode.StopAll);

							// Fire's mid-reload case waits reloadTime after this stamp before
							// firing between shells.
							reloadEndTime = Time.time;
						}
					}
				}
			}
		}
	}

    /// <summary>
    /// Builds the aim for one projectile from accuracy, stance, zoom, fire mode, burst length and
    /// the player's accuracy multiplier. The offset is added to forward without normalizing, which
    /// Physics.Raycast accepts.
    /// </summary>
    Vector3 SprayDirection()
    {
        // Accuracy 0.8 gives a spray of (1 − 0.8) × 5 = 1.0, and crouching cuts it to 0.75.
        float bulletSprayAmount = (1f - WeaponItem.ActualAccuracyFactor) * 5f;
        float burstSpreadFactor = 1.2f;
        
        if (FPSWalkerComponent.crouched)
        {
            bulletSprayAmount *= 0.75f;
        }
        
		// Zoomed ranged weapons divide shotSpread by 3, or by 5 for selectable semi-auto. Unzoomed
		// selectable semi-auto divides by 2.
		if (FPSPlayerComponent.zoomed && meleeSwingDelay == 0f)
		{
            if (fireModeSelectable && semiAuto)
			{
				shotSpreadAmt = shotSpread / 5f * bulletSprayAmount;
			}
			else
			{
				shotSpreadAmt = shotSpread / 3f * bulletSprayAmount;
			}
		}
		else
		{
			if (fireModeSelectable && semiAuto)
			{
				shotSpreadAmt = shotSpread / 2f * bulletSprayAmount;
			}
			else
			{
				shotSpreadAmt = shotSpread * bulletSprayAmount;
			}
		}
		
		float burstSpreadMultiplier = 1f;
        // Past shotsBeforeRecoil the cone grows by (bulletsJustFired − shotsBeforeRecoil + 1)^(1.2
        // / aimDirRecoilIncrease). Six shots with threshold 4 and increase 2 give 3^0.6 ≈ 1.93;
        // otherwise the factor is 1.2.
        if (useRecoilIncrease)
        {
            if (bulletsJustFired > shotsBeforeRecoil)
            {
                burstSpreadFactor = Mathf.Pow(bulletsJustFired - (shotsBeforeRecoil - 1), burstSpreadFactor/aimDirRecoilIncrease);
            }
			else
			{
                burstSpreadFactor = 1.2f;
			}

			burstSpreadMultiplier = burstSpreadFactor;
        }
		else 
		{
            burstSpreadFactor = 1f;
        }

        // A higher player AccuracyMultiplier narrows the cone: a value of 2 halves it.
        float accuracyMult = 1f / GameClient.player.PlayerData.AccuracyMultiplier;

        // The full cone angle is halved, and a random half-angle is turned into an offset length
        // with tan. A 4° cone gives offsets up to tan(2°) ≈ 0.035.
        float spread = Mathf.Tan(UnityEngine.Random.Range(0f, shotSpreadAmt * burstSpreadMultiplier * accuracyMult * Mathf.Deg2Rad / 2f));
		float angle = UnityEngine.Random.Range(-Mathf.PI, Mathf.PI);
		Vector3 spreadVec = new Vector3(spread * Mathf.Sin(angle), spread * Mathf.Cos(angle), 0f);

		// A random roll angle spreads the offset evenly around forward.
		return (myTransform.forward + spreadVec);
	}
	
	/// <summary>
	/// Emptying the clip makes FixedUpdate's automatic reload refill it at the new
	/// ActualMagazineSize.
	/// </summary>
	public void OnWeaponModifierChanged()
	{
		if (WeaponItem != null)
		{
			bulletsLeft = 0;
			bulletsPerClip = WeaponItem.ActualMagazineSize;
            bulletsToReload = bulletsPerClip;
		}
	}

    /// <summary>
    /// Recoil for a ranged shot. It nudges the camera toward a random upward and sideways kick and,
    /// with view climb enabled, accumulates recoil in SmoothMouseLook, growing through long bursts
    /// when useRecoilIncrease is set.
    /// </summary>
    public void WeaponKick()
    {
		SmoothMouseLook smoothToApply = mainCamTransform.parent.transform.GetComponent<SmoothMouseLook>();
		float xRandom, yRandom;

        float burstViewClimbFactor = 1.2f;
        // Zoomed ranged weapons use the base kick. Standing, or crouched and still, uses ×1.75,
        // and crouched while moving uses ×2.75.
        if (FPSPlayerComponent.zoomed && meleeSwingDelay == 0f)
        {
            kickUpAmt = kickUp;
            kickSideAmt = kickSide;
        }
        else if (!FPSWalkerComponent.crouched || (FPSWalkerComponent.crouched && Mathf.Abs(horizontal) == 0f && Mathf.Abs(vertical) == 0f))
        {
            kickUpAmt = kickUp * 1.75f;
            kickSideAmt = kickSide * 1.75f;
        }
        else
        {
            kickUpAmt = kickUp * 2.75f;
            kickSideAmt = kickSide * 2.75f;
        }
        // The item's recoil factor scales the kick and the player's RecoilMultiplier divides it:
        // kickUp 7 standing gives 12.25 at factor 1 and multiplier 1.
        float recoilMultiplier = GameClient.player.PlayerData.RecoilMultiplier;

        kickUpAmt = WeaponItem.ActualRecoilFactor * kickUpAmt / recoilMultiplier;
        kickSideAmt = WeaponItem.ActualRecoilFactor * kickSideAmt / recoilMultiplier;

        // Pitch kicks 1.5–2× kickUpAmt (18.4–24.5° for 12.25), and yaw ±2× kickSideAmt.
        xRandom = UnityEngine.Random.Range(-kickSideAmt * 2, kickSideAmt * 2);
        yRandom = UnityEngine.Random.Range(kickUpAmt * 1.5f, kickUpAmt * 2);
        kickRotation = Quaternion.Euler(mainCamTransform.localRotation.eulerAngles - new Vector3(yRandom, xRandom, 0f));
        // The camera moves only about a tenth of the way toward the kick this shot;
        // SmoothMouseLook's recoil values carry the lasting climb.
        mainCamTransform.localRotation = Quaternion.Slerp(mainCamTransform.localRotation, kickRotation, 0.1f);

        // View climb growth follows the same power rule as SprayDirection, but uses
        // viewKickIncrease and divides the result by 6 vertically and by 2 horizontally.
        if (useRecoilIncrease)
        {
            if (bulletsJustFired > shotsBeforeRecoil)
            {
                burstViewClimbFactor = Mathf.Pow(bulletsJustFired - (shotsBeforeRecoil - 1), burstViewClimbFactor / viewKickIncrease);
            }
			else
			{
                burstViewClimbFactor = 1.2f;
			}

            if (useViewClimb)
            {
                if (viewClimbUp > 0f)
                {
                    smoothToApply.recoilY += (yRandom / 8f) * viewClimbUp * (burstViewClimbFactor / 6f);
                }

                if (viewClimbSide > 0f || viewClimbRight > 0f)
                {
                    // viewClimbRight is added on every shot while the xRandom part averages out,
                    // so horizontal climb drifts steadily one way.
                    smoothToApply.recoilX += ((xRandom / 4f) * viewClimbSide + viewClimbRight) * (burstViewClimbFactor / 2f);
                }
            }
        }
        else if (useViewClimb)
        {
            if (viewClimbUp > 0f)
            {
                smoothToApply.recoilY += (yRandom / 8f) * viewClimbUp;
            }

            if (viewClimbSide > 0f || viewClimbRight > 0f)
            {
                smoothToApply.recoilX += (xRandom / 4f) * viewClimbSide + viewClimbRight;
            }
        }
    }
	
	/// <summary>
	/// For a bow with an arrow hook and an ammo prefab name, instantiates
	/// Resources/Weapons/&lt;AmmoPrefab&gt; on the hook at identity pose and keeps it as TheArrow.
	/// Returns false in any other case.
	/// </summary>
	bool SetArrow()
	{
        if (WeaponType == WeaponItem.Types.BOW && Data.ArrowHook != null && Ammo.AmmoPrefab != null)
		{
			GameObject arrowPrefab = Resources.Load<GameObject>("Weapons/" + Ammo.AmmoPrefab);
			arrowPrefab = (GameObject)GameObject.Instantiate(arrowPrefab);
            Data.ArrowHook.localScale = Vector3.one;

			Transform a = arrowPrefab.transform;
            a.parent = Data.ArrowHook;
			a.localPosition = Vector3.zero;
			a.localRotation = Quaternion.identity;
			TheArrow = a;

            return true;
		}

        return false;
	}
	
	/// <summary>
	/// Callback given to WeaponData.StartArrow. It detaches the arrow, spends one ammo and launches
	/// it. With an auto-aim target it moves the arrow to the target point, stops it and resolves
	/// the hit immediately.
	/// </summary>
	void FreeArrow()
	{
        if (TheArrow != null)
        {
            TheArrow.parent = null;
            TheArrow.localScale = Vector3.one;
            // Ammo is read after this decrement, so when the stack empties the arrow receives the
            // next supported stack, or null.
            ammo--;
            FlyingArrow f = TheArrow.GetComponent<FlyingArrow>();
            f.StartArrow(Ammo);

            // Auto-aimed arrows do not fly: they are teleported to the target plus offset and hit
            // with speed 0.
            Transform target = PlayerWeaponsComponent.CurrentAATarget;
            if (target != null)
            {
                TheArrow.position = target.position + PlayerWeaponsComponent.CurrentAAOffset;
                f.Speed = 0f;
                f.ProcessHit(target.gameObject);
            }

            TheArrow = null;
        }
	}

    /// <summary>
    /// The arrow currently on the string. FreeArrow clears it on launch and OnDisable destroys any
    /// that is left.
    /// </summary>
    Transform TheArrow;

    public bool HasPlayerAimedBow()
    {
        return true;
    }

    /// <summary>
    /// Drops any bow draw in progress along with its hold bonus. FixedUpdate calls it every tick
    /// while the weapon is hidden.
    /// </summary>
    void CancelWeaponPull()
    {
        releaseAnimState = false;
        fireOnReleaseState = false;
        pullAnimState = false;
        bRecoverBow = false;
        fireHoldTimer = 0f;
        fireHoldMult = 0f;
    }
}
