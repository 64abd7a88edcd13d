/*
 * Static data for a teaser screen: a background resource path and five fixed player profiles, each
 * holding a hat resource path, a display name, a gender, a shirt id and a level.
 */
using System.Collections.Generic;

public class FakePlayerData
{
	public string	hatPath;	
	public string	name;
	public string	gender;
	public int		shirtId;
	public int		level;
	
	public FakePlayerData( string _hatPath, string _name, string _gender, int _shirtId, int _level )
	{
		hatPath = _hatPath;
		name = _name;
		gender = _gender;
		shirtId = _shirtId;
		level = _level;
	}
};

public class TeaserDataConfig
{
	public static string backgroundResourcePath = "teaser/teaserBackground";
	
	/// <summary>
	/// This is a public static list, so any code can change the entries that every reader shares.
	/// </summary>
	public static List<FakePlayerData> fakeData = new List<FakePlayerData> {
		new FakePlayerData("teaser/90", "First timer", "male", 135, 40),
		new FakePlayerData("teaser/127", "The Professor", "male", 138, 35),
		new FakePlayerData("teaser/125", "Lady luck", "female", 123, 20),
		new FakePlayerData("teaser/MrMoney_hat", "Mr Money", "male", 132, 48),
		new FakePlayerData("teaser/5", "Mr Tilt", "male", 133, 29),
	};
}
