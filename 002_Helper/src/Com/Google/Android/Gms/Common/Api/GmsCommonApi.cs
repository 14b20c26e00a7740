/*
 * Callback interfaces whose result type must implement Result, which exposes getStatus.
 */
namespace Com.Google.Android.Gms.Common.Api
{
  public interface Result
  {
    Status getStatus();
  }

  public interface ResultCallback<R> where R : Result
  {
    void onResult(R result);
  }
}
