/*
 * Pools character figures for one table and binds them to player indices. The root transform's
 * instance ID keys the position and event lookups and tags tweens. InitCharacters must run first:
 * it loads the prefab and creates one hidden figure per seat plus a hidden dealer. ShowCharacter
 * binds any free figure to a player index, growing the pool if needed, and the Play methods find
 * figures by that index. Dealer deal events turn the dealer toward each card target and back.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;
using com.norvira.utility;

/*
 * Character-Data-Class
 * */
public class Character {
	/// <summary>
	/// isUsed marks a figure bound to a player. playerIndex is -1 while free and is the key that
	/// GetCharacter(int) searches by.
	/// </summary>
	public bool isUsed;
	public Transform character;
	public CharacterComponent component;
	public int playerIndex = -1;
}

/*
 * Character-Manager-Class
 * */
public class CharactersManager : MonoBehaviour {
	
	//characters
	private Transform mCharacter;
	private Transform parent;
	private int totalChars;
	private Transform mDealer;
	private Quaternion mDealerRot;

	/// <summary>
	/// Figures stay in creation order and the list never shrinks; freed figures are reused.
	/// </summary>
	List<Character> mCharacterList = new List<Character>();
	
	private void Start() {
		// The events are looked up by this table's root instance ID, so only this table's dealer
		// events reach these handlers.
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnDealerDealCard += PlayDealerDeal;
		Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).OnDealerDealDone += HandleOnDealerDealDone;
	}
	
	/*
	 * load character prefab and create characters
	 * */
	public void InitCharacters (int _numPlayers, Transform _parent = null) {
		totalChars = _numPlayers;
		parent = _parent;
		
		// Player figures and the dealer are all instances of this one prefab.
		mCharacter = Resources.Load<Transform>("pokerroom/objects/Character");
		
		for (int i = 0; i < totalChars; i++) {
			Character newCharacter = new Character();
			newCharacter.character = GameObject.Instantiate (mCharacter) as Transform;
			
			if(_parent != null) {
				newCharacter.character.parent = _parent;
			}
			// Initial placement follows the loop index; ShowCharacter places the figure again by
			// player index.
			newCharacter.character.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(i);
			newCharacter.character.rotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterRotation(i);
			
			mCharacterList.Add(newCharacter);
			
			newCharacter.component = newCharacter.character.GetComponent<CharacterComponent>();
			//hide character now
			newCharacter.character.gameObject.SetActive(false);
		}

		mDealer = GameObject.Instantiate (mCharacter) as Transform;
		if(_parent != null) {
			mDealer.parent = _parent;
		}
		mDealer.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerPosition();
		mDealer.rotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetDealerRotation();

		// With the dealer flag the figure uses the dealer rig and fixed hat image. It stays hidden
		// until ShowDealer.
		mDealer.GetComponent<CharacterComponent> ().InitCharacter (-1, "male", 124, 152, -1, true);
		mDealer.gameObject.SetActive (false);

		mDealerRot = mDealer.rotation;


	}

	public void ShowDealer(){
		mDealer.gameObject.SetActive(true);
		mDealerRot = mDealer.rotation;
	}
	/*
	 * show character at _playerIndex and setup
	 * */
	public void ShowCharacter (int _playerIndex, string _gender, int _hatId, int _shirtId, int _pinId = -1	) {
		// The player index is not checked for an existing binding, so showing the same index twice
		// binds two figures, and lookups return the one earlier in the list.
		Character C = GetCharacter();

		C.playerIndex = _playerIndex;
		C.isUsed = true;

		C.character.gameObject.SetActive(true);

		C.character.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterPosition(_playerIndex);
		C.character.rotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition(transform.root.GetInstanceID()).GetCharacterRotation(_playerIndex);


		// Runs after activation and placement, so the hat and arm setup act on a live, positioned
		// object.
		C.component.InitCharacter(_playerIndex, _gender, _hatId, _shirtId, _pinId);
	}
	
	/*
	 * player left and insert undraw animation
	 * */
	public void RemoveCharacter(int _playerIndex,bool _instant=false) {
		// An unknown index returns quietly after GetCharacter has logged it.
		Character C = GetCharacter(_playerIndex);
		if(C==null){
			return;

		}

		// Freeing the figure right after PlayLeave is safe for reuse, because isAnimating keeps
		// the pool from handing it out until the leave animation ends.
		C.component.PlayLeave(_instant);
		
		disableCharacter(C);
	}
	
	public void UpdateCharacter (int _playerIndex, int _hatId, int _shirtId, int _pinId = -1) {
		Debug.Log ("Update Characters");
		Character C = GetCharacter (_playerIndex);
		if(C == null){
			return;
		}
		// Gender is kept from the earlier ShowCharacter; only hat, shirt and pin change.
		C.component.UpdateCharacter (_playerIndex, _hatId, _shirtId, _pinId);
	}

	//dealer animations
	public void PlayDealerGrab()
	{
		mDealer.GetComponent<CharacterComponent>().PlayDealerGrab();
	}
	
	public void PlayDealerDeal(Vector3 _targetPos){
		//rotate dealer first so that the dealer hands looks into the right direction
		Vector3 originalEuler = mDealer.transform.eulerAngles;
		Vector3 direction = _targetPos - mDealer.position;
		
		// Atan2 gives the target direction's angle from +x, and subtracting 90 turns it into a z
		// rotation for the figure's up axis. For example, a target straight below gives -90 - 90 =
		// -180, and one to the right gives -90.
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		angle -= 90;
		// These empty-bodied loops wrap the angle into -180 to 180, and 270 becomes -90.
		for(;angle > 180;angle -=360){
			
		}
		for(; angle < -180;angle +=360){
			
		}
		Vector3 targetAngle = Vector3.zero;
		targetAngle.z = angle;

		HOTween.To (mDealer.transform, 0.15f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("rotation", targetAngle));
		mDealer.GetComponent<CharacterComponent>().PlaySuperDealerDeal();

	}

	void HandleOnDealerDealDone()
	{
		Quaternion originalRotation = Singleton<PokerPositionManager>.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetDealerRotation ();
		//rotate dealer back to original rotation
		HOTween.To(mDealer.transform, 0.1f, new TweenParms().IntId(transform.root.GetInstanceID()).Prop("rotation", originalRotation));
		// Idle plays with the left arm shown again, undoing the hiding done by
		// PlaySuperDealerDeal.
		mDealer.GetComponent<CharacterComponent>().PlayIdle();
	}

	public void PlayDealerSwipe()
	{
		mDealer.GetComponent<CharacterComponent>().PlayDealerSwipe();
	}

	//character animations
	
	/*
	 * play check animation at _playerIndex
	 * */
	public void PlayCheck(int _playerIndex){
        // Sound plays only for the table currently in view, but the animation plays for every
        // table.
        if (Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId()==transform.root.GetInstanceID())
        {
            Singleton<SoundEngine>.Instance.PlayAudioFromResource("check", 1.0f);
        }

       
		// On a miss GetCharacter logs and sends an analytics event, and the null check stops the
		// call here.
		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayCheck();
	}
	
	public void PlayFingerTap(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayFingerTap();
	}
	
	public void PlayGimme(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayGimme();
	}
	
	public void PlayIdle(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayIdle();
	}
	
	public void PlayOpenCards(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayOpenCards();
	}
	
	public void PlayPeekCards(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayPeekCards();
	}
	
	public void PlayPlaceChips(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayPlaceChips();
	}
	
	public void PlayPush(int _playerIndex){
		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayPush();
	}
	
	/*
	 * player fold animation and sound
	 * */
	public void PlayFold(int _playerIndex){
        if (Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId() == transform.root.GetInstanceID())
        {
            Singleton<SoundEngine>.Instance.PlayAudioFromResource("fold", 1.0f);
        }

	
		Character C = GetCharacter(_playerIndex);
        if (C != null && C.component != null)
            C.component.PlayFold();
	
	}
	
	public void PlayHatWinAnimation(int _playerIndex){

		Character C = GetCharacter(_playerIndex);

        if (C != null && C.component != null)
            C.component.PlayHatWinAnimation();
	}

	//character helper
	/*
	 * returns a unused character
	 * */
	private Character GetCharacter () {
		// Skips figures still playing their leave animation. If none is free, a new hidden figure
		// is appended, with charId set to its list position (6 when six already exist). It is left
		// unplaced for ShowCharacter.
		for(int i = 0; i < mCharacterList.Count; i++) {
			if(!mCharacterList[i].isUsed && !mCharacterList[i].component.isAnimating) {
				return mCharacterList[i];
			}
		}


		Character newCharacter = new Character();
		newCharacter.character = GameObject.Instantiate (mCharacter) as Transform;
		
		if(parent != null) {
			newCharacter.character.parent = parent;
		}
		newCharacter.isUsed = false;
		newCharacter.component = newCharacter.character.GetComponent<CharacterComponent>();
		newCharacter.component.charId = mCharacterList.Count;
		
		newCharacter.character.gameObject.SetActive(false);
		
		mCharacterList.Add(newCharacter);
		
		return newCharacter;
	}
	
	/*
	 * return a character at _playerIndex
	 * */
	private Character GetCharacter (int _playerIndex) {
		for(int i = 0; i < mCharacterList.Count; i++) {
			// Returns the first figure whose playerIndex matches.
			if(mCharacterList[i].playerIndex == _playerIndex) {
				return mCharacterList[i];
			}
		}

		Singleton<AnalyticsHandler>.Instance.DeltaApplicationEvent("GetCharacter - CharacterManager: No character found on index "+_playerIndex, "pokerError");
		Debug.LogError("No character found on index " + _playerIndex);
		return null;
	}
	
	private void disableCharacter(Character _char) {
		// The object is not hidden here; leaveDone deactivates it when the leave ends.
		_char.isUsed = false;
		_char.playerIndex = -1;
	}

    private void OnDestroy()
    {
    }
}
