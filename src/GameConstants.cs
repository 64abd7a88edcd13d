/// <summary>
/// Poker move codes, sent as the action of a move and read back as the type of a move the table
/// reports. A check of a bet above 0 is taken by the server as a call and comes back under the
/// check type; folds come back as FOLD_PRESET.
/// </summary>
public static class GameConstants
{
	public const int PKR_MV_FOLD = 1;
	public const int PKR_MV_CALL = 2;
	public const int PKR_MV_CHECK = 3;
	public const int PKR_MV_RAISE = 4;
	public const int PKR_MV_FOLD_PRESET = 5;
}
