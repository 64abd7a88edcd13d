/*
 * Keeps the world's regions, read from a JSON "regionList" or added and removed one at a time, and
 * answers queries by walking each region's areas and each area's locations in order. Lookups
 * return the first matching area or null, level queries collect non-blackjack locations by their
 * poker template level, and the access methods ask every location to recheck its access. Regions
 * built from JSON keep JSON order, while Add re-sorts the whole list by index.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using com.norvira.gop_tt.client.model;
using com.norvira.gop_tt.client.worldnav.model;


namespace com.norvira.gop_tt.client.worldnav.model {
	public class NavData:INotifyWhenUpdated {

		private List<Region> mRegions = new List<Region>();

		public NavData() {}

		/// <summary>
		/// A failed parse is only logged; the instance stays usable with whatever regions were
		/// read, possibly none.
		/// </summary>
		public NavData(JSONObject _data) {
			bool success = Parse(_data);
			if (!success) {
                Debug.LogError("Parsing failed.");
			}
		}

		/// <summary>
		/// Builds a new array on each call, so resizing it never changes the stored list.
		/// </summary>
		public Region[] regions { get { return mRegions.ToArray(); } }

		public void Add(Region region) {AddRegion(region);}
		public void Remove(Region region) {RemoveRegion(region);}

		public void UpdateProperties (string jsonString) {UpdateWithJson(jsonString);}

		/// <summary>
		/// Asks each location in every area of every region to recheck its access; nothing is
		/// returned.
		/// </summary>
		public void UpdateAllAccessData() {

			//Región regions
			foreach (Region reg in mRegions) {

				//Area areas
				foreach (Area area in reg.areas) {

					//Locación locations
					foreach (Location lctn in area.locations) {

						lctn.checkLocationAccess ();
					}
				}
			}

		}

		public List<Location> GetLocationsUnlockedAtLevel(int level) {

			List<Location> locationsList  = new List<Location> ();

			//Región regions
			foreach (Region reg in mRegions) {
				
				//Area areas
				foreach (Area area in reg.areas) {

					//Locación locations
					foreach (Location lctn in area.locations) {

						// The type test comes first so the short-circuit never reads a blackjack
						// saloon's pokerTemplate; only an exact level match is kept.
						if (lctn.type != Location.LocationType.BLACKJACK_SALOON && lctn.pokerTemplate.level == level) {
							locationsList.Add (lctn);
						}
					
					}
				
				}
			}

			return locationsList;
		}

		public List<Location> GetAllLocationsUnlockedAtLevel(int level)
		{

			List<Location> locationsList  = new List<Location> ();

			//Región regions
			foreach (Region reg in mRegions)
			{
				
				//Area areas
				foreach (Area area in reg.areas)
				{

					//Locación locations
					foreach (Location lctn in area.locations)
					{

						// Keeps every level up to the given one, e.g. level 3 keeps templates at
						// levels 1, 2 and 3.
						if (lctn.type != Location.LocationType.BLACKJACK_SALOON && lctn.pokerTemplate.level <= level) {
							locationsList.Add (lctn);
						}
					
					}
				
				}
			}

			return locationsList;
		}

		public void UpdateFakeParseData() {

			//Región regions
			foreach (Region reg in mRegions) {
				
				//Area areas
				foreach (Area area in reg.areas) {
					
					//Locación locations
					foreach (Location lctn in area.locations) {

						lctn.checkLocationAccess ();
						
					}
				}
			}
			
		}

		private void AddRegion(Region region) {
			if (mRegions != null && !mRegions.Contains(region)) {
				mRegions.Add (region);
				// Duplicates are refused, and after each add the list is rebuilt sorted by index;
				// OrderBy is stable, so equal indexes keep insertion order.
				mRegions = mRegions.OrderBy (o => o.index).ToList ();
			}
		}
		private void RemoveRegion(Region region) {
			if (mRegions != null && mRegions.Contains(region)) {
				mRegions.Remove(region);
			}
		}

		public Area GetAreaByUID(string _uid) {

			//Región regions
			foreach (Region reg in mRegions) {

				//Area areas
				foreach (Area area in reg.areas) {
					// The first match in region-then-area order wins; null when no area has this
					// uid.
					if (area.uid == _uid){
						return area;
					}
				}
			}
			return null;
		}

		public Area GetAreaByLocationId(int _id) {

			//Región regions
			foreach (Region reg in mRegions) {

				//Area areas
				foreach (Area area in reg.areas) {
					
					//Locación locations
					foreach (Location lctn in area.locations) {
						// Matches on the location's saloonId and returns the area holding it, or
						// null.
						if (lctn.saloonId == _id){
							return area;
						}
					}
				}
			}
			return null;
		}

		public Area GetAreaByLocationuUid(string _uid) {
			
			//Región regions
			foreach (Region reg in mRegions) {
				
				//Area areas
				foreach (Area area in reg.areas) {
					
					//Locación locations
					foreach (Location lctn in area.locations) {
						if (lctn.uid == _uid){
							return area;
						}
					}
				}
			}
			return null;
		}

		private void UpdateWithJson(string jsonString) {
			
		}

		private bool Parse(JSONObject _data) {
			
			bool success = true;

			if (_data.HasField("regionList")) {
				List<JSONObject> regionsData = _data["regionList"].list;
				foreach(JSONObject regionData in regionsData){
					// Regions are appended unsorted here, unlike Add, and each receives this
					// object.
					mRegions.Add(new Region(regionData, this));
				}
			} else {
                Debug.LogWarning("No region data defined in world data.");
				success = false;
			}

			return success;   
		}


		public void Report() {
			//Región regions
			foreach (Region reg in mRegions) {
                Debug.Log("Region: " + reg.uid + " - " + reg.name);
				foreach (RegionLocation rLctn in reg.locations) {
                    Debug.Log("Region Location: " + rLctn.uid + " - " + rLctn.name);
				}
				foreach (Area area in reg.areas) {
                    Debug.Log("Area: " + area.uid + " - " + area.name);
					foreach (AreaLocation aLctn in area.locations) {
                        Debug.Log("Area Location: " + aLctn.uid + " - " + aLctn.name);
					}
				}
			}
		}

    }
}
