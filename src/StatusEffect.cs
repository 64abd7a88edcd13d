/*
 * Shows a status-up banner whenever the player status controller reports a higher status. It plays
 * a sound, fills the header with the short-formatted chips threshold, shows only the title that
 * matches the status name and picks a background sprite. It then bounces the content in, starts
 * the particles after 0.6 s, and after 6 s shrinks the whole object away and hides it.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using com.norvira.utility;

using Holoville.HOTween;

public class StatusEffect : MonoBehaviour
{
  public GameObject squareContent;
  public UILabel txtTopTitle;
  public UILabel txtBottomTitle;
  public GameObject sharkTitle;
  public GameObject highrollerTitle;
  public GameObject VipTitle;
  public GameObject VipPlusTitle;
  public GameObject EliteTitle;
  public ParticleSystem twinkelParticles;
  public ParticleSystem chipsParticles;
  public UISprite background;

  /// <summary>
  /// It subscribes before hiding itself, so the banner keeps listening while it is inactive.
  /// </summary>
  private void Awake()
  {
    Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged += InitStatusChanged;
    NGUITools.SetActive(gameObject, false);
  }

  private void OnDestroy()
  {
    if (Singleton<PlayerStatusController>.HasInstance())
      Singleton<PlayerStatusController>.Instance.OnPlayerStatusChanged -= InitStatusChanged;
  }

  private void InitStatusChanged(PlayerStatusInfo psi, bool higher)
  {
    // A lower or unchanged status is ignored.
    if (!higher)
      return;
    Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1f, 0.0f);
    NGUITools.SetActive(gameObject, true);
    this.txtTopTitle.text = Singleton<LocalizationController>.Instance.Localize(this.txtTopTitle, "status_up_header", new List<string>() { UITools.ShortFormatNumber(psi.chipsHt, 1000) });
    NGUITools.SetActive(this.sharkTitle, false);
    NGUITools.SetActive(this.highrollerTitle, false);
    NGUITools.SetActive(this.VipTitle, false);
    NGUITools.SetActive(this.VipPlusTitle, false);
    NGUITools.SetActive(this.EliteTitle, false);
    // Every title was hidden first, so only the matching one shows; an unknown status name leaves
    // all titles hidden and keeps the previous background.
    switch (psi.statusName)
    {
      case "vip":
        NGUITools.SetActive(this.VipTitle, true);
        this.background.spriteName = "structure_vip";
        break;
      case "highroler":
        NGUITools.SetActive(this.highrollerTitle, true);
        this.background.spriteName = "structure_highroller";
        break;
      case "shark":
        NGUITools.SetActive(this.sharkTitle, true);
        this.background.spriteName = "structure_shark";
        break;
      case "vip_plus":
        NGUITools.SetActive(this.VipPlusTitle, true);
        this.background.spriteName = "structure_vipplus";
        break;
      case "elite":
        NGUITools.SetActive(this.EliteTitle, true);
        this.background.spriteName = "structure_vip";
        this.txtTopTitle.text = Localization.Get("status_up_elite_header");
        break;
    }
    this.PlayAnimation();
  }

  private void PlayAnimation()
  {
    HOTween.From(this.squareContent.transform, 0.7f, "localScale", new Vector3(0.0f, 0.0f, 0.0f), false, EaseType.EaseOutBounce, 0.0f);
    HOTween.From(this.VipTitle.transform, 0.8f, "localScale", new Vector3(0.0f, 0.0f, 0.0f), false, EaseType.EaseOutBounce, 0.5f);
    StartCoroutine(this.particleDelay());
    StartCoroutine(this.delayCancelAnimation());
  }

  /// <summary>
  /// The 0.6 s wait outlasts the 0.5 s shrink, and the scale is then reset to one so the next
  /// banner starts at full size.
  /// </summary>
  private IEnumerator delayCancelAnimation()
  {
    yield return new WaitForSeconds(6f);
    HOTween.To(gameObject.transform, 0.5f, "localScale", new Vector3(0.0f, 0.0f, 0.0f), false, EaseType.EaseInCubic, 0.0f);
    this.twinkelParticles.Stop();
    this.chipsParticles.Stop();
    yield return new WaitForSeconds(0.6f);
    gameObject.transform.localScale = Vector3.one;
    NGUITools.SetActive(gameObject, false);
  }

  private IEnumerator particleDelay()
  {
    yield return new WaitForSeconds(0.6f);
    this.twinkelParticles.Play();
    this.chipsParticles.Play();
  }
}
