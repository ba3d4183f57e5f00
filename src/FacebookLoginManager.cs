using System;
using FuzzNetClient;
using FuzzNetClient.Facebook.SignIn;

/// <summary>
/// Signs the player in with Facebook, a sign-in service that is not here: no session is ever saved, so none
/// can be restored.
/// </summary>
public class FacebookLoginManager
{
    public static readonly FacebookLoginManager Singleton = new FacebookLoginManager();

    /// <summary>
    /// Reconnects a saved Facebook session to the game account; with none, the callback gets null.
    /// </summary>
    public void RestoreFacebookSession(AuthenticatedFuzzNetter fuzzNetter, Action<ConnectFacebook> callback)
    {
        callback(null);
    }
}
