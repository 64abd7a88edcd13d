/*
 * Describes one login provider read from a JSON entry and tracks whether it can be used. The
 * constructor reads the provider name and decides whether an SDK must be initialised and whether
 * the build platform supports it. InitPrelaunchActions starts SDK initialisation where needed, and
 * the two private callbacks record the outcome. As a result, IsProviderActive reports true for a
 * Facebook provider only after that initialisation path has succeeded.
 */
using UnityEngine;

public class ConnectProvider
{
	public const string PROVIDER_EMAIL = "orange";
	public const string PROVIDER_IOS = "ios";
	public const string PROVIDER_ANDROID = "android";
	public const string PROVIDER_STEAM = "steam";
	public const string PROVIDER_FACEBOOK = "facebook";

	public string provider = string.Empty;
	/// <summary>
	/// Set only by InitPrelaunchActions or the Facebook callbacks, and stays false until one of
	/// them succeeds.
	/// </summary>
	public bool isSdkInitiated = false;

	public bool sdkInitRequired = false;
	public bool platformAvailable = true;
	
	public ConnectProvider(JSONObject data)
	{
		if(data.HasField("providerName"))
		{
			provider = data["providerName"].str;
		}

		// Only the Facebook name changes the defaults; any other or missing name leaves the
		// provider active with no SDK step.
		switch(provider)
		{
			case PROVIDER_FACEBOOK:
				sdkInitRequired = true;

				if(Singleton<YConfig>.Instance.Config.buildPlatform == PROVIDER_STEAM || Singleton<YConfig>.Instance.Config.buildPlatform == "standalone") {
					platformAvailable = false;
				}

			break;
		}
	}

	public void InitPrelaunchActions()
	{
		switch (provider)
		{
			case PROVIDER_FACEBOOK:
			{
				if (!platformAvailable) {
					return;
				}
				if(Facebook.Unity.FB.IsInitialized) {
					isSdkInitiated = true;
					return;
				}

				// Both handlers are attached before JustInit starts initialisation so its outcome
				// cannot be missed; each callback detaches both, so only the first outcome is
				// recorded.
				Singleton<UserFacebookAuthentication>.Instance.OnFbLoggedInComplete += OnFacebookLoginSucces;
				Singleton<UserFacebookAuthentication>.Instance.OnFacebookError += OnFacebookLoginError;
				Singleton<UserFacebookAuthentication>.Instance.JustInit();
			}

			break;
		}
	}

	private void OnFacebookLoginSucces()
	{
		Singleton<UserFacebookAuthentication>.Instance.OnFbLoggedInComplete -= OnFacebookLoginSucces;
		Singleton<UserFacebookAuthentication>.Instance.OnFacebookError -= OnFacebookLoginError;
		isSdkInitiated = true;
	}

	private void OnFacebookLoginError(string error)
	{
		Singleton<UserFacebookAuthentication>.Instance.OnFbLoggedInComplete -= OnFacebookLoginSucces;
		Singleton<UserFacebookAuthentication>.Instance.OnFacebookError -= OnFacebookLoginError;
		isSdkInitiated = false;
	}

	public bool IsProviderActive()
	{
		// A provider that needs an SDK is inactive until that SDK is initialised, whatever the
		// platform.
		if(sdkInitRequired && !isSdkInitiated )
			return false;
		if(platformAvailable)
			return true;
		return false;
	}
}
