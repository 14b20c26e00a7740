/// <summary>
/// A pair of grid coordinates.
/// </summary>
public class TwoInts
{
	public int x;
	public int z;

	public TwoInts(int x, int z)
	{
		this.x = x;
		this.z = z;
	}
}
