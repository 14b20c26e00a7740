/*
 * Holds the numeric effects of sleeping: hit point and morale recovery, satiation loss, their
 * limits, and the hours slept. CopySettings writes every field into a target instance. Save and
 * Load write a version byte and then the six ints in one fixed order.
 */
using System.IO;

[System.Serializable]
public class SleepSettingsData : ISerializable
{
    private byte innerVersion = 0;

    public int HitPointsRecovery = 0;
    public int MoraleRecovery = 0;
    public int SatiationReduction = 0;

    public int MaxHitPointsRecovery = 0;
    public int MinSatiationReduction = 0;

    public int SleepingHours = 0;

    /// <summary>
    /// Copies from this instance into target, not the other way around; callers pass the new
    /// instance as target.
    /// </summary>
    public void CopySettings(SleepSettingsData target)
    {
        target.HitPointsRecovery = HitPointsRecovery;
        target.MoraleRecovery = MoraleRecovery;
        target.SatiationReduction = SatiationReduction;

        target.MaxHitPointsRecovery = MaxHitPointsRecovery;
        target.MinSatiationReduction = MinSatiationReduction;

        target.SleepingHours = SleepingHours;
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(innerVersion);

        writer.Write(HitPointsRecovery);
        writer.Write(MoraleRecovery);
        writer.Write(SatiationReduction);

        writer.Write(MaxHitPointsRecovery);
        writer.Write(MinSatiationReduction);

        writer.Write(SleepingHours);
    }

    public void Load(BinaryReader reader)
    {
        // Read but not used; the fields follow in the same order Save wrote them.
        byte version = reader.ReadByte();

        HitPointsRecovery = reader.ReadInt32();
        MoraleRecovery = reader.ReadInt32();
        SatiationReduction = reader.ReadInt32();

        MaxHitPointsRecovery = reader.ReadInt32();
        MinSatiationReduction = reader.ReadInt32();

        SleepingHours = reader.ReadInt32();
    }
}
