/*
 * Maps a player's chip count to a status tier, using an ascending threshold table, and an elite
 * flag overrides chips entirely. Chip changes reported by UserGameInfo trigger a recompute unless
 * poker is being played. The recompute stores the result in currentStatus and raises
 * OnPlayerStatusChanged with whether the level rose. Elite raises the event on every recompute;
 * other tiers raise it only when the tier name changes.
 */
using System;

using System.Collections.Generic;
using UnityEngine;

public class PlayerStatusInfo {

	public string statusName = string.Empty;
	public long chipsHt = 0;
	public string titleAssetName = string.Empty;
	public int statusLevel = 0;

	public PlayerStatusInfo(long _chipsHt = 0, string _titleAssetName = "", string _statusName = "", int _statusLevel = 0){
		chipsHt = _chipsHt;
		titleAssetName = _titleAssetName;
		statusName = _statusName;
		statusLevel = _statusLevel;
	}

}

public class PlayerStatusController : Singleton<PlayerStatusController> {

	public const string STATUS_ELITE = "elite";
	public const string STATUS_VIP_PLUS = "vip_plus";
	public const string STATUS_VIP = "vip";
	public const string STATUS_SHARK = "shark";
	public const string STATUS_HIGHROLLER = "highroler";
	public const string STATUS_NONE = "none";
	/// <summary>
	/// Must stay sorted by ascending chipsHt, because GetPlayerStatus keeps the last entry whose
	/// threshold is met.
	/// </summary>
	List<PlayerStatusInfo> playerStatusConfig = new List<PlayerStatusInfo> (){
		new PlayerStatusInfo(0, string.Empty, STATUS_NONE, 0),		//none
		new PlayerStatusInfo(500000, "status_shark01", STATUS_SHARK, 1),		//shark
		new PlayerStatusInfo(5000000, "status_highroller01", STATUS_HIGHROLLER, 2),		//highroler
		new PlayerStatusInfo(100000000, "status_vip01", STATUS_VIP, 3),		//vip
		new PlayerStatusInfo(1000000000, "status_vipplus", STATUS_VIP_PLUS, 4),	//vip plus
	};

	PlayerStatusInfo currentStatus;

	public Action<PlayerStatusInfo, bool> OnPlayerStatusChanged;

	private void Awake(){
		UserGameInfo.Instance.OnChipsChangedWithDifference += OnChipsChanged;
	}

	public void OnChipsChanged(long diff){
		// if playing poker, the update to player status happens after poker ends
		if (PokerGamesController.Instance.playingPoker)
			return;
		
		CheckPlayerStatusChanged ();
	}


	/// <summary>
	/// Example: 6,000,000 chips meets none, shark and highroller (5,000,000) but not vip, so the
	/// loop ends on highroller. The 0 threshold on the first entry plus the clamp below means a
	/// non-elite result is never null.
	/// </summary>
	public PlayerStatusInfo GetPlayerStatus(long chips, bool isElite){
		
		if (isElite) {
			// A fresh instance is built on each call; level 5 is above every level in the table,
			// so elite ranks highest.
			return new PlayerStatusInfo(1000000000, "status_elite", STATUS_ELITE, 5);		//elite is same as vip plus
		}

		if (chips < 0) {
			chips = 0;
		}

		PlayerStatusInfo playerStatus = null;
		for (int i = 0; i < playerStatusConfig.Count; i++) {
			var status = playerStatusConfig [i];
			if (chips >= status.chipsHt)
				playerStatus = status;
		}


		return playerStatus;
	}

	/// <summary>
	/// Returns null when no table entry matches; "elite" is not in the table, so it also gives
	/// null.
	/// </summary>
	public PlayerStatusInfo GetPlayerStatus(string name){
		PlayerStatusInfo playerStatus = null;
		for (int i = 0; i < playerStatusConfig.Count; i++) {
			var status = playerStatusConfig [i];
			if (status.statusName == name)
				return status;
		}

		return playerStatus;
	}


	public PlayerStatusInfo CurrentStatus(){
		return currentStatus;
	}

	public void InitCurrentStatus(){
		var oldStatus = CurrentStatus();
		currentStatus = GetPlayerStatus(UserGameInfo.Instance.chips, UserGameInfo.Instance.isElite);

		// Elite fires the event with false on every call, even when the status was already elite.
		if (currentStatus.statusName == STATUS_ELITE) {

			if (OnPlayerStatusChanged != null)
				OnPlayerStatusChanged.Invoke (currentStatus, false);
		} else {

			// On the first call oldStatus is null, so the event fires with false because there is
			// no earlier level to compare.
			if ((oldStatus == null || oldStatus.statusName != CurrentStatus ().statusName)) {

				bool isUpgradeSuccess = false;
				if (oldStatus != null)
					isUpgradeSuccess = CurrentStatus ().statusLevel > oldStatus.statusLevel;
				if (OnPlayerStatusChanged != null)
					OnPlayerStatusChanged (CurrentStatus (), isUpgradeSuccess);
			}
		}

	}

	/// <summary>
	/// Passes true as the upgrade flag but leaves currentStatus unchanged.
	/// </summary>
	public void TriggerEliteStatus(){
		if (OnPlayerStatusChanged != null)
			OnPlayerStatusChanged.Invoke (GetPlayerStatus(0, true), true);
	}

	public void CheckPlayerStatusChanged(){
		InitCurrentStatus ();

	}


}
