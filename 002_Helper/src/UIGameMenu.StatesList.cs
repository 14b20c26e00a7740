using System.Collections.Generic;
using CommonNetwork;

public partial class UIGameMenu
{
    /// <summary>
    /// Rebuilds the states list for the current top-level state. DEFAULT lists the saved game to
    /// continue (when there is one) and then the modes and pages: on phones and tablets the story
    /// maps (tutorial first, then the first and, if allowed, the second campaign), survival,
    /// adventures, characters, store, settings and help; on the PC layout, where the campaigns, the
    /// shop and the settings window have buttons of their own, survival, adventures, characters, the
    /// two settings pages, help and exit. SURVIVAL, ADVENTURE and PERSONA list their maps or
    /// characters with BACK last, since the setter checks the first entry right after the rebuild.
    /// </summary>
    private void fillStatesList()
    {
        // The entries the checked button showed are gone; UpdateData sets it again on a match.
        CheckedStateButton = null;
        statesList.ResetScrolling();
        statesList.IsLocked = true;
        statesList.Clear();
        switch (currentState)
        {
            case States.DEFAULT:
                if (Useful.CanGameBeContinued(defaultGameMode, defaultMapID))
                {
                    addStateListItem(States.CONTINUE, true, defaultMapID);
                }
                if (IsStandalone)
                {
                    addStateListItem(States.SURVIVAL);
                    addStateListItem(States.ADVENTURE);
                    addStateListItem(States.PERSONA);
                    addStateListItem(States.SETTINGS, true, (int)SettingsModes.GENERAL);
                    addStateListItem(States.SETTINGS, true, (int)SettingsModes.HOT_KEYS);
                    addStateListItem(States.HELP);
                    addStateListItem(States.EXIT);
                }
                else
                {
                    addModeStateListItem(States.STORY, GameModes.TUTORIAL);
                    addModeStateListItem(States.STORY, GameModes.STORY);
                    if (AllowSecondMap)
                    {
                        addModeStateListItem(States.STORY, GameModes.STORY2);
                    }
                    addStateListItem(States.SURVIVAL);
                    addStateListItem(States.ADVENTURE);
                    addStateListItem(States.PERSONA);
                    addStateListItem(States.STORE);
                    addStateListItem(States.SETTINGS);
                    addStateListItem(States.HELP);
                }
                break;

            case States.SURVIVAL:
                addModeStateListItem(States.SURVIVAL, GameModes.SURVIVAL);
                addModeStateListItem(States.SURVIVAL, GameModes.SURVIVAL2);
                addStateListItem(States.BACK);
                break;

            case States.ADVENTURE:
                // MapsDescriptions only answers the first map of a mode, so one adventure is listed.
                addModeStateListItem(States.ADVENTURE, GameModes.ADVENTURE);
                addStateListItem(States.BACK);
                break;

            case States.PERSONA:
                foreach (KeyValuePair<int, CharacterDescription> pair in CharactersDescriptions.S.Descriptions)
                {
                    CharacterDescription character = pair.Value;
                    bool bAllowed = character.CostInSkillPoints <= 0 || GlobalPlayerData.S.IsCharacterPurchased(character.ID);
                    addStateListItem(States.PERSONA, bAllowed, character.ID);
                }
                addStateListItem(States.BACK);
                break;
        }
        statesList.IsLocked = false;
    }

    /// <summary>
    /// Adds the state linked to the first map of the mode, if the maps data has one.
    /// </summary>
    private void addModeStateListItem(States state, GameModes gameMode)
    {
        if (MapsDescriptions.S.GetFirstMapByMode(gameMode) != null)
        {
            addStateListItem(state, gameMode);
        }
    }

    /// <summary>
    /// Shows the picked map's mode: its description (an adventure has its own) in
    /// ModeDescriptionLabel, and its name in ModeLabel on the PC layout or its header picture
    /// otherwise.
    /// </summary>
    private void showModeDescription()
    {
        if (currentMapDescriptor == null)
        {
            return;
        }
        GameModes mode = currentMapDescriptor.Mode;
        string mapIdentifier = MapIdentifiers.S.GetValue(currentMapDescriptor.ID);
        bool bAdventure = mode == GameModes.ADVENTURE;
        ModeDescriptionLabel.text = Locale.Instance.Get(bAdventure ? "Adventures/" + mapIdentifier + "/Description" : "UI/GameMenu/ModesDescriptions/" + mode).Replace("\\n", "\n");
        if (IsStandalone)
        {
            ModeLabel.text = Locale.Instance.Get(bAdventure ? "Adventures/" + mapIdentifier + "/Title" : "UI/Menu/GameMode/" + mode);
        }
        else
        {
            UI.LoadDynamicTexture(HeaderTexture, "/HUD/menu_" + mapIdentifier);
            HeaderTexture.Visible = true;
        }
    }
}
