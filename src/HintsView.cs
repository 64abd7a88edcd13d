/*
 * Holds the hint popups as children of a holder object and hides them and the input blocker on
 * Awake. ShowHint finds a hint by name, drops it if validate fails, optionally moves it to a
 * viewport position and queues it with PopupManager. validate combines the saved show count, the
 * level cap, the first-poker flag and the hint's own checks.
 */
using UnityEngine;

public class HintsView : MonoBehaviour
{
	[HideInInspector]
	public GameObject InputBlocker;
	private Transform[] mHintsList;

	//---------------------------------------
	// INITIALISATION
	//---------------------------------------
	private void Awake()
	{
		InputBlocker = transform.FindChild("InputBlocker").gameObject;
		NGUITools.SetActive(InputBlocker, false);
		Transform lHintsHolder = transform.FindChild("Holder - Hints");
		
		mHintsList = new Transform[lHintsHolder.childCount];

		for (int i = 0; i < mHintsList.Length; i++)
		{
			mHintsList[i] = lHintsHolder.GetChild(i);
			NGUITools.SetActive(mHintsList[i].gameObject, false);
		}
	}

	//---------------------------------------
	// PUBLIC
	//---------------------------------------
	public void ShowHint(string _hintName, bool _blockInterface, bool _instant, Vector3 _position)
	{
		Transform lHint = getHint(_hintName);
		if (lHint == null)
		{
			// There is nothing to show, so the popup queue is asked to move on.
			PopupManager.Instance.CheckForPopup(string.Empty);
			return;
		}
		
		// Just so we can also override the position of the hint without blocking the UI
		if (_position != Vector3.zero)
		{
			lHint.position = NGUITools.FindCameraForLayer(gameObject.layer).ViewportToWorldPoint(_position);
		}
		
		PopupManager.Instance.AddToQueue(lHint.gameObject, _blockInterface, _instant);

		// AddToQueue receives the instant flag, and only non-instant hints trigger a separate
		// queue check here.
		if (!_instant)
		{
			PopupManager.Instance.CheckForPopup(string.Empty);
		}
	}

	public void CloseHint(string _hintName)
	{
		// Validation is skipped so that a hint can be closed even when it could no longer be
		// shown.
		Transform lHint = getHint(_hintName, true);
		lHint.GetComponent<HintBase>().CloseHint();
	}

	//---------------------------------------
	// PRIVATE
	//---------------------------------------
	private Transform getHint(string _name, bool _skipValidate = false)
	{
		Transform lHint = null;
		foreach (Transform lObj in mHintsList)
		{
			HintBase lBase = lObj.GetComponent<HintBase>();
			if (lBase != null && lBase.Name.Equals(_name))
			{
				// A name match that fails validation ends the search and returns null.
				if (!_skipValidate && !validate(lBase))
					break;

				lHint = lObj;
				break;
			}
		}
		return lHint;
	}

	private bool validate(HintBase _hint)
	{

		if (PlayerPrefs.HasKey(Singleton<HintsController>.Instance.PrefixSave + _hint.Name))
		{
			// With ShowAmount 1 and a saved count of 1, the hint is rejected. A ShowAmount of 0
			// sets no limit.
			if (_hint.ShowAmount > 0)
			{
				if(PlayerPrefs.GetInt(Singleton<HintsController>.Instance.PrefixSave + _hint.Name) >= _hint.ShowAmount)
				{
					return false;
				}
			}
		}

		if (_hint.LevelCap != 0)
		{
			// Level 8 against LevelCap 7 is rejected, and a cap of 0 skips this check.
			if (UserGameInfo.Instance.level > _hint.LevelCap)
			{
				return false;
			}
		}
		
		// Hints flagged OnlyInTutorial are rejected while FirstTimePoker reads false.
		if (!HintsController.Instance.FirstTimePoker && _hint.OnlyInTutorial)
		{
			return false;
		}

		if (!_hint.CustomValidation())
		{
			return false;
		}
		return true;
	}
}
