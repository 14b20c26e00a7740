/// <summary>
/// Fishing attempt outcomes and kinds of catch, each numbered from 0.
/// </summary>
public enum FishCatchResults
{
  CAUGHT_FISH,
  FAILED_ATTEMPT,
  FISHING_FAILED,
}

public enum FishTypes
{
  SMALL,
  LARGE,
  POISONOUS,
  WEED,
}
