/// <summary>
/// A treasure detector held in the special slot: it wears the detector item down every tenth of a second (its special effect cost), also over skipped time.
/// </summary>
public class TreasureDetector : SpecialSlotWear<TreasureDetector>
{
}
