/// <summary>
/// Record for one bet label object; both ids default to -1 when unassigned.
/// </summary>
public class BetInfo
{
	public bool inUse;
	public UnityEngine.GameObject bet;
    public GUIElementBetInfo component;
    public int betId = -1;
    public int playerIndex = -1;
}
