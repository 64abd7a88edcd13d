/// <summary>
/// Popup whose close button closes it through the base Close, passing true for the next-popup
/// check.
/// </summary>
public class HandranksDialogueContainerComponent : PopupBase
{
	public DialogueEventDelegate OnCloseMenu;

	public delegate void DialogueEventDelegate();

	//---------------------------------------
	// BUTTONS
	//---------------------------------------

	public void ClosePressed()
	{
		Close(true);
	}
}
