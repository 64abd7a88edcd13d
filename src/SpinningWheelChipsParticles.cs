/*
 * Scatters a set of chip sprites: Awake hides them, ExplodeChips shows each one and tweens it
 * sideways and larger over three seconds, and Reset kills those tweens and returns every chip,
 * hidden, to its origin.
 */
using UnityEngine;
using Holoville.HOTween;

public class SpinningWheelChipsParticles : MonoBehaviour
{
	public Transform[] Chips;
	
	private Vector3 mTargetPos = Vector3.zero;
	private int mDirection = 1;
	
	private float mSpread = 5.0f;
	
	private void Awake()
	{	
		for(int i = 0; i < Chips.Length; i++)
		{
			NGUITools.SetActive(Chips[i].gameObject, false);
		}
	}
	
	public void ExplodeChips(int _direction, float _delay = 0)
	{
		mDirection = _direction;
		
		for(int i = 0; i < Chips.Length; i++)
		{
			// Each chip starts up to a quarter second after the caller's delay, so the chips leave
			// staggered.
			float delay = Random.Range(0.0f, 0.25f) + _delay;
			float randSpread = Random.Range(4.0f, 6.0f);
			
			// Smaller spreads give bigger chips: a spread of 5 gives 1 + 10/5 = 3, and the 4 to 6
			// range gives scales from 3.5 down to about 2.67.
			float sizeMult = (10.0f / randSpread);
			sizeMult = 1 + sizeMult;
			
			NGUITools.SetActive(Chips[i].gameObject, true);
			Chips[i].localEulerAngles = new Vector3(0, 0, Random.Range(-180, 180));
			
			// The int overload of Random.Range excludes its maximum, so the vertical offset is a
			// whole number from -8 to 7.
			mTargetPos.y = Chips[i].position.y + Random.Range(-8, 8);
			mTargetPos.x = Chips[i].position.x + (randSpread * mDirection);
			
			HOTween.To(Chips[i], 3.0f, new TweenParms().Prop("position", mTargetPos).Delay(delay).Ease(EaseType.EaseOutCubic));
			HOTween.To(Chips[i], 3.0f, new TweenParms().Prop("localScale", new Vector3(sizeMult, sizeMult, 1.0f)).Delay(delay).Ease(EaseType.EaseOutCubic));
		}
	}
	
	public void Reset()
	{
		for(int i = 0; i < Chips.Length; i++)
		{
			HOTween.Kill(Chips[i]);
			Chips[i].localEulerAngles = Vector3.zero;
			Chips[i].localScale = Vector3.one;
			Chips[i].localPosition = Vector3.zero;
			
			Chips[i].GetComponent<UISprite>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
			
			NGUITools.SetActive(Chips[i].gameObject, false);
		}
	}
}
