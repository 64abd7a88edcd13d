using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.norvira.gop_tt.communications.api;
using com.norvira.gop_tt.communications.api.services;
using com.norvira.gop_tt.client.worldnav.model;
using com.norvira.gop_tt.client.worldnav.view;

namespace com.norvira.gop_tt.client.worldnav.controller
{
	/// <summary>
	/// Takes the player from the login screen to the world: logs in (guest, Facebook or e-mail),
	/// loads the game and world data, then shows the world map. Choosing an area opens its map, and
	/// choosing a saloon starts a poker or blackjack game. When all games end the player is back on
	/// the map, unless another game was queued to join.
	/// </summary>
	public class PlayerNavigationController : Singleton<PlayerNavigationController>
	{
		public enum STATE { NONE, LOGIN, LOAD_GAME, WORLD_MAP, AREA_MAP, POKER, BLACKJACK }

		public const string GUEST_PROVIDER = "device";
		public const string EMAIL_PROVIDER = "orange";
		public const string FACEBOOK_PROVIDER = "facebook";

		private static STATE mState = STATE.NONE;
		private static NavData mData;
		private static List<JSONObject> mPlayerStates = new List<JSONObject>();

		/// <summary>The scene's world map; found when the world is entered.</summary>
		public static WorldMapComponent worldMap;

		/// <summary>The saloon chosen last, or the one a game was started in.</summary>
		public static Location selectedLocation;

		/// <summary>
		/// The world data. The saloon states given to setPlayerStates (which may come first) are
		/// applied whenever it is set.
		/// </summary>
		public static NavData data
		{
			get { return mData; }
			set { mData = value; ApplyPlayerStates(); }
		}

		public static STATE GetState() { return mState; }

		public LoadingAndLoginComponent loadingAndLoginComponent;
		public AreaHolderComponent areaHolder;
		public Area selectedArea;

		/// <summary>Raised when a saloon is chosen, and again when its games end (labels toggle focus).</summary>
		public event Action<Location> OnFocusLocation;

		private string mLoginProvider;

		/// <summary>The login screen is looked up at once: RS_Login reads it right after creating this.</summary>
		private void Awake()
		{
			if (loadingAndLoginComponent == null)
				loadingAndLoginComponent = System.Linq.Enumerable.FirstOrDefault(Resources.FindObjectsOfTypeAll<LoadingAndLoginComponent>());
		}

		private void Start()
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnFriendsGameReceived += OnFriendsGameReceived;
			Singleton<ExternalCommunicator>.Instance.pokerService.OnPlayGameNow += OnPlayNow;
			Singleton<ExternalCommunicator>.Instance.errorService.OnErrorReceived += OnError;
			Singleton<UserInfoDataProccessor>.Instance.OnGameDataLoadComplete += OnGameDataLoaded;
			Singleton<PokerGamesController>.Instance.OnAllGameSessionsEnded += OnAllGameSessionsEnded;
			Singleton<BlackjackGamesController>.Instance.OnAllGameSessionsEnded += OnAllGameSessionsEnded;

			// The login screen's e-mail and language buttons already open popups.
			Singleton<PopupManager>.Instance.Init();
			ShowLogin();
		}

		#region Login and loading

		/// <summary>
		/// Shows the login buttons, or logs straight in with the provider saved at the last login
		/// (Facebook, or e-mail with its saved credentials).
		/// </summary>
		private void ShowLogin()
		{
			mState = STATE.LOGIN;
			Singleton<UserInfoDataProccessor>.Instance.loadingState = UserInfoDataProccessor.status.AUTHENTICATING;

			loadingAndLoginComponent.OnPlaySelected = PlaySelected;
			loadingAndLoginComponent.OnFbSelected = FacebookSelected;
			loadingAndLoginComponent.OnEmailSelected = EmailSelected;
			loadingAndLoginComponent.OnLoadingDone = EnterWorld;

			JSONObject general = Singleton<UserGameInfo>.Instance.getUserData("general", false);
			string lastLogin = general.HasField("lastlogin") ? general["lastlogin"].str : string.Empty;

			if (lastLogin == FACEBOOK_PROVIDER)
				FacebookSelected();
			else if (lastLogin == EMAIL_PROVIDER && PlayerPrefs.HasKey("email_credentials"))
				Login(PlayerPrefs.GetString("email_credentials"), EMAIL_PROVIDER);
			else
				loadingAndLoginComponent.showLoginButtons();
		}

		private void PlaySelected()
		{
			Login(string.Empty, GUEST_PROVIDER);
		}

		private void EmailSelected()
		{
			Singleton<ConnectAccountController>.Instance.OnLoginComplete += EmailEntered;
			Singleton<ConnectAccountController>.Instance.OpenEmailLogin();
		}

		/// <summary>Credentials come as "email:password", the e-mail provider's token.</summary>
		private void EmailEntered(string credentials)
		{
			Singleton<ConnectAccountController>.Instance.OnLoginComplete -= EmailEntered;
			Singleton<PopupManager>.Instance.ClosePopup("LoginOrRegisterPopup");
			Login(credentials, EMAIL_PROVIDER);
		}

		/// <summary>One login at a time, and only from the login screen.</summary>
		private void Login(string providerToken, string provider)
		{
			if (mState != STATE.LOGIN || mLoginProvider != null)
				return;

			mLoginProvider = provider;
			loadingAndLoginComponent.showLoadingGameWithChip();
			Singleton<ExternalCommunicator>.Instance.userService.OnUserLoggedIn += OnUserLoggedIn;
			Singleton<ExternalCommunicator>.Instance.userService.DoLogin(providerToken, provider, Singleton<UserGameInfo>.Instance.deviceId, false, new JSONObject("[]"), Singleton<PushWooshHandler>.Instance.getPushToken());
		}

		private void OnUserLoggedIn(JSONObject data)
		{
			Singleton<ExternalCommunicator>.Instance.userService.OnUserLoggedIn -= OnUserLoggedIn;

			// The e-mail login is remembered (provider and credentials) for the next start.
			if (mLoginProvider == EMAIL_PROVIDER)
				Singleton<ConnectAccountController>.Instance.SaveLastLogin();

			UserInfoDataProccessor.InitialiseUserData(data);
			LoadGame();
		}

		/// <summary>UserFacebookAuthentication logs in to the game itself and reports OnComplete.</summary>
		private void FacebookSelected()
		{
			if (mState != STATE.LOGIN || mLoginProvider != null)
				return;

			mLoginProvider = FACEBOOK_PROVIDER;
			loadingAndLoginComponent.showLoadingGameWithChip();
			Singleton<UserFacebookAuthentication>.Instance.OnComplete += OnFacebookLoggedIn;
			Singleton<UserFacebookAuthentication>.Instance.OnFacebookError += OnFacebookFailed;
			Singleton<UserFacebookAuthentication>.Instance.Authenticate(false);
		}

		private void OnFacebookLoggedIn()
		{
			StopFacebookLogin();
			LoadGame();
		}

		private void OnFacebookFailed(string error)
		{
			StopFacebookLogin();
			LoginFailed();
		}

		private void StopFacebookLogin()
		{
			Singleton<UserFacebookAuthentication>.Instance.OnComplete -= OnFacebookLoggedIn;
			Singleton<UserFacebookAuthentication>.Instance.OnFacebookError -= OnFacebookFailed;
		}

		/// <summary>A server error during a login (e.g. wrong e-mail or password) returns to the buttons.</summary>
		private void OnError(ErrorMessageObject error)
		{
			if (mState != STATE.LOGIN || mLoginProvider == null || mLoginProvider == FACEBOOK_PROVIDER)
				return;

			Singleton<ExternalCommunicator>.Instance.userService.OnUserLoggedIn -= OnUserLoggedIn;
			LoginFailed();
		}

		private void LoginFailed()
		{
			mLoginProvider = null;
			loadingAndLoginComponent.showLoginButtons();
		}

		/// <summary>Game data, items, then the world data; UserInfoDataProccessor reports the end.</summary>
		private void LoadGame()
		{
			mState = STATE.LOAD_GAME;
			mLoginProvider = null;
			// The bar is made while the data loads, so its Start (which hides the optional buttons) has run when
			// EnterWorld starts it.
			Singleton<TopBarController>.Instance.InitTopbar();
			Singleton<UserInfoDataProccessor>.Instance.InitiateDataLoading(Singleton<AnalyticsHandler>.Instance.getEngagementData(), Localization.language);
		}

		/// <summary>
		/// The world's scene comes with its data: every area map of the area strip gets its area
		/// now, so its buildings have their locations before they start, and the strip's other
		/// pages (reached by dragging or the quick navigation) work too.
		/// </summary>
		private void OnGameDataLoaded()
		{
			if (mData == null)
				return;
			Debug.Log("World data loaded: " + mData.regions.Length + " region(s), " + AllAreas().Count + " area(s), " + AllLocations().Count() + " location(s).");
			foreach (AreaMapComponent map in FindObjectsOfType<AreaMapComponent>())
				SetUpAreaMap(map, AllAreas().Find(a => a.uid == map.uid));
		}

		/// <summary>
		/// Called by the login screen once its bar is full and the data is in: hides it and shows the
		/// world map, or with instantPoker goes straight to the last saloon.
		/// </summary>
		private void EnterWorld()
		{
			loadingAndLoginComponent.IsFakeLoadingDone = true;
			NGUITools.SetActive(loadingAndLoginComponent.gameObject, false);
			mState = STATE.WORLD_MAP;

			Singleton<UnlockedFeatureController>.Instance.Init();
			Singleton<HintsController>.Instance.Init();
			Singleton<TopBarController>.Instance.StartTopbar();
			Singleton<HintsController>.Instance.StartTutorial();
			Singleton<ReferralController>.Instance.Init();
			Singleton<PromoMessageController>.Instance.Init();

			if (areaHolder == null)
				areaHolder = FindObjectOfType<AreaHolderComponent>();
			if (areaHolder != null)
				areaHolder.ToggleDragCollider(false); // the area strip is dragged only while an area map shows
			if (worldMap == null)
				worldMap = FindObjectOfType<WorldMapComponent>();
			if (worldMap != null)
			{
				worldMap.OnAreaSelected += HandleRegionAreaSelected;
				worldMap.OnRegionLocationSelected += HandleLocationSelected;
				worldMap.OnAreaLocationSelected += HandleLocationSelected;
				worldMap.instantVisible = true;
			}

			string lastSaloon = Singleton<UserGameInfo>.Instance.lastSaloonJoined;
			if (Singleton<YConfig>.Instance.Config.instantPoker && GetLocationByUid(lastSaloon) != null)
				OpenPokerSaloon(lastSaloon);
		}

		#endregion

		#region World and area maps

		/// <summary>Opens an area's map and focuses the area on the area strip.</summary>
		public void HandleRegionAreaSelected(Area area)
		{
			if (area == null)
				return;

			mState = STATE.AREA_MAP;
			if (worldMap != null)
				worldMap.visible = false;

			foreach (AreaMapComponent map in FindObjectsOfType<AreaMapComponent>())
			{
				if (map.uid != area.uid)
					continue;
				SetUpAreaMap(map, area);
				map.SetAnimations(true);
			}

			int position = AllAreas().IndexOf(area);
			if (areaHolder != null)
			{
				areaHolder.ToggleDragCollider(true);
				// Each area page is 1920 wide; the collider is only set up on the first call.
				areaHolder.SetDragCollider(1920f, AllAreas().Count, position);
				areaHolder.NavigateToArea(position);
			}
			else
			{
				SetFocusOnArea(position, "AreaSelected");
			}
		}

		/// <summary>Gives an area map its area, once, and listens to its saloons and back button.</summary>
		private void SetUpAreaMap(AreaMapComponent map, Area area)
		{
			if (area == null)
				return;
			if (map.area == null)
				map.area = area;
			map.OnLocationSelected -= HandleLocationSelected;
			map.OnLocationSelected += HandleLocationSelected;
			map.OnBackPressed -= HandleOnAreaMapBackButtonPressed;
			map.OnBackPressed += HandleOnAreaMapBackButtonPressed;
		}

		/// <summary>Moves to the area with this orderId (the quick navigation arrows).</summary>
		public void NavigateToArea(int orderId, string source)
		{
			int position = AllAreas().FindIndex(a => a.orderId == orderId);
			if (position < 0)
				return;

			if (areaHolder != null)
				areaHolder.NavigateToArea(position);
			else
				SetFocusOnArea(position, source);
		}

		/// <summary>
		/// Makes the area at this position of the area strip (areas ordered by orderId) the selected
		/// one and sets up the quick navigation arrows for its neighbours.
		/// </summary>
		public void SetFocusOnArea(int position, string source)
		{
			List<Area> areas = AllAreas();
			if (position < 0 || position >= areas.Count)
				return;

			selectedArea = areas[position];
			Singleton<UserGameInfo>.Instance.lastAreaJoined = selectedArea.uid;
			Singleton<TopBarController>.Instance.ShowQuickNavButton(true, position > 0, position < areas.Count - 1, selectedArea);
			Singleton<AnalyticsHandler>.Instance.DeltaUIEvent("AreaNavigation", "FocusOnArea", source, selectedArea.uid);
		}

		public void HandleOnAreaMapBackButtonPressed()
		{
			if (mState != STATE.AREA_MAP)
				return;

			mState = STATE.WORLD_MAP;
			selectedArea = null;
			Singleton<TopBarController>.Instance.ShowQuickNavButton(false, false, false, null);
			if (areaHolder != null)
				areaHolder.ToggleDragCollider(false);
			if (worldMap != null)
				worldMap.visible = true;
		}

		/// <summary>
		/// A saloon chosen on a map: a store opens the shop, blackjack its table, anything else the
		/// poker flow (which shows the saloon info and the unlock for a locked one). Saloons in
		/// maintenance show the closed notice; coming soon ones do nothing.
		/// </summary>
		private void HandleLocationSelected(Location location)
		{
			location.checkLocationAccess();
			if (location.accessFlag == Location.ACCESS_FLAG.NO_ACCES_COMINGSOON)
				return;
			if (location.accessFlag == Location.ACCESS_FLAG.NO_ACCES_MAINTENANCE)
			{
				Singleton<TopBarController>.Instance.OpenSaloonClosedPopup();
				return;
			}

			selectedLocation = location;
			if (OnFocusLocation != null)
				OnFocusLocation(location);

			switch (location.type)
			{
				case Location.LocationType.STORE:
					Singleton<ShopController>.Instance.OpenShop(Singleton<ShopController>.Instance.GetAreaShopCategories());
					break;
				case Location.LocationType.BLACKJACK_SALOON:
					StartBlackjack(location, string.Empty);
					break;
				default:
					OpenPokerSaloon(location.uid);
					break;
			}
		}

		private void HandleLocationSelected(RegionLocation location) { HandleLocationSelected((Location)location); }

		private void HandleLocationSelected(AreaLocation location) { HandleLocationSelected((Location)location); }

		#endregion

		#region Games

		/// <summary>Starts the poker flow (saloon info, buy-in, then the join call) for a saloon uid.</summary>
		public void OpenPokerSaloon(string uid)
		{
			Location location = GetLocationByUid(uid);
			if (location == null)
			{
				Debug.LogWarning("No location with uid " + uid);
				return;
			}

			selectedLocation = location;
			Singleton<UserGameInfo>.Instance.lastSaloonJoined = uid;
			mState = STATE.POKER;
			Singleton<PokerGamesController>.Instance.StartPokerGame(string.Empty, uid, false, 0);
		}

		/// <summary>Starts a game at a saloon given by saloonId, in a given game when gameId is set.</summary>
		public void PreSelectGameAndLoadPoker(int saloonId, string gameId = "")
		{
			Location location = GetLocationByUid(GetLocationIdBySaloonId(saloonId));
			if (location == null)
			{
				Debug.LogWarning("No location with saloonId " + saloonId);
				return;
			}

			selectedLocation = location;
			if (location.type == Location.LocationType.BLACKJACK_SALOON)
			{
				StartBlackjack(location, gameId);
				return;
			}

			mState = STATE.POKER;
			Singleton<UserGameInfo>.Instance.lastSaloonJoined = location.uid;
			Singleton<PokerGamesController>.Instance.StartPokerGame(gameId, location.uid, false, 0);
		}

		private void StartBlackjack(Location location, string gameId)
		{
			mState = STATE.BLACKJACK;
			Singleton<BlackjackGamesController>.Instance.StartBlackjackGame(location.saloonId.ToString(), gameId, location.uid, false, true);
		}

		/// <summary>
		/// Back on the map when the last game ends, unless a game was queued (switch table, heads-up
		/// new game, a friend's table): that one is joined instead.
		/// </summary>
		private void OnAllGameSessionsEnded()
		{
			PokerGamesController games = Singleton<PokerGamesController>.Instance;
			string nextUid = games.nextUidToJoin != string.Empty ? games.nextUidToJoin : (games.nextLocationToJoin != null ? games.nextLocationToJoin.uid : string.Empty);
			string nextGameId = games.nextRoomToJoin;
			ClearNextGameToJoin();

			if (nextUid != string.Empty && GetLocationByUid(nextUid) != null)
			{
				PreSelectGameAndLoadPoker(GetLocationByUid(nextUid).saloonId, nextGameId);
				return;
			}

			mState = selectedArea != null ? STATE.AREA_MAP : STATE.WORLD_MAP;
			if (selectedLocation != null && OnFocusLocation != null)
				OnFocusLocation(selectedLocation);
		}

		public void ClearNextGameToJoin()
		{
			PokerGamesController games = Singleton<PokerGamesController>.Instance;
			games.nextRoomToJoin = string.Empty;
			games.nextUidToJoin = string.Empty;
			games.nextLocationToJoin = null;
		}

		/// <summary>Asks where a friend plays; OnFriendsGameReceived joins that game.</summary>
		public void JoinTable(int friendId)
		{
			Singleton<ExternalCommunicator>.Instance.userService.GetFriendsGame(friendId);
		}

		/// <summary>
		/// Reply shape: { "friendId", "gameId", "locationId" (saloonId), "playing" }. While the player
		/// sits at a poker table the friend's game is queued and the player is asked to confirm;
		/// it is joined when the current games end.
		/// </summary>
		private void OnFriendsGameReceived(JSONObject data)
		{
			if ((data.HasField("playing") && !data["playing"].b) || !data.HasField("gameId") || !data.HasField("locationId"))
				return;

			string gameId = data["gameId"].IsString ? data["gameId"].str : ((long)data["gameId"].d).ToString();
			int saloonId = (int)data["locationId"].n;
			Location location = GetLocationByUid(GetLocationIdBySaloonId(saloonId));
			if (location == null || gameId == string.Empty)
				return;

			PokerGamesController games = Singleton<PokerGamesController>.Instance;
			if (games.playingPoker && location.type != Location.LocationType.BLACKJACK_SALOON)
			{
				games.nextRoomToJoin = gameId;
				games.nextUidToJoin = location.uid;
				games.nextLocationToJoin = location;
				Singleton<PopupManager>.Instance.AddToQueue(Popups.CONFIRM_JOINGAME, "joingame_leavetable");
				return;
			}

			PreSelectGameAndLoadPoker(saloonId, gameId);
		}

		/// <summary>The play-now reply seats the player: { "id" (gameId), "locationId" (saloonId), "buyin" }; that game is joined.</summary>
		private void OnPlayNow(JSONObject data)
		{
			Location location = GetLocationByUid(GetLocationIdBySaloonId((int)data["locationId"].n));
			if (location == null)
				return;

			selectedLocation = location;
			mState = STATE.POKER;
			Singleton<UserGameInfo>.Instance.lastSaloonJoined = location.uid;
			Singleton<PokerGamesController>.Instance.StartPokerGame(((long)data["id"].n).ToString(), location.uid, true, 0);
		}

		/// <summary>Invites a friend to the game the player sits in.</summary>
		public void CallToTable(int friendId, int gameId)
		{
			Singleton<ExternalCommunicator>.Instance.notificationService.SendGameInvite(friendId, gameId);
		}

		/// <summary>
		/// After chips were lost at a table (moneyDifference not 0; a rebuy passes the max buy-in),
		/// offers the revenge chip packages when the player can no longer cover the table's max buy-in.
		/// </summary>
		public void CheckRevengePopup(long maxBuyin, float moneyDifference)
		{
			UserGameInfo user = Singleton<UserGameInfo>.Instance;
			if (moneyDifference == 0f || user.chips >= maxBuyin)
				return;

			List<PackageData> packages = Singleton<ShopController>.Instance.GetRevengePopupPackages(maxBuyin, user.GetComfortPriceValue(), user.comfortPrice);
			if (packages.Count > 0)
				Singleton<PopupManager>.Instance.AddToQueue(Popups.REVENGE_POPUP, packages);
		}

		#endregion

		#region Locations

		/// <summary>
		/// Keeps the server's saloon states and puts them on the locations (a location not listed
		/// has none), then checks every location's access again.
		/// </summary>
		public void setPlayerStates(List<JSONObject> states)
		{
			mPlayerStates = states ?? new List<JSONObject>();
			ApplyPlayerStates();
		}

		private static void ApplyPlayerStates()
		{
			if (mData == null)
				return;

			List<LocationState> states = mPlayerStates.Select(s => new LocationState(s)).ToList();
			foreach (Location location in AllLocations())
			{
				location.locationState = states.FirstOrDefault(s => s.IsFor(location));
				location.checkLocationAccess();
			}
		}

		/// <summary>Every region location and area location of the world data.</summary>
		private static IEnumerable<Location> AllLocations()
		{
			if (mData == null)
				yield break;
			foreach (Region region in mData.regions)
			{
				foreach (RegionLocation location in region.locations)
					yield return location;
				foreach (Area area in region.areas)
					foreach (AreaLocation location in area.locations)
						yield return location;
			}
		}

		/// <summary>All areas in the order of the area strip and the quick navigation (orderId).</summary>
		private static List<Area> AllAreas()
		{
			if (mData == null)
				return new List<Area>();
			return mData.regions.SelectMany(r => r.areas).OrderBy(a => a.orderId).ToList();
		}

		public Location GetLocationByUid(string uid)
		{
			return AllLocations().FirstOrDefault(l => l.uid == uid);
		}

		/// <summary>The uid of the saloon with this saloonId, or null.</summary>
		public string GetLocationIdBySaloonId(int saloonId)
		{
			Location location = AllLocations().FirstOrDefault(l => l.saloonId == saloonId);
			return location == null ? null : location.uid;
		}

		public List<Location> GetLocationsByType(Location.LocationType type)
		{
			return AllLocations().Where(l => l.type == type).ToList();
		}

		/// <summary>The poker saloons whose template belongs to this area id (as PokerTemplate.areaId).</summary>
		public Location[] GetLocationsByAreaId(int areaId)
		{
			return AllLocations().Where(l => l.pokerTemplate != null && l.pokerTemplate.areaId == areaId).ToArray();
		}

		/// <summary>The areas that open exactly at this level.</summary>
		public List<Area> GetAreasByLevel(int level)
		{
			return AllAreas().Where(a => a.minLevel == level).ToList();
		}

		#endregion
	}
}
