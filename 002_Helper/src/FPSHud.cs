/*
 * Averages frames per second over windows of updateInterval seconds and draws the result in OnGUI
 * as a bold label in the top-right corner. The label is green above 30, red below 10 and yellow
 * otherwise.
 */
using UnityEngine;

public class FPSHud : MonoBehaviour
{
    public static FPSHud Instance = null;

    public float updateInterval = 0.5f;

    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft;

	public string text = string.Empty;

	private Color color = Color.green;

	public bool Show = true;

    void Awake()
    {
        // The component destroys its own GameObject as soon as it wakes.
        Destroy(gameObject);
    }

    void Start()
    {
        timeleft = updateInterval;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Adds each frame's rate scaled by timeScale. For example, 30 frames of 1/60 s at
        // timeScale 1 in a 0.5 s window give accum 1800, which reports FPS 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            float fps = accum / frames;
            text = string.Format("FPS: {0:F2}", fps);

            if (fps > 30)
                color = Color.green;
            else if (fps < 10)
                color = Color.red;
            else
                color = Color.yellow;

            timeleft = updateInterval;
            accum = 0.0F;
            frames = 0;
        }
    }

    void OnGUI()
    {
		if (!Show)
	    	return;
	    
		GUIStyle style = new GUIStyle(GUI.skin.label);
		style.fontStyle = FontStyle.Bold;
		style.alignment = TextAnchor.UpperRight;

		// Font and label box sizes double on screens at least 2048 pixels wide.
		int multiplyer = Screen.width >= 2048 ? 2 : 1;
		style.fontSize = 16 * multiplyer;

		style.normal.textColor = Color.black;
		// Two black copies, offset one pixel up-left and one down-right, form a shadow under the
		// coloured label that is drawn last.
		GUI.Label(new Rect(Screen.width - 260*multiplyer - 1, 63, 250*multiplyer, 100*multiplyer), text, style);
		GUI.Label(new Rect(Screen.width - 260*multiplyer + 1, 65, 250*multiplyer, 100*multiplyer), text, style);

		style.normal.textColor = color;
		GUI.Label(new Rect(Screen.width - 260*multiplyer, 64, 250*multiplyer, 100*multiplyer), text, style);
    }
}
