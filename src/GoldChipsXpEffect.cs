/*
 * Plays reward fly-to-target effects for gold, chips, XP and shop items, plus info text and splash
 * bursts, and reports each arrival through per-currency callbacks. Init stores the four target
 * positions, and ShowEffect then turns a viewport point into a world position and splits each
 * currency amount over up to ten pooled icons. Each icon reports back to OnEffectComplete, which
 * fires the matching callback and, for gold, chips and XP, adds the amount to one label per
 * currency and effect number, kept in activeEffectAmountLabels. Icons, splashes, info objects and
 * labels are pooled, and a pooled object is reused whenever it is inactive in the hierarchy.
 */
using System.Collections.Generic;

using System.Collections;

using com.norvira.utility;

using com.norvira.unity.assets;

using UnityEngine;

public class GoldChipsXpEffect : MonoBehaviour
{
  /// <summary>
  /// ShowEffect and InfoObject compare against these same values written as literals, so changing a
  /// constant here does not change what those comparisons match.
  /// </summary>
  public const string EFFECT_TYPE_XP_DOUBLER = "effectTypeXpDoubler";
  public const string EFFECT_TYPE_LEVEL_UP = "effectTypeLevelUp";
  public const string EFFECT_TYPE_DEFAULT = "effectTypeDefault";
  public Transform effectIcon;
  public Transform splashIcon;
  public Transform infoObject;
  public EffectAmountLabel effectAmountLabel;
  public Transform itemIcon;
  public Transform spriteIcon;
  /// <summary>
  /// Pools filled in Awake or on demand; an entry counts as free when its GameObject is inactive in
  /// the hierarchy.
  /// </summary>
  private List<EffectIcon> effectIcons;
  private List<Transform> splashes;
  private List<Transform> infoObjects;
  private List<EffectAmountLabel> effectAmountLabels;
  private List<Transform> itemIcons;
  /// <summary>
  /// Holds only the most recent sprite effect; each call to the sprite overload of ShowEffect
  /// instantiates a new object rather than reusing this one.
  /// </summary>
  private Transform mSpriteIcon;
  /// <summary>
  /// Maps sprite name plus effect number, such as "gold_piece3", to the label summing the arrivals
  /// of that run; an entry stays until RemoveEffectAmountLabel drops it.
  /// </summary>
  private Dictionary<string, EffectAmountLabel> activeEffectAmountLabels;
  private Vector3 _targetGoldPos;
  private Vector3 _targetChipsPos;
  private Vector3 _targetXpPos;
  private Vector3 _targetItemPos;
  /// <summary>
  /// Each callback fires once per arriving icon with that icon's share, so gold 25 split over ten
  /// icons fires ten times with shares totalling 25.
  /// </summary>
  public GoldChipsXpEffect.EffectCompleteDelegate OnGoldEffectComplete;
  public GoldChipsXpEffect.EffectCompleteDelegate OnChipsEffectComplete;
  public GoldChipsXpEffect.EffectCompleteDelegate OnXpEffectComplete;
  public GoldChipsXpEffect.EffectCompleteDelegate OnItemEffectComplete;
  public static bool PAUSE_EXPLODE;
  /// <summary>
  /// Incremented for every animated currency or sprite effect, so labels from separate effects get
  /// separate keys.
  /// </summary>
  private int _effectCount;

  /// <summary>
  /// Pre-fills the icon, splash and info pools with ten inactive instances each; item icons and
  /// amount labels start empty and grow when needed.
  /// </summary>
  private void Awake()
  {
    this.effectIcons = new List<EffectIcon>();
    this.splashes = new List<Transform>();
    this.infoObjects = new List<Transform>();
    this.effectAmountLabels = new List<EffectAmountLabel>();
    this.itemIcons = new List<Transform>();
    this.activeEffectAmountLabels = new Dictionary<string, EffectAmountLabel>();
    this.AddEffectIcons(10);
    this.AddSplashes(10);
    this.AddInfoObjects(10);
  }

  /// <summary>
  /// Must run before ShowEffect, because the fly targets and label positions read these fields;
  /// until then they stay zero vectors.
  /// </summary>
  public void Init(Vector3 targetGoldPos, Vector3 targetChipsPos, Vector3 targetXpPos, Vector3 targetItemPos)
  {
    this._targetGoldPos = targetGoldPos;
    this._targetChipsPos = targetChipsPos;
    this._targetXpPos = targetXpPos;
    this._targetItemPos = targetItemPos;
  }

  /// <summary>
  /// With skipAnimation the amounts go straight to OnEffectComplete; otherwise the effect waits 1.5
  /// s when an active splash already sits at the same spot, or plays at once.
  /// </summary>
  public void ShowEffect(long goldAmount, long chipsAmount, long xpAmount, List<int> itemIds, Vector3 viewPortPos, UICamera camera, string infoTitle = "", string infoMessage = "", string infoIconName = "effectTypeDefault", bool splashEffect = true, bool skipAnimation = false)
  {
    Vector3 position = camera.GetComponent<Camera>().ViewportToWorldPoint(viewPortPos);
    if (skipAnimation)
    {
      // Each immediate completion gets a random effect number, which gives its amount label its
      // own key instead of joining a running effect's label.
      if (goldAmount > 0L)
        this.OnEffectComplete(Random.Range(0, int.MaxValue), "gold_piece", goldAmount);
      if (chipsAmount > 0L)
        this.OnEffectComplete(Random.Range(0, int.MaxValue), "chip_piece", chipsAmount);
      if (xpAmount > 0L)
        this.OnEffectComplete(Random.Range(0, int.MaxValue), "Star", xpAmount);
      // Items are reported as one completion with amount 1, however many ids are listed.
      if (itemIds != null && itemIds.Count > 0)
        this.OnEffectComplete((int) Random.Range(0f, float.MaxValue), "EffectItem", 1L);
    }
    else
    {
      float delay = this.GetDelay(position);
      if (delay > 0.0)
      {
        // The deferred call re-enters this method, so it checks the spot for an active splash
        // again and can wait another 1.5 s.
        StartCoroutine(this.DelayedShowEffect(delay, goldAmount, chipsAmount, xpAmount, itemIds, viewPortPos, camera, infoTitle, infoMessage, infoIconName, splashEffect));
      }
      else
      {
        bool shown = false;
        if (infoIconName == "effectTypeLevelUp")
          Singleton<SoundEngine>.Instance.PlayAudioFromResource("level_up", 1f, 0.0f);
        else
          Singleton<SoundEngine>.Instance.PlayAudioFromResource("currency_effect", 1f, 0.0f);
        // All icons started by this call share the new number, which groups their arrivals into
        // one label per currency.
        ++this._effectCount;
        // Level-up effects are drawn 1.4 times larger, use duration factor 4 instead of 2, and
        // switch on the splash particles.
        float scale = !(infoIconName == "effectTypeLevelUp") ? 1f : 1.4f;
        float durationFactor = !(infoIconName == "effectTypeLevelUp") ? 2f : 4f;
        bool showParticles = infoIconName == "effectTypeLevelUp";
        if (goldAmount > 0L)
        {
          shown = true;
          this.InitEffectIcons(this._effectCount, "gold_piece", position, this._targetGoldPos, this.GetGoldIconAmount(goldAmount), goldAmount, scale, durationFactor);
        }
        if (chipsAmount > 0L)
        {
          shown = true;
          this.InitEffectIcons(this._effectCount, "chip_piece", position, this._targetChipsPos, this.GetChipsIconAmount(chipsAmount), chipsAmount, scale, durationFactor);
        }
        if (xpAmount > 0L)
        {
          shown = true;
          this.InitEffectIcons(this._effectCount, "Star", position, this._targetXpPos, this.GetXpIconAmount(xpAmount), xpAmount, scale, durationFactor);
        }
        // Info text appears for any XP gain or any non-empty title, so a title alone is enough.
        if (xpAmount > 0L || infoTitle != string.Empty)
        {
          shown = true;
          this.ShowInfoObject(position, xpAmount, infoTitle, infoMessage, infoIconName, scale, durationFactor);
        }
        if (itemIds != null)
        {
          for (int index = 0; index < itemIds.Count; ++index)
          {
            // Looks the item's texture up under the listed asset folders; an item with no texture
            // gets no icon and does not count as shown.
            Texture asset = AssetBundleController.GetAsset<Texture>(Singleton<ShopController>.Instance.GetImageId(itemIds[index]).ToString(), new string[] { "ex_assets/Hats/", "ex_assets/Buttons/", "ex_assets/Shirts/", "ex_assets/ClientChests/" }) as Texture2D;
            if (!(asset == null))
            {
              Transform icon = null;
              // Takes the first inactive item icon, or instantiates a new one when none is free.
              foreach (Transform pooledIcon in this.itemIcons)
              {
                if (!pooledIcon.gameObject.activeInHierarchy)
                {
                  icon = pooledIcon;
                  break;
                }
              }
              if (icon == null)
                icon = Object.Instantiate(this.itemIcon);
              icon.parent = this.transform;
              icon.gameObject.SetActive(true);
              icon.GetComponent<EffectItem>().Init(itemIds[index], position, this._targetItemPos, scale, durationFactor);
              icon.GetComponent<EffectItem>().OnEffectComplete += OnEffectComplete;
              this.itemIcons.Add(icon);
              shown = true;
            }
          }
        }
        // The splash appears only when splashEffect is set and at least one icon, info object or
        // item icon was started.
        if (!splashEffect || !shown)
          return;
        this.ShowSplash(position, scale, durationFactor, showParticles);
      }
    }
  }

  /// <summary>
  /// Flies a named sprite from a viewport point to an explicit target; unlike the currency overload
  /// it never waits for an existing splash.
  /// </summary>
  public void ShowEffect(string _spriteName, Vector3 viewPortPos, Vector3 _targetPos, UICamera camera, bool splashEffect = true)
  {
    Vector3 position = camera.GetComponent<Camera>().ViewportToWorldPoint(viewPortPos);
    Singleton<SoundEngine>.Instance.PlayAudioFromResource("currency_effect", 1f, 0.0f);
    ++this._effectCount;
    float scale = 1f;
    float durationFactor = 2f;
    bool showPartices = false;
    if (splashEffect)
      this.ShowSplash(position, scale, durationFactor, showPartices);
    this.mSpriteIcon = Object.Instantiate(this.spriteIcon);
    this.mSpriteIcon.parent = this.transform;
    this.mSpriteIcon.gameObject.SetActive(true);
    this.mSpriteIcon.GetComponent<EffectSprite>().Init(_spriteName, position, _targetPos, scale, durationFactor);
    this.mSpriteIcon.GetComponent<EffectSprite>().OnEffectComplete += OnEffectComplete;
  }

  private IEnumerator DelayedShowEffect(float delay, long goldAmount, long chipsAmount, long xpAmount, List<int> itemIds, Vector3 viewPortPos, UICamera camera, string infoTitle = "", string infoMessage = "", string infoIconName = "effectTypeDefault", bool splashEffect = true)
  {
    yield return new WaitForSeconds(delay);
    this.ShowEffect(goldAmount, chipsAmount, xpAmount, itemIds, viewPortPos, camera, infoTitle, infoMessage, infoIconName, splashEffect);
  }

  /// <summary>
  /// Returns 1.5 s when any active splash has exactly the same x and y as pos, and 0 otherwise; z
  /// is not compared.
  /// </summary>
  private float GetDelay(Vector3 pos)
  {
    for (int index = 0; index < this.splashes.Count; ++index)
    {
      if (this.splashes[index].gameObject.activeInHierarchy)
      {
        if (this.splashes[index].transform.position.x == pos.x && this.splashes[index].transform.position.y == pos.y)
          return 1.5f;
      }
    }
    return 0.0f;
  }

  public void Resume()
  {
  }

  private void AddEffectIcons(int amount)
  {
    for (int index = 0; index < amount; ++index)
      this.CreateEffectIcon();
  }

  /// <summary>
  /// Adds ten more inactive icons on top of the ten from Awake, and each further call grows the
  /// pool by ten again.
  /// </summary>
  public void PreInitEffectIcons()
  {
    for (int index = 0; index < 10; ++index)
      this.CreateEffectIcon();
  }

  /// <summary>
  /// Every icon is subscribed to OnEffectComplete once, at creation, so reusing it from the pool
  /// needs no new subscription.
  /// </summary>
  private EffectIcon CreateEffectIcon()
  {
    Transform iconTransform = Object.Instantiate(this.effectIcon);
    iconTransform.parent = this.transform;
    iconTransform.gameObject.SetActive(false);
    EffectIcon icon = iconTransform.GetComponent<EffectIcon>();
    icon.OnEffectComplete += OnEffectComplete;
    this.effectIcons.Add(icon);
    return icon;
  }

  private void InitEffectIcons(int effectCount, string spriteName, Vector3 startPos, Vector3 targetPos, int effectAmount, long amount, float scale, float durationFactor)
  {
    // Worked case: amount 25 over 10 icons gives an integer quotient of 2; the first nine icons
    // each take 2, which brings amount down to 7, and the last icon takes those 7, so the shares
    // add up to 25.
    long share = GopUtil.RoundToLong(amount / effectAmount);
    for (int index = 0; index < effectAmount; ++index)
    {
      EffectIcon effectIcon = this.GetEffectIcon();
      effectIcon.gameObject.SetActive(true);
      // The last icon takes whatever remains, so the shares always add up to the full amount.
      if (index + 1 == effectAmount)
        share = amount;
      else
        amount -= share;
      effectIcon.Init(effectCount, spriteName, share, startPos, targetPos, scale, durationFactor);
    }
  }

  /// <summary>
  /// The caller activates each returned icon at once, so repeated calls inside one loop get
  /// distinct icons; when none is free the pool grows by one.
  /// </summary>
  private EffectIcon GetEffectIcon()
  {
    for (int index = 0; index < this.effectIcons.Count; ++index)
    {
      if (!this.effectIcons[index].gameObject.activeInHierarchy)
        return this.effectIcons[index];
    }
    return this.CreateEffectIcon();
  }

  private void AddSplashes(int amount)
  {
    for (int index = 0; index < amount; ++index)
      this.CreateSplashIcon();
  }

  private Transform CreateSplashIcon()
  {
    Transform splash = Object.Instantiate(this.splashIcon);
    splash.parent = this.transform;
    splash.gameObject.SetActive(false);
    this.splashes.Add(splash);
    return splash;
  }

  /// <summary>
  /// Activating the splash before Init keeps the next GetSplashIcon call from handing out the same
  /// one; it is then placed at the effect's start.
  /// </summary>
  private void ShowSplash(Vector3 startPos, float scale, float durationFactor, bool showParticles)
  {
    Transform splashIcon = this.GetSplashIcon();
    NGUITools.SetActive(splashIcon.gameObject, true);
    splashIcon.GetComponent<SplashIcon>().Init(scale, durationFactor, showParticles);
    splashIcon.transform.position = startPos;
  }

  private Transform GetSplashIcon()
  {
    for (int index = 0; index < this.splashes.Count; ++index)
    {
      if (!this.splashes[index].gameObject.activeInHierarchy)
        return this.splashes[index];
    }
    return this.CreateSplashIcon();
  }

  private void AddInfoObjects(int amount)
  {
    for (int index = 0; index < amount; ++index)
      this.CreateInfoObject();
  }

  private Transform CreateInfoObject()
  {
    Transform info = Object.Instantiate(this.infoObject);
    info.parent = this.transform;
    NGUITools.SetActive(info.gameObject, false);
    this.infoObjects.Add(info);
    return info;
  }

  private void ShowInfoObject(Vector3 startPos, long xpAmount, string infoTitle = "", string infoMessage = "", string infoIconName = "", float scale = 1f, float durationfactor = 1f)
  {
    Transform infoObject = this.GetInfoObject();
    NGUITools.SetActive(infoObject.gameObject, true);
    infoObject.transform.position = startPos;
    infoObject.GetComponent<InfoObject>().Init(xpAmount, infoTitle, infoMessage, infoIconName, scale, durationfactor);
  }

  private Transform GetInfoObject()
  {
    for (int index = 0; index < this.infoObjects.Count; ++index)
    {
      if (!this.infoObjects[index].gameObject.activeInHierarchy)
        return this.infoObjects[index];
    }
    return this.CreateInfoObject();
  }

  /// <summary>
  /// Gold, chips and XP fire their callback and then fall through to the label update; items fire
  /// their callback and return, sprite effects return without any call, and any other name only
  /// updates a label.
  /// </summary>
  private void OnEffectComplete(int effectCount, string spriteName, long amount)
  {
    switch (spriteName)
    {
      case "gold_piece":
        if (this.OnGoldEffectComplete != null)
          this.OnGoldEffectComplete(amount);
        break;
      case "chip_piece":
        if (this.OnChipsEffectComplete != null)
          this.OnChipsEffectComplete(amount);
        break;
      case "Star":
        if (this.OnXpEffectComplete != null)
          this.OnXpEffectComplete(amount);
        break;
      case "EffectItem":
        if (this.OnItemEffectComplete != null)
          this.OnItemEffectComplete(amount);
        return;
      case "EffectSprite":
        return;
    }
    this.UpdateEffectAmount(effectCount, spriteName, amount);
  }

  /// <summary>
  /// Caps the icon count at ten: gold 3 gives three icons of 1, while gold 500 gives ten icons
  /// sharing 500; the chips and XP versions below work the same way.
  /// </summary>
  private int GetGoldIconAmount(long goldAmount)
  {
    if (goldAmount > 10L)
      goldAmount = 10L;
    return (int) goldAmount;
  }

  private int GetChipsIconAmount(long chipsAmount)
  {
    if (chipsAmount > 10L)
      chipsAmount = 10L;
    return (int) chipsAmount;
  }

  private int GetXpIconAmount(long xpAmount)
  {
    if (xpAmount > 10L)
      xpAmount = 10L;
    return (int) xpAmount;
  }

  /// <summary>
  /// The first arrival for a key takes a label and activates it at that currency's target with its
  /// amount; later arrivals add to the same label. A name outside the three currencies places the
  /// label at the origin.
  /// </summary>
  private void UpdateEffectAmount(int effectCount, string spriteName, long addAmount)
  {
    string key = spriteName + effectCount;
    if (!this.activeEffectAmountLabels.ContainsKey(key))
    {
      this.activeEffectAmountLabels[key] = this.GetEffectAmountLabel(effectCount, spriteName);
      Vector3 targetLabelPos = Vector3.zero;
      switch (spriteName)
      {
        case "gold_piece":
          targetLabelPos = this._targetGoldPos;
          break;
        case "chip_piece":
          targetLabelPos = this._targetChipsPos;
          break;
        case "Star":
          targetLabelPos = this._targetXpPos;
          break;
      }
      this.activeEffectAmountLabels[key].ActivateLabel(this, targetLabelPos, effectCount, spriteName, addAmount);
    }
    else
      this.activeEffectAmountLabels[key].UpdateAmount(addAmount);
  }

  /// <summary>
  /// Returns the first inactive pooled label unchanged; a new label is parented here, given unit
  /// local scale and left inactive.
  /// </summary>
  public EffectAmountLabel GetEffectAmountLabel(int effectCount, string spriteName)
  {
    for (int index = 0; index < this.effectAmountLabels.Count; ++index)
    {
      if (!this.effectAmountLabels[index].gameObject.activeInHierarchy)
        return this.effectAmountLabels[index];
    }
    EffectAmountLabel effectAmountLabel = Object.Instantiate(this.effectAmountLabel);
    effectAmountLabel.transform.parent = this.transform;
    effectAmountLabel.transform.localScale = Vector3.one;
    NGUITools.SetActive(effectAmountLabel.gameObject, false);
    this.effectAmountLabels.Add(effectAmountLabel);
    return effectAmountLabel;
  }

  /// <summary>
  /// A key that is not present is ignored, so removing the same label twice does no harm.
  /// </summary>
  public void RemoveEffectAmountLabel(int effectCount, string spriteName)
  {
    string key = spriteName + effectCount;
    if (!this.activeEffectAmountLabels.ContainsKey(key))
      return;
    this.activeEffectAmountLabels.Remove(key);
  }

  public delegate void EffectCompleteDelegate(long amount);
}
