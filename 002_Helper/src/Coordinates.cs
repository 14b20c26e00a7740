/// <summary>
/// Holds a mutable latitude and longitude pair as doubles, with no range checks.
/// </summary>
public sealed class Coordinates
{
    public double Latitude { get; set; }
    public double Longitude { get; set; }
}
