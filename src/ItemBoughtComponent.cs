/// <summary>
/// Purchase confirmation popup whose close button calls PopupBase.Close.
/// </summary>
public class ItemBoughtComponent : PopupBase
{
	public void ClosePressed()
	{
		base.Close(true);
	}
}
