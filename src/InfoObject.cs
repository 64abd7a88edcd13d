/*
 * Lays out and animates a short floating text block made of an XP line, a title, a message and an
 * optional XP-doubler icon. Init hides all four parts, decides from its arguments which ones to
 * show, and places the XP and title lines for the chosen layout. It then pops each shown part in
 * after a staggered delay, shrinks it out again, and finally deactivates the whole object so the
 * effect pool can reuse it.
 */
using System.Collections;

using System.Collections.Generic;

using com.norvira.utility;

using UnityEngine;

public class InfoObject : MonoBehaviour
{
  public UILabel xpAmountLabel;
  public UILabel titleLabel;
  public UILabel messageLabel;
  public UISprite iconSprite;
  private float titlePosY1 = 36f;
  private float titlePosY2 = 70f;
  private float xpAmountPosY0;
  private float xpAmountPosY1 = -24f;
  private float xpAmountPosY2 = -60f;
  private bool showXp;
  private bool showTitle;
  private bool showMessage;
  private bool showIcon;

  public void Init(long xpAmount, string title = "", string message = "", string iconType = "", float scale = 1f, float durationFactor = 1f)
  {
    this.xpAmountLabel.gameObject.SetActive(false);
    this.titleLabel.gameObject.SetActive(false);
    this.messageLabel.gameObject.SetActive(false);
    this.iconSprite.gameObject.SetActive(false);
    this.showXp = false;
    this.showTitle = false;
    this.showMessage = false;
    this.showIcon = false;
    if (xpAmount > 0L)
    {
      this.showXp = true;
      this.xpAmountLabel.text = xpAmount.ToString() + " " + Localization.Get("levelup_xp");
    }
    if (title != string.Empty)
    {
      this.showTitle = true;
      this.titleLabel.text = title.ToString();
    }
    if (message != string.Empty)
    {
      this.showMessage = true;
      this.messageLabel.text = message;
    }
    // The level-up type overwrites the XP and title text, so both lines show even when xpAmount is
    // zero and no title was passed.
    if (iconType == "effectTypeXpDoubler")
    {
      this.showIcon = true;
      this.iconSprite.gameObject.SetActive(true);
      this.iconSprite.spriteName = "XP_doubler_available";
    }
    else if (iconType == "effectTypeLevelUp")
    {
      this.showXp = true;
      this.xpAmountLabel.text = Localization.Get("levelup_up");
      this.showTitle = true;
      this.titleLabel.text = Localization.Get("levelup_level");
    }
    // An empty icon type puts XP under the title at -24 and 36, or centres XP alone at 0; any
    // other type, including the default type, uses the wider -60 and 70 spacing.
    if (iconType == string.Empty)
    {
      if (title == string.Empty)
        this.xpAmountLabel.transform.localPosition = new Vector3(0.0f, this.xpAmountPosY0, this.xpAmountLabel.transform.localPosition.x);
      else
      {
        this.xpAmountLabel.transform.localPosition = new Vector3(0.0f, this.xpAmountPosY1, this.xpAmountLabel.transform.localPosition.x);
        this.titleLabel.transform.localPosition = new Vector3(0.0f, this.titlePosY1, this.titleLabel.transform.localPosition.x);
      }
    }
    else
    {
      this.xpAmountLabel.transform.localPosition = new Vector3(0.0f, this.xpAmountPosY2, this.xpAmountLabel.transform.localPosition.x);
      this.titleLabel.transform.localPosition = new Vector3(0.0f, this.titlePosY2, this.titleLabel.transform.localPosition.x);
    }
    // Parts pop in at 0.5, 0.3, 0.7 and 0 s, while the shrink delay counts from this call, so with
    // durationFactor 2 every part starts shrinking at 1.0 s.
    if (this.showXp)
    {
      StartCoroutine(this.TweenObjectIn(this.xpAmountLabel.gameObject, 0.5f, scale * 0.7f));
      this.TweenObjectOut(this.xpAmountLabel.gameObject, 0.5f * durationFactor);
    }
    if (this.showTitle)
    {
      StartCoroutine(this.TweenObjectIn(this.titleLabel.gameObject, 0.3f, scale * 0.7f));
      this.TweenObjectOut(this.titleLabel.gameObject, 0.5f * durationFactor);
    }
    if (this.showMessage)
    {
      StartCoroutine(this.TweenObjectIn(this.messageLabel.gameObject, 0.7f, scale * 0.7f));
      this.TweenObjectOut(this.messageLabel.gameObject, 0.5f * durationFactor);
    }
    if (this.showIcon)
    {
      StartCoroutine(this.TweenObjectIn(this.iconSprite.gameObject, 0.0f, scale));
      this.TweenObjectOut(this.iconSprite.gameObject, 0.5f * durationFactor);
    }
    // Deactivates the whole object after 2.4 times durationFactor, which is 4.8 s for normal
    // effects and 9.6 s for level-up; it is started by name, so it can also be stopped by name.
    StartCoroutine("Hide", 2.4f * durationFactor);
  }

  /// <summary>
  /// Starts the part at 0.3 scale and grows it to the target scale in 0.2 s with an overshooting
  /// ease.
  /// </summary>
  private IEnumerator TweenObjectIn(GameObject gameObject, float delay, float scale)
  {
    yield return new WaitForSeconds(delay);
    gameObject.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
    gameObject.SetActive(true);
    Hashtable hashtable = new Hashtable();
    hashtable.Add("scale", new Vector3(scale, scale, 1f));
    hashtable.Add("time", 0.2f);
    hashtable.Add("easetype", iTween.EaseType.easeOutBack);
    iTween.ScaleTo(gameObject, hashtable);
  }

  /// <summary>
  /// Shrinks the part to zero over 0.3 s once the delay has passed.
  /// </summary>
  public void TweenObjectOut(GameObject gameObject, float delay)
  {
    Hashtable hashtable = new Hashtable();
    hashtable.Add("scale", new Vector3(0.0f, 0.0f, 1f));
    hashtable.Add("time", 0.3f);
    hashtable.Add("delay", delay);
    hashtable.Add("easetype", iTween.EaseType.easeInBack);
    iTween.ScaleTo(gameObject, hashtable);
  }

  private IEnumerator Hide(float delay)
  {
    yield return new WaitForSeconds(delay);
    NGUITools.SetActive(gameObject, false);
  }
}
