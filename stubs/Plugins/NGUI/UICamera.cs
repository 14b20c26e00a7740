// Replacement for NGUI's UICamera: the UI's event camera.
// It keeps the list of UI cameras, tells of screen resizes and turns the mouse buttons into press/drag/click events.
// Nothing is ray-cast here, so events name the object a script put in hoveredObject (null otherwise).
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum UIEventType
	{
		ON_PRESS,
		ON_CLICK,
		ON_DOUBLE_CLICK,
		ON_DRAG,
	}

	public delegate void OnScreenResize();

	public delegate void GlobalEventCallback(UIEventType eventType, GameObject go, object data);

	// One pointer (the mouse or a finger) and what it is over.
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 lastPos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public float clickTime = -1000f;
	}

	public static BetterList<UICamera> list = new BetterList<UICamera>();

	public static OnScreenResize onScreenResize;

	public static bool IsMultiTouchAllowed = true;

	// An object the game's own input code should leave alone.
	public static GameObject CustomInputIgnoredGameObject;

	public static Vector2 lastTouchPosition = Vector2.zero;

	public static Camera currentCamera;

	public static MouseOrTouch currentTouch;

	// The pointer of the event being sent: -1, -2, -3 for the left, right and middle mouse buttons.
	public static int currentTouchID = -100;

	public static GameObject hoveredObject;

	public float doubleClickTime = 0.25f;

	private static GlobalEventCallback globalEventCallbacks;
	private static readonly MouseOrTouch[] mouse = { new MouseOrTouch(), new MouseOrTouch(), new MouseOrTouch() };
	private static int lastScreenWidth;
	private static int lastScreenHeight;

	private Camera mCam;
	private GameObject mGo;
	private Transform mTrans;

	public Camera cachedCamera
	{
		get
		{
			if (mCam == null)
				mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	public GameObject CachedGameObject
	{
		get
		{
			if (mGo == null)
				mGo = gameObject;
			return mGo;
		}
	}

	public Transform CachedTransform
	{
		get
		{
			if (mTrans == null)
				mTrans = transform;
			return mTrans;
		}
	}

	// The camera of the first UI camera, which handles the events.
	public static Camera mainCamera
	{
		get { return (list.size > 0 && list[0] != null) ? list[0].cachedCamera : null; }
	}

	public static void RegisterGlobalEventCallback(GlobalEventCallback callback)
	{
		globalEventCallbacks -= callback;
		globalEventCallbacks += callback;
	}

	public static void RemoveGlobalEventCallback(GlobalEventCallback callback)
	{
		globalEventCallbacks -= callback;
	}

	// Sends the event to the object (OnPress/OnClick/OnDoubleClick/OnDrag, as the toolkit does) and to the global callbacks.
	public static void Notify(UIEventType eventType, GameObject go, object data)
	{
		if (go != null)
		{
			string message = null;
			switch (eventType)
			{
				case UIEventType.ON_PRESS: message = "OnPress"; break;
				case UIEventType.ON_CLICK: message = "OnClick"; break;
				case UIEventType.ON_DOUBLE_CLICK: message = "OnDoubleClick"; break;
				case UIEventType.ON_DRAG: message = "OnDrag"; break;
			}
			if (data != null)
				go.SendMessage(message, data, SendMessageOptions.DontRequireReceiver);
			else
				go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
		if (globalEventCallbacks != null)
			globalEventCallbacks(eventType, go, data);
	}

	private void OnEnable()
	{
		for (int i = list.size - 1; i >= 0; --i)
		{
			if (list[i] == null)
				list.RemoveAt(i);
		}
		if (!list.Contains(this))
			list.Add(this);
		if (lastScreenWidth == 0)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
		}
	}

	private void OnDisable()
	{
		list.Remove(this);
	}

	private void Update()
	{
		// Only the first UI camera handles input.
		if (list.size == 0 || list[0] != this)
			return;

		if (Screen.width != lastScreenWidth || Screen.height != lastScreenHeight)
		{
			lastScreenWidth = Screen.width;
			lastScreenHeight = Screen.height;
			if (onScreenResize != null)
				onScreenResize();
		}

		ProcessMouse();
	}

	// The left, right and middle buttons are pointers -1, -2 and -3.
	private void ProcessMouse()
	{
		Vector3 mousePos = Input.mousePosition;
		Vector2 pos = new Vector2(mousePos.x, mousePos.y);
		lastTouchPosition = pos;
		for (int button = 0; button < 3; ++button)
		{
			MouseOrTouch touch = mouse[button];
			touch.lastPos = touch.pos;
			touch.pos = pos;
			touch.delta = touch.pos - touch.lastPos;
			touch.current = hoveredObject;

			bool pressed = Input.GetMouseButtonDown(button);
			bool held = Input.GetMouseButton(button);
			bool released = Input.GetMouseButtonUp(button);
			if (!pressed && !held && !released)
				continue;

			currentCamera = cachedCamera;
			currentTouch = touch;
			currentTouchID = -1 - button;

			if (pressed)
			{
				touch.pressed = touch.current;
				Notify(UIEventType.ON_PRESS, touch.pressed, true);
			}
			else if (held && touch.delta.sqrMagnitude > 0f)
			{
				Notify(UIEventType.ON_DRAG, touch.pressed, touch.delta);
			}

			if (released)
			{
				Notify(UIEventType.ON_PRESS, touch.pressed, false);
				if (touch.pressed == touch.current)
				{
					float time = Time.realtimeSinceStartup;
					bool doubleClick = touch.clickTime + doubleClickTime > time;
					touch.clickTime = time;
					Notify(UIEventType.ON_CLICK, touch.current, null);
					if (doubleClick)
						Notify(UIEventType.ON_DOUBLE_CLICK, touch.current, null);
				}
				touch.pressed = null;
			}

			currentTouch = null;
			currentTouchID = -100;
		}
	}
}
