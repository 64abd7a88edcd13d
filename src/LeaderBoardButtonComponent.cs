/*
 * Shows, positions and labels two leaderboard buttons and forwards their presses to callbacks set
 * by the owner. UpdateButtons must run after Awake, because it first puts the left button back at
 * the position captured there and only then applies the info-only, locked or normal layout. The
 * stored section decides both the label text and the callback the right button fires: "table" maps
 * to Info and any other section to LeaderBoard.
 */
using System;
using UnityEngine;

public class LeaderBoardButtonComponent : MonoBehaviour 
{
	public Action OnPressedLeaderBoard;
	public Action OnPressedInfo;
	public Action OnPressedPlay;
	
	public Transform rightButton;
	public Transform leftButton;
	public UILabel leftButtonLabel;
	
	private bool _locked;
	private string _section;
	private bool _justInfo;
	
	/// <summary>
	/// Captured once in Awake so that each UpdateButtons call starts from the original spot.
	/// Without it, centring the button at x 0 for info-only mode would carry over into later calls.
	/// </summary>
	private Vector3 orgLeftButtonPos;
	
	private void Awake() 
	{
		orgLeftButtonPos = leftButton.localPosition;
	}
	
	public void UpdateButtons(string section, bool locked, bool justInfo)
	{
		_section = section;
		_locked = locked;
		_justInfo = justInfo;
		
		leftButton.gameObject.SetActive(true);
		rightButton.gameObject.SetActive(true);
		
		leftButton.localPosition = orgLeftButtonPos;
		
		// Info-only mode wins over locked. For example, justInfo true and locked true shows only
		// the left button, centred at x 0.
		if (justInfo) 
		{
			leftButton.gameObject.SetActive(true);
			rightButton.gameObject.SetActive(false);
			leftButton.localPosition = new Vector3(0f, leftButton.localPosition.y, leftButton.localPosition.z);
			
		}
		else if (_locked) 
		{
			leftButton.gameObject.SetActive(false);
			rightButton.gameObject.SetActive(false);
			// Locked mode hides both buttons, yet still moves the right button to x -51. The
			// normal branch sets it back to 184.
			rightButton.localPosition = new Vector3(-51f, rightButton.localPosition.y, rightButton.localPosition.z);
		} else 
		{
			rightButton.localPosition = new Vector3(184f, rightButton.localPosition.y, rightButton.localPosition.z);
		}
		
		if (_section == "table") 
		{
			leftButtonLabel.text = "Info";
		} else 
		{
			leftButtonLabel.text = "LeaderBoard";
		}
		
	
	}
	
	/// <summary>
	/// Uses the section stored by the last UpdateButtons call. The callbacks are null-checked, so
	/// pressing a button before the owner wires them does nothing.
	/// </summary>
	public void OnPressedRightButton()
	{
		if (_section == "table") 
		{
			if (OnPressedInfo != null) OnPressedInfo();
		} else 
		{
			if (OnPressedLeaderBoard != null) OnPressedLeaderBoard();
		}
	}
	
	public void OnPressedLeftButton()
	{
		if (OnPressedPlay != null) OnPressedPlay();
	}
	
}
