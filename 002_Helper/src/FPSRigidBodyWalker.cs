/*
 * Turns input into ground movement every frame and keeps the state flags that other player scripts
 * read. Update reads the keys and the gesture stick, sets the crouch height, decides sprint and
 * jump, then moves the transform along the look yaw. While climbing is set, inputX and inputY are
 * left as another script wrote them.
 */
using UnityEngine;

/// <summary>
/// The player's legs: reads the movement keys and the HUD's move stick into inputX/inputY (unless another script
/// drives them, as ladders do), handles sprint (only forward, when allowed and not cancelled),
/// crouching and jumping, and moves the player along the ground at a speed scaled by the
/// player's slowdown and the water. Climbing, swimming and falling are reported through the
/// flags the weapon and camera scripts read; physics beyond that is the engine's.
/// </summary>
public class FPSRigidBodyWalker : CachedMonoBehaviour
{
	public float walkSpeed = 4f;
	public float sprintSpeed = 7f;
	public float crouchSpeed = 2f;
	public float jumpTime = 0.5f;
	public float standingCamHeight = 0.9f;
	public float crouchingCamHeight = 0.45f;
	public SmoothMouseLook SmoothMouseLookComponent;

	[System.NonSerialized] public Transform myTransform;
	[System.NonSerialized] public float inputX;
	[System.NonSerialized] public float inputY;
	[System.NonSerialized] public bool EnableSpeedUp = true;
	[System.NonSerialized] public bool canRun = true;
	[System.NonSerialized] public bool cancelSprint;
	[System.NonSerialized] public bool sprintActive;
	[System.NonSerialized] public float sprintStopTime;
	[System.NonSerialized] public bool crouchState;
	[System.NonSerialized] public bool crouched;
	[System.NonSerialized] public bool climbing;
	[System.NonSerialized] public bool noClimbingSfx;
	[System.NonSerialized] public bool grounded = true;
	[System.NonSerialized] public bool jumping;
	[System.NonSerialized] public bool jumpBtn;
	[System.NonSerialized] public float landStartTime;
	[System.NonSerialized] public float fallingDistance;
	[System.NonSerialized] public bool holdingBreath;
	[System.NonSerialized] public bool holdingObject;
	[System.NonSerialized] public bool hideWeapon;
	[System.NonSerialized] public bool lowerGunForClimb;
	[System.NonSerialized] public bool lowerGunForSwim;
	[System.NonSerialized] public bool drowning;
	[System.NonSerialized] public bool flyMode;
	[System.NonSerialized] public float playerHeightMod;
	[System.NonSerialized] public float midPos;

	private float jumpEndTime;

	void Awake()
	{
		myTransform = CachedTransform;
		midPos = standingCamHeight;
		if (SmoothMouseLookComponent == null)
			SmoothMouseLookComponent = GetComponentInChildren<SmoothMouseLook>();
	}

	void Update()
	{
		// Blocked input (UI or observer mode) skips the key reads and stops movement. Crouch state
		// carries over, and a jump already held in jumpBtn is still handled this frame.
		bool bBlocked = UI.IsInputBlocked || FPSPlayer.IsObserverMode;
		if (!climbing)
		{
			GlobalPlayerData settings = GlobalPlayerData.S;
			// Reset every frame so released keys stop the player. The stick position is added on
			// top of the keys.
			inputY = 0f;
			inputX = 0f;
			if (!bBlocked)
			{
				HotKeySettingsData keys = settings.HotKeySettings;
				if (Input.GetKey(keys.MoveForward.Code)) inputY += 1f;
				if (Input.GetKey(keys.MoveBack.Code)) inputY -= 1f;
				inputX = Input.GetAxisRaw("Horizontal");
				if (FPSGestures.S != null) { inputX += FPSGestures.S.MoveStickPosition.x; inputY += FPSGestures.S.MoveStickPosition.y; }
				if (Input.GetKeyDown(keys.Crouch.Code))
					crouchState = !crouchState;
				if (Input.GetKeyDown(KeyCode.Space))
					jumpBtn = true;
			}
		}

		crouched = crouchState && !climbing;
		midPos = crouched ? crouchingCamHeight : standingCamHeight;
		// With the defaults, crouching gives 0.45 − 0.9 = −0.45.
		playerHeightMod = crouched ? crouchingCamHeight - standingCamHeight : 0f;

		// A sprint needs Left Shift held while moving forward.
		bool bWantsSprint = !bBlocked && Input.GetKey(KeyCode.LeftShift) && inputY > 0f;
		bool bSprint = bWantsSprint && canRun && EnableSpeedUp && !cancelSprint && !crouched && grounded && !climbing;
		if (sprintActive && !bSprint)
			sprintStopTime = Time.time;
		sprintActive = bSprint;
		// A cancelled sprint stays off until Shift is released or forward movement stops.
		if (!bWantsSprint)
			cancelSprint = false;

		if (jumpBtn && grounded && !jumping && !crouched && Time.time >= landStartTime)
		{
			jumping = true;
			grounded = false;
			jumpEndTime = Time.time + jumpTime;
		}
		// Cleared every frame, so a press that could not start a jump is not kept for later.
		jumpBtn = false;
		// After jumpTime the player counts as landed and fallingDistance starts again from 0.
		if (jumping && Time.time >= jumpEndTime)
		{
			jumping = false;
			grounded = true;
			fallingDistance = 0f;
		}

		Vector3 move = new Vector3(inputX, 0f, inputY);
		// Stops diagonals being faster: keys (1,1) become about (0.71, 0.71). A stick pushed less
		// than fully keeps its smaller length and gives a slower walk.
		if (move.sqrMagnitude > 1f)
			move.Normalize();
		if (move.sqrMagnitude > 0f && !bBlocked)
		{
			// Example: walkSpeed 4 with a water modifier of 0.5 and a slowdown multiplier of 0.5
			// moves 1 unit per second.
			float speed = sprintActive ? sprintSpeed : (crouched ? crouchSpeed : walkSpeed);
			if (FPSPlayer.Instance != null)
				speed *= FPSPlayer.Instance.WaterSpeedModifier;
			if (GameClient.HasPlayer)
				speed *= GameClient.player.PlayerData.SlowdownMultiplier;
			// Movement follows the mouse-look yaw when that component exists, otherwise the body's
			// own yaw.
			float yaw = SmoothMouseLookComponent != null ? SmoothMouseLookComponent.rotationX : CachedTransform.eulerAngles.y;
			CachedTransform.position += Quaternion.Euler(0f, yaw, 0f) * move * speed * Time.deltaTime;
		}
	}
}
