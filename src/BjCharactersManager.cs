/*
 * Pools seat characters for the blackjack table plus one separate dealer character, and routes
 * animation and sound requests to them by player index. InitCharacters creates hidden characters
 * and the dealer. ShowCharacter claims a free character for a player index, RemoveCharacter
 * releases it, and the Play methods look it up by that index. PlayDealerDeal turns the dealer
 * toward each dealt card, and HandleOnDealerDealDone tweens it back to the rotation saved at init.
 */
using UnityEngine;
using System.Collections.Generic;
using com.norvira.unity.assets;
using Holoville.HOTween;
using com.norvira.utility;

public class BjCharactersManager : MonoBehaviour
{
	private Transform mCharacter;
	private Transform parent;

	private int totalChars;

	private List<Character> mCharacterList = new List<Character>();

	private Transform mDealer;
	private Quaternion mDealerRot;

	/// <summary>
	/// Must be called first: it loads the character prefab that GetCharacter also clones, creates
	/// _numPlayers hidden characters at the character position, and builds the dealer, whose
	/// starting rotation is kept in mDealerRot.
	/// </summary>
	public void InitCharacters(int _numPlayers, Transform _parent = null)
	{
		totalChars = _numPlayers;
		parent = _parent;
		mCharacter = Resources.Load<Transform>("pokerroom/objects/Character");

		for (int i = 0; i < totalChars; i++)
		{
			Character _new = new Character ();
			_new.character = (Transform)GameObject.Instantiate (mCharacter);
			if (_parent != null) {
				_new.character.parent = _parent;
			}
			_new.character.position = Singleton<BlackjackPositionManager>.Instance.GetCharacterPosition ();
			_new.character.rotation = Singleton<BlackjackPositionManager>.Instance.GetCharacterRotation ();
			mCharacterList.Add (_new);

			_new.component = _new.character.GetComponent<CharacterComponent>();
			_new.character.gameObject.SetActive(false);
		}

		mDealer = (Transform)GameObject.Instantiate (mCharacter);
		if (_parent != null) {
			mDealer.parent = _parent;
		}
		mDealer.position = Singleton<BlackjackPositionManager>.Instance.GetDealerPosition ();
		mDealer.rotation = Singleton<BlackjackPositionManager>.Instance.GetDealerRotation ();
		mDealer.GetComponent<CharacterComponent> ().InitCharacter (-1, "male", 124, 152, -1, true);
		mDealerRot = mDealer.rotation;
	}

	/// <summary>
	/// Claims a free character, activates it and sets its player index before InitCharacter, so
	/// later lookups by that index find it.
	/// </summary>
	public void ShowCharacter(int _playerIndex, string _gender, int _hatId, int _shirtId, int _pinId = -1)
	{
		Character _character = GetCharacter ();
		_character.playerIndex = _playerIndex;
		_character.isUsed = true;
		_character.character.gameObject.SetActive (true);
		_character.character.position = Singleton<BlackjackPositionManager>.Instance.GetCharacterPosition ();
		_character.character.rotation = Singleton<BlackjackPositionManager>.Instance.GetCharacterRotation ();
		_character.component.InitCharacter (_playerIndex, _gender, _hatId, _shirtId,_pinId, false);
	}

	/// <summary>
	/// Releasing clears isUsed and playerIndex, so lookups by the old index no longer find it;
	/// GetCharacter() still skips it while its component reports isAnimating.
	/// </summary>
	public void RemoveCharacter(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayLeave (false);
		disableCharacter (_character);
	}

	public void UpdateCharacter(int _playerIndex, int _hatId, int _shirtId, int _pinId = -1)
	{
		Debug.Log ("Update Characters");

		Character _character = GetCharacter (_playerIndex);
		_character.component.UpdateCharacter (_playerIndex, _hatId, _shirtId, _pinId);
	}

	public void PlayDealerGrab()
	{
		mDealer.GetComponent<CharacterComponent> ().PlayDealerGrab ();
	}
		
	public void PlayDealerBjGrab()
	{
		mDealer.GetComponent<CharacterComponent> ().PlayDealerBjGrab ();
	}

	/// <summary>
	/// Turns the dealer toward the target in the XY plane: atan2 gives the angle from +X, and 90 is
	/// subtracted so a target straight above (diff 0,1) yields 0 and one to the right (1,0) yields
	/// -90 degrees about Z, tweened over 0.2 s.
	/// </summary>
	public void PlayDealerDeal(Vector3 _targetPos)
	{
		Vector3 _diff = _targetPos - mDealer.position;
		float _rotZ = Mathf.Atan2 (_diff.y, _diff.x) * Mathf.Rad2Deg;
		_rotZ -= 90f;
		Vector3 _rot = Vector3.zero;
		_rot.z = _rotZ;
		HOTween.To (mDealer.transform, 0.2f,
			new TweenParms ().Prop ("rotation", _rot));
		mDealer.GetComponent<CharacterComponent> ().PlayDealerDeal ();
	}

	/// <summary>
	/// Snaps to the saved rotation, then tweens from the turned angle back to it over 0.2 s.
	/// </summary>
	private void HandleOnDealerDealDone()
	{
		Quaternion _oldRot = mDealer.rotation;
		mDealer.rotation = mDealerRot;
		HOTween.From (mDealer.transform, 0.2f,
			new TweenParms ().Prop ("rotation", _oldRot));
	}

	public void PlayDealerSwipe()
	{
		mDealer.GetComponent<CharacterComponent> ().PlayDealerSwipe ();
	}

	public void PlayDealerOpenCard()
	{
		mDealer.GetComponent<CharacterComponent> ().PlayDealerOpenCard ();
	}

	public void PlayCheck(int _playerIndex)
	{
		Singleton<SoundEngine>.Instance.PlayAudioFromResource ("check");
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayCheck ();
	}

	public void PlayFingerTap(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayFingerTap ();
	}

	public void PlayGimme(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayGimme ();
	}

	public void PlayIdle(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayIdle ();
	}

	public void PlayOpenCards(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayOpenCards ();
	}

	public void PlayPeekCards(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayPeekCards ();
	}

	public void PlayPlaceChips(int _playerIndex)
	{
		Singleton<SoundEngine>.Instance.PlayAudioFromResource ("bet");

		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayPlaceChips ();
	}

	public void PlayPush(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayPush ();
	}

	public void PlayFold(int _playerIndex)
	{
		Singleton<SoundEngine>.Instance.PlayAudioFromResource ("fold");

		Character _character = GetCharacter (_playerIndex);
		_character.component.PlayFold ();
	}

	/// <summary>
	/// Only this Play method tolerates a missing character; the others use the lookup result
	/// directly and need a character with that player index.
	/// </summary>
	public void PlayHatWinAnimation(int _playerIndex)
	{
		Character _character = GetCharacter (_playerIndex);
		if (_character != null && _character.component != null)
		{
			_character.component.PlayHatWinAnimation ();
		}
	}

	/// <summary>
	/// A character is free only when unused and not animating. If none is free, another hidden one
	/// is cloned with charId equal to the current count, for example 4 after four.
	/// </summary>
	private Character GetCharacter()
	{
		for (int i = 0; i < mCharacterList.Count; i++)
		{
			if (mCharacterList [i].isUsed == false && mCharacterList[i].component.isAnimating == false) {
				return mCharacterList [i];
			}
		}

		Character _new = new Character ();
		_new.character = (Transform)GameObject.Instantiate (mCharacter);
		if (parent != null) {
			_new.character.parent = parent;
		}
		_new.isUsed = false;
		_new.component = _new.character.GetComponent<CharacterComponent>();
		_new.component.charId = mCharacterList.Count;
		_new.character.gameObject.SetActive(false);

		mCharacterList.Add (_new);
		return _new;
	}

	/// <summary>
	/// Returns the first character with this player index, or logs an error and returns null.
	/// </summary>
	private Character GetCharacter(int _playerIndex)
	{
		for (int i = 0; i < mCharacterList.Count; i++)
		{
			if (mCharacterList [i].playerIndex == _playerIndex) {
				return mCharacterList [i];
			}
		}

		Debug.LogError ("No character found on index " + _playerIndex);
		return null;
	}

	/// <summary>
	/// Resets only the pool bookkeeping; the object stays active and its component is untouched.
	/// </summary>
	private void disableCharacter(Character _char)
	{
		_char.isUsed = false;
		_char.playerIndex = -1;
	}
}
