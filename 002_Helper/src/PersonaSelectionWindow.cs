/*
 * Lets the player pick one character description from a list of check buttons that behave as a
 * single-choice group. The choice is kept in the static SelectedPersona. PersonasListConfigurator
 * reads it, through Instance, to set each button's checked state whenever a list item is updated.
 * The close button clears SelectedPersona while OK keeps it, so code run from OnClosed can tell a
 * cancel (null) from a choice. OnDestroy resets all three statics.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PersonaSelectionWindow : UIWindow
{
    public static CharacterDescription SelectedPersona = null;

    public static PersonaSelectionWindow Instance
    {
        get;
        private set;
    }

    public UIListView PersonasListView;
    public UICustomButton CloseButton;
    public UICustomButton ConfirmationButton;

    public UISprite Header;
    public UISprite Hilight;

    public UILabel HeaderLabel;

    [NonSerialized]
    [HideInInspector]
    public UIPersonaButton CheckedPersonaButton;

    private BoxCollider2D BoxCollision;

    private UIList<UIPersonaButton, PersonasListConfigurator> personasList;

    public static System.Action OnClosed;

    protected override void Awake()
    {
        base.Awake();

        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        CloseButton.onClickAction = onCloseButtonClick;
        ConfirmationButton.onClickAction = onConfirmationButtonClick;

        Instance = this;
    }

    private void Start()
    {
        HeaderLabel.text = Locale.Instance.Get("UI/PersonaSelectionWindow/Title");
        ConfirmationButton.Text = Locale.Instance.Get("UI/Global/Ok");

        personasList = new UIList<UIPersonaButton, PersonasListConfigurator>(PersonasListView);

        // Check handlers are attached to the list's existing button controls before any data is
        // added, so each of these buttons reports to onPersonaButtonCheck.
        for (int i = 0; i < personasList.ControlsList.size; ++i)
        {
            UIPersonaButton button = personasList.ControlsList.buffer[i];
            button.onCheckAction = onPersonaButtonCheck;
        }

        fillPersonasList();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnClosed = null;
        SelectedPersona = null;
        Instance = null;
    }

    private void fillPersonasList()
    {
        personasList.ResetScrolling();
        personasList.IsLocked = true;
        personasList.Clear();
        foreach (KeyValuePair<int, CharacterDescription> pair in CharactersDescriptions.S.Descriptions)
        {
            // Defaults the selection to the first description enumerated, so the window opens with
            // one persona already chosen when none was preset.
            if (SelectedPersona == null)
                SelectedPersona = pair.Value;

            PersonasListConfigurator configurator = new PersonasListConfigurator();
            configurator.UniqueID = pair;
            configurator.Persona = pair.Value;
            personasList.Add(configurator);
        }
        personasList.IsLocked = false;
    }

    protected override void onScreenResize()
    {
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

        base.onScreenResize();
    }

    /// <summary>
    /// Keeps at most one button checked. Checking a button unchecks the previously checked one and
    /// records the new persona. Unchecking the current button leaves nothing selected, and
    /// unchecking any other button changes nothing.
    /// </summary>
    private void onPersonaButtonCheck(UICheckButton button)
    {
        if (button.IsChecked)
        {
            if (CheckedPersonaButton != null && CheckedPersonaButton != button)
                CheckedPersonaButton.IsChecked = false;

            CheckedPersonaButton = (UIPersonaButton)button;
            SelectedPersona = CheckedPersonaButton.Persona;
        }
        else if (!button.IsChecked && CheckedPersonaButton == button)
        {
            CheckedPersonaButton = null;
            SelectedPersona = null;
        }
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        // Clearing the choice here marks the close as a cancel; the confirmation handler closes
        // without touching SelectedPersona.
        SelectedPersona = null;
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    private void onConfirmationButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }

    public override void Close(AnimationTypes animationType)
    {
        if (OnClosed != null)
        {
            UIWindowsManager.OnAnimationsEnd = OnClosed;
            OnClosed = null;
        }
        base.Close(animationType);
    }
}
