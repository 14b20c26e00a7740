using UnityEngine;

/// <summary>
/// The water surface of a map. IsActive tells whether water is on (the player can swim and
/// drown); SetActive turns the surface on or off. mRen is the surface renderer whose material
/// the day cycle feeds with the sky.
/// </summary>
public class TasharenWater : MonoBehaviour
{
	public static TasharenWater Instance;

	public Renderer mRen;

	public static bool IsActive
	{
		get { return Instance != null && Instance.gameObject.activeInHierarchy; }
	}

	public void SetActive(bool bActive)
	{
		gameObject.SetActive(bActive);
	}

	void Awake()
	{
		Instance = this;
		if (mRen == null)
			mRen = GetComponent<Renderer>();
	}

	void OnDestroy()
	{
		if (Instance == this)
			Instance = null;
	}
}
