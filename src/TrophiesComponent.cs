/*
 * Sets each trophy's count from a dictionary keyed by TrophyTypes name, such as "GOLD" mapped to
 * "3". Keys that match no trophy are ignored, and a null dictionary changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrophiesComponent : MonoBehaviour {
	
	public UIGrid TrophyGrid;
	public List<TrophyComponent> TrophyList = new List<TrophyComponent>();
	
	public void Init(Dictionary<string, string> _trophyDict) {
		if (_trophyDict == null) {
			return;
		}
		
		foreach (KeyValuePair<string, string> kvp in _trophyDict) {
			
			foreach (TrophyComponent trophy in TrophyList) {
				
				if (kvp.Key.Equals(trophy.TrophyType.ToString())) {
					trophy.SetTrophy(int.Parse(kvp.Value));
				}
			}
		}
	}	
}
