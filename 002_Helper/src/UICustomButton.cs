using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's button: labels, sprite layers and dynamic-icon textures, a phase (a set of looks kept in
/// Phases) and a state (default, pushed, disabled, custom) that picks the sprite names, colors and
/// offsets of the phase. NGUI's OnPress and OnClick messages drive it; the actions report to the owner.
/// </summary>
public class UICustomButton : UIControl
{
	public enum ButtonStates
	{
		ENABLED = 0,
		DISABLED = 1
	}

	public enum Labels
	{
		TEXT = 0
	}

	public enum SpritesOrder
	{
		ACTIVE = 0
	}

	/// <summary>
	/// The index of the state lists (sprite names, colors, offsets, label aliases) of a phase.
	/// </summary>
	protected enum VisualStates
	{
		DEFAULT = 0,
		PUSHED = 1,
		DISABLED = 2,
		CUSTOM = 3
	}

	/// <summary>
	/// Buttons held down at this moment. A button leaves the list when it is released or UnPress is
	/// called.
	/// </summary>
	public static BetterList<UICustomButton> CurrentPressedButtons = new BetterList<UICustomButton>();

	/// <summary>
	/// 0: the text, 1: the overlay text, 2: the secondary overlay text.
	/// </summary>
	public UILabel[] ButtonLabels;

	/// <summary>
	/// Sprite layers; 0 is the background (the active sprite).
	/// </summary>
	public UISprite[] ButtonSprites;

	/// <summary>
	/// 0: the dynamic icon, 1: the secondary dynamic icon.
	/// </summary>
	public UITexture[] ButtonTextures;

	/// <summary>
	/// The looks of the button, one per phase.
	/// </summary>
	public List<CustomButtonPhaseData> Phases = new List<CustomButtonPhaseData>();

	public Action<UICustomButton> onClickAction;
	public Action<UICustomButton> onRightClickAction;
	public Action<UICustomButton> onDisabledClickAction;
	public Action<UICustomButton, bool> onPressAction;
	public Action<UICustomButton, bool> onDisabledPressAction;

	/// <summary>
	/// Free data of the owner (an item, a recipe, an index...).
	/// </summary>
	public object UserData;

	/// <summary>
	/// Folder of the dynamic icons under the UI textures, e.g. "Items" (empty: the icon name holds
	/// its folder).
	/// </summary>
	public string DynamicIconSubFolder = string.Empty;

	private const int defaultLabelsCount = 3;
	private const int defaultSpritesCount = 3;
	private const int defaultTexturesCount = 2;

	private int phase = 0;
	private bool bDisabled;
	private bool bClickable = true;
	private bool bForcedPressed;
	private bool bPressed;
	private string dynamicIcon = string.Empty;
	private string secondaryDynamicIcon = string.Empty;
	private Vector3[] defaultSpritePositions;
	private bool bPartsReady;

	#region Properties
	public override bool Visible
	{
		get
		{
			return bVisible;
		}
		set
		{
			if (bVisible != value)
			{
				ensureParts();
				bVisible = value;
				if (!bVisible && bPressed)
				{
					UnPress();
				}
				for (int i = 0; i < ButtonLabels.Length; i++)
				{
					if (ButtonLabels[i] != null)
						ButtonLabels[i].Visible = bVisible;
				}
				for (int i = 0; i < ButtonSprites.Length; i++)
				{
					if (ButtonSprites[i] != null)
						ButtonSprites[i].Visible = bVisible;
				}
				refreshTextures();
				BoxCollision.enabled = bVisible;
				onVisibilityChange();
			}
		}
	}

	public string Text
	{
		get
		{
			UILabel label = GetLabel(0);
			return label != null ? label.text : string.Empty;
		}
		set
		{
			UILabel label = GetLabel(0);
			if (label != null)
				label.text = value ?? string.Empty;
		}
	}

	public string OverlayText
	{
		get
		{
			UILabel label = GetLabel(1);
			return label != null ? label.text : string.Empty;
		}
		set
		{
			UILabel label = GetLabel(1);
			if (label != null)
				label.text = value ?? string.Empty;
		}
	}

	/// <summary>
	/// Name of the icon shown by texture 0, loaded from DynamicIconSubFolder; empty hides it.
	/// </summary>
	public string DynamicIcon
	{
		get
		{
			return dynamicIcon;
		}
		set
		{
			dynamicIcon = value ?? string.Empty;
			loadIcon(0, dynamicIcon);
		}
	}

	/// <summary>
	/// Name of the icon shown by texture 1; empty hides it.
	/// </summary>
	public string SecondaryDynamicIcon
	{
		get
		{
			return secondaryDynamicIcon;
		}
		set
		{
			secondaryDynamicIcon = value ?? string.Empty;
			loadIcon(1, secondaryDynamicIcon);
		}
	}

	/// <summary>
	/// The current look (index into Phases, or into the sprites' own phase lists).
	/// </summary>
	public int Phase
	{
		get
		{
			return phase;
		}
		set
		{
			phase = value;
			RefreshState();
		}
	}

	/// <summary>
	/// A disabled button shows its disabled look; clicks and presses go to the disabled actions.
	/// </summary>
	public bool IsDisabled
	{
		get
		{
			return bDisabled;
		}
		set
		{
			if (bDisabled != value)
			{
				bDisabled = value;
				if (bDisabled && bPressed)
				{
					UnPress();
				}
				RefreshState();
			}
		}
	}

	/// <summary>
	/// A button that is not clickable ignores clicks and presses and keeps its look.
	/// </summary>
	public bool IsClickable
	{
		get
		{
			return bClickable;
		}
		set
		{
			bClickable = value;
		}
	}

	/// <summary>
	/// Shows the pushed look while set, whether or not the button is held down.
	/// </summary>
	public bool IsForcedPressedState
	{
		get
		{
			return bForcedPressed;
		}
		set
		{
			if (bForcedPressed != value)
			{
				bForcedPressed = value;
				RefreshState();
			}
		}
	}

	public bool IsPressed
	{
		get
		{
			return bPressed;
		}
	}
	#endregion

	#region Public methods
	public UILabel GetLabel(int index = 0)
	{
		ensureParts();
		return (index >= 0 && index < ButtonLabels.Length) ? ButtonLabels[index] : null;
	}

	public UISprite GetSprite(int index = 0)
	{
		ensureParts();
		return (index >= 0 && index < ButtonSprites.Length) ? ButtonSprites[index] : null;
	}

	public UITexture GetTexture(int index = 0)
	{
		ensureParts();
		return (index >= 0 && index < ButtonTextures.Length) ? ButtonTextures[index] : null;
	}

	/// <summary>
	/// Sets the sprite names of one layer for every phase: default, pushed, disabled and custom state
	/// (a null name means the default one). The atlas, when given, is put on the layer's sprite.
	/// </summary>
	public void SetSpritesForLayer(int layer, string defaultSprite, string pushedSprite = null, string disabledSprite = null,
								   string customSprite = null, UIAtlas atlas = null)
	{
		ensureParts();
		if (layer < 0)
			return;
		if (Phases.Count == 0)
		{
			Phases.Add(new CustomButtonPhaseData());
		}
		for (int i = 0; i < Phases.Count; i++)
		{
			CustomButtonPhaseData data = Phases[i];
			setName(data.DefaultSpriteNames, layer, defaultSprite);
			setName(data.PushedSpriteNames, layer, pushedSprite ?? defaultSprite);
			setName(data.DisabledSpriteNames, layer, disabledSprite ?? defaultSprite);
			setName(data.CustomSpriteNames, layer, customSprite ?? defaultSprite);
		}
		UISprite sprite = GetSprite(layer);
		if (sprite != null && atlas != null)
		{
			sprite.atlas = atlas;
		}
		RefreshState();
	}

	/// <summary>
	/// Scales the sprites, textures and the collider of the button.
	/// </summary>
	public void ScaleContents(float widthScale, float heightScale)
	{
		ensureParts();
		for (int i = 0; i < ButtonSprites.Length; i++)
		{
			scaleWidget(ButtonSprites[i], widthScale, heightScale);
		}
		for (int i = 0; i < ButtonTextures.Length; i++)
		{
			scaleWidget(ButtonTextures[i], widthScale, heightScale);
		}
		Vector2 size = BoxCollision.size;
		BoxCollision.size = new Vector2(Mathf.Round(size.x * widthScale), Mathf.Round(size.y * heightScale));
	}

	/// <summary>
	/// The shift that keeps the button centred when its width is scaled by k (half the growth).
	/// </summary>
	public float GetScaleWidthDelta(float k)
	{
		UISprite sprite = GetSprite(0);
		return UI.GetScaleDelta(sprite != null ? sprite.width : BoxCollision.size.x, k);
	}

	public float GetScaleHeightDelta(float k)
	{
		UISprite sprite = GetSprite(0);
		return UI.GetScaleDelta(sprite != null ? sprite.height : BoxCollision.size.y, k);
	}

	/// <summary>
	/// Releases the button if it is held down: it leaves CurrentPressedButtons and reports the release.
	/// </summary>
	public void UnPress()
	{
		CurrentPressedButtons.Remove(this);
		if (bPressed)
		{
			bPressed = false;
			RefreshState();
			if (onPressAction != null)
			{
				onPressAction(this, false);
			}
		}
	}

	/// <summary>
	/// NGUI's press message: the button is held down or released.
	/// </summary>
	public virtual void OnPress(bool isPressed)
	{
		if (!bVisible || !bClickable)
			return;
		if (bDisabled)
		{
			if (onDisabledPressAction != null)
			{
				onDisabledPressAction(this, isPressed);
			}
			return;
		}
		if (isPressed)
		{
			if (!CurrentPressedButtons.Contains(this))
			{
				CurrentPressedButtons.Add(this);
			}
			bPressed = true;
			RefreshState();
			if (onPressAction != null)
			{
				onPressAction(this, true);
			}
		}
		else
		{
			UnPress();
		}
	}

	/// <summary>
	/// A click: the right mouse button (NGUI touch id -2) goes to onRightClickAction when there is
	/// one, a disabled button reports to onDisabledClickAction, otherwise onClickAction.
	/// </summary>
	public override void onClick()
	{
		if (!bClickable)
			return;
		if (UICamera.currentTouchID == -2 && onRightClickAction != null)
		{
			onRightClickAction(this);
			return;
		}
		if (bDisabled)
		{
			if (onDisabledClickAction != null)
			{
				onDisabledClickAction(this);
			}
			return;
		}
		if (onClickAction != null)
		{
			onClickAction(this);
		}
	}

	/// <summary>
	/// Applies the look of the current phase and state to the sprites, labels and their offsets.
	/// </summary>
	public void RefreshState()
	{
		ensureParts();
		int state = (int)getVisualState();
		CustomButtonPhaseData data = (phase >= 0 && phase < Phases.Count) ? Phases[phase] : null;
		for (int i = 0; i < ButtonSprites.Length; i++)
		{
			UISprite sprite = ButtonSprites[i];
			if (sprite == null)
				continue;
			if (data == null)
			{
				// No phase data: the sprite's own phase list holds the looks.
				if (phase >= 0)
					sprite.Phase = phase;
				continue;
			}
			string name = pick(getNames(data, state), getNames(data, 0), i);
			if (!string.IsNullOrEmpty(name))
				sprite.spriteName = name;
			List<Color> colors = getColors(data, state);
			if (i < colors.Count)
				sprite.color = colors[i];
			List<Vector2> offsets = getOffsets(data, state);
			if (i < offsets.Count && defaultSpritePositions != null && i < defaultSpritePositions.Length)
			{
				Vector3 p = defaultSpritePositions[i];
				sprite.cachedTransform.localPosition = new Vector3(p.x + offsets[i].x, p.y + offsets[i].y, p.z);
			}
		}
		if (data != null)
		{
			for (int i = 0; i < data.Labels.Count; i++)
			{
				LabelData labelData = data.Labels[i];
				if (labelData == null || labelData.label == null)
					continue;
				if (labelData.Aliases != null && state < labelData.Aliases.Length && labelData.Aliases[state] != null)
					labelData.label.Alias = labelData.Aliases[state];
			}
		}
	}
	#endregion

	#region Protected methods
	protected override void Awake()
	{
		base.Awake();
		ensureParts();
		RefreshState();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		CurrentPressedButtons.Remove(this);
		if (ButtonTextures != null)
		{
			for (int i = 0; i < ButtonTextures.Length; i++)
			{
				if (ButtonTextures[i] != null)
					UITexturesManager.Unload(ButtonTextures[i]);
			}
		}
	}

	/// <summary>
	/// The state whose look is shown; a check button shows the custom state when checked.
	/// </summary>
	protected virtual VisualStates getVisualState()
	{
		if (bDisabled)
			return VisualStates.DISABLED;
		if (bPressed || bForcedPressed)
			return VisualStates.PUSHED;
		return VisualStates.DEFAULT;
	}
	#endregion

	#region Private methods
	/// <summary>
	/// A button built without its parts (the plainest prefab) gets its labels, sprites and textures
	/// as children here, so the owners always find what they bind.
	/// </summary>
	private void ensureParts()
	{
		if (bPartsReady)
			return;
		bPartsReady = true;
		if (ButtonLabels == null || ButtonLabels.Length == 0)
		{
			ButtonLabels = new UILabel[defaultLabelsCount];
			for (int i = 0; i < defaultLabelsCount; i++)
				ButtonLabels[i] = addPart<UILabel>("Label" + i);
		}
		if (ButtonSprites == null || ButtonSprites.Length == 0)
		{
			ButtonSprites = new UISprite[defaultSpritesCount];
			for (int i = 0; i < defaultSpritesCount; i++)
				ButtonSprites[i] = addPart<UISprite>("Sprite" + i);
		}
		if (ButtonTextures == null || ButtonTextures.Length == 0)
		{
			ButtonTextures = new UITexture[defaultTexturesCount];
			for (int i = 0; i < defaultTexturesCount; i++)
			{
				ButtonTextures[i] = addPart<UITexture>("Texture" + i);
				ButtonTextures[i].Visible = false;
			}
		}
		if (Phases == null)
			Phases = new List<CustomButtonPhaseData>();
		defaultSpritePositions = new Vector3[ButtonSprites.Length];
		for (int i = 0; i < ButtonSprites.Length; i++)
		{
			if (ButtonSprites[i] != null)
				defaultSpritePositions[i] = ButtonSprites[i].cachedTransform.localPosition;
		}
	}

	private T addPart<T>(string name) where T : Component
	{
		GameObject child = new GameObject(name);
		child.transform.parent = CachedTransform;
		child.transform.localPosition = Vector3.zero;
		child.transform.localScale = Vector3.one;
		child.layer = CachedGameObject.layer;
		return child.AddComponent<T>();
	}

	private void loadIcon(int index, string iconName)
	{
		UITexture texture = GetTexture(index);
		if (texture == null)
			return;
		if (iconName.Length > 0)
		{
			string folder = string.IsNullOrEmpty(DynamicIconSubFolder) ? string.Empty : "/" + DynamicIconSubFolder;
			UI.LoadDynamicTexture(texture, folder + "/" + iconName);
		}
		else
		{
			UITexturesManager.Unload(texture);
		}
		refreshTextures();
	}

	private void refreshTextures()
	{
		if (ButtonTextures.Length > 0 && ButtonTextures[0] != null)
			ButtonTextures[0].Visible = bVisible && dynamicIcon.Length > 0;
		if (ButtonTextures.Length > 1 && ButtonTextures[1] != null)
			ButtonTextures[1].Visible = bVisible && secondaryDynamicIcon.Length > 0;
	}

	private static void scaleWidget(UIWidget widget, float widthScale, float heightScale)
	{
		if (widget == null)
			return;
		widget.width = Mathf.RoundToInt(widget.width * widthScale);
		widget.height = Mathf.RoundToInt(widget.height * heightScale);
	}

	private static void setName(List<string> names, int index, string name)
	{
		while (names.Count <= index)
			names.Add(string.Empty);
		names[index] = name ?? string.Empty;
	}

	private static string pick(List<string> names, List<string> fallback, int index)
	{
		if (index < names.Count && !string.IsNullOrEmpty(names[index]))
			return names[index];
		return index < fallback.Count ? fallback[index] : null;
	}

	private static List<string> getNames(CustomButtonPhaseData data, int state)
	{
		switch ((VisualStates)state)
		{
			case VisualStates.PUSHED: return data.PushedSpriteNames;
			case VisualStates.DISABLED: return data.DisabledSpriteNames;
			case VisualStates.CUSTOM: return data.CustomSpriteNames;
			default: return data.DefaultSpriteNames;
		}
	}

	private static List<Color> getColors(CustomButtonPhaseData data, int state)
	{
		switch ((VisualStates)state)
		{
			case VisualStates.PUSHED: return data.PushedStateColors;
			case VisualStates.DISABLED: return data.DisabledStateColors;
			case VisualStates.CUSTOM: return data.CustomStateColors;
			default: return data.DefaultStateColors;
		}
	}

	private static List<Vector2> getOffsets(CustomButtonPhaseData data, int state)
	{
		switch ((VisualStates)state)
		{
			case VisualStates.PUSHED: return data.PushedStateOffsets;
			case VisualStates.DISABLED: return data.DisabledStateOffsets;
			case VisualStates.CUSTOM: return data.CustomStateOffsets;
			default: return data.DefaultStateOffsets;
		}
	}
	#endregion
}
