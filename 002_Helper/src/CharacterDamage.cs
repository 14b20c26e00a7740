using System.Collections.Generic;
using Debuffs;
using UnityEngine;

/// <summary>
/// A mob's health. It is set up from the mob's monster description (Init), takes damage with
/// backstab and per-type modifiers, angers the mob's brain when hit, and on death tells the
/// anomalies, the player's statistics and skill points, the tasks and the wave controllers.
/// </summary>
public class CharacterDamage : CachedMonoBehaviour
{
	public enum DamageDirection
	{
		UNKNOWN_SIDE = 0,
		LEFT_SIDE = 1,
		RIGHT_SIDE = 2
	}

	private static List<CharacterDamage> allBots = new List<CharacterDamage>();

	public int ID = -1;
	public float defaultHitPoints = 100f;
	public float hitPoints = 100f;
	public string DropsPrefab = string.Empty;
	public float BackstabAngle = 20f;
	public float BackstabMult = 3f;
	public MobFamilyTypes MobFamilyType;
	public bool IsProgressBarAllowed;
	public bool IsAggressive = true;
	public bool IsInvincible;
	public float DropRadius;
	/// <summary>Seconds the mob lives after spawning; zero means forever.</summary>
	public float TTL;
	public int DropListID = -1;
	public int skillPoints;
	public Dictionary<DamageType, float> DamageModificators = new Dictionary<DamageType, float>();
	public List<int> LearnedRecipeIDs = new List<int>();
	/// <summary>Height of the head above the object's origin; a hit this high is a headshot.</summary>
	public float MinDistanceToHead = 1.5f;
	public float Height = 2f;

	private float deathTime;

	public bool IsDead
	{
		get { return hitPoints <= 0f; }
	}

	public static List<CharacterDamage> GetBotsByID(int id)
	{
		List<CharacterDamage> result = new List<CharacterDamage>();
		for (int i = 0; i < allBots.Count; i++)
			if (allBots[i].ID == id)
				result.Add(allBots[i]);
		return result;
	}

	/// <summary>
	/// Every mob is healed in full (after the player slept or died).
	/// </summary>
	public static void ResetHealth()
	{
		for (int i = 0; i < allBots.Count; i++)
			if (!allBots[i].IsDead)
				allBots[i].hitPoints = allBots[i].defaultHitPoints;
	}

	/// <summary>
	/// Applies the monster description of ID for the current hour and player level to this mob,
	/// its brain and its attack, and restores full health.
	/// </summary>
	public void Init()
	{
		MonsterDescription description = MonstersDescriptions.S.GetMonsterByID(ID);
		if (description != null)
		{
			byte hour = DayController.S != null ? DayController.S.CurrentHour : (byte)12;
			int level = GameClient.HasPlayer ? GameClient.player.PlayerData.Level : 1;
			NPCAttack attack = CachedGameObject.GetComponent<NPCAttack>();
			if (attack == null)
				attack = CachedGameObject.AddComponent<NPCAttack>();
			BetterAI betterAI = CachedGameObject.GetComponent<BetterAI>();
			if (betterAI != null)
			{
				description.Init(hour, level, betterAI, attack, this);
			}
			else
			{
				AI ai = CachedGameObject.GetComponent<AI>();
				if (ai != null)
					description.Init(hour, level, ai, attack, this);
			}
		}
		hitPoints = defaultHitPoints;
		deathTime = TTL > 0f ? Time.time + TTL : 0f;
	}

	public bool IsVisibleByPlayer()
	{
		Camera camera = Camera.main;
		if (camera == null)
			return false;
		Vector3 posOnScreen = camera.WorldToViewportPoint(CachedTransform.position);
		return posOnScreen.z > 0 && posOnScreen.x > 0 && posOnScreen.x < 1 && posOnScreen.y > 0 && posOnScreen.y < 1;
	}

	/// <summary>
	/// A living mob that can be hurt may be attacked automatically. bCantInteract reports a mob
	/// that cannot be hurt at all; a passive mob is attacked only when a torchlight is not needed
	/// to see it (bTorchlightActive).
	/// </summary>
	public bool CanAutoAttack(bool bTorchlightActive, out bool bCantInteract)
	{
		bCantInteract = IsInvincible;
		if (IsDead || IsInvincible)
			return false;
		return IsAggressive || !bTorchlightActive;
	}

	/// <summary>
	/// Hits from behind (within BackstabAngle of the mob's back) are multiplied by BackstabMult,
	/// then by the modifier of the damage type.
	/// </summary>
	public void ApplyDamage(float damage, Vector3 direction, Transform attacker, DamageType damageType, float impulse, bool bByPlayer)
	{
		if (IsDead || IsInvincible || damage <= 0f)
			return;

		Vector3 forward = CachedTransform.forward;
		if (direction.sqrMagnitude > 0f && Vector3.Angle(forward, direction) <= BackstabAngle)
			damage *= BackstabMult;

		float modifier;
		if (DamageModificators.TryGetValue(damageType, out modifier))
			damage *= modifier;

		hitPoints -= damage;

		BetterAI betterAI = CachedGameObject.GetComponent<BetterAI>();
		if (betterAI != null && attacker != null)
			betterAI.AgressionProperties.JustAddAgression(betterAI.AgressionProperties.OnHitAgression, attacker.position);
		else
		{
			AI ai = CachedGameObject.GetComponent<AI>();
			if (ai != null)
				ai.agression += ai.OnHitAgresstion;
		}

		if (bByPlayer && GameClient.HasPlayer)
			GameClient.player.tasksManager.OnPlayerInjuredBot();

		if (hitPoints <= 0f)
			die(bByPlayer);
	}

	private void die(bool bByPlayer)
	{
		hitPoints = 0f;
		Anomalies.RandomAnomaly.OnNPCDeath(CachedGameObject);
		CripplingAnomaly.OnNPCDeath(CachedGameObject);
		if (bByPlayer && GameClient.HasPlayer)
		{
			GameClient.player.PlayerStatistics.RegisterKilledMob(ID);
			GameClient.player.PlayerData.AddSkillPoints(skillPoints, CommonNetwork.CurrencyChangeReason.UNKNOWN);
			GameClient.player.tasksManager.OnMobKilled(ID, MobFamilyType);
			if (MasterSpawner.S != null)
				MasterSpawner.S.PassKillToWave();
		}
		Destroy(CachedGameObject);
	}

	protected virtual void OnEnable()
	{
		allBots.Add(this);
	}

	protected virtual void OnDisable()
	{
		allBots.Remove(this);
	}

	protected virtual void Update()
	{
		if (deathTime > 0f && Time.time >= deathTime)
		{
			deathTime = 0f;
			Destroy(CachedGameObject);
		}
	}
}
