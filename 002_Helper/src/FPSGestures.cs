/*
 * Each LateUpdate, turns touches, or the left mouse button on non-mobile platforms, into a virtual
 * move stick and a camera-rotation delta, and decides whether the player may sprint. Live pointers
 * are collected into newPointers. The pointer that already owns the stick, or the first one inside
 * the stick radius, drives MoveStickPosition. The first other pointer that also existed last frame
 * sets CameraRotDelta from how far it moved. newPointers then becomes oldPointers for the next
 * frame's comparison. Sprinting depends on how far the joystick knob sits from its background and
 * on HUD stamina, and a 0.2 s delay applies before speed-up switches on.
 */
using System;
using System.Linq;
using UnityEngine;

public class FPSGestures : MonoBehaviour
{
	public static FPSGestures S;
	
	private const int TouchesCount = 10;
	
	public static bool AreGesturesBlocked;
	
	public static bool IsStaminaRecoveryMode;
	
    [HideInInspector]
    public Vector2 MoveStickPosition;
	
    [HideInInspector]
    public Vector2 CameraRotDelta;

	/// <summary>
	/// Equality and hash use only ID, so two pointers with the same finger id compare equal
	/// whatever their positions are.
	/// </summary>
	private struct InputPointer : IEquatable<InputPointer>
	{
		public bool Exists;
		public int ID;
		public Vector2 Position;

		public bool Equals(InputPointer other)
		{
			return ID == other.ID;
		}

		public override string ToString()
		{
			return string.Format("ID: {0}, {1}", ID, Position);
		}

		public override bool Equals(object obj) 
		{
			return ((InputPointer)obj).ID == ID;
		}

		public override int GetHashCode() 
		{
			return ID;
		}
	}

	private InputPointer[] oldPointers;
	private InputPointer[] newPointers;

	public float MoveStickThreshold;
	/// <summary>
	/// The finger id that owns the stick. It stays attached even after that finger leaves the stick
	/// radius, and it is cleared in any frame where no pointer touches the stick.
	/// </summary>
	private int? moveStickCapturedPointerID;

	private HUD hud;
	private FPSRigidBodyWalker fpsWalker;
	
	private float speedUpTime;
   private bool bStaminaRecoveryState = false;

	void Awake()
	{
		if (S != null)
		{
		    throw new InvalidOperationException("Duplicate FPSGestures!");
		}
		
		S = this;

		newPointers = new InputPointer[TouchesCount];
		oldPointers = new InputPointer[TouchesCount];

		// The threshold is scaled once here into the same space as touch positions, where all
		// stick distances are compared.
		MoveStickThreshold *= UIRoot.LogicalMultiplier;
	}

	void Start()
	{
		hud = HUD.Instance;
		fpsWalker = FPSPlayer.Instance.FPSWalkerComponent;
	}

	void OnDestroy()
	{
		S = null;
	}

    public static float SpeedUpDistance = 128f;
    void LateUpdate()
	{
		// This early return leaves MoveStickPosition, CameraRotDelta and EnableSpeedUp at their
		// values from the last processed frame.
		if (UI.IsInputBlocked || QTEController.Instance != null || AreGesturesBlocked)
			return;

		if (GameLauncher.IsAdvertisementBeingShown)
			return;

		if (Useful.IsNonMobilePlatform())
		{
			// The mouse uses fixed ID 0 in slot 0. With no button held, newPointers stays empty.
			if (Input.GetMouseButton(0))
			{
				Vector2 mPos = (Vector2)Input.mousePosition;
				newPointers[0].Exists = true;
				newPointers[0].ID = 0;
				newPointers[0].Position = mPos;
			}
		}
		else
		{
			// newPIndex packs live touches from slot 0 with no gaps, so the loops below can stop
			// at the first slot where Exists is false.
			int newPIndex = 0;
			for (int i = 0; i < Input.touches.Length && i < TouchesCount; ++i)
			{
				Touch t = Input.touches[i];
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
					continue;

				/* 
				 * Ignore touches in case they are part of manually placed construction process.
				 */
				if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder != null
					&& t.fingerId == ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderTouchID)
						continue;

				newPointers[newPIndex].Exists = true;
				newPointers[newPIndex].ID = t.fingerId;
				newPointers[newPIndex].Position = t.position;

				newPIndex++;
			}
		}

		// Local HUD coordinates are multiplied by LogicalMultiplier here to match touch positions,
		// and SetMoveStickVisualPosition divides them back.
		Vector2 moveStickCenter = (Vector2)hud.JoystickBackground.cachedTransform.localPosition;
		moveStickCenter *= UIRoot.LogicalMultiplier;

		MoveStickPosition = Vector2.zero;
		CameraRotDelta = Vector2.zero;
		// The knob is recentred every frame and moves only if a pointer grabs the stick below.
		SetMoveStickVisualPosition(moveStickCenter);

		bool isMoveStickTouched = false;

		// Stick handling is skipped entirely while a construction placeholder is being placed by
		// hand.
		if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder == null)
		{
			for (int i = 0; i < TouchesCount && newPointers[i].Exists; ++i)
			{
				if (CheckAndProcessMoveStick(newPointers[i], moveStickCenter))
				{
					isMoveStickTouched = true;
					break;
				}
			}
		}

		if (!isMoveStickTouched)
		{
			moveStickCapturedPointerID = null;
		}

		for (int i = 0; i < TouchesCount && newPointers[i].Exists; ++i)
		{
			var p = newPointers[i];

			// The stick's pointer never rotates the camera. The first other pointer with a match
			// from last frame does, and then the loop stops.
			if (moveStickCapturedPointerID != null && p.ID == moveStickCapturedPointerID)
				continue;
			if (CheckAndProcessCameraRotGesture(p))
				break;
		}

		// Moving this frame's array into oldPointers keeps it for the next comparison, and a fresh
		// array is allocated each frame.
		oldPointers = newPointers;
		newPointers = new InputPointer[TouchesCount];
			
        Vector2 joystickDelta = (Vector2)(hud.Joystick.cachedTransform.localPosition - hud.JoystickBackground.cachedTransform.localPosition);
        bool fullBattery = false;
        // Running is requested when the knob's distance from the background, rounded, reaches
        // MoveStickOriginalRadius.
        bool runnigState = Mathf.Round(joystickDelta.magnitude) >= hud.MoveStickOriginalRadius;
        bool canRun = hud.CanPlayerRun(bStaminaRecoveryState, out fullBattery) && runnigState;
        IsStaminaRecoveryMode = runnigState && fullBattery;
			
        // Losing eligibility resets the timer. If fullBattery is also true, it sets the recovery
        // state, which is passed back into CanPlayerRun on the next frame.
        if (!canRun)
        {
            speedUpTime = 0;
            if (fullBattery)
                bStaminaRecoveryState = true;
        }
        else if (canRun)
        {
            bStaminaRecoveryState = false;
            // The first eligible frame arms the timer and keeps speed-up off. For example, if
            // running first becomes possible at t=5.0, speed-up stays off until Time.time reaches
            // 5.2.
            if (speedUpTime == 0)
            {
                speedUpTime = Time.time + 0.2f;
                canRun = false;
            }
            else if (speedUpTime > Time.time)
                canRun = false;
        }

        fpsWalker.EnableSpeedUp = canRun;
	}

	private bool CheckAndProcessMoveStick(InputPointer p, Vector2 moveStickCenter)
	{
		Vector2 delta = p.Position - moveStickCenter;
		float dist = delta.magnitude;

		// A pointer outside the radius can still drive the stick if it already owns it.
		if (p.ID != moveStickCapturedPointerID && dist > hud.MoveStickRadius)
			return false;

		Vector2 joystickPoint = p.Position;

		// The knob is pulled back onto the rim. With radius 100 and a pointer 150 away along x,
		// the knob is drawn 100 away along x.
		if (dist > hud.MoveStickRadius) 
		{
			// Clamp position to be the radius constrainted
			joystickPoint = moveStickCenter + (joystickPoint - moveStickCenter) / dist * hud.MoveStickRadius;
		}

		SetMoveStickVisualPosition(joystickPoint);

		// Apply to controls.
		if (dist < MoveStickThreshold) 
		{
			delta = Vector2.zero;
		}
		else
		{
			//  Clamp the threshold distance using the Max for adjust to new max limit
			delta /= Math.Max(dist, hud.MoveStickRadius);
		}

		MoveStickPosition = delta;

		moveStickCapturedPointerID = p.ID;

		return true;
	}

	private void SetMoveStickVisualPosition(Vector2 pos)
	{
		pos /= UIRoot.LogicalMultiplier;
		UI.RepositionXY(hud.Joystick, pos.x, pos.y, true);
	}

	private bool CheckAndProcessCameraRotGesture(InputPointer p)
	{
		InputPointer oldP = new InputPointer();

	    // Searches last frame's packed pointers by finger id. With no match the pointer is new and
	    // produces no rotation.
	    for (int i = 0; i < TouchesCount && oldPointers[i].Exists; ++i)
	        if (oldPointers[i].ID == p.ID)
	            oldP = oldPointers[i];

	    if (!oldP.Exists)
	    	return false;

	    Vector2 delta = p.Position - oldP.Position;
		// The delta is converted back to logical units.
		CameraRotDelta = delta / UIRoot.LogicalMultiplier;

		return true;
	}
}
