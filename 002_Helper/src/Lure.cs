/// <summary>
/// Empty marker component that FishingRod instantiates and moves as its lure.
/// </summary>
public class Lure : CachedMonoBehaviour 
{
}
