using com.norvira.gop_tt.client.worldnav.controller;

namespace com.norvira.gop_tt.client.game.state
{
	/// <summary>
	/// The login state: shows the loader's login buttons and, on a first launch, the age check. The choice the
	/// player makes there goes on through PlayerNavigationController, which listens to the loader.
	/// </summary>
	public class RS_Login : RunState
	{
		protected override void Begin()
		{
			LoadingAndLoginComponent loader = Singleton<PlayerNavigationController>.Instance.loadingAndLoginComponent;
			loader.showLoginButtons();
			loader.ShowAgelock();
		}
	}
}
