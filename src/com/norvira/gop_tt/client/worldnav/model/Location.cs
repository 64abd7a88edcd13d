using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.norvira.gop_tt.client.worldnav.model {
	/// <summary>
	/// One place on the world map (a saloon, a blackjack table or a store), read from the server's
	/// world data. Values the location itself leaves out come from its poker or blackjack template.
	/// The access flag is only worked out by checkLocationAccess.
	/// </summary>
	public class Location {

		/// <summary>Named as the server's "type" and the templates' saloonType.</summary>
		public enum LocationType {
			CASHGAME_SALOON, HEADS_UP_SALOON, ROYAL_POKER_SALOON, PUSH_OR_FOLD_SALOON, SIT_N_GO_TOURNAMENT_SALOON,
			SPIN_AND_PLAY_SALOON, THREE_STRIKE_CHALLENGE_SALOON, BIG_WIN_SALOON, BLACKJACK_SALOON, STORE
		}

		/// <summary>FULL_ACCESS by level or bought early with gold (what the popups let the player play); the rest are closed.</summary>
		public enum ACCESS_FLAG { NO_ACCESS, ADVANCE_ACCESS, FULL_ACCESS, NO_ACCES_COMINGSOON, NO_ACCES_MAINTENANCE }

		public int index;
		public string uid = string.Empty;
		public int saloonId;
		public string name = string.Empty;
		public string languageKeyName = string.Empty;
		public LocationType type;
		/// <summary>Set by "comingSoon" in the data, or when the type is one this client does not know.</summary>
		public bool comingSoon;
		public int reqLevel;
		public int unlockPrice;
		public long fee;
		public long minBuyin;
		public long maxBuyin;
		public long minBet;
		public long maxBet;
		public long spinPlayMinBuyin;
		public long spinPlayMaxBuyin;
		public PokerTemplate pokerTemplate;
		public BlackjackTemplate blackjackTemplate;
		public LocationState locationState;
		public ACCESS_FLAG accessFlag = ACCESS_FLAG.NO_ACCESS;

		public bool accessible {
			get { return accessFlag == ACCESS_FLAG.FULL_ACCESS || accessFlag == ACCESS_FLAG.ADVANCE_ACCESS; }
		}

		public Location(JSONObject _data) {
			if (Has(_data, "pokerTemplate")) pokerTemplate = new PokerTemplate(_data["pokerTemplate"]);
			if (Has(_data, "blackjackTemplate")) blackjackTemplate = new BlackjackTemplate(_data["blackjackTemplate"]);

			index = (int)Num(_data, "index", 0);
			uid = Str(_data, "uid");
			saloonId = (int)Num(_data, "saloonId", Num(_data, "locationId", 0));
			name = Str(_data, "name");
			languageKeyName = Str(_data, "languageKeyName");

			string typeName = Has(_data, "type") ? _data["type"].str
				: pokerTemplate != null ? pokerTemplate.saloonType : blackjackTemplate != null ? "BLACKJACK_SALOON" : string.Empty;
			comingSoon = (Has(_data, "comingSoon") && _data["comingSoon"].b) || !System.Enum.TryParse(typeName, out type);

			reqLevel = (int)Num(_data, "reqLevel", pokerTemplate != null ? pokerTemplate.level : 0);
			unlockPrice = (int)Num(_data, "unlockPrice", pokerTemplate != null ? pokerTemplate.unlockPrice : 0);
			fee = Num(_data, "fee", pokerTemplate != null ? pokerTemplate.feeCostValue : 0);
			minBuyin = Num(_data, "minBuyin", pokerTemplate != null ? pokerTemplate.minBuyInValue : 0);
			maxBuyin = Num(_data, "maxBuyin", pokerTemplate != null ? pokerTemplate.maxBuyInValue : 0);

			// Blackjack limits default to the template's smallest and largest bet.
			bool bets = blackjackTemplate != null && blackjackTemplate.bets.Count > 0;
			minBet = Num(_data, "minBet", bets ? blackjackTemplate.bets.Min(b => (long)b.value) : 0);
			maxBet = Num(_data, "maxBet", bets ? blackjackTemplate.bets.Max(b => (long)b.value) : 0);

			// Spin & play buy-ins default to the range of the template's sub-configs.
			bool spins = pokerTemplate != null && pokerTemplate.spinAndPlayConfigs.Count > 0;
			spinPlayMinBuyin = Num(_data, "spinPlayMinBuyin", spins ? pokerTemplate.spinAndPlayConfigs.Min(c => c.buyin) : 0);
			spinPlayMaxBuyin = Num(_data, "spinPlayMaxBuyin", spins ? pokerTemplate.spinAndPlayConfigs.Max(c => c.buyin) : 0);
		}

		/// <summary>
		/// Works out the access flag in this order: maintenance, coming soon, level (or all saloons
		/// unlocked, or bought with gold), else no access. Returns whether the location can be entered.
		/// </summary>
		public bool checkLocationAccess() {
			ACCESS_FLAG previous = accessFlag;
			UserGameInfo user = Singleton<UserGameInfo>.Instance;

			if (locationState != null && locationState.state == LocationState.StateTypes.MAINTENANCE) {
				accessFlag = ACCESS_FLAG.NO_ACCES_MAINTENANCE;
			} else if (comingSoon || (locationState != null && locationState.state == LocationState.StateTypes.COMING_SOON)) {
				accessFlag = ACCESS_FLAG.NO_ACCES_COMINGSOON;
			} else if (user.AllSaloonsUnlocked || user.level >= reqLevel || user.IsLocationInUnlockList(saloonId)) {
				accessFlag = ACCESS_FLAG.FULL_ACCESS;
			} else {
				accessFlag = ACCESS_FLAG.NO_ACCESS;
			}

			if (accessFlag != previous) OnAccessChanged();
			return accessible;
		}

		protected virtual void OnAccessChanged() {}

		/// <summary>Blind.TYPE_SMALL_BLIND or TYPE_BIG_BLIND at a blind level; null when the template has none.</summary>
		public Blind getBlindByTypeAndLevel(int _type, int _level) {
			if (pokerTemplate == null) return null;
			return pokerTemplate.blindLevels.Find(b => b.type == _type && b.level == _level);
		}

		/// <summary>Prize for a finishing place (0 is first); 0 when the place pays nothing.</summary>
		public long getPrize(int _place) {
			if (pokerTemplate == null) return 0;
			Prize prize = pokerTemplate.prizeDistribution.Find(p => p.place == _place);
			return prize == null ? 0 : prize.prize;
		}

		protected static bool Has(JSONObject data, string key) {
			return data.HasField(key) && !data[key].IsNull;
		}

		protected static string Str(JSONObject data, string key) {
			return Has(data, key) ? data[key].str : string.Empty;
		}

		protected static long Num(JSONObject data, string key, long fallback) {
			return Has(data, key) ? (long)data[key].d : fallback;
		}
	}

	/// <summary>
	/// Blackjack table settings: the template id and the bet tiers (12 are read by the bet popups),
	/// in the order the server sends them.
	/// </summary>
	public class BlackjackTemplate {

		public int worldTemplateId;
		public List<BlackjackBet> bets = new List<BlackjackBet>();

		public BlackjackTemplate(JSONObject data) {
			worldTemplateId = data.HasField("worldTemplateId") ? (int)data["worldTemplateId"].n : 0;
			if (data.HasField("bets")) {
				foreach (JSONObject bet in data["bets"].list) {
					bets.Add(new BlackjackBet(bet));
				}
			}
		}
	}
}
