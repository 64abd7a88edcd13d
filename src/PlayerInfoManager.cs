using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// InfoBox class.
/// Helper class for holding the GuiElementPlayerInfo object, class is only and must only be used within the PlayerInfoManager class
/// </summary>
public class InfoBox
{
	/// <summary>
	/// Unique identifier for this infoBox
	/// </summary>
	public int boxId = -1;
	
	/// <summary>
	/// On/off switch for the infoBox. When true the box is in active use and the box will not be used for displaying anything else until this is false
	/// </summary>
	public bool inUse;
	
	/// <summary>
	/// Index in Singleton<PokerGame>.Instance.players
	/// </summary>
	public int playerIndex = -1;
	
	/// <summary>
	/// The GameObject that holds the PlayerInfoBox prefab
	/// </summary>
	public GameObject box;
	
	/// <summary>
	/// The prefab clone instance of the PlayerInfoBox 
	/// </summary>
	public GUIElementPlayerInfo component;

}

/// <summary>
/// PlayerInfoManager class.
/// This class holds all the 
/// the PlayerInfoBox instances, initation and destruction of them
/// </summary>
public class PlayerInfoManager : MonoBehaviour
{
	/// <summary>
	/// Reference to the playerInfoBox prefab
	/// </summary>
	public GameObject PlayerInfoBox;
	private List<InfoBox> mInfoBoxList = new List<InfoBox>();
	
	Camera mGameCamera;
	Camera mUICamera;
	
	void Awake()
	{
		// Layer 12 is the camera that renders the table, while the overlay uses the camera for
		// this object's own layer.
		this.mGameCamera = NGUITools.FindCameraForLayer (12);
		this.mUICamera = NGUITools.FindCameraForLayer (this.gameObject.layer);

		// Eight boxes are made up front; GetInfoBox() adds more on demand if every one is in use.
		for(int i = 0; i < 8; i++)
		{
			InfoBox box = new InfoBox();
			box.boxId = i;
			box.inUse = false;
			box.box = NGUITools.AddChild(this.gameObject, PlayerInfoBox);
			box.component = box.box.GetComponent<GUIElementPlayerInfo>();
			mInfoBoxList.Add(box);
			NGUITools.SetActive(box.box, false);
		}
	}
	
	/// <summary>
	/// Shows a player info.
	/// </summary>
	/// <param name='_playerIndex'>
	/// The index of Singleton<PokerGame>.Instance.players that this info is for
	/// </param> 
	/// <param name='_playerData'>
	/// The actual player data for this player
	/// </param>
	/// <param name='_thisPlayer'>
	/// This player state boolean, if the player data is for this player 
	/// </param>
	public void ShowInfo(int _playerIndex, PokerPlayer _playerData, bool _thisPlayer)
	{
		// Refuses a second box for a seat that is already shown, so one player index never maps to
		// two active boxes.
		if(GetInfoBox(_playerIndex) != null && GetInfoBox(_playerIndex).inUse)
		{
			Debug.LogError("Info box already init for this user");
			return;
		}
		
		InfoBox info = GetInfoBox();
		info.playerIndex = _playerIndex;
		info.inUse = true;

		// Converts the table-space seat anchor through viewport coordinates so the box lands on
		// the same screen spot in the UI camera's world.
		Vector3 viewportPoint = this.mGameCamera.WorldToViewportPoint( Singleton<PokerPositionManager>.Instance.GetPokerPosition( transform.root.GetInstanceID() ).GetInfoBoxPosition (_playerIndex) );
		Vector3 worldPointForOverlay = this.mUICamera.ViewportToWorldPoint( viewportPoint );
		// position the infobox
		info.box.transform.position = worldPointForOverlay;
		
		// The click collider follows the character model rather than the info box, so the two
		// positions may differ.
		Vector3 viewportPoint1 = this.mGameCamera.WorldToViewportPoint( Singleton<PokerPositionManager>.Instance.GetPokerPosition( transform.root.GetInstanceID() ).GetCharacterPosition(_playerIndex) );
		Vector3 worldPointForCollider = this.mUICamera.ViewportToWorldPoint( viewportPoint1 );
		// position
		info.component.SetColliderToPosition( worldPointForCollider );
		NGUITools.SetActive(info.box, true);
		
		// Init runs after the box is activated, so its setup acts on a live object.
		info.component.Init(_playerData, _thisPlayer);
	}
	
	/// <summary>
	/// Updates the hand value indicator, usually see class PokerHand for handTypes
	/// </summary>
	/// <param name='_playerIndex'>
	/// The index for this player and its info
	/// </param>
	/// <param name='_handType'>
	/// The actual handType, string
	/// </param>
	public void UpdateHandValueIndicator(int _playerIndex, string _handType, int _value)
	{
		// Seats without a box are ignored here, and likewise in the other per-seat updates below.
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.UpdateHandValueIndicator(_handType, _value);
	}
	
	/// <summary>
	/// Hides the info.
	/// </summary>
	/// <param name='_playerIndex'>
	/// The flattened index, this will hide the infobox for Singleton<PokerGame>.Instance.players[_playerIndex]
	/// </param>
	public void HideInfo(int _playerIndex)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		disableInfoBox(box);
	}
	
	/// <summary>
	/// Updates the info. Usually the player withdrew or added chips to the pot
	/// </summary>
	/// <param name='_playerIndex'>
	/// uniqueIndex of infobox
	/// </param>
	/// <param name='_chipsToAdd'>
	/// Chips to add to the field. Must be a positive number.
	/// </param>
	/// <param name='_chipsToSubtract'>
	/// Chips to subtract from the field. Must be a positive number.
	/// </param>
	public void UpdateInfo(int _playerIndex, long _chipsToAdd = 0, long _chipsToSubtract = 0)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		// Adds first and then subtracts, so passing both values applies the net change.
		box.component.AddChips(_chipsToAdd);
		box.component.SubtractChips(_chipsToSubtract);
	}
	
	/// <summary>
	/// Updates the chips. Hard-sets the chips to this value, animates the display.
	/// </summary>
	/// <param name='_playerIndex'>
	/// unique index for infobox
	/// </param>
	/// <param name='_newChips'>
	/// The new value of chips for this player
	/// </param>
	public void UpdateChips(int _playerIndex, long _newChips)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.UpdateChips(_newChips);
	}

	/// <summary>
	/// Starts the timer at the current timeleft
	/// </summary>
	/// <param name='_playerIndex'>
	/// _playerIndex unique index for infobox.
	/// </param>
	/// <param name='_timeLeft'>
	/// _timeLeft is the amount of time left on the timer.
	/// </param>
	public void StartTimer(int _playerIndex, int _timeLeft, int _turnTime)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.StartTimer(_timeLeft, _turnTime);
	}
	
	/// <summary>
	/// Resets the timer back into idle/null state.
	/// </summary>
	/// <param name='_playerIndex'>
	/// _playerIndex unique index for infobox.
	/// </param>
	public void ResetTimer(int _playerIndex)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.ResetTimer();
	}

	public void RemoveInfo(int _playerIndex)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		disableInfoBox(box);
	}
	
	/// <summary>
	/// Updates the players picture data
	/// </summary>
	/// <param name='_playerIndex'>
	/// _playerIndex - See unique index for infobox.
	/// </param>
	public void UpdatePicture(int _playerIndex, int _hatId)
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.UpdatePicture(_hatId);
	}
	
	/// <summary>
	/// Shows the status, toggles the state
	/// </summary>
	/// <param name='_playerIndex'>
	/// playerIndex, See unique index for infobox.
	/// </param>
	/// <param name='_type'>
	/// _type, See "id_*" for a list of all the availble types
	/// </param>
	/// <param name='_on'>
	/// boolean flag. Show = true, hide = false
	/// </param>
	public void ShowStatus(int _playerIndex, string _type, bool _on, string _extraInfo = "")
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.SetStatus(_type, _on, _extraInfo);
	}
	
	/// <summary>
	/// Shows the winner of this house, with the possibility of set-ups. Usually the PlayerInfoBox shows the id_winner type with the _handType of hte status. Example shows player name and hand type in dynamic text.
	/// </summary>
	/// <param name='_playerIndex'>
	/// _playerIndex, See unique index for infobox.
	/// </param>
	/// <param name='_handType'>
	/// _handType, See "id_*" for a list of all the availble types
	/// </param>
	public void ShowWinner(int _playerIndex, string _handType = "")
	{
		InfoBox box = GetInfoBox(_playerIndex);
		
		if(box == null)
			return;
		
		box.component.SetStatus("winner", true, _handType);
	}
	
	public void ResetExtraInfo()
	{
		// Covers every box, whether in use or not, so idle boxes are also cleared.
		for(int i = 0; i < this.mInfoBoxList.Count; i++)
		{
			this.mInfoBoxList[i].component.ResetExtraInfo();
		}

	}
	
	/// <summary>
	/// Gets a infoBox that is not currently in use
	/// </summary>
	/// <returns>
	/// The info box of unused type.
	/// </returns>
	private InfoBox GetInfoBox()
	{
		// Returns the first free box; when all are in use a new one is cloned, so the pool only
		// grows and never returns null.
		for(int i = 0; i < mInfoBoxList.Count; i++)
		{
			if(mInfoBoxList[i].inUse == false)
				return mInfoBoxList[i];
		}
		InfoBox box = new InfoBox();
		// The new id equals the list count, keeping ids matched to list positions.
		box.boxId = mInfoBoxList.Count;
		box.inUse = false;
		box.box = NGUITools.AddChild(this.gameObject, PlayerInfoBox);
		box.component = box.box.GetComponent<GUIElementPlayerInfo>();
		mInfoBoxList.Add(box);
		NGUITools.SetActive(box.box, false);
		return box;
	}
	
	/// <summary>
	/// Gets the infobox for a flattened index
	/// </summary>
	/// <returns>
	/// The info box usually sitting in use. 
	/// </returns>
	private InfoBox GetInfoBox(int _playerIndex)
	{
		// Matches on playerIndex alone; freed boxes hold -1, so asking for -1 could return an idle
		// box.
		for(int i = 0; i < mInfoBoxList.Count; i++)
		{
			if(mInfoBoxList[i].playerIndex == _playerIndex)
				return mInfoBoxList[i];
		}
		return null;
	}
	
	private void disableInfoBox(InfoBox _infoBox)
	{
		// Resetting playerIndex to -1 keeps a freed box from being found again by its old seat.
		_infoBox.inUse = false;
		_infoBox.playerIndex = -1;
		NGUITools.SetActive(_infoBox.box, false);
	}
}
