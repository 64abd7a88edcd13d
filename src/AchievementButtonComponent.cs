using UnityEngine;
using com.norvira.utility;

public class AchievementButtonComponent : MonoBehaviour
{
    public UILabel amountLabel;

    // temp, used to animate the amount count upwards
    private int amount;

    // handle setting the amount of Achievements to collect
    public void SetAmount(int _amount)
    {
        // Zero or a negative count hides the badge; the text is set either way.
        if (_amount <= 0)
        {
            amountLabel.gameObject.SetActive(false);
        }
        else
        {
            amountLabel.gameObject.SetActive(true);
        }

        amountLabel.text = _amount.ToString();
    }


    // start the animation sequence.
    public void AnimateSetAmount(int _amount)
    {
        // Stored because iTween's completion callback takes no argument.
        amount = _amount;
        iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.0f), "time", 0.2f, "easetype", "easeInQuad", "oncomplete", "AnimDone", "oncompletetarget", this.gameObject));
    }

    // the animation is done, set the amount and reset the size of the text
    private void AnimDone()
    {
        SetAmount(amount);
        iTween.ScaleTo(amountLabel.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.2f, "easetype", "easeOutQuad"));
    }

    public void ButtonPressed()
    {
        Singleton<PopupManager>.Instance.AddToQueue("AchievementMenu");
    }

}
