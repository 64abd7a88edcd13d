using com.norvira.gop_tt.client.worldnav.controller;

namespace com.norvira.gop_tt.client.game.state
{
	/// <summary>
	/// The login state: wakes the loader, shows its login buttons and, on a first launch, the age check. The choice the
	/// player makes there goes on through PlayerNavigationController, which listens to the loader.
	/// </summary>
	public class RS_Login : RunState
	{
		protected override void Begin()
		{
			// The login screen waits inactive in the scene until the config is read; it wakes here.
			LoadingAndLoginComponent loader = Singleton<PlayerNavigationController>.Instance.loadingAndLoginComponent;
			NGUITools.SetActive(loader.gameObject, true);
			loader.showLoginButtons();
			loader.ShowAgelock();
		}
	}
}
