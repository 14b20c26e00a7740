/// <summary>
/// Makes an empty skill of a group for loading.
/// </summary>
public static class SkillsFactory
{
	public static Skill CreateSkill(Skill.Groups group)
	{
		Skill skill = new Skill();
		skill.Group = group;
		return skill;
	}
}
