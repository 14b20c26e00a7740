// Replacement for NGUI's NGUITools: adding UI children, finding components above an object, UI sounds.
// Sounds go through the engine stand-in's AudioSource, so they are silent.
using UnityEngine;

public static class NGUITools
{
	public static float soundVolume = 1f;

	private static AudioListener mListener;

	public static AudioSource PlaySound(AudioClip clip)
	{
		return PlaySound(clip, 1f, 1f);
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return PlaySound(clip, volume, 1f);
	}

	// Plays the clip once on the listener's object (made when there is none); returns the source that played it.
	public static AudioSource PlaySound(AudioClip clip, float volume, float pitch)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
			return null;
		if (mListener == null)
		{
			mListener = Object.FindObjectOfType<AudioListener>();
			if (mListener == null)
			{
				Camera cam = Camera.main;
				GameObject host = (cam != null) ? cam.gameObject : new GameObject("UI Sound Listener");
				mListener = host.AddComponent<AudioListener>();
			}
		}
		if (!mListener.enabled || !mListener.gameObject.activeInHierarchy)
			return null;
		AudioSource source = mListener.GetComponent<AudioSource>();
		if (source == null)
			source = mListener.gameObject.AddComponent<AudioSource>();
		source.priority = 50;
		source.pitch = pitch;
		source.PlayOneShot(clip, volume);
		return source;
	}

	// A new empty child of the parent.
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject();
		Attach(parent, go);
		return go;
	}

	// An instance of the prefab as a child of the parent (a new empty child when there is no prefab).
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		if (prefab == null)
			return AddChild(parent);
		GameObject go = Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	private static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null)
			return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	// The component of type T on the object or the nearest of its parents.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
				return comp;
		}
		return null;
	}
}
