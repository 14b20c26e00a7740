/*
 * Binds one CharacterDescription to a persona check button when the list refreshes an item, and
 * matches the button's checked state to PersonaSelectionWindow.SelectedPersona.
 */
using UnityEngine;

public class PersonasListConfigurator : UIListItemConfigurator<UIPersonaButton>
{
    public CharacterDescription Persona;

    public override void UpdateData(UIPersonaButton control, bool bForced)
    {
        base.UpdateData(control, bForced);

        bool isPersonaChecked = PersonaSelectionWindow.SelectedPersona == Persona;
        if (control.IsChecked != isPersonaChecked)
        {
            // The window's check handler is detached while IsChecked is set, so updating the
            // display does not change the selection or uncheck other buttons.
            System.Action<UICheckButton> callBack = control.onCheckAction;
            control.onCheckAction = null;
            control.IsDisabled = false;
            control.IsChecked = isPersonaChecked;
            control.onCheckAction = callBack;
        }
        if (isPersonaChecked && PersonaSelectionWindow.Instance.CheckedPersonaButton != control)
            PersonaSelectionWindow.Instance.CheckedPersonaButton = control;

        control.Persona = Persona;
    }
}
