/*
 * Drains durability from the item in the special inventory slot while the flashlight runs, and
 * dims the light to match. Start caches the player and item, then Update charges one tick every
 * 0.1 seconds; OnTimeSkipped charges the same rate over skipped time.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class Flashlight : MonoBehaviour
{
	public AudioClip onSound;
	public AudioClip offSound;
	private Light lightSource;
	public float MaxLightIntensity = 1.5f;

	public static Flashlight Instance = null;
	private WeaponItem currentWeapon;
	private FPSPlayer fpsPlayer;
	private float nextDurabilityReductionTime;
	private float durabilityCost;

	public void OnTimeSkipped(float seconds)
	{
		if (fpsPlayer == null) return;
		WeaponBehavior behavior = fpsPlayer.FindWeapon(currentWeapon);
		if (behavior == null) return;

		// Charges one tick per skipped 0.1 seconds: skipping 5 seconds is 50 ticks, so a cost of
		// 0.02 removes 1.0.
		float reductionAmount = durabilityCost * (seconds / 0.1f);
		behavior.LowerDurability(reductionAmount, true);
	}

	void Awake()
	{
		lightSource = GetComponent<Light>();
	}

	void Start()
	{
		fpsPlayer = FPSPlayer.Instance;
		Item flashlight = GameClient.player.InventorySlots.GetItemForSlot((int)InventoryItemSlot.SPECIAL);
		if (flashlight != null)
		{
			currentWeapon = (WeaponItem)flashlight;
			// A cost of 2 becomes 0.02 per tick.
			durabilityCost = currentWeapon.SpecialEffectDurabilityCost / 100f;
		}
		nextDurabilityReductionTime = Time.time + 0.1f;
		// Runs one pass right away so the intensity is set before the first frame.
		Update();
	}


	void OnEnable()
	{
		Instance = this;
		audio.PlayOneShot(onSound);
	}

	void OnDisable()
	{
		Instance = null;
		audio.PlayOneShot(offSound);
	}

	void Update()
	{
		if (Time.time >= nextDurabilityReductionTime && fpsPlayer != null)
		{
			WeaponBehavior behavior = fpsPlayer.FindWeapon(currentWeapon);
			if (behavior != null)
			{
				behavior.LowerDurability(durabilityCost, true);
			}
			nextDurabilityReductionTime = Time.time + 0.1f;
		}
		// Brightness follows durability: 1.5 times a durability of 0.5 gives 0.75.
		if (currentWeapon != null)
			lightSource.intensity = MaxLightIntensity * currentWeapon.Durability;
	}
}
