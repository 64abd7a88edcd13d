/*
 * Fills one row's labels and keeps the entry's user id so that TriggerProfile can open that user's
 * profile popup. Placement gets a trailing colon, so 3 shows as "3:". Gold uses group separators
 * with no decimals, so 12345 shows as "12,345" under the current culture.
 */
using UnityEngine;

public class RowScript : MonoBehaviour
{

    public UILabel _nr;
    public UILabel _name;
    public UILabel _bigWinChips;
    public UILabel _prizeChips;
    public UILabel _prizeGold;

    private int mUserId;
    
    public void SetRowData(int _userId, int placement, string name, int bigWinChips, int prizeChips, int prizeGold)
    {
    	mUserId = _userId;
        _nr.text = placement + ":";
        _name.text = name;
        _bigWinChips.text = UITools.StringFormatCurrency(bigWinChips);
        _prizeChips.text = UITools.StringFormatCurrency(prizeChips);
        _prizeGold.text = string.Format("{0:n0}", prizeGold);
    }
    
    public void TriggerProfile()
    {
    	Singleton<TopBarController>.Instance.OpenProfilePopup(mUserId);
    }
}
