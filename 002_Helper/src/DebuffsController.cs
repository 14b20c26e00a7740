using System;
using Debuffs;
using UnityEngine;

/// <summary>
/// The effects running on the player. Tick advances them and drops the finished ones; listeners
/// hear of every effect added and removed. A new effect of a kind already running replaces the
/// weaker one or is thrown away, unless either is isolated; cancellers remove running debuffs of
/// the kind named by their power, preventers keep such debuffs out while they run.
/// </summary>
public class DebuffsController
{
	private PlayerData owner;
	private float lastTickTime = -1f;

	public BetterList<BaseDebuff> DebuffsList = new BetterList<BaseDebuff>();
	public Action<BaseDebuff> OnAppliedDebuff;
	public Action<BaseDebuff> OnClearedDebuff;

	public DebuffsController(PlayerData owner)
	{
		this.owner = owner;
	}

	public PlayerData Owner
	{
		get { return owner; }
	}

	public AdditionReturnType ApplyDebuff(BaseDebuff debuff)
	{
		if (debuff == null)
			return AdditionReturnType.WTF;

		if (debuff.type == DebuffType.CANCELLER)
		{
			DebuffType cancelled = (DebuffType)Mathf.RoundToInt(debuff.Power);
			for (int i = DebuffsList.size - 1; i >= 0; i--)
			{
				BaseDebuff running = DebuffsList[i];
				if (!running.isBuff && !running.IsIsolated && running.type == cancelled)
					remove(i);
			}
			return AdditionReturnType.THROWAWAY;
		}

		if (!debuff.isBuff && !debuff.IsIsolated)
		{
			for (int i = 0; i < DebuffsList.size; i++)
			{
				BaseDebuff running = DebuffsList[i];
				if (running.type == DebuffType.PREVENTER && Mathf.RoundToInt(running.Power) == (int)debuff.type)
					return AdditionReturnType.THROWAWAY;
			}
		}

		if (!debuff.IsIsolated && !isStackable(debuff.type))
		{
			for (int i = 0; i < DebuffsList.size; i++)
			{
				BaseDebuff running = DebuffsList[i];
				if (running.IsIsolated || running.GetTypeCode() != debuff.GetTypeCode())
					continue;
				if (Mathf.Abs(debuff.Power) >= Mathf.Abs(running.Power))
				{
					remove(i);
					add(debuff);
					return AdditionReturnType.KILLFIRSTADDSECOND;
				}
				return AdditionReturnType.THROWAWAY;
			}
		}

		add(debuff);
		return AdditionReturnType.ADDSEPARATE;
	}

	// Effects that act per period add up; modifiers of one kind do not.
	private static bool isStackable(DebuffType type)
	{
		switch (type)
		{
			case DebuffType.DAMAGE:
			case DebuffType.DOTDAMAGE:
			case DebuffType.POISON:
			case DebuffType.BLEED:
			case DebuffType.AOE:
			case DebuffType.DOTAOE:
			case DebuffType.DOTHEAL:
			case DebuffType.PERIODICHEAL:
			case DebuffType.MORALE:
			case DebuffType.SATIATION:
			case DebuffType.RADIATION:
				return true;
		}
		return false;
	}

	private void add(BaseDebuff debuff)
	{
		DebuffsList.Add(debuff);
		if (OnAppliedDebuff != null)
			OnAppliedDebuff(debuff);
		// A debuff without delay takes hold at once.
		debuff.Tick(owner, 0f);
	}

	private void remove(int index)
	{
		BaseDebuff debuff = DebuffsList[index];
		DebuffsList.RemoveAt(index);
		debuff.Clear(owner);
		if (OnClearedDebuff != null)
			OnClearedDebuff(debuff);
	}

	/// <summary>
	/// Advances every effect by the time since the last tick and removes those that ended.
	/// </summary>
	public void Tick()
	{
		float now = Time.time;
		float deltaTime = lastTickTime < 0f ? 0f : Mathf.Max(0f, now - lastTickTime);
		lastTickTime = now;

		for (int i = DebuffsList.size - 1; i >= 0; i--)
		{
			if (i >= DebuffsList.size)
				continue;
			BaseDebuff debuff = DebuffsList[i];
			if (!debuff.Tick(owner, deltaTime))
				remove(i);
		}
	}

	/// <summary>
	/// Ends every effect; with bKeepBuffs the buffs keep running.
	/// </summary>
	public void ClearDebuffs(bool bKeepBuffs = false)
	{
		for (int i = DebuffsList.size - 1; i >= 0; i--)
		{
			if (bKeepBuffs && DebuffsList[i].isBuff)
				continue;
			remove(i);
		}
	}

	public int GetDebuffsCount(DebuffType type, bool bIsBuff)
	{
		int count = 0;
		for (int i = 0; i < DebuffsList.size; i++)
			if (DebuffsList[i].type == type && DebuffsList[i].isBuff == bIsBuff && !DebuffsList[i].IsFinished)
				count++;
		return count;
	}

	public int GetDamageDebuffsCount(DamageType damageType, bool bIsBuff)
	{
		int count = 0;
		for (int i = 0; i < DebuffsList.size; i++)
		{
			BaseDebuff debuff = DebuffsList[i];
			if (debuff.type == DebuffType.DAMAGE && debuff.DamageType == damageType && debuff.isBuff == bIsBuff && !debuff.IsFinished)
				count++;
		}
		return count;
	}
}
