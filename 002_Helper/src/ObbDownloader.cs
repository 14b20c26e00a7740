using UnityEngine;

/// <summary>
/// ObbDownloader is used on android only in loader scene. It call download of obbfile via GooglePlayDownloader class and wait until file downloaded. Than it returns to loader scene.
/// </summary>
public class ObbDownloader : MonoBehaviour
{
    private string expansionFilePath;
    private WWW www;
    private float nextObbPathCheckTime;
    private bool bDownloading;

    private bool bWasPaused;
    private bool bProcessApplicationPause = false;

    void OnGUI()
    {
        // Runs the recheck once, after the app resumes from a pause, and only while no load is in
        // progress.
        if (!bWasPaused || bDownloading)
        {
            return;
        }
        bWasPaused = false;

        // Main file is available.
        if (expansionFilePath != null)
        {
            string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
            if (mainPath == null)
            {
                // Resuming without the file, for example after the download UI was left, starts
                // the fetch again and restarts polling.
                GooglePlayDownloader.FetchOBB();
                nextObbPathCheckTime = Time.realtimeSinceStartup + 0.5f;
                return;
            }
            Application.LoadLevel("loader");
        }
    }
	
	void Awake()
	{
		// Check platform.
		if (!GooglePlayDownloader.RunningOnAndroid())
		{
            Debug.LogError("Use GooglePlayDownloader only on Android device!");
			return;
		}
        // Null means external storage is unavailable. Leaving it null stops the path checks in
        // OnGUI, while Update is not gated by it.
        expansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
        if (expansionFilePath == null)
        {
            Debug.LogError("External storage is not available!");
            return;
        }

        // Main file is available and valid, load it and load attached scene.
        string mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
        if (mainPath != null)
        {
            Application.LoadLevel("loader");
            return;
        }

        // Main file is not available and not valid, download it from Google Play.
        GooglePlayDownloader.FetchOBB();

        // Check later for main file existance.
        nextObbPathCheckTime = Time.realtimeSinceStartup + 0.5f;

        // Pause handling is turned on only once a fetch has been started from here.
        bProcessApplicationPause = true;
    }
	
	void Update()
	{
        string mainPath = null;
        // nextObbPathCheckTime of 0 turns polling off; otherwise the file is checked every 0.5
        // seconds.
        if (nextObbPathCheckTime > 0f && Time.realtimeSinceStartup >= nextObbPathCheckTime)
        {
            // Check for main file existance.
            mainPath = GooglePlayDownloader.GetMainOBBPath(expansionFilePath);
            if (mainPath != null)
            {
                // Attach to base level and load level when main file downloaded.
                string url = "file://" + mainPath;
                // Version 0 is passed to LoadFromCacheOrDownload for the local file URL.
                www = WWW.LoadFromCacheOrDownload(url, 0);
                nextObbPathCheckTime = 0f;
                bDownloading = true;
            }
            else
            {
                nextObbPathCheckTime = Time.realtimeSinceStartup + 0.5f;
            }
        }

        if (bDownloading && www != null && www.isDone)
        {
            if (www.error == null)
            {
                Application.LoadLevel("loader");
            }
            else
            {
                Debug.LogError("WWW error; " + www.error);
                bDownloading = false;
            }
			
			// Reset WWW after loading.
			www = null;
        }
	}

    void OnApplicationPause(bool pauseStatus)
    {
        if (!bProcessApplicationPause)
        {
            return;
        }

        if (pauseStatus)
        {
            bWasPaused = true;
        }
    }
}
