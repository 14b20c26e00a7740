using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The player's weapons (weaponOrder, ordered by weapon number; slot 0 is bare hands). It
/// switches between them (hiding the old one, showing the new one after switchTime), keeps the
/// count of weapons held, and picks the auto-aim target: the nearest mob within AutoAimAngle of
/// the view and AutoAimDistance.
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
	public static bool ThrowableAutoAim = true;

	public WeaponBehavior[] weaponOrder = new WeaponBehavior[0];
	public int maxWeapons = 10;
	public float switchTime = 0.5f;
	public float AutoAimAngle = 5f;
	public float AutoAimDistance = 50f;
	public Color waterMuzzleFlashColor = new Color(0.6f, 0.7f, 1f, 1f);

	[NonSerialized] public int currentWeapon;
	[NonSerialized] public int totalWeapons;
	[NonSerialized] public bool switching;
	[NonSerialized] public float sprintSwitchTime;
	[NonSerialized] public Transform CurrentAATarget;
	[NonSerialized] public Vector3 CurrentAAOffset;

	void Awake()
	{
		if (weaponOrder.Length == 0)
			weaponOrder = GetComponentsInChildren<WeaponBehavior>(true);
		Array.Sort(weaponOrder, (a, b) => (a != null ? a.weaponNumber : int.MaxValue).CompareTo(b != null ? b.weaponNumber : int.MaxValue));
	}

	/// <summary>
	/// Hides the weapon in hand, waits the switch time and shows the chosen one; then calls back.
	/// </summary>
	public IEnumerator SelectWeapon(int index, bool bForce, Action onSelected = null)
	{
		if (index < 0 || index >= weaponOrder.Length || (switching && !bForce))
			yield break;

		switching = true;
		if (currentWeapon != index)
		{
			if (currentWeapon >= 0 && currentWeapon < weaponOrder.Length && weaponOrder[currentWeapon] != null)
				weaponOrder[currentWeapon].gameObject.SetActive(false);
			yield return new WaitForSeconds(switchTime);
			currentWeapon = index;
		}
		if (weaponOrder[index] != null)
			weaponOrder[index].gameObject.SetActive(true);
		switching = false;

		if (onSelected != null)
			onSelected();
	}

	/// <summary>
	/// Counts the weapons held. A weapon in hand that is no longer held is put away for bare
	/// hands; without bKeepCurrent the player goes back to bare hands in any case.
	/// </summary>
	public void SynchronizeWeapons(bool bKeepCurrent)
	{
		totalWeapons = 0;
		for (int i = 1; i < weaponOrder.Length; i++)
		{
			WeaponBehavior weapon = weaponOrder[i];
			if (weapon != null && weapon.haveWeapon && weapon.WeaponItem != null)
				totalWeapons++;
		}
		WeaponBehavior current = currentWeapon < weaponOrder.Length ? weaponOrder[currentWeapon] : null;
		bool bStillHeld = currentWeapon == 0 || (current != null && current.haveWeapon && current.WeaponItem != null);
		if (!bStillHeld || (!bKeepCurrent && currentWeapon != 0))
			StartCoroutine(SelectWeapon(0, true, null));
	}

	/// <summary>Back to bare hands with every weapon put away.</summary>
	public void ResetWeapons()
	{
		StopAllCoroutines();
		switching = false;
		for (int i = 0; i < weaponOrder.Length; i++)
			if (weaponOrder[i] != null)
				weaponOrder[i].gameObject.SetActive(i == 0);
		currentWeapon = 0;
		totalWeapons = 0;
		CurrentAATarget = null;
	}

	void Update()
	{
		// The weapon the player chose in the inventory is taken in hand (bare hands when it has no place here).
		WeaponItem chosen = GameClient.HasPlayer ? GameClient.player.InventorySlots.GetWeapon(GameClient.player.InventorySlots.GetWeaponIndex()) : null;
		int wanted = 0;
		for (int i = 1; i < weaponOrder.Length && chosen != null; i++)
			if (weaponOrder[i] != null && weaponOrder[i].WeaponType == chosen.WeaponType && weaponOrder[i].EquipmentType == chosen.EquipmentType)
				wanted = i;
		if (!switching && !WeaponBehavior.HideWeapon && wanted != currentWeapon)
			StartCoroutine(SelectWeapon(wanted, false, null));

		CurrentAATarget = null;
		CurrentAAOffset = Vector3.zero;
		Camera camera = Camera.main;
		if (camera == null)
			return;
		Transform view = camera.transform;
		float bestAngle = AutoAimAngle;
		float sqrMax = AutoAimDistance * AutoAimDistance;
		BetterAI.ForeachActiveMob(delegate(BetterAI mob)
		{
			Vector3 to = mob.CachedTransform.position - view.position;
			if (to.sqrMagnitude > sqrMax)
				return;
			float angle = Vector3.Angle(view.forward, to);
			if (angle <= bestAngle)
			{
				bestAngle = angle;
				CurrentAATarget = mob.CachedTransform;
				CharacterDamage cd = mob.CachedGameObject.GetComponent<CharacterDamage>();
				CurrentAAOffset = Vector3.up * (cd != null ? cd.Height * 0.5f : 1f);
			}
		});
	}
}
