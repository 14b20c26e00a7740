/*
 * Shows the login screen: a background chosen by aspect ratio, a logo, a build version line with
 * the user ID, an age checkbox, a start button, a settings button and links to the legal
 * documents. The start button stays disabled until the age checkbox is checked, and the checkbox
 * state is saved at once. Pressing start runs the terms-of-use and privacy-policy agreement
 * windows in that order, skipping any already confirmed, and destroys the screen only after both
 * are accepted. Awake builds the layout and text, and Start wires up the controls.
 */
using System;
using UnityEngine;

using CheckBox = UICheckButton;

public class LoginScreenController : CachedMonoBehaviour
{
    #region Instance Variables
    public static LoginScreenController Instance { get; private set; }

    public UISprite Shadow;
    public UISprite Hilight;
    public UITexture BackgroundTexture;
    public UITexture LogoTexture;
    public UILabel AgeConfirmationNoticeLabel;
    public UILabel BuildVersionLabel;
    public UICheckButton AgeCheckBox;
    public UICustomButton SettingsButton;
    public UICustomButton StartGameButton;
    public UICustomButton TermsOfUseButton;
    public UICustomButton PrivacyPolicyButton;

    private BoxCollider2D BoxCollision;
    #endregion Instance Variables

    #region MonoBehaviour
    public static void AddToScene()
    {
        Instance = UI.AddUIObject<LoginScreenController>(UICamera.list[0].CachedGameObject, "UI/Global/LoginScreen");
    }

    public static bool HasInstance()
    {
        return Instance != null;
    }

    private void Awake()
    {
        Shadow.width = UIRoot.Root.activeWidth + 4;
        Shadow.height = UIRoot.Root.activeHeight + 4;

        BoxCollision = this.GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);


        // Full-screen dimming, shown while the settings or agreement windows are open and hidden
        // again when they close.
        Hilight.width = UIRoot.Root.activeWidth;
        Hilight.height = UIRoot.Root.activeHeight;
        Hilight.Visible = false;

        UI.AspectRatios aspectRatio = UI.GetAspectRatio();
        UI.ConfigureBackgroundTexture(BackgroundTexture, aspectRatio);
        // Any aspect ratio other than 16:10 or 16:9 falls back to the 4:3 background.
        string mainBackgroundTexture = "Background_4_3";

        switch (aspectRatio)
        {
            case UI.AspectRatios.ASPECT_RATIO_16_10:
                mainBackgroundTexture = "Background_16_10";
                break;
            case UI.AspectRatios.ASPECT_RATIO_16_9:
                mainBackgroundTexture = "Background_16_9";
                break;
        }

        UI.LoadDynamicTexture(BackgroundTexture, "/PC/" + mainBackgroundTexture);
        UI.LoadDynamicTexture(LogoTexture, "/PC/menu_logo");

        SettingsButton.DynamicIcon = "HUD/menu_settings";
        SettingsButton.onClickAction = this.onSettingsButtonClick;

        AgeConfirmationNoticeLabel.text = Locale.Instance.Get("UI/LoginScreen/AgeConfirmationNotice");

        // A server user ID of -1 means there is none and the suffix is left out; ID 42 gives "
        // (User ID: 42)".
        string userIDText = (GlobalPlayerData.S.ServerUserId == -1)? String.Empty:
            " (User ID: " + GlobalPlayerData.S.ServerUserId + ")";
        BuildVersionLabel.text = Locale.Instance.Get("UI/Help/BuildVersion") + " " + NativePlugin.GetBundleBuildVersion() + userIDText;
    }

    private void Start()
    {
        AgeCheckBox.Text = Locale.Instance.Get("UI/LoginScreen/AgeConfirmation");
        AgeCheckBox.onCheckAction = this.onAgeCheckBoxCheck;

        StartGameButton.Text = Locale.Instance.Get("UI/LoginScreen/StartGame");
        StartGameButton.onClickAction = this.onStartGameButtonClick;


        // "[u]" is NGUI markup that underlines the label text.
        TermsOfUseButton.Text = "[u]" + Locale.Instance.Get("UI/AgreementWindow/TermsOfUse");
        TermsOfUseButton.onClickAction = this.onTermsOfUseButtonClick;

        PrivacyPolicyButton.Text = "[u]" + Locale.Instance.Get("UI/AgreementWindow/PrivacyPolicy");
        PrivacyPolicyButton.onClickAction = this.onPrivacyPolicyButtonClick;

        // Starts disabled; onAgeCheckBoxCheck is the only code here that enables it.
        StartGameButton.IsDisabled = true;
        AgeCheckBox.IsChecked = GlobalPlayerData.S.IsAgeConfirmed;
    }

    private void OnDestroy()
    {
        UITexturesManager.Unload(LogoTexture);
        UITexturesManager.Unload(BackgroundTexture);
        Instance = null;
    }
    #endregion MonoBehaviour

    #region Event Handlers
    private void onSettingsButtonClick(UICustomButton button)
    {
        Hilight.Visible = true;
        SettingsWindow.OnClosed = () =>
        {
            Hilight.Visible = false;
        };
        UIWindowsManager.OpenWindow<MenuSettingsWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    private void onAgeCheckBoxCheck(CheckBox checkButton)
    {
        bool isChecked = checkButton.IsChecked;
        // Saved immediately, so the confirmation persists even if the player leaves before
        // starting.
        GlobalPlayerData.S.IsAgeConfirmed = isChecked;
        GlobalPlayerData.S.SaveData();

        StartGameButton.IsDisabled = !isChecked;
    }

    private void onStartGameButtonClick(UICustomButton button)
    {
        // The screen is destroyed only once both agreements are accepted; a decline leaves it in
        // place so start can be pressed again.
        showAgreements(() =>
        {
            Destroy(CachedGameObject);
        });
    }

    private void onTermsOfUseButtonClick(UICustomButton button)
    {
        // Russian selects the Russian document; every other language gets the English one.
        string url = (GlobalPlayerData.S.GameLanguage == Locale.Languages.RUSSIAN) ?
            "https://publisher.example/ru/eula" :
            "https://publisher.example/en/eula";
        Application.OpenURL(url);
    }

    private void onPrivacyPolicyButtonClick(UICustomButton button)
    {
        string url = (GlobalPlayerData.S.GameLanguage == Locale.Languages.RUSSIAN) ?
            "https://publisher.example/ru/pp" :
            "https://publisher.example/en/pp";
        Application.OpenURL(url);
    }

    /// <summary>
    /// The privacy policy is offered only after the terms of use have been accepted.
    /// </summary>
    private void showAgreements(System.Action onAccepted)
    {
        showAgreement(AgreementWindow.AgreementTypes.TERMS_OF_USE, () =>
        {
            showAgreement(AgreementWindow.AgreementTypes.PRIVACY_POLICY, onAccepted);
        });
    }

    /// <summary>
    /// An agreement already confirmed calls onAccepted at once without opening a window. Otherwise
    /// the window opens under the dimming; on acceptance the confirmation is saved and onAccepted
    /// runs, and on decline the chain stops.
    /// </summary>
    private void showAgreement(AgreementWindow.AgreementTypes agreementType, System.Action onAccepted)
    {
        bool isApproved = false;
        switch(agreementType)
        {
            case AgreementWindow.AgreementTypes.PRIVACY_POLICY:
                isApproved = GlobalPlayerData.S.IsPrivacyPolicyConfirmed;
                break;

            case AgreementWindow.AgreementTypes.TERMS_OF_USE:
                isApproved = GlobalPlayerData.S.AreTermsOfUseConfirmed;
                break;
        }

        if (isApproved)
        {
            if (onAccepted != null)
            {
                onAccepted();
            }
            return;
        }

        // These static settings are assigned before OpenWindow so the window opens with the
        // correct type and close callback.
        AgreementWindow.AgreementType = agreementType;

        AgreementWindow.OnClosed = (wasAccepted) =>
        {
            Hilight.Visible = false;
            if (wasAccepted)
            {
                switch (agreementType)
                {
                    case AgreementWindow.AgreementTypes.PRIVACY_POLICY:
                        GlobalPlayerData.S.IsPrivacyPolicyConfirmed = true;
                        GlobalPlayerData.S.SaveData();
                        break;

                    case AgreementWindow.AgreementTypes.TERMS_OF_USE:
                        GlobalPlayerData.S.AreTermsOfUseConfirmed = true;
                        GlobalPlayerData.S.SaveData();
                        break;
                }

                if (onAccepted != null)
                {
                    onAccepted();
                }
            }
        };
        Hilight.Visible = true;
        
        UIWindowsManager.OpenWindow<AgreementWindow>(UIWindow.AnimationTypes.FADE);
    }

    #endregion Event Handlers
}
