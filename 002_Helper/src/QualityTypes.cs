/// <summary>
/// Quality enums. LensFlareTypes declares Flare as 2 before Bloom as 1, and the TOTAL_COUNT in
/// Qualities equals its six levels.
/// </summary>
public enum GraphicsQualityTypes
{
  LOW,
  MEDIUM,
  HIGH,
}

public enum LensFlareTypes
{
  BloomAndFlare = 0,
  Flare = 2,
  Bloom = 1,
}

public enum Qualities
{
  FASTEST,
  FAST,
  SIMPLE,
  GOOD,
  BEAUTIFUL,
  FANTASTIC,
  TOTAL_COUNT,
}

public enum RenderTextureQualities
{
  DEFAULT,
  FORCE_1366_x_768,
  FORCE_1920_x_1080,
  LOW,
  VERY_LOW,
}
