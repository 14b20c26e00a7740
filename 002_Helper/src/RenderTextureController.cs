using UnityEngine;

/// <summary>
/// RenderTextureController class creates a RenderTexture to be used by WeaponCamera, MainCamera, and RenderPlane.
/// </summary>
public class RenderTextureController : MonoBehaviour
{
	public Camera WeaponCamera;
	private Camera mainCamera;
	public GameObject renderPlane;
	private MeshRenderer renderPlaneRenderer;
	private RenderTexture renderTexture;
	public static RenderTextureController Instance{ get; private set; }
	/// <summary>
	/// Ignored until Start has created the texture.
	/// </summary>
	public bool IsRetinaGraphicsQuality{
		set
		{
			if(renderTexture != null)
			{
				setRenderTexture(value);
			}
		}
	}

	public void OnRenderTextureQualityChanged()
	{
		if(renderTexture != null)
		{
			setRenderTexture(GlobalPlayerData.S.Settings.IsRetinaGraphicsQuality);
		}
	}
	
	
	//-------------OPTIMIZATION-SETTINGS-------------------------
	/// <summary>
	/// If enabled, then a extra "color pass" used to apply color correction will be removed.
	/// This will also save a fullscreen post on low-end devices.
	/// The color correction will not be fallback-able.
	/// </summary>
	public const bool EmbedColorCorrectionInViewPortShader = true;
	/// <summary>
	/// This means fogInColor will no longer be used. This has massively benefitial effects on low-end devices with Intel HD Graphics.
	/// </summary>
	public const bool AllowAgressiveViewPortShaderOptimization = true;
	/// <summary>
	/// Settting this to false can crash the game on some devices which don't support NPOT textures.
	/// If this is false, then graphic won't show up on people's device! 
	/// </summary>
	public const bool UseNPOTRenderTextureSize = true;
	/// <summary>
	/// This will force WeaponCamera to render onto a render texture, and all fullscreen posts will therefore not include weapon.
	/// Having this true will make the shaders much more optimized.
	/// </summary>
	public const bool RenderWeaponCameraToTexture = true;

	void Awake()
	{
		Instance = this;
	}
	
	float defaultMainCameraFarClipPlane;

	void Start()
	{
		// mainCamera must be set before ReconfigureCamera and setRenderTexture run. The default
		// far plane is saved before any override.
		renderPlaneRenderer = renderPlane.GetComponent<MeshRenderer>();
		mainCamera = Camera.main;
		defaultMainCameraFarClipPlane = mainCamera.farClipPlane;
		ReconfigureCamera();

		bool fullSize = GlobalPlayerData.S.Settings.IsRetinaGraphicsQuality;

		setRenderTexture(fullSize);
	}

	public void ReconfigureCamera()
	{
		var settings = GlobalPlayerData.S.Settings;

		bool junkDevice = Useful.IsJunkDevice();
		if (junkDevice || settings.IsInCompatibilityMode)
		{
			// Compatibility distance applies only on non-junk devices. Junk devices use
			// VisibilityDistance. Both get 10 extra units.
			mainCamera.farClipPlane = (!junkDevice && settings.IsInCompatibilityMode ? PlayerSettingsData.CompatibilityModeDistance : settings.VisibilityDistance) + 10;
		}
		else
		{
			mainCamera.farClipPlane = defaultMainCameraFarClipPlane;
		}
	}
	
	
	
	private int ScreenWidth = 0;
	private int ScreenHeight = 0;

	void Update()
	{
		if(renderTexture != null)
		{
			renderTexture.DiscardContents();
		}
		
		//Fit renderplane to screen dimensions
		if(ScreenWidth != Screen.width || ScreenHeight != Screen.height)
		{
			
			ScreenWidth = Screen.width;
			ScreenHeight = Screen.height;
			Vector3 localScale = Vector3.zero;
			// The plane is one unit tall and as wide as the aspect ratio. Example: 1920x1080 gives
			// 1.78.
			localScale = new Vector3((float)ScreenWidth/ScreenHeight,1,1);
			renderPlane.transform.localScale = localScale;
		}
	}

	void OnDestroy()
	{
		releaseRenderTexture();
		Instance = null;
	}

	private void setRenderTexture(bool bFullSize)
	{
		// The old texture is released first, so the cameras are detached before Release.
		releaseRenderTexture();

		// Example: 1920x1080 at half size gives 960x540. Point filtering keeps upscaled pixels
		// hard.
		var textureSizeX = bFullSize ? Screen.width : Screen.width / 2;
		var textureSizeY = bFullSize ? Screen.height : Screen.height / 2;
		renderTexture = new RenderTexture(textureSizeX, textureSizeY, 24, RenderTextureFormat.ARGB32) { generateMips = false, useMipMap = false };
		renderTexture.filterMode = FilterMode.Point;
		renderTexture.wrapMode = TextureWrapMode.Clamp;
		renderTexture.name = "Main";
		renderTexture.Create();
		mainCamera.targetTexture = renderTexture;
		if (WeaponCamera != null)
			WeaponCamera.targetTexture = renderTexture;

		// sharedMaterial, so every renderer using this material shows the texture.
		renderPlaneRenderer.sharedMaterial.SetTexture("_MainTex", renderTexture);
	}

	private void releaseRenderTexture()
	{
		if(renderTexture != null)
		{
			mainCamera.targetTexture = null;
			if (WeaponCamera != null)
				WeaponCamera.targetTexture = null;
			renderTexture.Release();
			renderTexture = null;
		}
	}
}
