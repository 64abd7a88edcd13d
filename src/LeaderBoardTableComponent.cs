/*
 * Hides and fills table rows that are looked up by child name. SetAllRowsInactive hides every
 * child whose name contains "TableRecord", which includes "TableRecordYou". SetRowData shows row
 * "TableRecord"+nr or, for the current user's entry, the shared you-row instead.
 */
using UnityEngine;

public class LeaderBoardTableComponent : MonoBehaviour
{
	public void SetAllRowsInactive()
	{
		var childString = "TableRecord";
		var numChildren = transform.childCount;
		for (var i = 0; i < numChildren; i++)
		{
			if (transform.GetChild(i).name.Contains(childString))
				transform.GetChild(i).gameObject.SetActive(false);
		}
		
	}
	
	public void SetRowData(int nr, int place, string name, int bigWinChips, int prizeChips, int prizeGold, int _userId)
	{
		var isYou = (_userId == Singleton<UserGameInfo>.Instance.userId);
		var oldTransform = transform.FindChild("TableRecord"+nr);
		
		if (isYou) 
		{
			var newYouRow = transform.FindChild("TableRecordYou");
			newYouRow.gameObject.SetActive(true);
			newYouRow.GetComponent<RowScript>().SetRowData(_userId, place, name, bigWinChips, prizeChips, prizeGold);
			// The you-row takes over the numbered slot's position, so for nr 3 it sits where
			// TableRecord3 would be. The numbered row stays hidden.
			newYouRow.localPosition = oldTransform.localPosition;
		} else 
		{
			oldTransform.gameObject.SetActive(true);
			oldTransform.GetComponent<RowScript>().SetRowData(_userId, place, name, bigWinChips, prizeChips, prizeGold);
		}
		
	}
}
