/*
 * In the loader scene, Start initializes notifications and requests runtime permissions if they
 * are required. The first Update then loads the "start" scene once.
 */
using CommonNetwork;
using UnityEngine;

public class GameLoader : MonoBehaviour
{
	private bool hasStartedPreloading;

	private void Start()
	{
		NotificationsManager.Initialize();
		if (NotificationsManager.S.AreRuntimePermissionsRequired())
		{
			NotificationsManager.S.RequestPermissions();
		}
	}

	private void Update()
	{
		if (!hasStartedPreloading)
		{
			hasStartedPreloading = true;
			StartGamePreloading();
		}
	}

	private void StartGamePreloading()
	{
		Application.LoadLevel ("start");
	}
}
