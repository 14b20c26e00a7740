/// <summary>
/// Holds current and next values together with their levels, as plain public fields.
/// </summary>
public struct TransmutationData
{
  public float Current;
  public float Next;
  public int CurLevel;
  public int NextLevel;
}
