/// <summary>
/// Player action codes the table buttons pass to PokerEvents.PlayerAction; PokerController
/// handles 6, 7, 8 and 13 itself and sends the rest to the table as moves.
/// </summary>
public static class PAElementValues
{
	public static class Type
	{
		public const int RAISE = GameConstants.PKR_MV_RAISE;
		public const int SHOW_CARDS = 6;
		public const int HIDE_CARDS = 7;
		public const int IM_BACK = 8;
		public const int LEAVE_POKER = 13;
	}
}
