/*
 * Drives the Spin and Play buy-in popup. Init sets the header text and colour from the previous
 * result, fills four buy-in tiles from the location's first four configs and preselects one. Awake
 * wires each tile's OnSelected to OnBuyinSelected, which keeps one tile picked and copies its
 * buy-in into selectedBuyin. Play checks the player's chips against that value, saves it as the
 * last choice for the next Init and raises the play event. Exit raises the exit event instead, and
 * both hide the popup.
 */
using UnityEngine;

using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;

public class SpinAndPlayPopupComponent : MonoBehaviour
{
    public SpinAndPlayBuyinSelect buyin1;
    public SpinAndPlayBuyinSelect buyin2;
    public SpinAndPlayBuyinSelect buyin3;
    public SpinAndPlayBuyinSelect buyin4;
    public Color32 redColor;
    public Color32 greenColor;
    public Color32 whiteColor;

    public UILabel txtSubHeader1;
    public UILabel txtSubHeader2;

    /// <summary>
    /// Buy-in of the picked tile. Only OnBuyinSelected writes it, and Play reads it.
    /// </summary>
    private long selectedBuyin;

    void Awake()
    {
        buyin1.OnSelected += OnBuyinSelected;
        buyin2.OnSelected += OnBuyinSelected;
        buyin3.OnSelected += OnBuyinSelected;
        buyin4.OnSelected += OnBuyinSelected;
    }

    /// <summary>
    /// Deselects every tile except the sender, then copies the sender's buy-in, so the other three
    /// tiles are cleared.
    /// </summary>
    private void OnBuyinSelected(SpinAndPlayBuyinSelect buyinconfig)
    {
        if (buyin1 != buyinconfig)
            buyin1.Deselect();
        if (buyin2 != buyinconfig)
            buyin2.Deselect();
        if (buyin3 != buyinconfig)
            buyin3.Deselect();
        if (buyin4 != buyinconfig)
            buyin4.Deselect();

        selectedBuyin = buyinconfig.buyin;
    }

    public void Init(Location location, double prize, int place)
    {
        // -1 is its own case: a white intro header, no chips awarded and no revenge check. Any
        // other prize that is zero or negative falls to the loss branch.
        if(prize == -1)
        {
            txtSubHeader1.color = whiteColor;
            txtSubHeader1.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader1, "spinandplay_superfastsitngo");
            txtSubHeader2.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader2, "spinandplay_subheader1");
        }
        else if (prize > 0)
        {
            txtSubHeader1.color = greenColor;
            txtSubHeader1.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader1, "spinandplay_youwonheader", new List<string>() { UITools.ShortFormatNumber((long)prize, 1000) });
            txtSubHeader2.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader2, "spinandplay_subheader2");
            // Credits the won amount each time Init runs with a positive prize. The cast to long
            // truncates, so 1500.9 becomes 1500.
            Singleton<UserGameInfo>.Instance.AddGolChipsXp(0, (long)prize, 0, null, new Vector3(0.5f, 0.5f, 0));
        }
        else
        {
            txtSubHeader1.color = redColor;
            // The key is built from the zero-based place plus one, so place 1 reads
            // "spinandplay_youlostheader2".
            txtSubHeader1.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader1, "spinandplay_youlostheader" + (place + 1));
            txtSubHeader2.text = Singleton<LocalizationController>.Instance.Localize(txtSubHeader2, "spinandplay_subheader2");
            // Passes the stored last buy-in and its negation to the revenge check.
            Singleton<com.norvira.gop_tt.client.worldnav.controller.PlayerNavigationController>.Instance.CheckRevengePopup(Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin, -Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin);
        }

        NGUITools.SetActive(gameObject, true);

        // The location's template needs at least four configs, since indexing past the end throws.
        SpinAndPlayConfig config1 = location.pokerTemplate.spinAndPlayConfigs[0];
        SpinAndPlayConfig config2 = location.pokerTemplate.spinAndPlayConfigs[1];
        SpinAndPlayConfig config3 = location.pokerTemplate.spinAndPlayConfigs[2];
        SpinAndPlayConfig config4 = location.pokerTemplate.spinAndPlayConfigs[3];

        buyin1.init(config1.buyin, config1.maxPrize);
        buyin2.init(config2.buyin, config2.maxPrize);
        buyin3.init(config3.buyin, config3.maxPrize);
        buyin4.init(config4.buyin, config4.maxPrize);

        // A buy-in stored by an earlier Play takes priority, and a tile is selected only when its
        // config's buy-in matches it exactly.
        if (Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin > 0)
        {
            if (Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin == config1.buyin)
                buyin1.Select();
            if (Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin == config2.buyin)
                buyin2.Select();
            if (Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin == config3.buyin)
                buyin3.Select();
            if (Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin == config4.buyin)
                buyin4.Select();
        }
        else
        {
            // With no stored choice, picks the highest tier whose buy-in is strictly below the
            // chip count. With buy-ins 100, 1000, 10000 and 50000 and 5000 chips, tile 2 is
            // chosen. A count equal to a buy-in does not qualify, and tile 1 is the fallback.
            if (Singleton<UserGameInfo>.Instance.chips > config4.buyin)
                buyin4.Select();
            else if (Singleton<UserGameInfo>.Instance.chips > config3.buyin)
                buyin3.Select();
            else if (Singleton<UserGameInfo>.Instance.chips > config2.buyin)
                buyin2.Select();
            else
                buyin1.Select();
        }
    }

    public void Exit()
    {
        Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SpinAndPlayExit();
        Close();
    }

    public void Play()
    {
        // The check is >=, so holding exactly the buy-in is enough. Otherwise the shop's
        // not-enough-chips dialog opens and the popup stays up.
        if (Singleton<UserGameInfo>.Instance.chips >= selectedBuyin)
        {
            // Saved before the event fires so the next Init preselects this tier.
            Singleton<UserGameInfo>.Instance.lastSelectedSpinAndPlayBuyin = selectedBuyin;
            Singleton<PokerEventHandler>.Instance.GetPokerEvents(transform.root.GetInstanceID()).SpinAndPlayPlay(selectedBuyin);
            Close();
        }
        else
        {
            Singleton<ShopController>.Instance.OpenNotEnoughVirtualCurrency("chips", NotEnoughVirtualCurrencyComponent.NOT_ENOUGE_CHIPS_BUYIN);
        }
    }

    void Close()
    {
        NGUITools.SetActive(gameObject, false);
    }
}
