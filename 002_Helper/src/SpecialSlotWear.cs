using UnityEngine;

/// <summary>
/// An item held in the special slot that wears down every tenth of a second (its special effect cost), also over skipped time.
/// The one enabled of each kind T is Instance.
/// </summary>
public abstract class SpecialSlotWear<T> : MonoBehaviour where T : SpecialSlotWear<T>
{
	public static T Instance = null;

	private WeaponItem currentWeapon;
	private FPSPlayer fpsPlayer;
	private float nextDurabilityReductionTime;
	private float durabilityCost;

	void Start()
	{
		fpsPlayer = FPSPlayer.Instance;
		Item item = GameClient.player.InventorySlots.GetItemForSlot((int)InventoryItemSlot.SPECIAL);
		currentWeapon = item as WeaponItem;
		if (currentWeapon != null)
			durabilityCost = currentWeapon.SpecialEffectDurabilityCost / 100f;
		nextDurabilityReductionTime = Time.time + 0.1f;
	}

	void OnEnable()
	{
		Instance = (T)this;
	}

	void OnDisable()
	{
		if (Instance == this)
			Instance = null;
	}

	public void OnTimeSkipped(float seconds)
	{
		if (fpsPlayer == null)
			return;
		WeaponBehavior behavior = fpsPlayer.FindWeapon(currentWeapon);
		if (behavior != null)
			behavior.LowerDurability(durabilityCost * (seconds / 0.1f), true);
	}

	void Update()
	{
		if (Time.time < nextDurabilityReductionTime || fpsPlayer == null)
			return;
		WeaponBehavior behavior = fpsPlayer.FindWeapon(currentWeapon);
		if (behavior != null)
			behavior.LowerDurability(durabilityCost, true);
		nextDurabilityReductionTime = Time.time + 0.1f;
	}
}
