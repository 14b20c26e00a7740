// Replacement for Steamworks.NET. Steam is absent here: nothing is initialised, warnings and callbacks are kept but
// never called, and RunCallbacks has nothing to deliver.
using System.Text;

namespace Steamworks
{
	public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

	// Sent by Steam when its overlay opens (m_bActive 1) or closes (0).
	public struct GameOverlayActivated_t
	{
		public byte m_bActive;
	}

	public static class SteamAPI
	{
		public static void RunCallbacks()
		{
		}

		public static void Shutdown()
		{
		}
	}

	public static class SteamClient
	{
		private static SteamAPIWarningMessageHook_t warningHook;

		public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t function)
		{
			warningHook = function;
		}
	}

	// A registration for one kind of Steam callback; Steam being absent, it is never called.
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		private readonly DispatchDelegate func;

		private Callback(DispatchDelegate func)
		{
			this.func = func;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			return new Callback<T>(func);
		}
	}
}
