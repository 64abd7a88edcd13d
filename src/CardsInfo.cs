/*
 * Pool slot tying one card-value label object to the hand it shows.
 */
using UnityEngine;

public class CardsInfo {

	public int infoId = -1;
	public bool inUse = false;
	public int handIndex = -1;
	public GameObject info;
	public GUIElementCardsInfo component;
}
