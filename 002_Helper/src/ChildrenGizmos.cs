/// <summary>
/// A component whose child transforms mark places (drawn as gizmos in the editor); the places are
/// its children.
/// </summary>
public class ChildrenGizmos : CachedMonoBehaviour
{
}
