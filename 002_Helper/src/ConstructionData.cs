using UnityEngine;

/// <summary>
/// One construction found near the player, for the HUD's radar indicators: where it is, how far
/// (squared), which kind (the indicator sprite phase) and whether it is working.
/// </summary>
public class ConstructionData
{
	/// <summary>
	/// Kinds of construction; the value is the indicator sprite's phase.
	/// </summary>
	public enum ConstructionTypes
	{
		ANVIL,
		CAMPFIRE,
		FIREPLACE,
		FUMATORY,
		POT_STILL,
		LAB_BENCH,
		SANCTUARY,
		SPAWNER_CONSTRUCT,
		STOVE,
		TRAP,
		TURRET,
		WAREHOUSE,
		WORKBENCH,
		METAL_WORKBENCH,
	}

	public Transform Trans;
	public float SquareDistanceToPlayer;
	public ConstructionTypes Type;
	public bool IsActive;

	public ConstructionData(Transform trans, float squareDistanceToPlayer, ConstructionTypes type, bool isActive)
	{
		Trans = trans;
		SquareDistanceToPlayer = squareDistanceToPlayer;
		Type = type;
		IsActive = isActive;
	}

	/// <summary>
	/// Fires burn orange, cooking and brewing stations yellow, safe places green, the rest light
	/// blue.
	/// </summary>
	public Color GetArrowColor()
	{
		switch (Type)
		{
			case ConstructionTypes.CAMPFIRE:
			case ConstructionTypes.FIREPLACE:
			case ConstructionTypes.STOVE:
				return new Color(1f, 0.55f, 0.1f);
			case ConstructionTypes.FUMATORY:
			case ConstructionTypes.POT_STILL:
			case ConstructionTypes.LAB_BENCH:
				return new Color(1f, 0.9f, 0.3f);
			case ConstructionTypes.SANCTUARY:
			case ConstructionTypes.WAREHOUSE:
				return new Color(0.4f, 1f, 0.4f);
			case ConstructionTypes.TRAP:
			case ConstructionTypes.TURRET:
			case ConstructionTypes.SPAWNER_CONSTRUCT:
				return new Color(1f, 0.3f, 0.3f);
			default:
				return new Color(0.5f, 0.8f, 1f);
		}
	}
}
