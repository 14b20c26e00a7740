/// <summary>
/// Groups the multipliers applied to a character's stats, damage, protections and crafting, with
/// one float per effect. Every factor starts at 1.0, the neutral value for a multiplier. Reset sets
/// each factor back to 1.0, so one instance can be reused instead of replaced. Any field added here
/// needs the same default in both its initializer and Reset; otherwise a reset object keeps its old
/// value for that field.
/// </summary>
public class Boosts
{
	public float CraftMasteryFactor = 1.0f;
	public float RangedWeaponDamageFactor = 1.0f;
	public float UnarmedDamageFactor = 1.0f;
	public float WeaponDamageFactor = 1.0f;
	public float MaxHealthFactor = 1.0f;
	public float StaminaFactor = 1.0f;
	public float VitalityFactor = 1.0f;
	public float VirusResistFactor = 1.0f;
	public float BowDamageFactor = 1.0f;
	public float MoraleDecreaseSpeedFactor = 1.0f;
	public float MovementNoiseFactor = 1.0f;
	public float RunningSpedFactor = 1.0f;
	public float RangedWeaponAccuracyFactor = 1.0f;
	public float RangedWeaponRecoilFactor = 1.0f;
	public float StrengthFactor = 1f;
	public float PoisonDamageFactor = 1.0f;
	public float AntiRadiationMedicineEfficiencyFactor = 1.0f;
	public float HealingMedicineEfficiencyFactor = 1.0f;
	public float RadiationProtectionFactor = 1.0f;
	public float BioProtectionFactor = 1.0f;
	public float PsiProtectionFactor = 1.0f;
	public float ChemicalProtectionFactor = 1.0f;
	public float ElectricalProtectionFactor = 1.0f;
	public float ThermalProtectionFactor = 1.0f;
	public float CraftSpeedFactor = 1.0f;
	public Boosts ()
	{
	}

	/// <summary>
	/// Assigns every field listed above back to 1.0, in the same order, and touches nothing else.
	/// </summary>
	public void Reset(){
		CraftMasteryFactor = 1.0f;
		RangedWeaponDamageFactor = 1.0f;
		UnarmedDamageFactor = 1.0f;
		WeaponDamageFactor = 1.0f;
		MaxHealthFactor = 1.0f;
		StaminaFactor = 1.0f;
		VitalityFactor = 1.0f;
		VirusResistFactor = 1.0f;
		BowDamageFactor = 1.0f;
		MoraleDecreaseSpeedFactor = 1.0f;
		MovementNoiseFactor = 1.0f;
		RunningSpedFactor = 1.0f;
		RangedWeaponAccuracyFactor = 1.0f;
		RangedWeaponRecoilFactor = 1.0f;
		StrengthFactor = 1f;
		PoisonDamageFactor = 1.0f;
		AntiRadiationMedicineEfficiencyFactor = 1.0f;
		HealingMedicineEfficiencyFactor = 1.0f;
		RadiationProtectionFactor = 1.0f;
		BioProtectionFactor = 1.0f;
		PsiProtectionFactor = 1.0f;
		ChemicalProtectionFactor = 1.0f;
		ElectricalProtectionFactor = 1.0f;
		ThermalProtectionFactor = 1.0f;
		CraftSpeedFactor = 1.0f;
	}
}
