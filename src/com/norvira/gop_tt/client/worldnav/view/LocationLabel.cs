/*
 * Drives one world-map location label. SetLocation wires the event handlers once, stores the
 * location and calls updateLabel. updateLabel hides every optional widget, fills the name and type
 * text, shows either a locked state or a per-type buy-in display, then resizes the background to
 * fit. updateLabel runs again when the timer reaches zero, when big-win data changes (big-win
 * locations only), when the language changes while the label is visible, and through UpdateAcces.
 * Focus events toggle a pulsing outline, and a press reaches OnSelected at most once until the
 * next non-null focus event.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using System.Collections.Generic;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.unity.assets;
using com.norvira.gop_tt.client.worldnav.controller;

namespace com.norvira.gop_tt.client.worldnav.view {
		public class LocationLabel : MonoBehaviour {

				public UISprite BackgroundSprite;
				public UISprite IconSprite;
				public UITexture IconTexture;
				
				public UISprite OutlineSprite;
				public UISprite LockSprite;

				public UISprite ContinueSprite;
				
				public UILabel LocNameLabel;
				public UILabel LocTypeLabel;
				public UILabel LocBuyinLabel;
				public UILabel LocTimer;
				
				public GameObject LeaderboardButton;
				
				private Location mLocation;
				private LocationTimer mTimerScript;

				/// <summary>
				/// Lower bound on the timer width used when sizing a big-win background; a narrower
				/// timer still counts as this wide.
				/// </summary>
				private int mMinTimerWidth = 108;
				private bool mComingSoon;
				
				private bool mHasFocus;
				/// <summary>
				/// Set by LabelPressed to block repeat selections; any non-null focus event clears
				/// it.
				/// </summary>
				private bool mClicked;

				/// <summary>
				/// Guards init so repeated SetLocation calls do not add duplicate event handlers.
				/// </summary>
				private bool mInited;

				/// <summary>
				/// Receives the location cast to AreaLocation; the explicit cast throws if the
				/// stored location is not one.
				/// </summary>
				public Action<AreaLocation> OnSelected;
				
				/// <summary>
				/// LocTimer must carry a LocationTimer, because the OnTimeZero subscription needs
				/// the component that GetComponent returns.
				/// </summary>
				private void init()
				{
						if(mInited) return;
					
						mTimerScript = LocTimer.GetComponent<LocationTimer>();
						mTimerScript.OnTimeZero += updateLabel;
	
						Singleton<BigWinEventController>.Instance.OnBigWinDataUpdated += OnBigWinDataUpdated;
						
						Singleton<PlayerNavigationController>.Instance.OnFocusLocation += OnFocusUpdate;
						Singleton<UserGameInfo>.Instance.OnLanguageChanged += OnLanguageChanged;
					
						mInited = true;
				}
				
				public void SetLocation(Location _location)
				{
						init();
					
						mLocation = _location;
						updateLabel();
				}

				public void UpdateAcces()
				{
						updateLabel();
				}

				public bool ComingSoonCheck()
				{
						return mComingSoon;
				}

				/// <summary>
				/// resetLabel must run first, so widgets shown for a previous location type or
				/// focus state do not carry over.
				/// </summary>
				private void updateLabel()
				{
						resetLabel();
						
						LocNameLabel.text = Singleton<LocalizationController>.Instance.Localize(LocNameLabel, mLocation.languageKeyName); 
						LocTypeLabel.text = Singleton<LocalizationController>.Instance.Localize(LocTypeLabel, mLocation.pokerTemplate.languageKeyDescription);

						// An inaccessible location hides the whole label. Only the coming-soon and
						// maintenance flags show it again, with a lock and a status text in the
						// buy-in label; any other flag leaves it hidden.
						if(!mLocation.accessible) {
								NGUITools.SetActive(gameObject, false);
								if(mLocation.accessFlag == Location.ACCESS_FLAG.NO_ACCES_COMINGSOON) {
										LocBuyinLabel.text = Singleton<LocalizationController>.Instance.Localize(LocBuyinLabel, "worldmap_comingsoon");
										NGUITools.SetActive(gameObject, true);
										NGUITools.SetActive(LockSprite.gameObject, true);
										
								}
								else if(mLocation.accessFlag == Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE) {
										LocBuyinLabel.text = Singleton<LocalizationController>.Instance.Localize(LocBuyinLabel, "exceptionmaintenance_title");
										NGUITools.SetActive(gameObject, true);
										NGUITools.SetActive(LockSprite.gameObject, true);
								}
						}
						else {
								// Every accessible type starts with the sprite icon; sit-and-go
								// swaps it for a texture afterwards.
								NGUITools.SetActive(IconSprite.gameObject, true);
								
								// A type not listed here keeps only the icon sprite, and its
								// buy-in text is left unchanged.
								switch(mLocation.type)
								{
									case Location.LocationType.PUSH_OR_FOLD_SALOON:
								  		makePushOrFold();
										break;
										
									case Location.LocationType.CASHGAME_SALOON:
								  		makeCashGame();
										break;

									case Location.LocationType.HEADS_UP_SALOON:
								  		makeHeadsUp();
										break;

									case Location.LocationType.ROYAL_POKER_SALOON:
								  		makeRoyalPoker();
										break;

									case Location.LocationType.BIG_WIN_SALOON:
								  		makeBigWin();
										break;

						
									case Location.LocationType.SIT_N_GO_TOURNAMENT_SALOON:
								  		makeSitAndGo();
										break;
								}
						}

						// Sizing comes after the content because it reads the widths of the labels
						// just filled; the anchored timer and continue sprite are then refreshed
						// against the resized layout.
						setSize();
						LocTimer.UpdateAnchors();
						ContinueSprite.UpdateAnchors();
				}
				
				private void makeCashGame()
				{
						IconSprite.spriteName = "int_chip_poker";
						setBuyin();
		
						
				}

				private void makePushOrFold()
				{
						IconSprite.spriteName = "int_chip_pushorfold";
						setBuyin();
		
						
				}

				private void makeHeadsUp()
				{
						IconSprite.spriteName = "int_chip_headsup";
						setBuyin();
		
			
				}

				private void makeRoyalPoker()
				{
						IconSprite.spriteName = "int_chip_royal";
						setBuyin();
		
						
				}

				/// <summary>
				/// In the accessible case the first prize, short-formatted with a threshold of
				/// 1000, fills the entry text, and an asset-bundle texture named after the
				/// template's locationIcon replaces the sprite icon.
				/// </summary>
				private void makeSitAndGo()
				{
						if(mLocation.accessible) {
						
						List<string> param = new List<string>();
						param.Add(UITools.ShortFormatNumber((int)mLocation.getPrize(0), 1000));

						LocBuyinLabel.text = Singleton<LocalizationController>.Instance.Localize(LocBuyinLabel, "sitngoenter_first", param);
						LocBuyinLabel.color = new Color32(255, 205, 87, 255);
						LocBuyinLabel.fontSize = 38;
						
						IconTexture.mainTexture = AssetBundleController.GetAsset<Texture>(mLocation.pokerTemplate.locationIcon + "", "ex_assets/AreaUIElements/");
						NGUITools.SetActive(IconSprite.gameObject, false);
						NGUITools.SetActive(IconTexture.gameObject, true);
				}
						else {
								LocNameLabel.text = Singleton<LocalizationController>.Instance.Localize(LocNameLabel, mLocation.languageKeyName);
								LocBuyinLabel.text = "L" + mLocation.reqLevel.ToString();
						}
				}

				/// <summary>
				/// Shows the maximum buy-in by default. A positive current stack replaces that with
				/// the localized stack text, where the currency-formatted stack takes the place of
				/// "*", and also shows the outline and continue sprite.
				/// </summary>
				private void makeBigWin()
				{
						int id = Singleton<BigWinEventController>.Instance.GetBigWinId(mLocation.saloonId);
						long stack = Singleton<BigWinEventController>.Instance.GetBigWinCurrentStack(id);
						
						IconSprite.spriteName= "int_chip_bigwin";
						LocBuyinLabel.text = "$" + UITools.ShortFormatNumber(mLocation.maxBuyin, 1000);

						NGUITools.SetActive(LocTimer.gameObject, true);					

						if(stack > 0) {
								string stackText = Localization.Get("area_stack");	
								stackText = stackText.Replace("*", UITools.StringFormatCurrency(stack));
								LocBuyinLabel.text = stackText;
								
								NGUITools.SetActive(OutlineSprite.gameObject, true);
								NGUITools.SetActive(ContinueSprite.gameObject, true);
							
								LocTypeLabel.color = new Color32(229, 255, 0, 255);
					  }


						double startTime = Singleton<BigWinEventController>.Instance.GetStartTime(id);
						
						// Before the event's start time the timer is stopped and shows
						// starting-soon text. Otherwise it counts down the time left, and the
						// leaderboard button appears only if a start time is set (greater than
						// zero).
						if(Singleton<TimeManager>.Instance.getUnixTimeSeconds() < startTime) {
								mTimerScript.StopTimer(Localization.Get("area_startingsoon"));
						}
						else {
								mTimerScript.StarTimer(Singleton<BigWinEventController>.Instance.GetBigWinTimeLeft(id));
								
								if(startTime > 0) {
										NGUITools.SetActive(LeaderboardButton, true);
								}
						}
				}

				/// <summary>
				/// Chooses the text by comparing buy-ins: min below max gives a "$min - $max"
				/// range; equal buy-ins with a positive fee give "$min + $fee"; otherwise just
				/// "$min". Inaccessible locations leave the label untouched.
				/// </summary>
				private void setBuyin()
				{
						if(mLocation.accessible) {
								if(mLocation.minBuyin < mLocation.maxBuyin) {
								LocBuyinLabel.text = "$" + 
										UITools.ShortFormatNumber(mLocation.minBuyin, 1000) +
										" - $" +
										UITools.ShortFormatNumber(mLocation.maxBuyin, 1000);
								}
								else if(mLocation.fee > 0) {												
										LocBuyinLabel.text = "$" + 
												UITools.ShortFormatNumber(mLocation.minBuyin, 1000)
												+ " + $"
												+ UITools.ShortFormatNumber(mLocation.fee, 1000);
								}
								else {
										LocBuyinLabel.text = "$" + UITools.ShortFormatNumber(mLocation.minBuyin, 1000);
								}
						}
				}


				/// <summary>
				/// Worked example: a type label 200x30 and a buy-in label 150x40 give a width of
				/// 200 and a height of 70. For big-win with a 90-wide, 25-high timer, the timer
				/// counts as 108 wide, so 200 stays; the height becomes 95, and an active continue
				/// sprite makes it 135. The background is then 220x143.
				/// </summary>
				private void setSize()
				{
						int maxWidth = 0;
						int maxHeight = 0;
						
						if (LocTypeLabel.width > maxWidth) {
								maxWidth = LocTypeLabel.width;
						}
						
						maxHeight += LocTypeLabel.height; 
						
						if (LocBuyinLabel.width > maxWidth) {
								maxWidth = LocBuyinLabel.width;
						}
						
						maxHeight += LocBuyinLabel.height;
						
						if (mLocation.type == Location.LocationType.BIG_WIN_SALOON) {
								int minTimerWidth = mMinTimerWidth <= LocTimer.width ? LocTimer.width : mMinTimerWidth;
							
								if (minTimerWidth > maxWidth) {
										maxWidth = minTimerWidth;
								}
								maxHeight += LocTimer.height;

								if(NGUITools.GetActive(ContinueSprite.gameObject)) {
										maxHeight += 40;
								}
							
						}

						BackgroundSprite.width = maxWidth + 20;
						BackgroundSprite.height = maxHeight + 8;
				}

				private void resetLabel()
				{
						// Reactivates the root first, since the inaccessible path may have hidden
						// it on an earlier call.
						NGUITools.SetActive(gameObject, true);
						
						NGUITools.SetActive(LocTimer.gameObject, false);
            NGUITools.SetActive(LeaderboardButton, false);

						NGUITools.SetActive(OutlineSprite.gameObject, false);
						NGUITools.SetActive(IconSprite.gameObject, false);
						NGUITools.SetActive(IconTexture.gameObject, false);
						NGUITools.SetActive(LockSprite.gameObject, false);
						NGUITools.SetActive(ContinueSprite.gameObject, false);

						NGUITools.SetActive(LeaderboardButton, false);

						LocBuyinLabel.color = new Color32(255, 255, 255, 255);
						LocTypeLabel.color = new Color32(255, 255, 255, 255);
				}

				#region EVENTS
				private void OnBigWinDataUpdated()
				{
						if(mLocation.type != Location.LocationType.BIG_WIN_SALOON) return;
						
						updateLabel();
				}

				/// <summary>
				/// A null location is ignored without clearing mClicked, while any other focus
				/// event re-enables pressing, even one for a different location. A matching uid
				/// toggles focus, so a second focus event for the same location turns the outline
				/// off again.
				/// </summary>
				private void OnFocusUpdate(Location _loc)
				{
						if(_loc == null) return;

						mClicked = false;

						if(mLocation == null) return;

						if(mLocation.uid == _loc.uid) {

								if(!mHasFocus) {
										LocTypeLabel.color = new Color32(216, 236, 17, 255);										NGUITools.SetActive(OutlineSprite.gameObject, true);
										
										// Fades the outline's alpha to zero over one second and
										// back, looping forever until HOTween.Kill stops it on
										// unfocus.
										HOTween.To(OutlineSprite, 1, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0f))
																												 .Ease(EaseType.Linear)
																												 .Loops(-1, LoopType.Yoyo));

										
										mHasFocus = true;
								}
								else {
										NGUITools.SetActive(OutlineSprite.gameObject, false);
										
										LocTypeLabel.color = new Color32(255, 255, 255, 255);
																												
										HOTween.Kill(OutlineSprite);

										mHasFocus = false;
								}
						}
				}
				
				private void OnLanguageChanged()
				{
						if(!NGUITools.GetActive(gameObject)) return;
						
						updateLabel();
				}
				#endregion
				
				#region Main Button Callback
				public void LabelPressed()
				{
						if(mClicked) return;
						
						mClicked = true;

						if(OnSelected != null) OnSelected((AreaLocation)mLocation);
		
				}
				#endregion
				
				#region Leaderboard Callback
				public void LeaderboardButtonPressed()
						{
						int id = Singleton<BigWinEventController>.Instance.GetBigWinId(mLocation.saloonId);
						bool eventEnded =!Singleton<BigWinEventController>.Instance.GetBigWinActive(id);
						
						// True when the user's level is below the requirement; full access
						// overrides this to false.
						bool reqLevel = Singleton<UserGameInfo>.Instance.level < mLocation.reqLevel;

						if(mLocation.accessFlag == Location.ACCESS_FLAG.FULL_ACCESS) reqLevel = false;

						Singleton<TopBarController>.Instance.OnOpenLeaderBoardPopup(id, reqLevel, eventEnded, false, false);
				}
				#endregion

				void OnDestroy() {
						mTimerScript.OnTimeZero -= updateLabel;
						
						// Each singleton is checked with HasInstance before unsubscribing, so
						// teardown never reaches an instance that no longer exists.
						if(Singleton<BigWinEventController>.HasInstance()) {
								Singleton<BigWinEventController>.Instance.OnBigWinDataUpdated -= OnBigWinDataUpdated;
						}
						if(Singleton<PlayerNavigationController>.HasInstance()) {
								Singleton<PlayerNavigationController>.Instance.OnFocusLocation -= OnFocusUpdate;
						}
						if(Singleton<UserGameInfo>.HasInstance()) {
								Singleton<UserGameInfo>.Instance.OnLanguageChanged -= OnLanguageChanged;
						}
				}
		}
}
