/*
 * Shows the fold, call/check and raise buttons for the local player's turn and hides them when the
 * turn time runs out or Hide is called. Show labels the call button with the amount, with the
 * all-in text when the call needs all chips, or as check when nothing is owed, then passes the
 * betting limits to the raise button.
 */
using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Turn UI manager.
/// </summary>
public class TurnUIManager : MonoBehaviour
{
	public GameObject ButtonFold;
	public GameObject ButtonCall;
	public GameObject ButtonRaise;
	
	private GUIButtonFold buttonFoldScript;
	private GUIButtonCallCheck buttonCallScript;
	private GUIButtonRaise buttonRaiseScript;
	
	[HideInInspector]
	public bool isActive = false;
	private Vector3 showUIPos;
	private Vector3 hideUIPos;
	
	private float timePassed;
	private int turnTime;
	
	void Start()
	{
		// Show depends on these lookups and refuses to run while the call script is still null.
		buttonFoldScript = ButtonFold.GetComponent<GUIButtonFold>();
		buttonCallScript = ButtonCall.GetComponent<GUIButtonCallCheck>();
		buttonRaiseScript = ButtonRaise.GetComponent<GUIButtonRaise>();
		
		hideDone();
	}

	void Update()
	{
		// Update runs even while hidden; Hide returns early when inactive, so an expired timer
		// does nothing after the first hide.
		timePassed += Time.deltaTime;

		if(timePassed >= turnTime)
		{
			Hide();
		}
	}
	
	/// <summary>
	/// Show this UI module.
	/// </summary>
	public void Show(long _callAmount, long _minRaise, long _chipAmount, int _turnTime, long _potAmount, int _raiseSteps, bool _betPlaced)
	{
		if(buttonCallScript == null)
		{
			Debug.LogError("buttonCallScript is null!");
			return;
		}
		
		timePassed = 0;
		turnTime = _turnTime;
		
		NGUITools.SetActive(ButtonFold, true);
		NGUITools.SetActive(ButtonCall, true);
		NGUITools.SetActive(ButtonRaise, true);

		string callString = UITools.StringFormatCurrency(_callAmount);

		// Example: calling 500 with 300 chips shows the all-in text; a call amount of 0 shows
		// check whatever the chip count.
		if(_callAmount >= _chipAmount)
			callString = Localization.Get("poker_allin");     
		if(_callAmount > 0)
			buttonCallScript.MakeCall(callString);
		else
			buttonCallScript.MakeCheck();
		
		buttonRaiseScript.SetRaise(_callAmount, _minRaise, _chipAmount, _potAmount, _raiseSteps, _betPlaced);
		
		isActive = true;
	}
	
	/// <summary>
	/// Hide this UI module.
	/// </summary>
	public void Hide()
	{
		if(!isActive)
			return;

		// The raise control is reset only when the panel was active.
		buttonRaiseScript.Reset();
		isActive = false;
		
		hideDone();
	}
	
	/// <summary>
	/// Walk-around for hiding UI 'module'
	/// </summary>
	private void hideDone()
	{
		NGUITools.SetActive(ButtonFold, false);
		NGUITools.SetActive(ButtonCall, false);
		NGUITools.SetActive(ButtonRaise, false);
	}
}
