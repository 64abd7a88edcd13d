using UnityEngine;
using System.Collections.Generic;
using System.Linq;

using com.norvira.gop_tt.client.model;
using com.norvira.gop_tt.client.worldnav.model;

namespace com.norvira.gop_tt.client.worldnav.model {
	/// <summary>
	/// A Region is part of the game world.
	/// It holds one or more area objects and one or more location objects.
	/// </summary>
	public class Region : INotifyWhenUpdated {
		
		/// <summary>
		/// mWorld is the only link back to the world model. The JSON constructor sets it before
		/// Parse runs, so child areas can reach it through this region.
		/// </summary>
		private NavData		mWorld;
		private int			mIndex;
		private string 		mUid;
		private string		mName;
		private string		mLanguageKey;
		
		/// <summary>
		/// Areas are kept ordered by their index only when added through Add. Areas loaded in Parse
		/// keep the order they had in the JSON.
		/// </summary>
		private List<Area> mAreas = new List<Area>();
		
		
		public List<RegionLocation> mRegionLocations = new List<RegionLocation>();
		
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Region"/> class.
		/// </summary>
		/// <param name="index">The unique index for this region [Optional]. </param>
		/// <param name="uniqueID">The 'friendly' unique ID for this region. Use English only (A-Z, a-z, 0-9, _).</param>
		/// <param name="name">The display name for this region.</param>
		/// <param name="world">The information about the game world</param>
		public Region(int index, string uniqueID, string name, NavData world) {
			mIndex = index;
			mUid = uniqueID;
			mName = name;
			mWorld = world;
		}
		
		
		/// <summary>
		/// Missing fields only log warnings. The region is still created, with default values for
		/// whatever was missing.
		/// </summary>
		public Region(JSONObject _data, NavData world) {
			mWorld = world;
			bool success = Parse (_data) ;
			if (!success) Debug.LogWarning ("Parsing failed.");
		}
		
		// *** ACCESSORS ***
		// properties
		/// <summary>
		/// Gets the world data about this Region instance.
		/// </summary>
		public NavData world {
			get { return mWorld; }
		}
		
		/// <summary>
		/// Gets the position at which this instance is indexed (as Area). 
		/// </summary>
		public int index {
			get { return mIndex;}
		}
		
		/// <summary>
		/// Gets the unique identifier for this Region instance. This ID is also used as prefix in the unique ID's of hosted areas.
		/// </summary>
		public string uid {
			get { return mUid;}
		}
		
		/// <summary>
		/// Gets the display name of this instance.
		/// </summary>
		/// <value>
		/// The display name.
		/// </value>
		public string name {
			get { return mName;}
		}
		
		/// <summary>
		/// Gets the language key for this Region instance. 
		/// </summary>
		/// <value>
		/// The language key.
		/// </value>
		public string languageKey {
			get { return mLanguageKey;}
		}
		
		/// <summary>
		/// Gets an array with all Areas in this region.
		/// </summary>
		public Area[] areas {
			// Returns a copy, so changes to the array do not affect the region. Use Add and Remove
			// to change the contents.
			get { return mAreas.ToArray (); }
		}
		
		public RegionLocation[] locations {
			get { return mRegionLocations.ToArray (); }
		}
		
		/// <summary>
		/// Add the specified area.
		/// </summary>
		/// <param name="area">Area.</param>
		public void Add(Area area) {
			AddArea(area);
		}
		
		/// <summary>
		/// Removes the specified area.
		/// </summary>
		/// <param name="area">Area.</param>
		public void Remove(Area area) {
			RemoveArea(area);
		}
		
		public void Add(RegionLocation location) {
			AddRegionLocation (location);
		}
		
		public void Remove(RegionLocation location) {
			RemoveRegionLocation (location);
		}
		/// <summary>
		/// Gets the model data and manipulates this instance's properties that relate to that.
		/// </summary>
		/// <param name="jsonString">A valid JSON string describing the data to set.</param>
		public void UpdateProperties(string jsonString) {
			UpdateWithJson(jsonString);
		}
		
		private void AddArea(Area area) {
			// Duplicates are ignored. After each insert the whole list is re-sorted by index.
			if (!mAreas.Contains(area)) {
				mAreas.Add(area);
				// sort by index
				mAreas = mAreas.OrderBy (o => o.index).ToList ();
			}
		}
		
		private void RemoveArea(Area area) {
			// Removing an area that is not present only logs an error. The list is left unchanged.
			if(!mAreas.Contains(area)) {
				Debug.LogError("Area not found!");
				return;
			}
			mAreas.Remove(area);
		}
		
		private void AddRegionLocation(RegionLocation location) {
			if (!mRegionLocations.Contains (location)) {
				Debug.LogError("2 AddRegionLocation location uid" + location.uid);
				mRegionLocations.Add (location);
				// sort by index
				mRegionLocations = mRegionLocations.OrderBy (o => o.index).ToList ();
			}
		}
		
		private void RemoveRegionLocation(RegionLocation location) {
			if(!mRegionLocations.Contains(location)) {
				Debug.LogError("Location not found!");
				return;
			}
			mRegionLocations.Remove(location);
		}
		
		// *** JSON ***
		private void UpdateWithJson(string jsonString) {
		}
		
		private bool Parse(JSONObject _data) {
			// The method returns false as soon as any required field is missing. The constructor
			// reads false as a parse failure.
			bool anyErrors = true;
			
			// index
			if (_data.HasField ("index")) {
				mIndex = (int)_data ["index"].n;
			} else {
				Debug.LogWarning("No index defined in region data.");
				anyErrors = false;
			}
			// unique ID
			if (_data.HasField ("uid")) {
				mUid = _data ["uid"].str;
			} else {
				Debug.LogWarning("No unique ID defined in region data.");
				anyErrors = false;
			}
			// name
			if (_data.HasField ("name")) {
				mName = _data ["name"].str;
			} else { 
				Debug.LogWarning("No name defined in region data.");
				anyErrors = false;
			}
			// areas
			if (_data.HasField ("areas")) {
				List<JSONObject> areaList = _data["areas"].list;
				foreach(JSONObject areaJson in areaList) {
					Area a = new Area(areaJson, this);
					// The area with uid "r0a0" is always skipped and never joins the region's
					// areas.
					if (a.uid != "r0a0") {
						mAreas.Add (a);
					}
				}
			} else {
				Debug.LogWarning("No areas defined in region data.");
				anyErrors = false;
			}
			if (_data.HasField ("regionLocations") ) {
				// An exception while building a location stops the rest of the list from loading.
				// The locations read before it are kept, and the region is still returned.
				try{
					List<JSONObject> locationList = _data["regionLocations"].list;
					foreach(JSONObject locJson in locationList) {
						mRegionLocations.Add (new RegionLocation(locJson, this));
					}
				}catch(System.Exception e) {
					Debug.LogError(e.Message);
				}
			} else {
				Debug.LogWarning("No region locations defined in region data.");
				anyErrors = false;
			} 
			return anyErrors;
		}
	}
}
