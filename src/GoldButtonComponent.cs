/*
 * Displays the player's gold, with the same reserve handling and icon pulse as the chips button
 * but no badge or hint. Start fills the label from UserGameInfo.gold and scales it by aspect
 * ratio. SetAmount keeps the full total; AddReserve lowers only the displayed value; AddAmount
 * updates the label and pulses unless a pulse is already running.
 */
using UnityEngine;
using System.Collections;

public class GoldButtonComponent : MonoBehaviour
{
    public UILabel amountLabel;
    public Transform icon;
    public long _amount = 0;
    private long reserveValue=0;
    private bool tweening=false;

    void Start()
    {
        SetAmount(Singleton<UserGameInfo>.Instance.gold);

        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        // Scales the label against a 16:9 reference: 1024x768 gives 0.75.
        float _value = (screenWidth / screenHeight) / (1.7777778f);
        amountLabel.transform.localScale = new Vector3(_value, _value, 1.0f);
    }

    public void SetAmount(long amount)
    {
        _amount = amount;
        // "n0" adds group separators and drops decimals, using the current culture. Amount 1200
        // with reserve 200 renders 1,000 in English; a negative result is clamped to 0.
        amountLabel.text = string.Format("{0:n0}", _amount - reserveValue <= 0 ? 0 : _amount - reserveValue);
    }

    public void AddReserve(long value)
    {
        reserveValue += value;
        SetAmount(_amount);
    }

    public void AddAmount(long amount)
    {        
        SetAmount(_amount + amount);

        if (tweening)
            return;

        icon.localScale = new Vector3(1.2f, 1.2f, 1.0f);
        ScaleDown();
    }

    private void ScaleDown()
    {
        tweening = true;
        Hashtable param2 = new Hashtable();
        param2.Add("scale", new Vector3(1.0f, 1.0f, 1.0f));
        param2.Add("time", 0.1f);
        param2.Add("easetype", iTween.EaseType.easeOutQuad);
        // iTween calls ScaleComplete by name; without it tweening stays true and later pulses are
        // skipped.
        param2.Add("oncomplete", "ScaleComplete");
        param2.Add("oncompletetarget", gameObject);      
        iTween.ScaleTo(icon.gameObject, param2);
    }
    
    private void ScaleComplete()
    {
        tweening = false;
    }
}
