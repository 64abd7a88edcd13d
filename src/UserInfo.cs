/// <summary>
/// Static holder for basic identity fields such as token, names, ids and tutorial flag, with a
/// default userId of -1.
/// </summary>
public class UserInfo
{
	public static string token;

	public static string firstName;

	public static string lastName;

	public static string nickname;

	public static string email;

	public static string gender;

	public static bool needsTutorial;

	public static string sessionId;

	public static string country;

	public static long userId = -1L;

	public static string facebookId = string.Empty;
}
