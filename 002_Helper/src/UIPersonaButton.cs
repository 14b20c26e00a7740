/// <summary>
/// A check button of the persona selection, bound to one persona.
/// </summary>
public class UIPersonaButton : UICheckButton
{
	public CharacterDescription Persona;
}
