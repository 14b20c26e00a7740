using UnityEngine;

/// <summary>
/// A flying object crossing the sky; AllSaucersAmount counts those in the scene for the helper.
/// It flies along its forward direction at Speed.
/// </summary>
public class FlyingSaucer : MonoBehaviour
{
	public static int AllSaucersAmount;

	public float Speed = 10f;

	void OnEnable()
	{
		AllSaucersAmount++;
	}

	void OnDisable()
	{
		AllSaucersAmount = Mathf.Max(0, AllSaucersAmount - 1);
	}

	void Update()
	{
		transform.position += transform.forward * Speed * Time.deltaTime;
	}
}
