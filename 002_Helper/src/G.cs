/*
 * Scene-wide singleton. On first Awake it creates root group objects, finds the ViewPort and
 * Displace cameras under the main camera, and sets up the view-port plane's material. It picks one
 * of four color-correction shaders from observer mode and the displacement flag. GetObjectParent
 * sorts objects into the groups by layer. The static isAwoken flag keeps setup from running twice
 * until OnDestroy clears it; shader and property lookups are static and cached.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class G : MonoBehaviour
{
	private const bool AllowColorCorrection = false;

	static G _S;
	/// <summary>
	/// Finds a G in the scene on first access and runs Awake on it at once, so fields are ready
	/// before Unity's own Awake, which then returns early.
	/// </summary>
	public static G S
	{
		get
		{
			if (_S == null)
			{
				_S = (G)Object.FindObjectOfType(typeof(G));
				if (_S != null)
					_S.Awake();
			}
			return _S;
		}
	}
	/// <summary>
	/// -1 means the property id has not been looked up yet.
	/// </summary>
	static int grayscaleFactorPropertyID = -1;

	[System.NonSerialized, HideInInspector]
	public Transform AnomaliesGroup;
	[System.NonSerialized, HideInInspector]
	public Transform EnemiesGroup;
	[System.NonSerialized, HideInInspector]
	public Transform PickupObjectsGroup;
	[System.NonSerialized, HideInInspector]
	public Transform InteractiveObjectsGroup;
	[System.NonSerialized, HideInInspector]
	public Transform DefaultGroup;

	[System.NonSerialized, HideInInspector]
	public Transform PlaceholderFrontLeftPoint;
	[System.NonSerialized, HideInInspector]
	public Transform PlaceholderFrontRightPoint;
	[System.NonSerialized, HideInInspector]
	public Transform PlaceholderBackLeftPoint;
	[System.NonSerialized, HideInInspector]
	public Transform PlaceholderBackRightPoint;

	public MeshRenderer ViewRenderedTextureMeshRenderer;
	public float ObjectActiveRange;
	public Texture[] CachedTextues = new Texture[0];
	public Camera ViewPortCamera;
	public Camera DisplaceCamera;

	Material viewPortPlaneMaterial;
	bool bAllowColorCorrection = true;
	bool bAllowDisplacement = false;

	static Shader colorCorrectionShader;
	static Shader colorCorrectionInObserverModeShader;
	static Shader colorCorrectionNoDisplaceShader;
	static Shader colorCorrectionNoDisplaceInObserverModeShader;

	/// <summary>
	/// Write-only; the shader is reassigned only when the value actually changes.
	/// </summary>
	public bool IsDisplacementAllowed
	{
		set
		{
			if (bAllowDisplacement != value)
			{
				bAllowDisplacement = value;
				if (bAllowColorCorrection) // optimization - don't set shader if ColorCorrection is not supported anyway
					ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
			}
		}
	}

	//*****************************************************************************************
    void SetUpStuff()
    {
		// Created before _S is assigned, so GetObjectParent returns null until Awake has run.
		AnomaliesGroup = new GameObject("Anomalies").transform;
		EnemiesGroup = new GameObject("Enemies").transform;
		PickupObjectsGroup = new GameObject("PickupObjects").transform;
		InteractiveObjectsGroup = new GameObject("InteractiveObjects").transform;
		DefaultGroup = new GameObject("Default").transform;
    }

	//*****************************************************************************************
	static bool isAwoken = false;
	void Awake()
	{
		if (isAwoken)
			return;

		SetUpStuff();

		_S = this;
		isAwoken = true;

		// The two camera children must carry exactly these names, and the ViewPort camera's first
		// child must have the MeshRenderer.
		Transform obj_ViewPortCamera = Camera.main.transform.FindChild("ViewPort Camera");

		Transform obj_DisplaceCamera = Camera.main.transform.FindChild("Displace Camera");
		DisplaceCamera = obj_DisplaceCamera.camera;
		ViewPortCamera = obj_ViewPortCamera.camera;


		Transform obj_ViewPortModel = obj_ViewPortCamera.GetChild(0);
		ViewRenderedTextureMeshRenderer = obj_ViewPortModel.GetComponent<MeshRenderer>();

		// Done before the material is copied, so it changes the shared material itself.
		ViewRenderedTextureMeshRenderer.sharedMaterial.SetTexture("_RampTex", null);

		
		if (colorCorrectionShader == null)
			colorCorrectionShader = Shader.Find("Custom/ViewPortWithColorCorrection");
		
		if (colorCorrectionInObserverModeShader == null)
			colorCorrectionInObserverModeShader = Shader.Find("Custom/ViewPortWithColorCorrectionInObserverMode");
		
		if (colorCorrectionNoDisplaceShader == null)
			colorCorrectionNoDisplaceShader = Shader.Find("Custom/ViewPortWithColorCorrectionNoDisplace");
		
		if (colorCorrectionNoDisplaceInObserverModeShader == null)
			colorCorrectionNoDisplaceInObserverModeShader = Shader.Find("Custom/ViewPortWithColorCorrectionNoDisplaceInObserverMode");


		if (grayscaleFactorPropertyID == -1)
			grayscaleFactorPropertyID = Shader.PropertyToID("_GrayscaleFactor");

		bAllowColorCorrection = !Useful.IsObsoleteIPad();
		if (bAllowColorCorrection)
		{
			// The copy keeps later shader and grayscale changes off the shared asset; without it,
			// viewPortPlaneMaterial stays null.
			ViewRenderedTextureMeshRenderer.sharedMaterial = new Material(ViewRenderedTextureMeshRenderer.sharedMaterial);
			viewPortPlaneMaterial = ViewRenderedTextureMeshRenderer.sharedMaterial;
			ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
		}


		GameObject going;
		// Placeholders are parented to this object's transform with a default local pose.
		Transform mainCameraTransform = transform;

		going = new GameObject("PlaceholderFrontLeftPoint");
		PlaceholderFrontLeftPoint = going.transform;
		PlaceholderFrontLeftPoint.parent = mainCameraTransform;
		
		going = new GameObject("PlaceholderFrontRightPoint");
		PlaceholderFrontRightPoint = going.transform;
		PlaceholderFrontRightPoint.parent = mainCameraTransform;

		going = new GameObject("PlaceholderBackLeftPoint");
		PlaceholderBackLeftPoint = going.transform;
		PlaceholderBackLeftPoint.parent = mainCameraTransform;
		
		going = new GameObject("PlaceholderBackRightPoint");
		PlaceholderBackRightPoint = going.transform;
		PlaceholderBackRightPoint.parent = mainCameraTransform;
	}

	//*****************************************************************************************
	public void SetObserverModeFactor(float factor)
	{
		// Uses the copied material, so it only applies when color correction was enabled in Awake;
		// the factor is kept to 0..1.
		if (viewPortPlaneMaterial != null)
			viewPortPlaneMaterial.SetFloat(grayscaleFactorPropertyID, Mathf.Clamp01(factor));
	}

	//*****************************************************************************************
	public void OnObserverModeChanged()
	{
		if (bAllowColorCorrection)
			ViewRenderedTextureMeshRenderer.sharedMaterial.shader = getViewPortShader();
	}

	Shader getViewPortShader()
	{
		// A pending request counts as observer mode, so the shader switches before the mode itself
		// takes effect.
		bool bObserverMode = FPSPlayer.IsObserverMode || FPSPlayer.ObserverModeRequested;
		if (bObserverMode)
		{
			return bAllowDisplacement ? colorCorrectionInObserverModeShader : colorCorrectionNoDisplaceInObserverModeShader;
		}
		else
		{
			return bAllowDisplacement ? colorCorrectionShader : colorCorrectionNoDisplaceShader;
		}
	}

	//*****************************************************************************************
	void OnDestroy()
	{
		// Lets the Awake of a later instance run its setup again.
		_S = null;
		isAwoken = false;
	}

	//*****************************************************************************************
	public void receivedMemoryWarning()
	{
		if (FPSPlayer.Instance != null)
			FPSPlayer.Instance.OnReceivedMemoryWarning();
	}

	//*****************************************************************************************
	public Transform GetObjectParent(GameObject go)
	{
		// Layer 9 goes to pickups; 19, 29 and 30 to interactive objects; 13 to enemies; 22 to
		// anomalies; all others to the default group.
		int objLayer = go.layer;
		switch (objLayer)
		{
			case 9: return PickupObjectsGroup;
			case 19:
			case 29: 
			case 30: return InteractiveObjectsGroup;
			case 13: return EnemiesGroup;
			case 22: return AnomaliesGroup;
			default: return DefaultGroup;
		}

	}
}
