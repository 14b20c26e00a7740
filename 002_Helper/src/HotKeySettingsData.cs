/*
 * Names the rebindable keyboard actions and gives each one a default key. Each binding is a HotKey
 * object holding a KeyCode that can change, and readers such as FPSRigidBodyWalker check the
 * current Code every frame. Changing Code on the instance held by the global data therefore
 * changes what they respond to.
 */
using UnityEngine;

/// <summary>
/// The keyboard bindings of the standalone game, each with its default key. Kept with the
/// global player data.
/// </summary>
public class HotKeySettingsData
{
	/// <summary>
	/// A class rather than a bare KeyCode, so the binding is shared by reference and its Code can
	/// be changed in place.
	/// </summary>
	public class HotKey
	{
		public KeyCode Code;

		public HotKey(KeyCode code)
		{
			Code = code;
		}
	}

	public HotKey Confirm = new HotKey(KeyCode.Return);
	public HotKey Escape = new HotKey(KeyCode.Escape);
	public HotKey PauseGame = new HotKey(KeyCode.P);
	public HotKey MoveForward = new HotKey(KeyCode.W);
	public HotKey MoveBack = new HotKey(KeyCode.S);
	public HotKey Crouch = new HotKey(KeyCode.C);
	public HotKey Reload = new HotKey(KeyCode.R);
	public HotKey OpenInventoryWindow = new HotKey(KeyCode.I);
	public HotKey OpenMapWindow = new HotKey(KeyCode.M);
	public HotKey OpenCraftWindow = new HotKey(KeyCode.B);
	public HotKey OpenTasksWindow = new HotKey(KeyCode.J);
	public HotKey UseBeltSlot1 = new HotKey(KeyCode.Alpha1);
	public HotKey UseBeltSlot2 = new HotKey(KeyCode.Alpha2);
	public HotKey UseBeltSlot3 = new HotKey(KeyCode.Alpha3);
	public HotKey UseBeltSlot4 = new HotKey(KeyCode.Alpha4);
	public HotKey UseBeltSlot5 = new HotKey(KeyCode.Alpha5);
	public HotKey UseBeltSlot6 = new HotKey(KeyCode.Alpha6);
	public HotKey UseBeltSlot7 = new HotKey(KeyCode.Alpha7);
}
