/*
 * Holds four editable animation curves on a component and exposes one copy of it, loaded from the
 * resource named Curves. Each default curve goes from value 0 at time 0 to value 1 at time 1.
 */
using UnityEngine;

public class AnimationCurves : MonoBehaviour
{
	public AnimationCurve FlashbacksCurve = new AnimationCurve(new Keyframe[] {new Keyframe (0, 0, 0, 1f), new Keyframe(1, 1, 1f, 0)});
		public AnimationCurve ResurrectionCurve = new AnimationCurve(new Keyframe[] {new Keyframe (0, 0, 0, 1f), new Keyframe(1, 1, 1f, 0)});
		public AnimationCurve GhostManifestationCurve = new AnimationCurve(new Keyframe[] {new Keyframe (0, 0, 0, 1f), new Keyframe(1, 1, 1f, 0)});
		public AnimationCurve GhostVanishingCurve = new AnimationCurve(new Keyframe[] {new Keyframe (0, 0, 0, 1f), new Keyframe(1, 1, 1f, 0)});
	private static AnimationCurves instance = null;
	public static AnimationCurves Instance
	{
		get
		{
			// Resources.Load returns null when no such asset exists, so the load is tried again on
			// every access until it succeeds.
			if (instance == null)
			{
				instance = (AnimationCurves)Resources.Load<AnimationCurves>("Curves");
			}
			
			return instance;
		}
	}
}
