using System;
using System.IO;
using UnityEngine;

/// <summary>
/// An artifact: worn in an artifact slot, it reacts to the anomalies it is linked to. One that
/// needs activation is handed in and becomes active when its activation period is over.
/// </summary>
[Serializable]
public class ArtifactItem : Item
{
	public enum States
	{
		NONE,
		BEING_ACTIVATED,
		ACTIVE,
	}

	private byte innerVersion = 0;

	public States State = States.NONE;
	/// <summary>
	/// Seconds an activation takes.
	/// </summary>
	public float ActivationPeriod = 0f;
	public DateTime ActivationTime = DateTime.MinValue;
	public float AnomalyFeelingMinSqrDistance = 0f;
	public float AnomalyFeelingMaxSqrDistance = 0f;

	public ArtifactItem() { }
	public ArtifactItem(Item.Types type, int typeIndex = 0) : base(type, typeIndex) { }

	public bool IsActive
	{
		get { return State == States.ACTIVE; }
	}

	/// <summary>
	/// How strongly a worn artifact feels its anomalies around the player, 0..1.
	/// </summary>
	public float CurrentReactionState
	{
		get
		{
			if (SlotID <= 0 || FPSPlayer.Instance == null)
				return 0f;
			return Mathf.Clamp01(Anomalies.RandomAnomaly.GetArtifactReactions(this, FPSPlayer.Instance.CachedTransform.position));
		}
	}

	/// <summary>
	/// An activation in progress completes once its time has come.
	/// </summary>
	public override void CheckIfExpired()
	{
		base.CheckIfExpired();
		if (State == States.BEING_ACTIVATED && ActivationTime != DateTime.MinValue && ServerTime.Now >= ActivationTime)
		{
			State = States.ACTIVE;
			RequiresActivation = false;
		}
	}

	/// <summary>
	/// Merging two artifacts gives one new artifact of this kind that starts a fresh activation;
	/// it takes the longer activation period and the wider feeling range of the two.
	/// </summary>
	public ArtifactItem Transmutate(ArtifactItem secondArtifact)
	{
		ArtifactItem result = (ArtifactItem)Clone();
		result.OnAmountChange = null;
		result.Amount = 1;
		result.SlotID = 0;
		result.State = States.NONE;
		result.ActivationTime = DateTime.MinValue;
		if (secondArtifact != null)
		{
			result.ActivationPeriod = Mathf.Max(ActivationPeriod, secondArtifact.ActivationPeriod);
			result.AnomalyFeelingMaxSqrDistance = Mathf.Max(AnomalyFeelingMaxSqrDistance, secondArtifact.AnomalyFeelingMaxSqrDistance);
			result.AnomalyFeelingMinSqrDistance = Mathf.Min(AnomalyFeelingMinSqrDistance, secondArtifact.AnomalyFeelingMinSqrDistance);
		}
		return result;
	}

	protected override Item cloneItem()
	{
		return new ArtifactItem()
		{
			State = State,
			ActivationPeriod = ActivationPeriod,
			ActivationTime = ActivationTime,
			AnomalyFeelingMinSqrDistance = AnomalyFeelingMinSqrDistance,
			AnomalyFeelingMaxSqrDistance = AnomalyFeelingMaxSqrDistance,
		};
	}

	public override void Save(BinaryWriter writer)
	{
		base.Save(writer);
		writer.Write(innerVersion);
		writer.Write((byte)State);
		writer.Write(ActivationPeriod);
		writer.Write(ActivationTime.Ticks);
		writer.Write(AnomalyFeelingMinSqrDistance);
		writer.Write(AnomalyFeelingMaxSqrDistance);
	}

	public override void Load(BinaryReader reader)
	{
		base.Load(reader);
		byte version = reader.ReadByte();
		State = (States)reader.ReadByte();
		ActivationPeriod = reader.ReadSingle();
		ActivationTime = new DateTime(reader.ReadInt64());
		AnomalyFeelingMinSqrDistance = reader.ReadSingle();
		AnomalyFeelingMaxSqrDistance = reader.ReadSingle();
	}
}
