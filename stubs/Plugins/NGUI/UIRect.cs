// Replacement for NGUI's UIRect: the common base of widgets and panels (cached transform and game object, alpha).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	private Transform mTrans;
	private GameObject mGo;

	public Transform cachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	public GameObject cachedGameObject
	{
		get
		{
			if (mGo == null)
				mGo = gameObject;
			return mGo;
		}
	}

	public abstract float alpha { get; set; }

	protected virtual void OnEnable() { }

	protected virtual void OnDisable() { }
}
