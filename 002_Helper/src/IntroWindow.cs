/*
 * Shows a full-screen intro that loads a developer logo and swaps to the game logo after
 * GameSettings.S.LaunchDeveloperLogoShowTime. A click closes it only when an FPSPlayer exists, and
 * the auto-closure timer is armed only in that case too. Close passes OnClosed to the window
 * manager to run after the animation, and OnDestroy unloads the texture.
 */
using System;
using UnityEngine;

public class IntroWindow : UIWindow {
	public UITexture IntroTexture;
	public UISprite Shadow;
	public UICollisionControl CollisionControl;

	private float closureTime;
	private float textureSwitchTime;

	static public Action OnClosed = null;

	protected override void Awake() {
		base.Awake();
		this.Shadow.width = UIRoot.Root.activeWidth;
		this.Shadow.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(this.CollisionControl.BoxCollision, this.Shadow.width, this.Shadow.height);

		this.CollisionControl.onClickAction = delegate()
		{
			if (FPSPlayer.Instance != null)
				this.Close(AnimationTypes.NONE);
		};
	}

	private void Start()
	{
		UI.LoadDynamicTexture(this.IntroTexture, "/Logo/developer_logo");
		this.textureSwitchTime = Time.realtimeSinceStartup + GameSettings.S.LaunchDeveloperLogoShowTime;

		if (FPSPlayer.Instance != null && GameSettings.S.IntroWindowAutoClosurePeriod >= 0f)
			this.closureTime = Time.realtimeSinceStartup + GameSettings.S.IntroWindowAutoClosurePeriod;
	}

	protected override void Update()
	{
		base.Update();

		// A switch time of 0 means the logo has already been swapped.
		if (this.textureSwitchTime != 0f && Time.realtimeSinceStartup >= this.textureSwitchTime)
		{
			this.textureSwitchTime = 0f;
			UI.LoadDynamicTexture(this.IntroTexture, "/Logo/game_logo");
		}

		// Auto-closure waits until no animation is running. Resetting the time to 0 keeps it from
		// firing twice.
		if (!this.IsAnimating && this.closureTime != 0f && Time.realtimeSinceStartup >= this.closureTime)
		{
			this.closureTime = 0f;
			this.Close(AnimationTypes.FADE);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(this.IntroTexture);
	}

	/// <summary>
	/// Re-fits the shadow and collider to the new screen size before the base handler runs.
	/// </summary>
	protected override void onScreenResize()
	{
		this.Shadow.width = UIRoot.Root.activeWidth;
		this.Shadow.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(this.CollisionControl.BoxCollision, this.Shadow.width, this.Shadow.height);

		base.onScreenResize();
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
