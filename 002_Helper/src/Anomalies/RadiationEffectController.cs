using UnityEngine;

namespace Anomalies
{
	/// <summary>
	/// Makes a random anomaly radioactive. Each physics step the player near such anomalies takes
	/// radiation: RadiationPower per second at the anomaly's edge, falling to nothing at the
	/// given distance, plus what crippling radiation anomalies give.
	/// </summary>
	public class RadiationEffectController : CachedMonoBehaviour
	{
		private static BetterList<RadiationEffectController> allControllers = new BetterList<RadiationEffectController>();

		public RandomAnomaly MyAnomaly;
		public float RadiationPower = 1f;

		public static void UpdateRadiation(Vector3 playerPosition, float maxDistance)
		{
			if (!GameClient.HasPlayer || maxDistance <= 0f)
				return;

			float radiation = CripplingAnomaly.RadiationFactor;
			for (int i = 0; i < allControllers.size; i++)
			{
				RadiationEffectController controller = allControllers.buffer[i];
				if (controller.MyAnomaly == null || !controller.CachedGameObject.activeInHierarchy)
					continue;
				Vector3 anomalyPosition = controller.MyAnomaly.CachedTransform.position;
				Vector3 flatPosition = new Vector3(playerPosition.x, anomalyPosition.y, playerPosition.z);
				float distance = Mathf.Max(0f, (flatPosition - anomalyPosition).magnitude - controller.MyAnomaly.mySize * 0.5f);
				if (distance < maxDistance)
					radiation += controller.RadiationPower * (1f - distance / maxDistance);
			}

			if (radiation <= 0f)
				return;

			PlayerData playerData = GameClient.player.PlayerData;
			if (playerData.RadiationBlock)
				return;
			float max = Debuffs.RadiationController.Contoroller != null ? Debuffs.RadiationController.Contoroller.MaxRadiation : 100f;
			playerData.RadiationLevel = Mathf.Min(max, playerData.RadiationLevel + radiation * playerData.RadiationMult * Time.fixedDeltaTime);
		}

		protected virtual void OnEnable()
		{
			allControllers.Add(this);
		}

		protected virtual void OnDisable()
		{
			allControllers.Remove(this);
		}
	}
}
