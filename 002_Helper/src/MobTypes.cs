/// <summary>
/// Mob families, and mob states where Undefined is -1, below Idle at 0.
/// </summary>
public enum MobFamilyTypes
{
  UNKNOWN,
  ANIMAL,
  ZOMBIE,
}

public enum MobState
{
  Undefined = -1,
  Idle = 0,
  Angry = 1,
  LookingForPlayer = 2,
  Attacking = 3,
}
