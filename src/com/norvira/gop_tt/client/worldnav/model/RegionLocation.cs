/*
 * A Location that also keeps a read-only reference to the Region it belongs to.
 */
namespace com.norvira.gop_tt.client.worldnav.model {
	public class RegionLocation : Location {

		// reference to region
		private Region mRegion;

		public RegionLocation(JSONObject _data, Region region):base(_data) {
			mRegion = region;
		}

		public Region region {
			get { return mRegion; }
		}
	}
}
