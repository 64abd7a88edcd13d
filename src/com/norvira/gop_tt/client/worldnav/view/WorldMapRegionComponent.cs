/*
 * Links a region prefab to its Region model by uid: assigning region logs an error and keeps the
 * old model on a mismatch, otherwise stores the model and renames the GameObject to the region's
 * name.
 */
using System.Collections.Generic;
using UnityEngine;

using com.norvira.gop_tt.client.worldnav.model;

namespace com.norvira.gop_tt.client.worldnav.view
{
	public class WorldMapRegionComponent : MonoBehaviour
	{
		public string 	uid;

		private Region 	mRegion;
		
		public List<WorldMapRegionAreaComponent> areaIcons = new List<WorldMapRegionAreaComponent>();
		public List<WorldMapRegionLocationComponent> regionLocations = new List<WorldMapRegionLocationComponent>();
		
		public Region 	region { get { return mRegion; } set { SetRegion( value ); } }
		public int 		index { get { return mRegion.index; } }
		
		private void SetRegion( Region r )
		{
			if( r.uid != uid ) 
			{
				Debug.LogError("Unique ID does not match!");
				return;
			}
				
			mRegion 	= r;
			name 		= r.name;
		}
	}
}
