// Replacement for Google Play services' result status (Com.Google.Android.Gms.Common.Api.Status).
// The client's GmsCommonApi.cs names it: the status code of a finished call.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
		public int StatusCode;
	}
}
