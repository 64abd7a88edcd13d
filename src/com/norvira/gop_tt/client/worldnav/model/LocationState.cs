// A saloon's live state from the server's "locationStates" list, e.g. in maintenance or shown with a play overlay.
namespace com.norvira.gop_tt.client.worldnav.model {
	public class LocationState {

		public enum StateTypes { NONE, PLAY_OVERLAY, MAINTENANCE, COMING_SOON }

		/// <summary>The saloon the state is for, by saloonId (locationId) or by uid.</summary>
		public int locationId = -1;
		public string uid = string.Empty;
		public StateTypes state = StateTypes.NONE;

		/// <summary>
		/// Shape: { "locationId": 101, "uid": "r0a1l1", "state": "MAINTENANCE" }; either id may be left
		/// out, and an unknown state reads as NONE.
		/// </summary>
		public LocationState(JSONObject data) {
			if (data.HasField("locationId")) locationId = (int)data["locationId"].n;
			if (data.HasField("uid")) uid = data["uid"].str;
			if (!data.HasField("state") || !System.Enum.TryParse(data["state"].str, out state)) state = StateTypes.NONE;
		}

		public bool IsFor(Location location) {
			return locationId == location.saloonId || (uid != string.Empty && uid == location.uid);
		}
	}
}
