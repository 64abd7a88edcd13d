/*
 * Shows one table's state on a switch button. SetEnable subscribes the button to the poker events
 * for view id ButtonId and shows the active art; Disable unsubscribes and shows the inactive art.
 * IsActive keeps handlers from being added or removed twice. While subscribed, the events fill or
 * clear the card slots, grey them on fold and raise an exclamation mark, which Update starts
 * pulsing once half the turn time has passed.
 */
using UnityEngine;
using System.Collections.Generic;

public class TableSwitchButton : MonoBehaviour
{
    public int ButtonId;

    public List<CardGUIComponent> Cards = new List<CardGUIComponent>();

    [HideInInspector]
    public int OrderId = -1;

    public Transform Outline;
    public Transform Active;
    public Transform Inactive;
    public Transform ExclamationMark;

    [HideInInspector]
    public bool IsActive;

    /// <summary>
    /// Set from SetEnable's _active. While it is true, showExclamation drops requests to show the
    /// mark.
    /// </summary>
    private bool mActiveToggle = false;
    private bool mCanBlink;
    private int mTurnTime;
    private float mBlinkTimer;
    private float mBlinkInterval = 0.5f;

    private Color32 mFullColor = new Color32(255, 255, 255, 255);
    private Color32 mFadeColor = new Color32(100, 100, 100, 255);

    void Awake()
    {
        NGUITools.SetActive(Active.gameObject, false);
        NGUITools.SetActive(Inactive.gameObject, true);
        NGUITools.SetActive(Outline.gameObject, false);
        NGUITools.SetActive(ExclamationMark.gameObject, false);
    }

    public void Disable()
    {
        if (IsActive)
        {
            removeListeners();
        }

        IsActive = false;
        mActiveToggle = false;
        Reset();
        NGUITools.SetActive(Active.gameObject, false);
        NGUITools.SetActive(Inactive.gameObject, true);
        NGUITools.SetActive(Outline.gameObject, false);
    }

    public void SetEnable(bool _active, bool _focusRoom = false)
    {
        // Subscribes only on the change from inactive to active, so repeated calls do not add
        // handlers twice.
        if (!IsActive)
        {
            addListeners();
        }

        IsActive = true;
        mActiveToggle = _active;

        if(mActiveToggle)
        {
            showExclamation(false);
        }

        NGUITools.SetActive(Active.gameObject, true);
        NGUITools.SetActive(Inactive.gameObject, false);
        // The outline shows only when _active and _focusRoom are both true.
        NGUITools.SetActive(Outline.gameObject, _active ? _focusRoom : false);
    }

    /// <summary>
    /// Clears the card faces, fold tint, order and blink timer, and also clears IsActive.
    /// </summary>
    public void Reset()
    {
        IsActive = false;
        hideCards();
        showFold(false);
        OrderId = -1;
        mBlinkTimer = 0;
    }

    void hideCards()
    {
        for (int i = 0; i < Cards.Count; i++)
        {
            Cards[i].ResetCard();
        }
    }

    void showFold(bool _toggle)
    {
        foreach (CardGUIComponent card in Cards)
        {
            if (_toggle)
            {
                card.ColorCard(mFadeColor);
            }
            else
            {
                card.ColorCard(mFullColor);
            }
        }
    }

    void showCards(List<PokerCard> _cards)
    {
        showFold(false);
        for (int i = 0; i < _cards.Count; i++)
        {
            
            // Cards are indexed by their position in the received list, so Cards needs at least as
            // many slots as cards arrive.
            Cards[i].ShowCard(_cards[i].suitNumber, _cards[i].valueNumber);
        }
    }

    void showExclamation(bool _toggle, int _turnTime = 0)
    {
        // Requests to show the mark are dropped for the active table, but hide requests always
        // run.
        if (_toggle && mActiveToggle)
            return;

        NGUITools.SetActive(ExclamationMark.gameObject, _toggle);

        // A positive turn time arms the blink timer. Zero shows the mark without pulsing.
        if (_toggle && _turnTime > 0)
        {
            mCanBlink = true;
            mBlinkTimer = 0f;
            mTurnTime = _turnTime;
        }
        if (!_toggle)
        {
            mCanBlink = false;
            iTween.Stop(ExclamationMark.gameObject);
            // Resets this button's own scale, not the mark's.
            this.transform.localScale = Vector3.one;
        }
    }

    void Update()
    {
        if (mCanBlink)
        {
            // mTurnTime / 2 is integer division, so a 15 s turn gives 7 and the looping punch
            // starts after about 7 s. mCanBlink is cleared here, so the punch is set up once and
            // loops until it is stopped.
            if (mBlinkTimer >= mTurnTime / 2)
            {
                mCanBlink = false;
                iTween.PunchScale(ExclamationMark.gameObject, iTween.Hash("amount", new Vector3(0.5f, 0.5f, 0f), "time", 0.75f, "looptype", "loop"));
            }
            mBlinkTimer += Time.deltaTime;
        }   
    }

    void addListeners()
    {
        Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerReceivedCards += showCards;
        Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerRemoveCards += hideCards;
        Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerActionNeeded += showExclamation;
        Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerFolded += showFold;
    }

    void removeListeners()
    {
        // Skips unsubscribing if the handler singleton or this view's events are gone, but still
        // stops any pulse.
        if (Singleton<PokerEventHandler>.HasInstance() && Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId) != null)
        {
            Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerReceivedCards -= showCards;
            Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerRemoveCards -= hideCards;
            Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerActionNeeded -= showExclamation;
			Singleton<PokerEventHandler>.Instance.GetPokerEventsWithViewId(ButtonId).OnPlayerFolded -= showFold;
        }

        mCanBlink = false;
        iTween.Stop(ExclamationMark.gameObject);
        this.transform.localScale = Vector3.one;
    }
}
