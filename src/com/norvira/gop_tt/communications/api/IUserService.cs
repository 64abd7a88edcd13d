namespace com.norvira.gop_tt.communications.api {
	/// <summary>
	/// The user service as the saloon popups hold it: tells its listeners when an unlock bought
	/// with buy-unlock has come back (the call id and the reply).
	/// </summary>
	public interface IUserService {
		event System.Action<int, JSONObject> OnBuyUnlock;
	}
}
