using System.IO;
using UnityEngine;

namespace Debuffs
{
	/// <summary>
	/// Irradiates (or, as a buff, cleans) the player: every period sourceRadiation is added to
	/// the radiation level, scaled by the radiation multiplier and stopped by a radiation block.
	/// Each tick also updates the virus grade, curRadationState, from the map's radiation
	/// boundaries.
	/// </summary>
	public class RadiationDamage : BaseDebuff
	{
		public static int curRadationState;

		public float MaxRadiation = 100f;

		public RadiationDamage()
		{
			type = DebuffType.RADIATION;
		}

		public RadiationDamage(float sourceRadiation, Transform attacker, float delay, float duration, float maxRadiationOffset, float period, bool isBuff)
			: base(DebuffType.RADIATION, sourceRadiation, duration, delay, period, attacker, isBuff)
		{
			MaxRadiation = duration > 0f ? duration + maxRadiationOffset : MaxRadiation;
		}

		public float sourceRadiation
		{
			get { return Power; }
			set { Power = value; }
		}

		protected override void OnPeriod(ISupportDebuffs target)
		{
			PlayerData playerData = target as PlayerData;
			if (playerData == null)
				return;

			RadiationController controller = RadiationController.Contoroller;
			float max = controller != null ? controller.MaxRadiation : MaxRadiation;
			float amount = isBuff ? -Mathf.Abs(sourceRadiation) : sourceRadiation;
			if (amount > 0f)
				amount = target.RadiationBlock ? 0f : amount * target.RadiationMult;
			if (amount != 0f)
				playerData.RadiationLevel = Mathf.Clamp(playerData.RadiationLevel + amount, 0f, max);

			if (controller != null)
			{
				int grade = controller.GetGrade(playerData.RadiationLevel);
				if (grade != curRadationState)
				{
					curRadationState = grade;
					if (HUD.Instance != null)
						HUD.Instance.UpdateVirusGrade(grade);
				}
			}
		}

		public override void Save(BinaryWriter writer)
		{
			base.Save(writer);
			writer.Write(MaxRadiation);
		}

		public override void Load(BinaryReader reader)
		{
			base.Load(reader);
			MaxRadiation = reader.ReadSingle();
		}
	}
}
