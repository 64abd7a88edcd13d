using UnityEngine;

using Holoville.HOTween;

/// <summary>
/// Burst behind a reward. It scales to 4 × scale in 0.2 s and turns 144° over 0.6 × durationFactor
/// s, and it deactivates when the turn finishes.
/// </summary>
public class SplashIcon : MonoBehaviour
{
  private float _launchTime;
  public GameObject particles;

  private void Awake()
  {
    ((Component) this).GetComponent<UISprite>().depth = 0;
  }

  public void Init(float scale, float durationFactor = 1f, bool showPartices = false)
  {
    this._launchTime = Time.time;
    ((Component) this).gameObject.SetActive(true);
    ((Component) this).transform.localScale = new Vector3(0.2f, 0.2f, 1f);
    if (showPartices)
    {
      this.particles.SetActive(true);
      this.particles.GetComponent<ParticleSystem>().Clear();
      this.particles.GetComponent<ParticleSystem>().Play();
    }
    else
      this.particles.SetActive(false);
    // Kills any tweens left from a previous use of this pooled splash.
    HOTween.Kill((object) ((Component) this).gameObject.transform);
    HOTween.To((object) ((Component) this).gameObject.transform, 0.2f, new TweenParms().Prop("localScale", (object) new Vector3(4f * scale, 4f * scale, 1f)).Ease(EaseType.EaseOutCubic));
    Vector3 eulerAngles = ((Component) this).gameObject.transform.rotation.eulerAngles;
    eulerAngles.z += 144f;
    HOTween.To((object) ((Component) this).gameObject.transform, 0.6f * durationFactor, new TweenParms().Prop("eulerAngles", (object) eulerAngles).Ease(EaseType.Linear).OnComplete(new Holoville.HOTween.Core.TweenDelegate.TweenCallback(this.OnTweenComplete)));
  }

  public float GetLaunchTime()
  {
    return this._launchTime;
  }

  private void OnTweenComplete()
  {
    // The tween can complete after the object has been destroyed.
    if ((Object) ((Component) this).gameObject == (Object) null)
      return;
    ((Component) this).gameObject.SetActive(false);
  }

  private void OnScaleDownComplete()
  {
    ((Component) this).gameObject.SetActive(false);
  }
}
