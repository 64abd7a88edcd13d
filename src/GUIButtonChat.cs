/*
 * Both pressing and closing ask the top bar to open the poker chat menu; only the open flag
 * differs.
 */
using UnityEngine;

public class GUIButtonChat : MonoBehaviour 
{
	public GameObject ChatOptions;
	
	bool open = false;
	private void showChatOptions()
	{

		TopBarController.Instance.OpenPokerChatMenu();
	}
	
	public void closeChatOptions()
	{
		open = false;
		showChatOptions();
	}
	
	public void ButtonPressed()
	{
		open = !open;
		showChatOptions();
	}
}
