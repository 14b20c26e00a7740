/*
 * Before each cull of the attached camera, publishes its camera-to-world matrix as the global
 * shader property _Camera2World.
 */
using UnityEngine;

public class ParticleWorldPos : MonoBehaviour
{
	private Camera currentCamera;
	private int camera2WorldPropertyID = -1;

	void Awake()
	{
		currentCamera = camera;
		camera2WorldPropertyID = Shader.PropertyToID("_Camera2World");
	}

	void OnPreCull() 
	{
		Shader.SetGlobalMatrix(camera2WorldPropertyID, currentCamera.cameraToWorldMatrix);
	}
}
