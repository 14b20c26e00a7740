using UnityEngine;

/// <summary>
/// The UI's animation curves, read by CustomInterpolator over 0..1 of a run: moves ease from 0 to 1,
/// pulses go from 0 up to 1 and back, fades go from 1 down to 0.
/// </summary>
public class UIAnimationCurves
{
	private static UIAnimationCurves instance;

	public static UIAnimationCurves Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UIAnimationCurves();
			}
			return instance;
		}
	}

	// Moves
	public AnimationCurve ShopPurchaseAnimationCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public AnimationCurve CrosshairPositionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public AnimationCurve HUDPopupMessageCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	public AnimationCurve HUDConstructionPopupMessageCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
	public AnimationCurve ThreeDimensionalTextAnimationCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

	// Pulses
	public AnimationCurve HUDInventoryButtonCurve = pulse();
	public AnimationCurve HUDRecipesButtonCurve = pulse();
	public AnimationCurve HUDTasksButtonCurve = pulse();
	public AnimationCurve HUDTimeIndicatorCurve = pulse();
	public AnimationCurve UICrosshairAnimationCurve = pulse();
	public AnimationCurve StatusBarIconAlphaAnimation = pulse();
	public AnimationCurve HUDHealthCriticalChangeCurve = pulse();
	public AnimationCurve HUDSatiationCriticalChangeCurve = pulse();
	public AnimationCurve HUDMoraleCriticalChangeCurve = pulse();
	public AnimationCurve UIArtifactIndicationCurve = pulse();

	// Fades
	public AnimationCurve BlackoutEffectFadeCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
	public AnimationCurve HUDDamageMarksFadeCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
	public AnimationCurve HUDRangedMobIndicatorFadeCurve = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
	public AnimationCurve FatigueControllerAlphaCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	private static AnimationCurve pulse()
	{
		return new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
	}
}
