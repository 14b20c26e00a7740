using UnityEngine;

/// <summary>
/// The player's view: mouse movement or a drag on the screen (FPSGestures) turns it (rotationX yaw, rotationY pitch, clamped), weapon
/// recoil adds a kick that fades back out, and it stands still while blocked (a QTE, a knock
/// down).
/// </summary>
public class SmoothMouseLook : CachedMonoBehaviour
{
	public float sensitivityX = 3f;
	public float sensitivityY = 3f;
	public float minimumY = -85f;
	public float maximumY = 85f;
	/// <summary>Share of the recoil taken back per second.</summary>
	public float recoilRecovery = 8f;

	[System.NonSerialized] public float rotationX;
	[System.NonSerialized] public float rotationY;
	[System.NonSerialized] public float recoilX;
	[System.NonSerialized] public float recoilY;
	[System.NonSerialized] public bool IsBlocked;
	[System.NonSerialized] public bool IsKnockDownInProgress;
	[System.NonSerialized] public bool IsPlayerKnockedDown;

	/// <summary>
	/// Turns the view to the given angles (pitch in x, yaw in y).
	/// </summary>
	public void SetRotation(Vector3 euler)
	{
		rotationX = euler.y;
		float pitch = euler.x > 180f ? euler.x - 360f : euler.x;
		rotationY = Mathf.Clamp(-pitch, minimumY, maximumY);
		recoilX = 0f;
		recoilY = 0f;
		apply();
	}

	void Update()
	{
		if (!IsBlocked && !IsPlayerKnockedDown && !UI.IsInputBlocked)
		{
			// A drag on the screen counts as the engine's mouse axes count a move (0.1 a pixel), in UI units.
			Vector2 drag = FPSGestures.S != null ? FPSGestures.S.CameraRotDelta * 0.1f : Vector2.zero;
			rotationX += (Input.GetAxis("Mouse X") + drag.x) * sensitivityX;
			rotationY = Mathf.Clamp(rotationY + (Input.GetAxis("Mouse Y") + drag.y) * sensitivityY, minimumY, maximumY);
		}

		float recovery = Mathf.Clamp01(recoilRecovery * Time.deltaTime);
		recoilX -= recoilX * recovery;
		recoilY -= recoilY * recovery;
		if (!IsBlocked)
			apply();
	}

	private void apply()
	{
		CachedTransform.localRotation = Quaternion.Euler(-(rotationY + recoilY), rotationX + recoilX, 0f);
	}
}
