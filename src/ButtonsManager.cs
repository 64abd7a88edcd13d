/*
 * Creates the dealer button for one table and moves it between seats, looking up positions by the
 * root object's instance ID. InitButtons must run before MoveButton.
 */
using UnityEngine;
using Holoville.HOTween;
using com.norvira.utility;

public class ButtonsManager: MonoBehaviour {

	public Transform Button;
	private Transform mDealerButton;
	private Vector3 currentDBPos;

	public void InitButtons(Transform _parent = null){
		mDealerButton = Instantiate(Resources.Load<Transform>("pokerroom/objects/ButtonDealer")) as Transform;
		mDealerButton.parent = _parent;
		mDealerButton.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetDealerButtonStartPosition();
	}

	public void MoveButton(int _index, bool _instant = false){
		currentDBPos = mDealerButton.position;

		// The button is snapped to the new seat first because HOTween.From animates from
		// currentDBPos to the value set here. The sound plays only when this table is the active
		// view.
		mDealerButton.position = Singleton<PokerPositionManager>.Instance.GetPokerPosition (transform.root.GetInstanceID ()).GetDealerButtonPosition (_index);

		if (!_instant) {
			if(Singleton<PokerGamesController>.Instance.GetActiveViewInstanceId() == transform.root.GetInstanceID ()) {
				Singleton<SoundEngine>.Instance.PlayAudioFromResource ("swipe", 1f, 0f);
			}
			HOTween.From (mDealerButton, 0.3f, new TweenParms ().IntId (transform.root.GetInstanceID ()).Prop ("position", currentDBPos).Ease (EaseType.Linear));
		}
	}
}
