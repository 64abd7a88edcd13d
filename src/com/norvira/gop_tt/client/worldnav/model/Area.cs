using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.norvira.gop_tt.client.worldnav.model {
	/// <summary>
	/// An area of a Region: one map page holding saloons (its "areaLocations", kept ordered by index).
	/// Buy-in range and levels the data leaves out are taken from its poker saloons.
	/// </summary>
	public class Area {

		private Region mRegion;
		private List<AreaLocation> mLocations = new List<AreaLocation>();

		public int index;
		/// <summary>Numeric id, as in the poker templates' areaId and the leaderboard categories.</summary>
		public int areaId;
		public string uid = string.Empty;
		public string name = string.Empty;
		public string languageKey = string.Empty;
		public int level;
		public int minLevel;
		/// <summary>Position on the quick navigation board; neighbours differ by one.</summary>
		public int orderId;
		public long minBuyIn;
		public long maxBuyin;
		public int bigWinSaloonId;

		/// <summary>Set by the world map's area label: (marked, with delay) and (open).</summary>
		public Action<bool, bool> MarkAreaLabel;
		public Action<bool> OnOpenAreaLabel;

		public Area(JSONObject _data, Region region) {
			mRegion = region;

			if (_data.HasField("areaLocations")) {
				foreach (JSONObject locationData in _data["areaLocations"].list) {
					mLocations.Add(new AreaLocation(locationData, this));
				}
				mLocations = mLocations.OrderBy(o => o.index).ToList();
			} else {
				Debug.LogWarning("No locations defined in area data.");
			}

			List<AreaLocation> poker = mLocations.Where(l => l.pokerTemplate != null).ToList();

			index = Int(_data, "index", 0);
			areaId = Int(_data, "areaId", index);
			uid = _data.HasField("uid") ? _data["uid"].str : string.Empty;
			name = _data.HasField("name") ? _data["name"].str : string.Empty;
			languageKey = _data.HasField("languageKey") ? _data["languageKey"].str : string.Empty;
			minLevel = Int(_data, "minLevel", poker.Count > 0 ? poker.Min(l => l.reqLevel) : 0);
			level = Int(_data, "level", minLevel);
			orderId = Int(_data, "orderId", index);
			minBuyIn = _data.HasField("minBuyIn") ? (long)_data["minBuyIn"].d : (poker.Count > 0 ? poker.Min(l => l.minBuyin) : 0);
			maxBuyin = _data.HasField("maxBuyin") ? (long)_data["maxBuyin"].d : (poker.Count > 0 ? poker.Max(l => l.maxBuyin) : 0);
			AreaLocation bigWin = mLocations.FirstOrDefault(l => l.type == Location.LocationType.BIG_WIN_SALOON);
			bigWinSaloonId = Int(_data, "bigWinSaloonId", bigWin != null ? bigWin.saloonId : 0);
		}

		public Region region {
			get { return mRegion; }
		}

		/// <summary>Returns a copy; the area's own list cannot be changed through it.</summary>
		public AreaLocation[] locations {
			get { return mLocations.ToArray(); }
		}

		private static int Int(JSONObject data, string key, int fallback) {
			return data.HasField(key) && !data[key].IsNull ? (int)data[key].n : fallback;
		}
	}
}
