/// <summary>
/// Gamepad support contract with a single bool query, IsActive.
/// </summary>
public interface ISupportGamePad
{
  bool IsActive();
}
