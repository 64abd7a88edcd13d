/*
 * Plays one splash burst: it scales up from 0.2 to four times the given scale in 0.2 s and turns
 * 144 degrees over 0.6 s times durationFactor. It then deactivates itself so the splash pool can
 * hand it out again.
 */
using UnityEngine;

using Holoville.HOTween;

public class SplashIcon : MonoBehaviour
{
  private float _launchTime;
  public GameObject particles;

  private void Awake()
  {
    GetComponent<UISprite>().depth = 0;
  }

  public void Init(float scale, float durationFactor = 1f, bool showPartices = false)
  {
    this._launchTime = Time.time;
    gameObject.SetActive(true);
    transform.localScale = new Vector3(0.2f, 0.2f, 1f);
    if (showPartices)
    {
      this.particles.SetActive(true);
      this.particles.GetComponent<ParticleSystem>().Clear();
      this.particles.GetComponent<ParticleSystem>().Play();
    }
    else
      this.particles.SetActive(false);
    // Kills tweens still running on this transform from an earlier use, so a reused splash does
    // not carry on an old rotation.
    HOTween.Kill(gameObject.transform);
    HOTween.To(gameObject.transform, 0.2f, new TweenParms().Prop("localScale", new Vector3(4f * scale, 4f * scale, 1f)).Ease(EaseType.EaseOutCubic));
    Vector3 eulerAngles = gameObject.transform.rotation.eulerAngles;
    eulerAngles.z += 144f;
    HOTween.To(gameObject.transform, 0.6f * durationFactor, new TweenParms().Prop("eulerAngles", eulerAngles).Ease(EaseType.Linear).OnComplete(OnTweenComplete));
  }

  public float GetLaunchTime()
  {
    return this._launchTime;
  }

  private void OnTweenComplete()
  {
    if (gameObject == null)
      return;
    gameObject.SetActive(false);
  }

  private void OnScaleDownComplete()
  {
    gameObject.SetActive(false);
  }
}
