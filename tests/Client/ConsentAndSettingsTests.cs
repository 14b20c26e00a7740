using UnityEngine;
using Xunit;

namespace Tests.Client
{
    public class ConsentAndSettingsTests : ClientHost
    {
        [Fact]
        public void AgeTermsAndPrivacyConfirmedOnTheLoginScreenAreSavedAndTheScreenCloses()
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            // As the launcher opens it on a first run, once past its checks.
            LoginScreenController.AddToScene();
            LoginScreenController login = LoginScreenController.Instance;
            EngineHost.RunFor(0.1f);
            Assert.True(login.StartGameButton.IsDisabled);

            login.AgeCheckBox.onClick();
            Assert.False(login.StartGameButton.IsDisabled);
            login.StartGameButton.onClick();
            AcceptAgreement(AgreementWindow.AgreementTypes.TERMS_OF_USE);
            AcceptAgreement(AgreementWindow.AgreementTypes.PRIVACY_POLICY);
            Assert.True(RunUntil(() => LoginScreenController.Instance == null));

            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.True(GlobalPlayerData.S.IsAgeConfirmed);
            Assert.True(GlobalPlayerData.S.AreTermsOfUseConfirmed);
            Assert.True(GlobalPlayerData.S.IsPrivacyPolicyConfirmed);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }

        [Fact]
        public void LanguageChangedInTheSettingsWindowIsSavedWhenItClosesAndReloads()
        {
            Host.Start();
            Assert.True(RunUntil(() => StartupNetworkSyncronization.SyncResult == true));
            LoginScreenController.AddToScene();
            EngineHost.RunFor(0.1f);
            Locale.Languages language = GlobalPlayerData.S.GameLanguage;

            LoginScreenController.Instance.SettingsButton.onClick();
            Assert.True(RunUntil(() => UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>() != null && !UIWindowsManager.IsAnimating));
            EngineHost.RunFor(0.3f);
            MenuSettingsWindow settings = UIWindowsManager.GetOpenedWindow<MenuSettingsWindow>();
            settings.NextLanguageButton.onClick();
            Locale.Languages chosen = GlobalPlayerData.S.GameLanguage;
            Assert.NotEqual(language, chosen);
            Assert.Equal(Locale.Instance.Get("UI/Language/" + chosen), settings.CurrentLanguageLabel.text);
            settings.CloseButton.onClick();
            // A new language needs a restart: the window saves and says so once it has closed.
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is UIMessageBox && UIMessageBox.settings.Message == Locale.Instance.Get("UI/Settings/RestartNeededMessage")));

            ForgetLastRun(typeof(GlobalPlayerData));
            Assert.Equal(chosen, GlobalPlayerData.S.GameLanguage);
            Assert.DoesNotContain(EngineHost.LogLines.ToArray(), l => l.StartsWith("[Exception]"));
        }

        /// <summary>Waits for the agreement window of that type to open and finish its animation, then presses Accept.</summary>
        private static void AcceptAgreement(AgreementWindow.AgreementTypes type)
        {
            Assert.True(RunUntil(() => UIWindowsManager.TopWindow is AgreementWindow && AgreementWindow.AgreementType == type && !UIWindowsManager.IsAnimating));
            EngineHost.RunFor(0.3f);
            ((AgreementWindow)UIWindowsManager.TopWindow).AcceptButton.onClick();
        }
    }
}
