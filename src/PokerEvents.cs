/*
 * Event hub that lets UI, lobby, connection and table gameplay code talk without referencing each
 * other. Each public event is paired with a method that raises it, passing the method's arguments
 * through unchanged. Callers invoke the methods, and subscribers attach with += and detach with
 * -=. The class holds no state beyond these delegate lists and queues nothing, so a raise with no
 * subscribers is simply dropped. Handlers run synchronously on the caller's thread in subscription
 * order, and an exception from one stops later handlers and reaches the caller.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.Serialization.Formatters.Binary;
using com.norvira.gop_tt.communications.smartfox.services;

/// <summary>
/// Basic class for our callback events.
/// </summary>
public class PokerEvents
{
    /// <summary>
    /// Carries an int action code and an amount. PlayerAction defaults the amount to 0, so actions
    /// raised without an amount arrive with 0.
    /// </summary>
    public event Action<int, long> OnPlayerAction;
    public event Action<bool> OnCallAnyPreSelect;
    public event Action<bool> OnCheckFoldPreselect;
    public event Action OnHideCurrentGui;
    public event Action OnShowPlayerCards;
    public event Action OnHidePlayerCards;
    public event Action OnLeaveRoom;
    public event Action OnConsumableActivated;
    public event Action<long, int> OnSelectBuyinPopupPlayEvent;
    public event Action OnSelectBuyinPopupClosedEvent;
    public event Action<ChatMessageData> OnChatMessageSend;
    public event Action<string> OnFreeChatMessageSend;
    public event Action OnConsumableUpdate;
    public event Action OnSitNGoPlay;
    public event Action OnSitNGoExit;
    public event Action OnSpinAndPlayExit;
    public event Action<long> OnSpinAndPlayPlay;
    public event Action<string> OnSaloonInfoPopupClosed;
    public event Action<int, string, Vector2> OnShowContextMenu;
    public event Action OnRetrySmartfoxConnection;
    public event Action<float> OnSfResponseTimeReport;
    /// <summary>
    /// Carries the connection state enum from BaseClientServerServiceComponent.
    /// ReportSfStatusReport forwards it to listeners as is.
    /// </summary>
    public event Action<BaseClientServerServiceComponent.ConnectionState> OnSfStatusReport;

    public void ReportSfStatusReport(BaseClientServerServiceComponent.ConnectionState state)
    {
        // A field-like event is null while no handler is attached, and invoking it then would
        // throw NullReferenceException. Every raise method in this class uses the same null check
        // before invoking.
        if (OnSfStatusReport != null)
            OnSfStatusReport(state);
    }
    public void ReportSfResponseTime(float value)
    {
        if (OnSfResponseTimeReport != null)
            OnSfResponseTimeReport(value);
    }
    public void RetrySmartfoxConnection()
    {
        if (OnRetrySmartfoxConnection != null)
            OnRetrySmartfoxConnection();
    }
    public void SpinAndPlayExit()
    {
        if (OnSpinAndPlayExit != null)
            OnSpinAndPlayExit();
    }
    public void SpinAndPlayPlay(long buyin)
    {
        if (OnSpinAndPlayPlay != null)
            OnSpinAndPlayPlay(buyin);
    }
    public void SitNGoExit()
    {
        if (OnSitNGoExit != null)
            OnSitNGoExit();
    }
    public void SitNGoPlay()
    {
        if (OnSitNGoPlay != null)
            OnSitNGoPlay();
    }
    public void SaloonInfoPopupClosed(string action)
    {
        if (OnSaloonInfoPopupClosed != null)
            OnSaloonInfoPopupClosed(action);
    }
    /// <summary>
    /// Forwards the user id, nickname and screen-space position together, so listeners get
    /// everything they need to place and fill the menu from one call.
    /// </summary>
    public void ShowContextMenu(int userId, string nickName, Vector2 position)
    {
        if (OnShowContextMenu != null)
            OnShowContextMenu(userId, nickName, position);
    }

    /// <summary>
    /// Because of the default, PlayerAction(2) raises OnPlayerAction with (2, 0). Only callers that
    /// pass _raiseAmount set a non-zero amount.
    /// </summary>
    public void PlayerAction(int _action, long _raiseAmount = 0)
    {
        if (OnPlayerAction != null)
            OnPlayerAction(_action, _raiseAmount);
    }
    public void HideCurrentGui()
    {
        if (OnHideCurrentGui != null)
            OnHideCurrentGui();
    }
    public void CallAnyPreSelect(bool _checked)
    {
        if (OnCallAnyPreSelect != null)
            OnCallAnyPreSelect(_checked);
    }
    public void CheckFoldPreselect(bool _checked)
    {
        if (OnCheckFoldPreselect != null)
            OnCheckFoldPreselect(_checked);
    }
    public void HidePlayerCards()
    {
        if (OnHidePlayerCards != null)
            OnHidePlayerCards();
    }
    public void ShowPlayerCards()
    {
        if (OnShowPlayerCards != null)
            OnShowPlayerCards();
    }

    /// <summary>
    /// The ChatMessageData instance is handed to listeners as is. FreeChatMessageSend is the
    /// separate path for plain string messages.
    /// </summary>
    public void ChatMessageSend(ChatMessageData _messageData)
    {
        if (OnChatMessageSend != null)
            OnChatMessageSend(_messageData);
    }

    public void FreeChatMessageSend(string message)
    {
        if (OnFreeChatMessageSend != null)
            OnFreeChatMessageSend(message);
    }
    public void LeaveRoom()
    {
        if (OnLeaveRoom != null)
            OnLeaveRoom();
    }
    public void ConsumableActivated()
    {
        if (OnConsumableActivated != null)
            OnConsumableActivated();
    }
    /// <summary>
    /// The method and the event cannot share a name in C#, so the event carries the Event suffix
    /// even though the method has the On prefix. arg1 and arg2 reach listeners in the same order.
    /// </summary>
    public void OnSelectBuyinPopupPlay(long arg1, int arg2)
    {
        if (OnSelectBuyinPopupPlayEvent != null)
            OnSelectBuyinPopupPlayEvent(arg1, arg2);
    }
    /// <summary>
    /// Raises OnSelectBuyinPopupClosedEvent and takes no arguments, the same naming split as the
    /// play method above.
    /// </summary>
    public void OnSelectBuyinPopupClosed()
    {
        if (OnSelectBuyinPopupClosedEvent != null)
            OnSelectBuyinPopupClosedEvent();
    }
    public void ConsumableUpdate()
    {
        if (OnConsumableUpdate != null)
            OnConsumableUpdate();
    }

    #region Gameplay Events

    /// <summary>
    /// The bet label events take the player index first so listeners can pick the seat's label.
    /// ShowBetLabel also passes the Transform that the label should follow.
    /// </summary>
    public event Action<int, long, Transform> OnShowBetLabel;
    public event Action<int, long> OnUpdateBetLabel;
    public event Action<int> OnHideBetLabel;
    public event Action<long> OnAddToPotLabel;
    /// <summary>
    /// Carries a world position. DealerDealCard raises it once per call, and DealerDealDone is a
    /// separate event for marking completion.
    /// </summary>
    public event Action<Vector3> OnDealerDealCard;
    public event Action OnDealerDealDone;
    public event Action OnDealerSwipeCards;
    public event Action<int, string> OnSetBetLabelColor;
    /// <summary>
    /// List is a reference type, so every handler receives the caller's own list. A change made by
    /// one handler is visible to later handlers and to the caller.
    /// </summary>
    public event Action<List<PokerCard>> OnPlayerReceivedCards;
    public event Action<bool, int> OnPlayerActionNeeded;
    public event Action<bool> OnPlayerFolded;
    public event Action OnPlayerRemoveCards;

    public void ShowBetLabel(int _playerIndex, long _amount, Transform _followObject)
    {
        if (OnShowBetLabel != null)
            OnShowBetLabel(_playerIndex, _amount, _followObject);
    }
    public void UpdateBetLabel(int _playerIndex, long _amount)
    {
        if (OnUpdateBetLabel != null)
            OnUpdateBetLabel(_playerIndex, _amount);
    }
    public void HideBetLabel(int _playerIndex)
    {
        if (OnHideBetLabel != null)
            OnHideBetLabel(_playerIndex);
    }
    public void SetBetLabelColor(int _playerIndex, string _type)
    {
        if (OnSetBetLabelColor != null)
            OnSetBetLabelColor(_playerIndex, _type);
    }
    public void AddToPotLabel(long _amount)
    {
        if (OnAddToPotLabel != null)
            OnAddToPotLabel(_amount);
    }
    public void DealerDealCard(Vector3 _targetPos)
    {
        if (OnDealerDealCard != null)
            OnDealerDealCard(_targetPos);
    }
    public void DealerDealDone()
    {
        if (OnDealerDealDone != null)
            OnDealerDealDone();
    }
    public void DealerSwipeCards()
    {
        if (OnDealerSwipeCards != null)
            OnDealerSwipeCards();
    }
    public void PlayerReceivedCards(List<PokerCard> _cards)
    {
        if (OnPlayerReceivedCards != null)
            OnPlayerReceivedCards(_cards);
    }
    /// <summary>
    /// _turnTime defaults to 0, so PlayerActionNeeded(false) raises OnPlayerActionNeeded with
    /// (false, 0). Callers that need a timer pass the turn time explicitly.
    /// </summary>
    public void PlayerActionNeeded(bool _toggle, int _turnTime = 0)
    {
        if (OnPlayerActionNeeded != null)
            OnPlayerActionNeeded(_toggle, _turnTime);
    }
    public void PlayerFolded(bool _toggle)
    {
        if (OnPlayerFolded != null)
            OnPlayerFolded(_toggle);
    }
    public void PlayerRemoveCards()
    {
        if (OnPlayerRemoveCards != null)
            OnPlayerRemoveCards();
    }
    #endregion

}
