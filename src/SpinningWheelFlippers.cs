/*
 * Animates two flippers that tick as a wheel turns, driven by repeated SetSpeed calls. Each call
 * with a positive speed swings both flippers further toward ±45 degrees on z. Once a swing
 * completes, the next call snaps them back, throws a sparkle from each emitter and plays a click.
 * Sparkles come from a fixed pool: inactive entries are free, and tweens move and shrink them over
 * 0.4 seconds before hiding them again.
 */
using UnityEngine;

using Holoville.HOTween;
using com.norvira.utility;

public class SpinningWheelFlippers : MonoBehaviour 
{
	public GameObject FlipperLeft;
	public GameObject FlipperRight;

    public UISprite FlipperLeftSprite;
    public UISprite FlipperRightSprite;

	public Transform ParticleEmitterLeft;
	public Transform ParticleEmitterRight;
	public Transform[] Sparkles;

	private Vector3 mLeftTargetRotation = new Vector3(0, 0, 45);
	private Vector3 mRightTargetRotation = new Vector3(0, 0, -45);
	private Vector3 mTargetSparklePos = Vector3.zero;

	private Sequence mSeq;
	private float mSpeed = 0.0f;
	private float mDirection = 0.0f;
	/// <summary>
	/// mUpTime is swing progress from 0 to 1; mDownTime becomes 1 on the call that snaps the
	/// flippers back.
	/// </summary>
	private float mUpTime = 0.0f;
	private float mDownTime = 0.0f;

	/// <summary>
	/// Sparkles start hidden so getSparkle treats every pooled entry as free; the click volume
	/// starts at zero.
	/// </summary>
	private void Awake()
	{
		mSeq = new Sequence();
		SetVolume(0.0f);

		for(int i = 0; i < Sparkles.Length; i++)
		{
			NGUITools.SetActive(Sparkles[i].gameObject, false);
		}
	}

    public void SetColor(Color _color)
    {
        FlipperLeftSprite.color = _color;
        FlipperRightSprite.color = _color;
    }

	public void SetVolume(float _volume)
	{
		SoundEngine.Instance.SetVolume("spin_click", _volume);
	}

	/// <summary>
	/// With speed 0.25, four calls rotate the left flipper 0, 11.25, 22.5 and 33.75 degrees and
	/// raise mUpTime to 1; the fifth call snaps back, sparkles and clicks. A negative _dir mirrors
	/// both swings.
	/// </summary>
	public void SetSpeed(float _speed, int _dir, bool _mute)
	{
		mSpeed = _speed;
		mDirection = _dir;

		if(_speed > 0)
		{
			// This runs only after a full swing and before the click, so the snap-back happens
			// once per swing.
			if(mUpTime >= 1 && mDownTime < 1)
			{
				FlipperLeft.transform.localEulerAngles = Vector3.zero;
				FlipperRight.transform.localEulerAngles = Vector3.zero;

				mDownTime = 1;

				animateSparkleLeft();
				animateSparkleRight();
			}

			if(mUpTime < 1)
			{
				FlipperLeft.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, mLeftTargetRotation * mDirection, mUpTime);
				FlipperRight.transform.localEulerAngles = Vector3.Lerp(Vector3.zero, mRightTargetRotation * mDirection, mUpTime);

				mUpTime += mSpeed;
			}

			// This holds in the same call as the snap-back, so the click plays then and both
			// timers restart at zero.
			if(mUpTime >= 1 && mDownTime >= 1)
			{
                SoundEngine.Instance.PlayAudioFromResource("spin_click", (_mute ? 0.0f : 0.5f));
				mUpTime = 0;
				mDownTime = 0;
            }
		}
		else
		{
			// A zero or negative speed holds the flippers at rest but keeps the timers, so the
			// next positive call resumes the swing.
			FlipperLeft.transform.localEulerAngles = Vector3.zero;
			FlipperRight.transform.localEulerAngles = Vector3.zero;
		}
	}

	private int setMultiplier(float _num)
	{
		if(_num < 0)
			return -1;

		return 1;
	}

	/// <summary>
	/// Hides all sparkles and rests the flippers; mUpTime and mDownTime keep their values.
	/// </summary>
	public void Reset()
	{
		FlipperLeft.transform.localEulerAngles = Vector3.zero;
		FlipperRight.transform.localEulerAngles = Vector3.zero;

		for(int i = 0; i < Sparkles.Length; i++)
		{
			NGUITools.SetActive(Sparkles[i].gameObject, false);
		}
	}

    #region Sparkles
	private void animateSparkleLeft()
	{
		Transform _transform = getSparkle();

        if (_transform == null)
            return;

		NGUITools.SetActive(_transform.gameObject, true);

		// mTargetSparklePos is shared scratch: it starts at the emitter, then gets a random offset
		// as the tween target.
		_transform.position = mTargetSparklePos = ParticleEmitterLeft.position;
		_transform.localScale = Vector3.one;

		mTargetSparklePos.x += Random.Range(-0.3f, 0.3f);
		mTargetSparklePos.y += Random.Range(-0.3f, 0.2f);

		HOTween.To(_transform, 0.4f, new TweenParms().Prop("position", mTargetSparklePos).Ease(EaseType.EaseOutCubic).OnComplete(onCompleteSparkleAnim, _transform));
		HOTween.To(_transform, 0.4f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutCubic).OnComplete(onCompleteSparkleAnim, _transform));
	}

	private void animateSparkleRight()
	{
		Transform _transform = getSparkle();

        if (_transform == null)
            return;

		NGUITools.SetActive(_transform.gameObject, true);

		_transform.position = mTargetSparklePos = ParticleEmitterRight.position;
		_transform.localScale = Vector3.one;

		mTargetSparklePos.x += Random.Range(-0.1f, 0.1f);
		mTargetSparklePos.y += Random.Range(-0.2f, 0.2f);

		HOTween.To(_transform, 0.4f, new TweenParms().Prop("position", mTargetSparklePos).Ease(EaseType.EaseOutCubic).OnComplete(onCompleteSparkleAnim, _transform));
		HOTween.To(_transform, 0.4f, new TweenParms().Prop("localScale", Vector3.zero).Ease(EaseType.EaseOutCubic).OnComplete(onCompleteSparkleAnim, _transform));
	}

	/// <summary>
	/// Both tweens end after 0.4 seconds, and either one completing hides the sparkle, which
	/// returns it to the pool.
	/// </summary>
	private void onCompleteSparkleAnim(TweenEvent _data)
	{
		if(_data.parms != null)
		{
			Transform transform = _data.parms[0] as Transform;
			NGUITools.SetActive(transform.gameObject, false);
		}
	}

	/// <summary>
	/// Returns the first inactive sparkle, or null when all are in use, in which case no sparkle is
	/// shown.
	/// </summary>
	private Transform getSparkle()
	{
		for(int i = 0; i < Sparkles.Length; i++)
		{
			if(!(NGUITools.GetActive(Sparkles[i].gameObject)))
			{
				return Sparkles[i];
			}
		}

		return null;
    }
    #endregion
}
