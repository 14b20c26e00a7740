/*
 * Describes how a heard sound changes over a parameter t through three curves, and turns a sample
 * of them into a HeardSoundData. Only the version byte and the three curves are serialized.
 * SoundPosition is not, so after Load it keeps whatever value it had.
 */
using UnityEngine;
using System.IO;

public class CurvyHeardSoundData : ISerializable
{
    protected byte version { get { return 0; } }

    public AnimationCurve SoundHearingRange = AnimationCurve.Linear(0f, 1f, 1f, 1f);
	public Vector3 SoundPosition = Vector3.zero;
	public AnimationCurve SoundMemoryTime = AnimationCurve.Linear(0f, 1f, 1f, 1f);
	public AnimationCurve AggresionPoints = AnimationCurve.Linear(0f, 1f, 1f, 1f);

    public void Save(BinaryWriter writer)
    {
        writer.Write(version);
        UsefulServer.SerializeCurve(writer,SoundHearingRange);
        UsefulServer.SerializeCurve(writer,SoundMemoryTime);
        UsefulServer.SerializeCurve(writer,AggresionPoints);
    }

    public void Load(BinaryReader reader)
    {
        // The version byte is read to keep the stream aligned, but it does not change how the rest
        // is read.
        byte version = reader.ReadByte();
        SoundHearingRange = UsefulServer.DeSerializeCurve(reader);
        SoundMemoryTime = UsefulServer.DeSerializeCurve(reader);
        AggresionPoints = UsefulServer.DeSerializeCurve(reader);
    }

	public HeardSoundData Evaluate(float t){
		return new HeardSoundData(SoundHearingRange.Evaluate(t), SoundPosition, SoundMemoryTime.Evaluate(t),AggresionPoints.Evaluate(t),true);
	}
}
