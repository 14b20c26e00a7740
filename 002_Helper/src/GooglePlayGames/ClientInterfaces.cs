/*
 * Internal client interfaces. One builds a platform configuration and a token client, the token
 * client returns email and access token directly, and it delivers the ID token through a callback.
 */
using System;

namespace GooglePlayGames
{
  internal interface IClientImpl
  {
    GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();

    TokenClient CreateTokenClient(bool reset);
  }

  internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

  internal interface TokenClient
  {
    string GetEmail();

    string GetAccessToken();

    void GetIdToken(string serverClientId, Action<string> idTokenCallback);

    void SetRationale(string rationale);
  }
}
