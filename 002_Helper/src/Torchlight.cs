/// <summary>
/// A burning torch held in the special slot: it wears the torch item down every tenth of a second (its special effect cost), also over skipped time.
/// </summary>
public class Torchlight : SpecialSlotWear<Torchlight>
{
}
