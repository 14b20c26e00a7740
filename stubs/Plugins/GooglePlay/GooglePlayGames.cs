// Replacement for the Google Play Games plug-in's native platform configuration.
// The client's GooglePlayGames/ClientInterfaces.cs names it. Play Games is absent here: nothing makes one.
namespace GooglePlayGames.Native.PInvoke
{
	public abstract class PlatformConfiguration
	{
	}
}
