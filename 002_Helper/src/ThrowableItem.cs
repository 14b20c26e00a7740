/*
 * Item subtype for thrown weapons that holds damage, explosion and prefab settings and presents
 * them as characteristics. On Use it spawns the prefab beside the player and picks a target from a
 * camera raycast, with optional auto-aim. It then copies its damage values onto the spawned
 * Throwable and reports the outcome through the callback. After the base data, Save writes a
 * version byte and the fields in a fixed order, and Load reads Priority only when that byte is at
 * least 1.
 */
using System;
using System.IO;
using UnityEngine;

[Serializable]
public class ThrowableItem : Item
{
	public float MinDamage = 0f;
	public float MaxDamage = 10f;
	public float ExplosionRadius = 0f;
	public float ExplosionDamage = 0f;
	public int Priority = 0;
	public string ThrowablePrefabName = string.Empty;
	byte innerVersion = 1; // ТАК! ВЕРСИЯ ВЛОЖЕНИЯ НА ЕДИНИЦУ БОЛЬШЕ ЧЕМ ПУБЛИЧНАЯ!

	public ThrowableItem() { }
	public ThrowableItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	protected override Item cloneItem()
	{
		// Only the six throwable fields are set in this initializer.
		return new ThrowableItem()
		{
			MinDamage           = this.MinDamage,
			MaxDamage           = this.MaxDamage,
			ExplosionRadius     = this.ExplosionRadius,
			ExplosionDamage     = this.ExplosionDamage,
			Priority            = this.Priority,
			ThrowablePrefabName = this.ThrowablePrefabName,
		};
	}

	public override void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		AddWeightCharacterisitc(ref characteristicsList, anotherItem);
		AddExpirationCharacteristics(ref characteristicsList, anotherItem);
                
		// When ExplosionDamage is positive, a single splash figure is shown, e.g. 35.6 gives "36".
		// Otherwise the direct range is shown, e.g. 5 and 12.4 give "5-12".
		characteristicsList.Add(new ItemCharacteristic ()
		{
			Title     = Locale.Instance.Get(this.ExplosionDamage > 0f ? "UI/Characteristics/SplashDamage" : "UI/Characteristics/Damage"),
			Value     = this.ExplosionDamage > 0f ? ExplosionDamage.ToString("0") : this.MinDamage.ToString("0") + "-" + this.MaxDamage.ToString("0"),
			OldValue  = string.Empty,
		});

		// The radius row appears only together with the splash-damage row.
		if(this.ExplosionDamage > 0f)
		{
			characteristicsList.Add(new ItemCharacteristic ()
			{
				Title     = Locale.Instance.Get("UI/Characteristics/SplashRadius"),
				Value     = this.ExplosionRadius.ToString("0"),
				OldValue  = string.Empty,
			});
		}

        AddDescriptionCharacteristic(ref characteristicsList, anotherItem);
    }

	public override void Use(Action<bool> callback)
	{
		// Without a player there is no position or camera to aim from, so the use fails through
		// the callback and nothing is spawned.
		if (FPSPlayer.Instance == null)
		{
			if (callback != null)
				callback.Invoke(false);
			return;
		}

		// The prefab is looked up by name under a Throwables folder in Resources.
		GameObject throwablePrefab = Resources.Load<GameObject>("Throwables/" + this.ThrowablePrefabName);
		if (throwablePrefab == null)
		{
			Debug.LogError("Failed to load prefab Throwables/" + this.ThrowablePrefabName + "!");
			if (callback != null)
				callback.Invoke(false);
			return;
		}

		GameObject instantiatedThrowable = (GameObject)UnityEngine.Object.Instantiate(throwablePrefab);
		Throwable throwable = instantiatedThrowable.GetComponent<Throwable>();
		float playerYaw = FPSPlayer.Instance.CachedTransform.eulerAngles.y;
		// ThrowOffset is rotated by the player's yaw alone, so the spawn point turns horizontally
		// with the player but ignores camera pitch.
		throwable.CachedTransform.position = FPSPlayer.Instance.CachedTransform.position + Quaternion.Euler(0f, playerYaw, 0f) * throwable.ThrowOffset;
		
		Transform camTransform = FPSPlayer.Instance.mainCamTransform;
		RaycastHit hit;
		// The ray runs up to 100 units along the camera's view and only counts layers in the
		// throwable's CollisionMask.
		if (Physics.Raycast(camTransform.position, camTransform.forward, out hit, 100f, throwable.CollisionMask.value))
		{
            throwable.TargetPosition = hit.point;

			// With auto-aim on and an NPC hit directly, the throwable is given that NPC's
			// transform as its target.
			if(PlayerWeapons.ThrowableAutoAim && hit.collider.gameObject.layer == (int)Layers.NPCsLayerIndex)
			{
				throwable.TargetTransform = hit.collider.transform;
			}
			else
			{
				// This is the squared radius of the auto-aim cone at the hit distance: tan(angle)
				// squared times the squared distance. For example, a 45° angle and a hit 10 units
				// away give 1 × 100 = 100, which is a radius of 10.
				float maxAimingDistanceSqr = Mathf.Tan(throwable.AutoAimAngle * Mathf.Deg2Rad);
				maxAimingDistanceSqr *= maxAimingDistanceSqr;
				maxAimingDistanceSqr *= (hit.point - camTransform.position).sqrMagnitude;

				if (PlayerWeapons.ThrowableAutoAim)
				{
					// The hit point and that squared limit are passed on, and whatever NPC comes
					// back becomes the target. A null result falls back to the hit point itself.
					BetterAI availableAITarget = BetterAI.GetClosestNPC(hit.point, maxAimingDistanceSqr);
					if(availableAITarget != null)
					{
						throwable.TargetTransform = availableAITarget.CachedTransform;
					}
					else
					{
						throwable.TargetPosition = hit.point;
					}
				}
				else
				{
					throwable.TargetPosition = hit.point;
				}
			}

			throwable.ShouldCheck = true;
		}
		else
		{
			// On a miss the target is a point 50 units ahead and ShouldCheck is false, whereas
			// every hit sets it to true.
			throwable.TargetPosition = camTransform.position + camTransform.forward * 50f;
			throwable.ShouldCheck = false;
		}

		// Only the damage and explosion values are copied onto the spawned instance; Priority and
		// the prefab name are not.
		throwable.MinDamage = this.MinDamage;
		throwable.MaxDamage = this.MaxDamage;
		throwable.ExplosionRadius = this.ExplosionRadius;
		throwable.ExplosionDamage = this.ExplosionDamage;

		if (FPSPlayer.Instance.ThrowableWeaponSound != null)
		{
            AudioSource.PlayClipAtPoint(FPSPlayer.Instance.ThrowableWeaponSound, FPSPlayer.Instance.CachedTransform.position, 0.9f);
        }

		// Success is reported once the throwable is spawned and aimed, whether or not a sound was
		// played.
		if (callback != null)
			callback.Invoke(true);
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write(this.MinDamage);
		writer.Write(this.MaxDamage);
		writer.Write(this.ExplosionRadius);
		writer.Write(this.ExplosionDamage);
		writer.Write(this.Priority);
		writer.Write(this.ThrowablePrefabName);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		this.MinDamage = reader.ReadSingle();
		this.MaxDamage = reader.ReadSingle();
		this.ExplosionRadius = reader.ReadSingle();
		this.ExplosionDamage = reader.ReadSingle();
		// Data saved with version 0 has no Priority field, so Priority keeps its default of 0.
		if (version >= 1)
		{
			this.Priority = reader.ReadInt32();
		}
		this.ThrowablePrefabName = reader.ReadString();
	}
}
