/*
 * Shows a scrollable agreement text: the privacy policy, the terms of use, or caller-supplied
 * text. The choice comes from static fields that must be set before the window opens, because
 * Awake reads them. The text comes from a locale-specific resource or the custom string, is
 * word-wrapped to the width of the list's first entry label, and is added as one list entry per
 * line. Accept and Close both close the window and record the choice. Close passes that choice to
 * the static OnClosed callback after the animations end, then clears the custom strings.
 */
using System;
using UnityEngine;

public class AgreementWindow : UIWindow
{
	public enum AgreementTypes
	{
		PRIVACY_POLICY,
		TERMS_OF_USE,
		CUSTOM_TEXT
	}

	public UILabel HeaderLabel;

	public UILabel ConfirmationLabel;

	public UIListView TextListtView;

	public UICustomButton AcceptButton;

	public UICustomButton CloseButton;

	/// <summary>
	/// Read in Awake, filTextList and Start. It is not reset on close, so a later opening keeps the
	/// last type unless the caller sets it again.
	/// </summary>
	public static AgreementWindow.AgreementTypes AgreementType = AgreementWindow.AgreementTypes.PRIVACY_POLICY;

	public static string CustomText;

	public static string CustomTitle;

	public static string CustomConfirmationText;

	public static string CustomActionButtonText;

	public static Action<bool> OnClosed;

	private UIList<UITextListEntry, TextListEntryConfigurator> textList;

	private UILabel referenceLabel;

	private bool wasAgreementAccepted;

	protected override void Awake()
	{
		base.Awake();
		BoxCollider2D component = base.GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(component, (float)UIRoot.Root.activeWidth, (float)UIRoot.Root.activeHeight);
		this.AcceptButton.onClickAction = new Action<UICustomButton>(this.onAcceptButtonClick);
		this.CloseButton.onClickAction = new Action<UICustomButton>(this.onCloseButtonClick);
		this.textList = new UIList<UITextListEntry, TextListEntryConfigurator>(this.TextListtView);
		// The first pooled entry's label is the measuring reference for wrapping in addItems, so
		// the list view must supply at least one control.
		UITextListEntry uITextListEntry = this.textList.ControlsList[0];
		this.referenceLabel = uITextListEntry.TextLabel;
		switch (AgreementWindow.AgreementType)
		{
		case AgreementWindow.AgreementTypes.PRIVACY_POLICY:
			this.HeaderLabel.text = Locale.Instance.Get("UI/AgreementWindow/PrivacyPolicy", null);
			this.ConfirmationLabel.text = Locale.Instance.Get("UI/AgreementWindow/PrivacyPolicyConfirmation", null);
			break;
		case AgreementWindow.AgreementTypes.TERMS_OF_USE:
			this.HeaderLabel.text = Locale.Instance.Get("UI/AgreementWindow/TermsOfUse", null);
			this.ConfirmationLabel.text = Locale.Instance.Get("UI/AgreementWindow/TermsOfUseConfirmation", null);
			break;
		case AgreementWindow.AgreementTypes.CUSTOM_TEXT:
			this.HeaderLabel.text = AgreementWindow.CustomTitle;
			this.ConfirmationLabel.text = AgreementWindow.CustomConfirmationText;
			break;
		}
		this.filTextList();
	}

	private void Start()
	{
		// For custom text the button caption comes from CustomActionButtonText; otherwise it comes
		// from the locale.
		this.AcceptButton.Text = ((AgreementWindow.AgreementType != AgreementWindow.AgreementTypes.CUSTOM_TEXT) ? Locale.Instance.Get("UI/AgreementWindow/Accept", null) : AgreementWindow.CustomActionButtonText);
	}

	private void filTextList()
	{
		// The list stays locked for the whole rebuild. Old entries and the scroll position are
		// reset so the text starts at the top.
		this.textList.IsLocked = true;
		this.textList.Clear();
		this.textList.ResetScrolling();
		if (AgreementWindow.AgreementType == AgreementWindow.AgreementTypes.CUSTOM_TEXT)
		{
			this.addItems(AgreementWindow.CustomText);
		}
		else
		{
			// Resource names join a prefix with the loaded locale; for example, locale "en" with
			// terms of use loads "Data/TOS_en". If no such asset exists, the list stays empty.
			string loadedLocale = Locale.Instance.LoadedLocale;
			TextAsset textAsset = null;
			AgreementWindow.AgreementTypes agreementType = AgreementWindow.AgreementType;
			if (agreementType != AgreementWindow.AgreementTypes.PRIVACY_POLICY)
			{
				if (agreementType == AgreementWindow.AgreementTypes.TERMS_OF_USE)
				{
					textAsset = (TextAsset)Resources.Load("Data/TOS_" + loadedLocale);
				}
			}
			else
			{
				textAsset = (TextAsset)Resources.Load("Data/PP_" + loadedLocale);
			}
			if (textAsset != null)
			{
				this.addItems(textAsset.text);
			}
		}
		this.textList.IsLocked = false;
	}

	private void addItems(string text)
	{
		// NGUIText holds static shared settings, so it is configured from the reference label
		// right before wrapping. The very large height and line limit keep WrapText from cutting
		// off long documents.
		NGUIText.rectWidth = this.referenceLabel.width;
		NGUIText.rectHeight = 1000000;
		NGUIText.dynamicFont = this.referenceLabel.trueTypeFont;
		NGUIText.fontSize = this.referenceLabel.defaultFontSize;
		NGUIText.Update(false);
		NGUIText.maxLines = 5555;
		string wrappedText = string.Empty;
		NGUIText.WrapText(text, out wrappedText, true);
		// Each wrapped line becomes its own entry. UniqueID is the current item count, so after
		// the Clear in filTextList the lines get IDs 0, 1, 2 and so on.
		string[] array2 = wrappedText.Split(new char[]
		{
			'\n'
		});
		foreach (string text2 in array2)
		{
			TextListEntryConfigurator item = new TextListEntryConfigurator
			{
				UniqueID = this.textList.ItemsCount,
				Text = text2
			};
			this.textList.Add(item);
		}
	}

	public override void Close(UIWindow.AnimationTypes animationType)
	{
		if (AgreementWindow.OnClosed != null)
		{
			// The callback is copied to a local because the static is nulled right after. The
			// lambda reads wasAgreementAccepted only when it runs, so it sees the value set by the
			// button handler before Close.
			Action<bool> onClosed = AgreementWindow.OnClosed;
			UIWindowsManager.OnAnimationsEnd = delegate
			{
				onClosed(this.wasAgreementAccepted);
			};
			AgreementWindow.OnClosed = null;
		}
		// These are cleared for every agreement type, so a caller opening CUSTOM_TEXT must set
		// them again each time.
		AgreementWindow.CustomText = null;
		AgreementWindow.CustomTitle = null;
		AgreementWindow.CustomActionButtonText = null;
		AgreementWindow.CustomConfirmationText = null;
		base.Close(animationType);
	}

	private void onAcceptButtonClick(UICustomButton button)
	{
		this.wasAgreementAccepted = true;
		this.Close(UIWindow.AnimationTypes.FADE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		this.wasAgreementAccepted = false;
		this.Close(UIWindow.AnimationTypes.FADE);
	}
}
