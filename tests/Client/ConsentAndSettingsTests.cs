/*
 * Drives the client through its login screen and settings window and checks what they store. Each
 * test starts the host and waits for the startup network sync before it uses any screen. The last
 * test goes through every language: a first session picks it with the settings arrow, and a second
 * session in the same folder reads it back. In that second session the build-check box, the terms
 * window and the menu must all show that language's texts. Texts and AcceptAgreement are shared by
 * the tests.
 */
using Run;
using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class ConsentAndSettingsTests : ClientHost
    {
        [Fact]
        public void AgeTermsAndPrivacyConfirmedOnTheLoginScreenAreSavedAndTheScreenCloses()
        {
            // Every test here waits for StartupNetworkSyncronization.SyncResult to become true
            // before it adds any screen, so the screens never open before the sync has finished.
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            // As the launcher opens it on a first run, once past its checks.
            LoginScreenController.AddToScene();
            LoginScreenController login = LoginScreenController.Instance;
            EngineHost.RunFor(0.1f);
            // Start is disabled until the age box is ticked. The next two steps check that one
            // click on the box is enough to enable it.
            Assert.True(login.StartGameButton.IsDisabled);

            login.AgeCheckBox.onClick();
            Assert.False(login.StartGameButton.IsDisabled);
            login.StartGameButton.onClick();
            // The terms of use window must come first and the privacy policy second, because
            // AcceptAgreement waits for the agreement type it is given on the top window.
            AcceptAgreement(AgreementWindow.AgreementTypes.TERMS_OF_USE);
            AcceptAgreement(AgreementWindow.AgreementTypes.PRIVACY_POLICY);
            // The login screen is gone once its Instance is null, and that happens only after both
            // agreements have been accepted.
            Assert.True(RunUntil(() => LoginScreenController.Instance == null));

            // The three flags are read again after ForgetLastRun, so the test counts them as the
            // saved values rather than what the closed screen left in memory.
            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.True(GlobalPlayerData.S.IsAgeConfirmed);
            Assert.True(GlobalPlayerData.S.AreTermsOfUseConfirmed);
            Assert.True(GlobalPlayerData.S.IsPrivacyPolicyConfirmed);
            // The whole run is checked, from start-up on: no log line may begin with
            // "[Exception]".
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void LanguageChangedInTheSettingsWindowIsSavedWhenItClosesAndReloads()
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            LoginScreenController.AddToScene();
            EngineHost.RunFor(0.1f);
            // The language in use before the arrow is pressed; it is compared with the chosen one
            // to show that the arrow changed it.
            Locale.Languages language = GlobalPlayerData.S.GameLanguage;

            LoginScreenController.Instance.SettingsButton.onClick();
            // The test waits for the window to be open and its animation to finish. It then gives
            // it 0.3 s more before pressing the arrow.
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>() != null && !UIWindowsManager.IsAnimating));
            EngineHost.RunFor(0.3f);
            MenuSettingsWindow settings = UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>();
            settings.NextLanguageButton.onClick();
            // It is changed along with the language, so the reload also shows that the close saved
            // the other settings too.
            GlobalPlayerData.S.Settings.GrassVisibilityDistance = 50; // as the level's settings slider sets it
            Locale.Languages chosen = GlobalPlayerData.S.GameLanguage;
            Assert.NotEqual(language, chosen);
            // The label shows the localized name found under "UI/Language/" plus the enum name of
            // the chosen language.
            Assert.Equal(Locale.Instance.Get("UI/Language/" + chosen), settings.CurrentLanguageLabel.text);
            settings.CloseButton.onClick();
            // A new language needs a restart: the window saves and says so once it has closed.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Settings/RestartNeededMessage")));

            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.Equal(chosen, GlobalPlayerData.S.GameLanguage);
            Assert.Equal(50, GlobalPlayerData.S.Settings.GrassVisibilityDistance);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void EachLanguageChosenWithTheSettingsArrowShowsTheTermsAndTheMenuInItAfterARestart()
        {
            Dictionary<string, string> english = Texts("en");
            // Step 0 would press the arrow zero times, so the loop starts at 1 and stops one short
            // of the number of languages. With four languages, steps 1, 2 and 3 press the arrow
            // once, twice and three times.
            for (int step = 1; step < Enum.GetValues<Locale.Languages>().Length; step++)
            {
                // A new player each time: the menu's settings, the language arrow pressed that many times, the settings left.
                string root = Path.Combine(Host.Root, "player" + step);
                // Each step uses its own folder, "player" plus the step number, so no step sees a
                // language saved by an earlier one.
                using (var first = new GameHost(root))
                {
                    UIGameMenu menu = StartNetworkMenuTests.OpenMenu(first);
                    MenuSettingsWindow settings = StartNetworkMenuTests.EnterSettings(menu);
                    for (int i = 0; i < step; i++)
                        settings.NextLanguageButton.onClick();
                    StartNetworkMenuTests.Click(menu, UIGameMenu.States.HELP);
                    Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Settings/RestartNeededMessage")));
                    Assert.False(Logged("[Exception]"));
                }
                // Locale is reset as in a new process, so the restarted host loads its texts again
                // instead of keeping the first session's.
                AsANewProcess(typeof(Locale));

                // The restart in the same folder, as the launcher goes on past its build check: the check's box, the start screen
                // (the terms are not accepted yet), its terms window, then the menu; all in the chosen language, which has every
                // English key.
                using (var restarted = new GameHost(root))
                {
                    // The build-check box's text is kept here and compared further down with that
                    // language's "UI/CompromisedBuild/Message".
                    string buildCheckBox = StartPastTheBuildCheck(restarted);
                    Assert.True(RunUntil(() => UIWindowsManager.TopWindow == null && !UIWindowsManager.IsAnimating));
                    LoginScreenController.AddToScene();
                    EngineHost.RunFor(0.1f);
                    string code = Locale.Instance.LoadedLocale;
                    // A loaded code of "en" means the chosen language fell back to English. The
                    // failure message then names the language that has no texts.
                    Assert.True(code != "en", GlobalPlayerData.S.GameLanguage + " has no texts");
                    Dictionary<string, string> texts = Texts(code);
                    // Except leaves every English key that is missing from the chosen language, so
                    // an empty result means that language covers all of them.
                    Assert.Empty(english.Keys.Except(texts.Keys));
                    Assert.Equal(texts["UI/CompromisedBuild/Message"], buildCheckBox);

                    LoginScreenController.Instance.AgeCheckBox.onClick();
                    LoginScreenController.Instance.StartGameButton.onClick();
                    Assert.True(RunUntil(() => UIWindowsManager.TopWindow is AgreementWindow && !UIWindowsManager.IsAnimating));
                    // The terms text is spread over several list entries, so their labels are
                    // joined in order to get the whole shown text.
                    string shown = string.Concat(((AgreementWindow)UIWindowsManager.TopWindow).TextListtView.GetComponentsInChildren<UITextListEntry>().Select(e => e.TextLabel.text));
                    Assert.NotEmpty(shown);
                    // The terms file, with spaces and newlines removed, must begin with the shown
                    // text without spaces. So the window shows the start of that language's file.
                    Assert.StartsWith(shown.Replace(" ", ""), Resources.Load<TextAsset>("Data/TOS_" + code).text.Replace(" ", "").Replace("\n", ""));
                    AcceptAgreement(AgreementWindow.AgreementTypes.TERMS_OF_USE);
                    AcceptAgreement(AgreementWindow.AgreementTypes.PRIVACY_POLICY);
                    Assert.True(RunUntil(() => LoginScreenController.Instance == null));
                    GlobalPlayerData.S.WasTutorialModeCompleted = true; // the menu, as OpenMenu opens it
                    UIGameMenu.AddToScene();
                    Assert.True(RunUntil(() => UIGameMenu.Instance.CurrentState != UIGameMenu.States.NONE));
                    Assert.Equal(texts["UI/GameMenu/NewGame"], UIGameMenu.Instance.LeftButton.Text);
                    // No label in the menu may hold an English key or an English text, which would
                    // mean something was left untranslated. Empty labels are skipped.
                    Assert.DoesNotContain(UIGameMenu.Instance.GetComponentsInChildren<UILabel>(), l => l.text.Length > 0 && (english.ContainsKey(l.text) || english.ContainsValue(l.text)));
                    Assert.False(Logged("[Exception]"));
                }
                // Locale is reset again so the next step's first session loads its texts afresh.
                AsANewProcess(typeof(Locale));
            }
        }

        /// <summary>A language's texts as Locale reads them through Resources: "key=value" lines, '#' lines skipped.</summary>
        private static Dictionary<string, string> Texts(string code)
        {
            // Later lines overwrite earlier ones with the same key. Only the value's trailing '\r'
            // is cut, so "UI/A = Hi\r" gives the key "UI/A" and the value " Hi", with its leading
            // space kept.
            var texts = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Locale/" + code).text.Split('\n'))
                if (!line.StartsWith('#') && line.IndexOf('=') > 0)
                    texts[line.Substring(0, line.IndexOf('=')).Trim()] = line.Substring(line.IndexOf('=') + 1).TrimEnd('\r');
            return texts;
        }

        /// <summary>Waits for the agreement window of that type to open and finish its animation, then presses Accept.</summary>
        private static void AcceptAgreement(AgreementWindow.AgreementTypes type)
        {
            // Both the agreement type and the finished animation are waited for. The extra 0.3 s
            // of engine time then passes before Accept is pressed.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is AgreementWindow && AgreementWindow.AgreementType == type && !UIWindowsManager.IsAnimating));
            EngineHost.RunFor(0.3f);
            ((AgreementWindow)UIWindowsManager.TopWindow).AcceptButton.onClick();
        }
    }
}
