/// <summary>
/// View ids under which non-poker views register their events with PokerEventHandler. Poker
/// views take ids 1 to MaxTablesForMultitable (PokerGamesController.getGameId), so 0 is free.
/// </summary>
public enum ClientEvents
{
	Blackjack = 0,
}
