/*
 * Links a location marker to its RegionLocation model by uid; a mismatched model is rejected with
 * an error, a matching one is stored and names the GameObject.
 */
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class WorldMapRegionLocationComponent : MonoBehaviour
	{
		public string 	uid;
		
		private RegionLocation mLocation;
		
		public RegionLocation location { get { return mLocation; } set { SetLocation( value ); } }
		public int 		index { get { return mLocation.index; } }
		
		private void SetLocation( RegionLocation rl )
		{
			if( rl.uid != uid ) 
			{
				Debug.LogError("Unique ID does not match!");
				return;
			}
				
			mLocation 	= rl;
			name 		= rl.name;
		}
	}
}
