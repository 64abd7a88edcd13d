/*
 * Last-hand results popup. Awake collects the row objects under HolderInactive as a reusable pool;
 * SetData must be called before OpenPopup, which resets the pool, shows up to five table cards,
 * orders the players, moves one free row per player into the grid and fills it, then stretches the
 * background to fit the rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LastHandResultsComponent : MonoBehaviour 
{
	private int mBaseHeight = 460;

	private List<Transform> playerInfoList = new List<Transform>();

	public UIGrid 	Grid;
	public Transform HolderInactive;

	public UISprite Background;

	public List<CardGUIComponent> TableCards = new List<CardGUIComponent>();

	private int mNewHeight = 0;
	private PokerDevideWinningsData mWinData;

	void Awake() 
	{
		for(int i=0; i<HolderInactive.childCount; i++)
		{
			playerInfoList.Add(HolderInactive.transform.GetChild(i));
		}

		Background.height = mBaseHeight;
	}

	public void SetData( PokerDevideWinningsData _data )
	{
		mWinData = _data;
	}

	public void OpenPopup()
	{
		reset();

		Singleton<AnalyticsHandler>.Instance.DeltaScreenEvent("LastHandResult", "PokerPopup");

		int numWinners 		= mWinData.numWinners;
		List<WinningPlayerData> dataArray = mWinData.lastHandResult;

		dataArray = sortCards( dataArray );

		if ( mWinData.TableCards != null ) {
			for(int i=0; i<mWinData.TableCards.Count;  i++)
			{
				if (i < 5) {
					TableCards[i].ShowCard(mWinData.TableCards[i].suitNumber, mWinData.TableCards[i].valueNumber);
				}
			}
		}

		for(int i=0; i<dataArray.Count; i++) 
		{
			Transform info = getInactiveInfo();
			
			// Running out of pooled rows ends here, before the height step, so the background
			// keeps its previous height.
			if(info == null)
			{
				return;
			}
			   
			NGUITools.SetActive(info.gameObject, true);

			info.parent = Grid.transform;

			Grid.Reposition();

			// Odd positions get the background band, giving alternating rows.
			if( (i%2) == 0 ) {
				info.GetComponent<ResultInfoComponent>().SetInfo(i+1, dataArray[i], false );
			} else {
				info.GetComponent<ResultInfoComponent>().SetInfo(i+1, dataArray[i], true );
			}
		}

		int numActiveInfo = getActiveInfoCount();

		mNewHeight = 0;
		// The base height covers one row and each further row adds 96; three rows give 460 + 2 ×
		// 96 = 652.
		mNewHeight += mBaseHeight + (numActiveInfo -1) * 96;

		Background.height = mNewHeight;
	}

	/// <summary>
	/// Orders by hand type, highest first, then repeats passes that swap neighbours of the same
	/// hand type so the larger totalWon comes first. Example: types 5, 5, 3 with wins 10, 30, 50
	/// become 30, 10, 50; entries of different types never swap.
	/// </summary>
	private List<WinningPlayerData> sortCards(List<WinningPlayerData> _list) {
		List<WinningPlayerData> newList = _list;
		List<WinningPlayerData> sortedList = new List<WinningPlayerData>();

		newList = newList.OrderByDescending( x => x.handTypeInt).ToList ();

		bool sorted = false;
		while (!sorted) {
			sorted = true;
			int highestHandType 	= newList [0].handTypeInt;
			long highestWonAmount 	= newList [0].totalWon;

			for (int i=0; i < newList.Count; i++) {

				if (newList [i].handTypeInt == highestHandType && newList [i].totalWon > highestWonAmount) {
					WinningPlayerData temp = newList [i];
					newList [i] = newList [i- 1];
					newList [i - 1] = temp;
					sorted = false;
				}

				highestHandType = newList [i].handTypeInt;
				highestWonAmount = newList [i].totalWon;

			}
		}	

		return newList;
	}

	private Transform getInactiveInfo()
	{
		foreach (Transform info in playerInfoList){
			if(NGUITools.GetActive(info.gameObject))
				continue;
			return info;
		}
		return null;
	}

	private int getActiveInfoCount()
	{
		int count = 0;
		foreach(Transform info in playerInfoList)
		{
			if(NGUITools.GetActive(info.gameObject))
				count++;
		}
		return count;
	}
	
	/// <summary>
	/// Returns every row, inactive, to HolderInactive and hides the table cards, so getInactiveInfo
	/// starts from a full pool.
	/// </summary>
	private void reset()
	{
		foreach(Transform info in playerInfoList)
		{
			NGUITools.SetActive(info.gameObject, false);
			info.parent = HolderInactive;
		}

		for(int i=0; i<TableCards.Count; i ++) {
			TableCards[i].HideCard();
		}
	}

	public void ClosePressed()
	{	
		NGUITools.SetActive(this.gameObject, false);
	}
}
