// Replacement for the Google Play Games plug-in's native platform configuration, which the client's
// GooglePlayGames/ClientInterfaces.cs names. Play Games is absent here: nothing makes one.
namespace GooglePlayGames.Native.PInvoke
{
	public abstract class PlatformConfiguration
	{
	}
}
