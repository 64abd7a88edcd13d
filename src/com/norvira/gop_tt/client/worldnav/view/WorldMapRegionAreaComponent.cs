/*
 * Links an area marker in a region prefab to its Area model by uid; the setter rejects a
 * mismatched model and otherwise renames the GameObject after it.
 */
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class WorldMapRegionAreaComponent : MonoBehaviour
	{
		public string 	uid;

		private Area 	mArea;
		
		public Area 	area { get { return mArea; } set { SetArea( value ); } }
		public int 		index { get { return mArea.index; } }
		
		private void SetArea( Area a )
		{
			if( a.uid != uid ) 
			{
				Debug.LogError("Unique ID does not match!");
				return;
			}
				
			mArea 		= a;
			name 		= a.name;
		}
	}
}
