/*
 * Lets the player request a report of their stored account data, or ask for that data to be
 * removed; each action is limited to once per RequestsBlockingHours. The earliest time of the next
 * allowed request is kept in PlayerPrefs as UTC ticks, under NRT for the report and NDRT for
 * removal. getNextRequestTime turns that value into a remaining time. updateButtons runs in Awake,
 * on every Update and after each successful request, and disables a button while time remains. A
 * report request builds an HTML file from the returned data and opens it; removal needs two
 * confirmations and, once done, restarts the game from the start scene.
 */
using System;
using System.IO;
using CommonNetwork;
using UnityEngine;

public class PersonalDataWindow : UIWindow
{
    /// <summary>
    /// Shared start of every report: a UTF-8 charset and single collapsed black borders on all
    /// table cells. The body and closing tags are added per report.
    /// </summary>
    private const string HTMLHeader =
@"<html>
<head>
<meta http-equiv=""content-type"" content=""text/html; charset=UTF-8"">
<style>
table, th, td
{
border: 1px solid black;
border-collapse: collapse;
}
</style>
</head>
";

    /// <summary>
    /// Length of the wait after a successful request; it is added to the current UTC time before
    /// being saved.
    /// </summary>
    private const double RequestsBlockingHours = 24d;

    public UILabel HeaderLabel;
    public UILabel DescriptionLabel;
    public UICustomButton PersonalDataRequestButton;
    public UICustomButton PersonalDataRemovalButton;
    public UICustomButton TechSupportButton;
    public UICustomButton CloseButton;

    protected override void Awake()
    {
        base.Awake();

        BoxCollider2D boxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(boxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

        HeaderLabel.text = Locale.Instance.Get("UI/Settings/PersonalData");
        DescriptionLabel.text = Locale.Instance.Get("UI/PersonalDataWindow/Description");

        updateButtons();

        PersonalDataRequestButton.onClickAction = onPersonalDataRequestButtonClick;
        PersonalDataRemovalButton.onClickAction = onPersonalDataRemovalButtonClick;

        PersonalDataRequestButton.onDisabledClickAction = onPersonalDataRequestButtonDisabledClick;
        PersonalDataRemovalButton.onDisabledClickAction = onPersonalDataRemovalButtonDisabledClick;

        CloseButton.onClickAction = onCloseButtonClick;
    }

    private void Start()
    {
        PersonalDataRequestButton.Text = Locale.Instance.Get("UI/PersonalDataWindow/DataRequest");
        PersonalDataRemovalButton.Text = Locale.Instance.Get("UI/PersonalDataWindow/DataRemoval");

        // The [u] prefix is NGUI label markup that underlines the text.
        TechSupportButton.Text = "[u]" + Locale.Instance.Get("UI/TechSupport");
        TechSupportButton.onClickAction = onTechSupportButtonClick;
    }

    protected override void Update()
    {
        base.Update();

        // Checking every frame re-enables a button as soon as its wait runs out, even while the
        // window stays open.
        updateButtons();
    }

    private void updateButtons()
    {
        // A positive remaining time means blocked; zero or negative, which includes having no
        // saved value, leaves the button active.
        bool dataRequestDisabled = getNextRequestTime(true) > TimeSpan.Zero;
        // The button is only written when its state changes, so the per-frame call does not
        // rewrite the button or its label alpha each time.
        if (PersonalDataRequestButton.IsDisabled != dataRequestDisabled)
        {
            PersonalDataRequestButton.IsDisabled = dataRequestDisabled;
            PersonalDataRequestButton.GetLabel().alpha = dataRequestDisabled ? 0.5f : 1;
        }

        bool dataRemovalDisabled = getNextRequestTime(false) > TimeSpan.Zero;
        if (PersonalDataRemovalButton.IsDisabled != dataRemovalDisabled)
        {
            PersonalDataRemovalButton.IsDisabled = dataRemovalDisabled;
            PersonalDataRemovalButton.GetLabel().alpha = dataRemovalDisabled ? 0.5f : 1;
        }
    }

    /// <summary>
    /// Returns the saved next-request time minus now, for the report (true) or for removal (false).
    /// A missing or unparsable value yields zero. Ticks outside DateTime's range make the
    /// constructor throw; the exception is logged and zero is returned, so the button stays
    /// enabled. Example: a value saved 24 hours ahead and read 3.5 hours later gives 20.5 hours.
    /// </summary>
    private TimeSpan getNextRequestTime(bool dataRetrieval)
    {
        string nextRequestTimeString = PlayerPrefs.GetString(dataRetrieval ? "NRT" : "NDRT", string.Empty);

        TimeSpan result = TimeSpan.Zero;
        long requestTimeTicks = 0;
        if (!string.IsNullOrEmpty(nextRequestTimeString) && long.TryParse(nextRequestTimeString, out requestTimeTicks))
        {
            try
            {
                DateTime nextRequestTime = new DateTime(requestTimeTicks, DateTimeKind.Utc);
                result = nextRequestTime - DateTime.UtcNow;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        return result;
    }

    private void onPersonalDataRequestButtonClick(UICustomButton button)
    {
        // The callback receives the data, or null when the request failed. The wait is saved only
        // on success, so after a failure the player can retry at once.
        StartCoroutine(PersonalDataRequest.RequestGameData(delegate (UserPersonalData data)
        {
            if (data != null)
            {
                string report = HTMLHeader + "<body>\r\n";

                // A single No data paragraph is written only when all three lists are empty.
                // Otherwise each non-empty list becomes its own table, and the purchase and
                // currency tables are each preceded by two line breaks.
                if (data.LoginData.Count == 0 && data.Purchases.Count == 0 &&
                    data.CurrencyHistory.Count == 0)
                {
                    report += "<P>No data</P>";
                }

                if (data.LoginData.Count > 0)
                {
                    report += "<table>\r\n<thead>\r\n<tr><td>ID</td>\r\n" +
                        "<td>Login</td>\r\n" +
                        "<td>loginName</td>\r\n" +
                        "<td>LastLoginDate</td>\r\n" +
                        "<td>isCheater</td>\r\n" +
                        "<td>clientValidationStatus</td>\r\n" +
                        "</tr>\r\n</thead>\r\n<tbody>\r\n";
                    for (int i = 0; i < data.LoginData.Count; ++i)
                    {
                        UserLoginData loginData = data.LoginData[i];
                        // Flags and enums are written as numbers: IsCheater as 1 or 0, and
                        // ValidationStatus as its integer value.
                        report += "<tr><td>" + loginData.ID + "</td>\r\n" +
                            "<td>" + visualizeString(loginData.Login) + "</td>\r\n" +
                            "<td>" + visualizeString(loginData.SocialLoginName) + "</td>\r\n" +
                            "<td>" + visualizeDateTime(loginData.LastLoginDate) + "</td>\r\n" +
                            "<td>" + (loginData.IsCheater ? 1 : 0) + "</td>\r\n" +
                            "<td>" + (int)loginData.ValidationStatus + "</td>\r\n" +
                            "</tr>\r\n";
                    }
                    report += "</tbody>\r\n</table>\r\n";
                }

                if (data.Purchases.Count > 0)
                {
                    report += "<BR><BR>\r\n<table>\r\n<thead>\r\n<tr><td>id</td>\r\n" +
                        "<td>userId</td>\r\n" +
                        "<td>productID</td>\r\n" +
                        "<td>purchaseTime</td>\r\n" +
                        "<td>cost</td>\r\n" +
                        "<td>currency</td>\r\n" +
                        "<td>balance</td>\r\n" +
                        "<td>recordTime</td>\r\n" +
                        "</tr>\r\n</thead>\r\n<tbody>\r\n";
                    for (int i = 0; i < data.Purchases.Count; ++i)
                    {
                        UserPurchaseData purchasesData = data.Purchases[i];
                        // String fields go through visualizeString, so null or empty values show
                        // as NULL; numeric fields are written as they are.
                        report += "<tr><td>" + visualizeString(purchasesData.ID) + "</td>\r\n" +
                            "<td>" + purchasesData.UserID + "</td>\r\n" +
                            "<td>" + visualizeString(purchasesData.ProductID) + "</td>\r\n" +
                            "<td>" + visualizeDateTime(purchasesData.PurchaseTime) + "</td>\r\n" +
                            "<td>" + visualizeString(purchasesData.Cost) + "</td>\r\n" +
                            "<td>" + purchasesData.Currency + "</td>\r\n" +
                            "<td>" + purchasesData.Balance + "</td>\r\n" +
                            "<td>" + visualizeDateTime(purchasesData.RecordTime) + "</td>\r\n" +
                            "</tr>\r\n";
                    }
                    report += "</tbody>\r\n</table>\r\n";
                }

                if (data.CurrencyHistory.Count > 0)
                {
                    report += "<BR><BR>\r\n<table>\r\n<thead>\r\n<tr><td>id</td>\r\n" +
                        "<td>userId</td>\r\n" +
                        "<td>changeTime</td>\r\n" +
                        "<td>currency</td>\r\n" +
                        "<td>delta</td>\r\n" +
                        "<td>final</td>\r\n" +
                        "<td>reason</td>\r\n" +
                        "<td>recordTime</td>\r\n" +
                        "<td>recordNum</td>\r\n" +
                        "</tr>\r\n</thead>\r\n<tbody>\r\n";
                    for (int i = 0; i < data.CurrencyHistory.Count; ++i)
                    {
                        UserCurrencyData currencyData = data.CurrencyHistory[i];
                        report += "<tr><td>" + visualizeString(currencyData.ID) + "</td>\r\n" +
                            "<td>" + currencyData.UserID + "</td>\r\n" +
                            "<td>" + visualizeDateTime(currencyData.ChangeTime) + "</td>\r\n" +
                            "<td>" + currencyData.Currency + "</td>\r\n" +
                            "<td>" + currencyData.Delta + "</td>\r\n" +
                            "<td>" + currencyData.Final + "</td>\r\n" +
                            "<td>" + currencyData.Reason + "</td>\r\n" +
                            "<td>" + visualizeDateTime(currencyData.RecordTime) + "</td>\r\n" +
                            "<td>" + currencyData.RecordNum + "</td>\r\n" +
                            "</tr>\r\n";
                    }
                    report += "</tbody>\r\n</table>\r\n";
                }

                report += "</body>\r\n</html>\r\n";

                string reportDirectoryPath = Application.persistentDataPath + "/Report";
                string reportPath = reportDirectoryPath + "/ShadowsOfKurgansk.html";
                // The report goes to a fixed file name under persistentDataPath/Report. The folder
                // is created on first use and any older report is deleted first, so only the
                // newest report remains.
                if (!Directory.Exists(reportDirectoryPath))
                    Directory.CreateDirectory(reportDirectoryPath);

                if (Useful.IsFileExists(reportPath))
                    File.Delete(reportPath);

                File.WriteAllText(reportPath, report);

                // Blocks the next report request for RequestsBlockingHours from now, then
                // refreshes the buttons at once instead of waiting for the next Update.
                PlayerPrefs.SetString("NRT", DateTime.UtcNow.AddHours(RequestsBlockingHours).Ticks.ToString());
                updateButtons();

                // The file is opened through the native plugin only after it has been fully
                // written and the wait has been saved.
                NativePlugin.OpenLocalFile(reportPath);
            }
            else
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/PersonalDataWindow/DataRequestHasFailed"), 
                    UIMessageBox.BackgroundTypes.DEFAULT);
            }
        }, false));
    }

    /// <summary>
    /// Writes NULL for null or empty text, so blank cells stay visible in the table.
    /// </summary>
    private string visualizeString(string text)
    {
        return string.IsNullOrEmpty(text) ? "NULL" : text;
    }

    private string visualizeDateTime(DateTime dateTime)
    {
        // Fixed 24-hour year-month-day format with seconds, so all date columns share one layout.
        return dateTime.ToString("yyyy-MM-dd HH:mm:ss");
    }

    /// <summary>
    /// Removal needs two confirmations in a row: confirming the first box opens the second, and
    /// only confirming the second calls removeGameData.
    /// </summary>
    private void onPersonalDataRemovalButtonClick(UICustomButton button)
    {
        UI.ShowConfirmationMessageBox(Locale.Instance.Get("UI/PersonalDataWindow/DataRemovalConfirmation"),
            delegate
            {
                UI.ShowConfirmationMessageBox(Locale.Instance.Get("UI/PersonalDataWindow/DataRemovalSecondaryConfirmation"),
                    removeGameData);
            });
    }

    private void removeGameData()
    {
        // The callback gets whether removal succeeded; the saved wait and the restart prompt
        // follow only on success.
        StartCoroutine(GameDataRemovalManager.RemoveGameData(delegate (bool success)
        {
            if (success)
            {
                PlayerPrefs.SetString("NDRT", DateTime.UtcNow.AddHours(RequestsBlockingHours).Ticks.ToString());
                updateButtons();

                UIMessageBoxSettings settings = new UIMessageBoxSettings();
                settings.Mode = UIMessageBox.Modes.OK;
                settings.BackgroundType = UIMessageBox.BackgroundTypes.DEFAULT;
                settings.Message = Locale.Instance.Get("UI/PersonalDataWindow/DataSuccessfullyRemoved");
                settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");
                settings.OnLeftButtonClick = restartGame;
                // OK does not close this box; restartGame instead closes all windows before
                // loading the start scene.
                settings.CloseWindowOnLeftButtonClick = false;
                UIMessageBox.Show(settings);
            }
            else
            {
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/PersonalDataWindow/DataRemovalHasFailed"),
                    UIMessageBox.BackgroundTypes.DEFAULT);
            }
        }, false));
    }

    /// <summary>
    /// ResetSavedIndicatorDegrees is set before the loading screen is added, and ForcedRestart is
    /// set before the start scene starts loading, so both flags are in place when that code runs.
    /// </summary>
    private void restartGame()
    {
        UIFade.AddToScene();
        UIWindowsManager.CloseAllWindows(AnimationTypes.NONE, true);
        LoadingScreenController.ResetSavedIndicatorDegrees = true;
        LoadingScreenController.AddToScene();
        LoadingScreenController.Instance.PanelDepth = 205;
        GameLauncher.ForcedRestart = true;
        Application.LoadLevelAsync("start");
    }

    private void onPersonalDataRequestButtonDisabledClick(UICustomButton button)
    {
        // The remaining time is rounded up to whole hours for the message: 20.5 hours shows as 21,
        // and 10 minutes shows as 1.
        TimeSpan nextRequestTime = getNextRequestTime(true);
        UI.ShowSimpleMessageBox(string.Format(Locale.Instance.Get("UI/PersonalDataWindow/DataRetrievalBlocked"),
            Mathf.CeilToInt((float)nextRequestTime.TotalHours)), UIMessageBox.BackgroundTypes.DEFAULT);
    }

    private void onPersonalDataRemovalButtonDisabledClick(UICustomButton button)
    {
        // Works the same way as the report case, using the removal wait saved under NDRT.
        TimeSpan nextRequestTime = getNextRequestTime(false);
        UI.ShowSimpleMessageBox(string.Format(Locale.Instance.Get("UI/PersonalDataWindow/DataRemovalBlocked"),
            Mathf.CeilToInt((float)nextRequestTime.TotalHours)), UIMessageBox.BackgroundTypes.DEFAULT);
    }

    private void onTechSupportButtonClick(UICustomButton button)
    {
        NativePlugin.SendPersonalDataSupportEMail();
    }

    private void onCloseButtonClick(UICustomButton button)
    {
        Close(AnimationTypes.FADE_AND_SCALE);
    }
}
