using com.norvira.gop_tt.client.model;

namespace com.norvira.gop_tt.client.worldnav.model {
	/// <summary>
	/// A saloon inside an Area. Tells its listeners ("access") when a check changes its access flag, so
	/// the area map can animate an unlock.
	/// </summary>
	public class AreaLocation : Location, INotifyWhenUpdated {

		private Area mArea;

		public event ObjectUpdatedHandler ObjectUpdated;

		public AreaLocation(JSONObject _data, Area area):base(_data) {
			mArea = area;
		}

		public Area area {
			get { return mArea; }
		}

		/// <summary>
		/// Takes a state object as in "locationStates" (null or "NONE" clears it) and checks access
		/// again.
		/// </summary>
		public void UpdateProperties(string jsonString) {
			JSONObject data = new JSONObject(jsonString);
			locationState = (data.HasField("state") && !data["state"].IsNull) ? new LocationState(data) : null;
			checkLocationAccess();
		}

		protected override void OnAccessChanged() {
			if (ObjectUpdated != null) ObjectUpdated(this, "access");
		}
	}
}
