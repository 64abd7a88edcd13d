/*
 * Gives a head transform an idle animation. StartAnimation records the rest position and starts a
 * random cooldown. Update then counts unscaled time until the cooldown passes, and plays two
 * parallel HOTween sequences that tilt and nudge the head, hold it, and bring it back. The rotate
 * sequence's completion callback restarts the cooldown. While a sequence runs mCanRotate stays
 * false, so Update never starts another one on top of it.
 */
using UnityEngine;
using Holoville.HOTween;

public class AnimateHead : MonoBehaviour {

	public Transform Head;

	private Vector3 mBaseHeadPosition;
	private Vector3 mBaseBodyPosition;

	private float mRotation;
	private float mMovementX;
	private float mMovementY;

	private bool mIsActive = false;

	private bool mCanRotate = false;
	private bool mOnRotateCooldown = false;
	private float mRotateCooldown = 0;
	private float mRotateTimer = 0;

	private bool mCanMove = false;
	private bool mOnMoveCooldown = false;
	private float mMoveCooldown = 0;
	private float mMoveTimer = 0;

	public void StartAnimation() {
		mBaseHeadPosition = Head.localPosition;
		mBaseBodyPosition = transform.localPosition;

		// This is the integer overload of Random.Range, so the first wait is 5 to 9 whole seconds.
		// Setting the cooldown flags below makes the head wait this long before its first tilt.
		mRotateCooldown = Random.Range(5, 10);
		mMoveCooldown = Random.Range(3, 6);

		mIsActive = mCanRotate = mCanMove = mOnRotateCooldown = mOnMoveCooldown = true;
	}

	private void Update() {

		if(mIsActive && mCanRotate) {

			if(!mOnRotateCooldown) {
				mOnRotateCooldown = true;
				mCanRotate = false;
				float timeUp = Random.Range(1f, 3f);

				Sequence rotSeq = new Sequence ();
				rotSeq.Append (HOTween.To (Head, 0.25f, new TweenParms ().Prop ("localRotation", new Vector3 (0, 0, mRotation)).Ease (EaseType.Linear)));
				rotSeq.AppendInterval (timeUp);
				rotSeq.Append (HOTween.To (Head, 0.25f, new TweenParms ().Prop ("localRotation", Vector3.zero).Ease (EaseType.Linear).OnComplete (onCompleteRotate)));
				rotSeq.Play ();

				Vector3 movement = mBaseHeadPosition;
				movement.x += mMovementX;
				movement.y += mMovementY;

				Sequence moveSeq = new Sequence ();
				moveSeq.Append (HOTween.To (Head, 0.25f, new TweenParms ().Prop ("localPosition", movement).Ease (EaseType.Linear)));
				moveSeq.AppendInterval (timeUp);
				moveSeq.Append (HOTween.To (Head, 0.25f, new TweenParms ().Prop ("localPosition", mBaseHeadPosition).Ease (EaseType.Linear)));
				moveSeq.Play ();
				
			} else {
				if(mRotateTimer >= mRotateCooldown) {
					mOnRotateCooldown = false;
					// Picks an integer tilt between a random lower bound in -20..-11 and a random
					// upper bound in 10..19. The tween that uses it starts on the next frame,
					// since this frame only clears the cooldown flag.
					mRotation = Random.Range(Random.Range(-20, -10), Random.Range(10, 20));
					mMovementX = Random.Range(-0.025f, 0.025f);
					mMovementY = Random.Range(0f, 0.05f);
				} else {
					mRotateTimer += Time.unscaledDeltaTime;
				}
			}
		}
	}

	private void onCompleteRotate() {
		mRotateTimer = 0;
		mRotateCooldown = Random.Range(5, 10);
		mCanRotate = true;
	}

	private void onCompleteMove() {
		mMoveTimer = 0;
		mMoveCooldown = Random.Range(5, 10);
		mCanMove = true;
	}
}
